/*
 * Reads bytes from an I2C device in a four-byte frame: the opcode, a payload length of 2, the
 * address and the byte count. The response length equals the count, so a single command reads at
 * most 255 bytes.
 */
namespace Velbebex.Development
{
    public class IO_COMMAND_READ_I2C : IO_COMMAND_I2C
    {
        private readonly byte count;

        public override int ResponseLength => count;

        /// <param name="address">7-bit address of device to read from.</param>
        /// <param name="length">Amount of bytes to read.</param>
        public IO_COMMAND_READ_I2C(byte address, byte length)
        {
            this.deviceAddress = address;
            this.count = length;
        }

        public override byte[] ToArray()
        {
            var retValue = new byte[4];
            retValue[0] = (byte)COMMAND.READ_I2C;
            retValue[1] = 2;  // Length = 2 byte

            retValue[2] = deviceAddress;
            retValue[3] = count;

            return retValue;
        }

        public override string ToString()
        {
            return $"IO_COMMAND_READ_I2C: Address: {deviceAddress.ToString("X2")}";
        }
    }
}
