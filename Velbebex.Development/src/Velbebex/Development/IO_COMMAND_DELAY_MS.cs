/*
 * Builds a five-byte delay frame holding a 16-bit millisecond count and a flag asking for one
 * response byte, which ResponseLength reports when the flag is set.
 */
using System;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_DELAY_MS : IO_COMMAND
    {
        readonly UInt16 DelayTime;
        readonly Boolean WithResponse;
        public override int ResponseLength => (WithResponse ? (1) : (0));

        /// <summary>
        /// The cast wraps out-of-range ints, so 70000 becomes 4464 and -1 becomes 65535.
        /// </summary>
        public IO_COMMAND_DELAY_MS(int DelayTime, Boolean withResponse) : this((UInt16)DelayTime, withResponse)
        { }

        public IO_COMMAND_DELAY_MS(UInt16 DelayTime, Boolean withResponse)
        {
            this.DelayTime = DelayTime;
            WithResponse = withResponse;
        }

        public override byte[] ToArray()
        {
            var data = new byte[5];
            data[0] = 0x11;
            data[1] = 0x03;
            // Little-endian, so 1000 (0x03E8) packs as 0xE8 then 0x03.
            data[2] = (byte)(DelayTime & 0xFF);
            data[3] = (byte)(DelayTime >> 0x08);
            data[4] = (WithResponse ? (byte)(0x01) : (byte)(0x00));

            return data;
        }

        public override string ToString()
        {
            return String.Concat("IO_COMMAND_DELAY_MS <DelayTime: ", DelayTime.ToString(), ", NoResponse: ", WithResponse.ToString(), ">");
        }
    }
}
