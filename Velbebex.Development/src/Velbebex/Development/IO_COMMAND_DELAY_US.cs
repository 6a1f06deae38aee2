/*
 * Builds a five-byte delay frame laid out like the millisecond one but with opcode 0x14 and a
 * signed 16-bit count, plus a flag asking for one response byte.
 */
using System;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_DELAY_US : IO_COMMAND
    {
        readonly Int16 DelayTime;
        readonly Boolean WithResponse;
        public override int ResponseLength => (WithResponse ? (1) : (0));

        public IO_COMMAND_DELAY_US(Int16 DelayTime, Boolean withResponse)
        {
            this.DelayTime = DelayTime;
            WithResponse = withResponse;
        }

        public override byte[] ToArray()
        {
            var data = new byte[5];
            data[0] = 0x14;
            data[1] = 0x03;
            data[2] = (byte)(DelayTime & 0xFF);
            // The shift is arithmetic on a negative count, but the byte casts keep only the low
            // bits, so -1 packs as 0xFF 0xFF and 500 as 0xF4 0x01.
            data[3] = (byte)(DelayTime >> 0x08);
            data[4] = (WithResponse ? (byte)(0x01) : (byte)(0x00));

            return data;
        }

        public override string ToString()
        {
            return String.Concat("IO_COMMAND_DELAY_US <DelayTime: ", DelayTime.ToString(), ", NoResponse: ", WithResponse.ToString(), ">");
        }
    }
}
