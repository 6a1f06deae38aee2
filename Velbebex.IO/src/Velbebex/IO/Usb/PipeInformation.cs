using System.IO.Usb;

namespace Velbebex.IO.Usb
{
    /// <summary>
    /// Contains information for a USB pipe (correct alignment is hard-coded to save the P/Invoke layer some effort).
    /// </summary>
    public struct PipeInformation
    {
        #region Public Instance Properties

        /// <summary>
        /// Gets the direction of data transfer for this USB pipe.
        /// </summary>
        public IO.Usb.PipeDirection Direction => (EndpointAddress & Usb100.USB_ENDPOINT_DIRECTION_MASK) != 0 ? PipeDirection.In : PipeDirection.Out;

        /// <summary>
        /// Gets the endpoint number of a pipe (ignoring DATA in/out bit).
        /// </summary>
        /// <remarks>An endpoint number is a unique number assigned to each endpoint by the host.</remarks>
        public int Endpoint => EndpointAddress & 0x7f;

        #endregion

        #region Public Instance Fields

        /// <summary>The endpoint number and DATA in/out bit.</summary>
        /// <remarks>An endpoint number is a unique number assigned to each endpoint by the host.</remarks>
        public byte EndpointAddress;
        /// <summary>Transfer type of a pipe.</summary>
        public IO.Usb.PipeTransferTypes TransferType;
        /// <summary>Maximum data packet size.</summary>
        public ushort MaxPacketSize;
        /// <summary>Polling interval.</summary>
        public byte Interval;
        /// <summary>Contains current status bits for a pipe.</summary>
        public IO.Usb.PipeStatus Status;
        /// <summary>Maximum number of bursts allowed.</summary>
        /// <remarks>The value of this field is zero based.</remarks>
        public byte SSMaxBurst;

        #endregion
    }
}
