/*
 * Builds an I2C write frame with opcode 0x76, a count byte, the inherited device address and the
 * payload, and expects one response byte.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_I2C_VIA_SPI : IO_COMMAND_I2C
    {
        /// <summary>
        /// Equals the three header bytes written before the payload: opcode, count and address.
        /// </summary>
        protected const int HEADER_SIZE = 3;
        protected Byte[] data;
        public override int ResponseLength => 1;

        public Byte[] Data { get { return data; } }

        /// <summary>
        /// Leaves data null, so a subclass using this constructor must set data before ToArray
        /// reads data.Length.
        /// </summary>
        protected IO_COMMAND_WRITE_I2C_VIA_SPI(byte deviceAddress)
        {
            this.deviceAddress = deviceAddress;
        }

        public IO_COMMAND_WRITE_I2C_VIA_SPI(byte deviceAddress, params byte[] data)
        {
            this.deviceAddress = deviceAddress;
            this.data = data;
        }

        public override byte[] ToArray()
        {
            List<byte> commandBuff = new List<byte>();
            commandBuff.Add(0x76);
            // The count includes the address byte, so two payload bytes give 0x03.
            commandBuff.Add((byte)(data.Length + 1));
            commandBuff.Add(deviceAddress);
            commandBuff.AddRange(data);

            return commandBuff.ToArray();
        }

        public override String ToString()
        {
            return String.Concat("IO_COMMAND_WRITE_I2C_VIA_SPI <ADDR: ",
                deviceAddress.ToString("X2"), "/0>");
        }
    }
}
