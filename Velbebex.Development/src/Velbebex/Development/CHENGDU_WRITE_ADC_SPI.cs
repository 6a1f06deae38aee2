/*
 * Packs a caller's payload into a frame of opcode 0x78, a one-byte length and the payload, and
 * expects no response bytes, unlike the 0x77 form whose reply is as long as its payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Development
{
    public class CHENGDU_WRITE_ADC_SPI : IO_COMMAND
    {
        protected const int HEADER_SIZE = 3;
        protected Byte[] data;
        public override int ResponseLength => 0;

        public CHENGDU_WRITE_ADC_SPI(params byte[] data)
        {
            this.data = data;
        }
        /// <summary>
        /// Leaves data null, so ToArray on such an instance would throw at data.Length; only code
        /// inside the class can call it.
        /// </summary>
        private CHENGDU_WRITE_ADC_SPI()
        {
        }

        public override byte[] ToArray()
        {
            List<byte> commandBuff = new List<byte>();
            commandBuff.Add(0x78);
            // Cast to byte, so payloads over 255 bytes send their length modulo 256.
            commandBuff.Add((byte)data.Length);            
            commandBuff.AddRange(data);

            return commandBuff.ToArray();
        }

        public override String ToString()
        {
            return String.Concat("CHENGDU_WRITE_ADC_SPI ");
        }
    }
}
