/*
 * Reads one byte from a 16-bit XDATA address. The frame is the opcode, a payload length of 2, then
 * the address low byte first. For example, 0x1234 is sent as 34 12.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_READ_XDATA : IO_COMMAND
    {
        private readonly UInt16 address;

        public override int ResponseLength => 1;

        public IO_COMMAND_READ_XDATA(UInt16 address)
        {
            this.address = address;
        }

        public override byte[] ToArray()
        {
            var retValue = new byte[4];
            retValue[0] = (byte)COMMAND.READ_XDATA;
            retValue[1] = 2;  // Length = 2 byte
            retValue[2] = (byte)(address & 0xFF);
            retValue[3] = (byte)((address >> 8) & 0xFF);

            return retValue;
        }

        public override string ToString()
        {
            return $"IO_COMMAND_READ_XDATA";
        }
    }
}
