/*
 * Packs a caller's payload into a frame of opcode 0x77, a one-byte length and the payload, and
 * expects a reply exactly as long as the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Development
{
    public class CHENGDU_READ_WRITE_ADC_SPI : IO_COMMAND
    {
        protected Byte[] data;
        public override int ResponseLength => data.Length;

        public CHENGDU_READ_WRITE_ADC_SPI(params byte[] data)
        {
            this.data = data;
        }

        public override byte[] ToArray()
        {
            List<byte> commandBuff = new List<byte>();
            commandBuff.Add(0x77);
            // The length is cast to byte, so a 300-byte payload sends 44 here while all 300 bytes
            // still follow.
            commandBuff.Add((byte)data.Length);
            commandBuff.AddRange(data);

            return commandBuff.ToArray();
        }

        public override String ToString()
        {
            return String.Concat("CHENGDU_READ_WRITE_ADC_SPI ");
        }
    }
}
