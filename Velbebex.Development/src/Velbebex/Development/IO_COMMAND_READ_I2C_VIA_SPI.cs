/*
 * Builds a four-byte frame with opcode 0x75 asking the I2C device at the inherited deviceAddress
 * for count bytes.
 */
using System;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_READ_I2C_VIA_SPI : IO_COMMAND_I2C
    {
        readonly Byte count;
        /// <summary>
        /// Expects one byte more than requested, so a length of 4 waits for 5 bytes and 255 for
        /// 256.
        /// </summary>
        public override int ResponseLength => (count + 1);
            

        public IO_COMMAND_READ_I2C_VIA_SPI(byte address, byte length)
        {
            this.deviceAddress = address;
            count = length;
        }


        public override byte[] ToArray()
        {
            var data = new byte[4];
            data[0] = 0x75;
            data[1] = 0x02;
            data[2] = this.deviceAddress;
            data[3] = count;
            return data;
        }

        public override string ToString()
        {
            return String.Concat("IO_COMMAND_READ_I2C_VIA_SPI <ADDR: ",
                deviceAddress.ToString("X2"), "/0>");
        }
    }
}
