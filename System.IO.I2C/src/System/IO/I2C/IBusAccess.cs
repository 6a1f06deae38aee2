using System;

namespace System.IO.I2C
{
    public interface IBusAccess
    {
        BusSpeed Speed { get; set; }
        byte[] Scan();
        byte[] Scan(params byte[] addressMasks);
        /// <summary>
        /// offset and count select the slice of data to send or to fill; the result reports the
        /// outcome as a bool.
        /// </summary>
        bool Write(byte deviceAddress, byte[] data, int offset, int count);
        bool Read(byte deviceAddress, byte[] data, int offset, int count);
        void Flush();


        event EventHandler<TransactionEventArgs> I2CTransaction;
    }
}
