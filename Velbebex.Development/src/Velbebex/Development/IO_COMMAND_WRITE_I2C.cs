/*
 * Writes bytes to an I2C device. The frame is the opcode, a length byte counting the address plus
 * data, the address, and then the data. For example, two data bytes give a length of 3 and a
 * five-byte frame. One response byte is expected.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_I2C : IO_COMMAND_I2C
    {
        /// <summary>
        /// This matches the three leading bytes ToArray writes before the data.
        /// </summary>
        protected const int HEADER_SIZE = 3;

        protected byte[] data;

        public override int ResponseLength => 1;

        public byte[] Data { get => data; }

        /// <summary>
        /// The data field stays null here, so a subclass must set it before ToArray runs, or
        /// data.Length throws.
        /// </summary>
        protected IO_COMMAND_WRITE_I2C(byte deviceAddress)
        {
            this.deviceAddress = deviceAddress;
        }

        public IO_COMMAND_WRITE_I2C(byte deviceAddress, params byte[] data)
        {
            this.deviceAddress = deviceAddress;
            this.data = data;
        }

        public override byte[] ToArray()
        {
            var byteList = new List<byte>();
            byteList.Add((byte)COMMAND.WRITE_I2C);
            byteList.Add((byte)(data.Length + 1));
            byteList.Add(deviceAddress);
            byteList.AddRange(data);

            return byteList.ToArray();
        }

        public override string ToString()
        {
            return $"IO_COMMAND_WRITE_I2C: Address: {deviceAddress.ToString("X2")}";
        }
    }
}
