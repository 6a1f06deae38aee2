/*
 * Sends the same four-byte frame as a plain I2C read but with its own opcode. It expects one byte
 * more than requested, so a length of 8 yields a ResponseLength of 9. The count byte still limits
 * the data part to 255 bytes.
 */
namespace Velbebex.Development
{
    public class IO_COMMAND_READ_I2C_WITH_STATUS : IO_COMMAND_I2C
    {
        private readonly byte count;

        public override int ResponseLength => count + 1;

        /// <param name="address">7-bit address of device to read from.</param>
        /// <param name="length">Amount of bytes to read.</param>
        public IO_COMMAND_READ_I2C_WITH_STATUS(byte address, byte length)
        {
            this.deviceAddress = address;
            this.count = length;
        }

        public override byte[] ToArray()
        {
            var retValue = new byte[4];
            retValue[0] = (byte)COMMAND.READ_I2C_WITH_STATUS;
            retValue[1] = 2;  // Length = 2 byte

            retValue[2] = deviceAddress;
            retValue[3] = count;

            return retValue;
        }

        public override string ToString()
        {
            return $"IO_COMMAND_READ_I2C_WITH_STATUS: Address: {deviceAddress.ToString("X2")}";
        }
    }
}
