/*
 * Builds a three-byte frame with opcode 0x7C, a count of 1 and a one-byte divider, expecting no
 * response.
 */
using System;
using System.Linq;

namespace Velbebex.Development
{
    public class USB_IO_WRITE_GPIF_FREQ : IO_COMMAND
    {
        readonly Byte divider;
        public override int ResponseLength => 0;

        public USB_IO_WRITE_GPIF_FREQ(byte Divider)
        {
            divider = Divider;
        }

        public override byte[] ToArray()
        {
            var data = new byte[3];
            data[0] = 0x7C;
            data[1] = 0x01;
            // Any byte value is accepted as divider; no range is checked.
            data[2] = divider;
            return data;
        }

        public override string ToString()
        {
            return String.Concat("USB_IO_WRITE_GPIF_FREQ");
        }
    }
}
