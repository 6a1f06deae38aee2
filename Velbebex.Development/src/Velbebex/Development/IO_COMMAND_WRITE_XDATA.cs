/*
 * Encodes a one-byte masked write to a 16-bit address as a fixed six-byte command packet; the
 * constructor captures every value in readonly fields, so ToArray yields the same bytes on each
 * call and the inherited Length reports 6.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_XDATA : IO_COMMAND
    {
        private readonly UInt16 address;
        private readonly byte data;
        private readonly byte dataMask;

        public override int ResponseLength => 0;

        public IO_COMMAND_WRITE_XDATA(UInt16 address, byte data, byte dataMask)
        {
            this.address = address;
            this.data = data;
            this.dataMask = dataMask;
        }

        /// <summary>
        /// Packet layout: opcode, payload length 4, address low/high, value, mask; no reply bytes.
        /// </summary>
        public override byte[] ToArray()
        {
            var retValue = new byte[6];
            retValue[0] = (byte)COMMAND.WRITE_XDATA;
            retValue[1] = 4;    // Length of payload: 4 bytes
            // The address goes low byte first, so 0x1234 is sent as 0x34 then 0x12.
            retValue[2] = (byte)(address & 0xFF);
            retValue[3] = (byte)((address >> 8) & 0xFF);

            retValue[4] = data;
            retValue[5] = dataMask;

            return retValue;
        }

        public override string ToString()
        {
            return $"IO_COMMAND_WRITE_XDATA";
        }
    }
}
