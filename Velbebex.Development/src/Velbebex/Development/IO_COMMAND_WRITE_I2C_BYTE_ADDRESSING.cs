/*
 * Writes to an I2C device, keeping a one-byte register address as the first data byte. The command
 * can split into two commands that together write the same bytes.
 */
using System;

namespace Velbebex.Development
{
	public class IO_COMMAND_WRITE_I2C_BYTE_ADDRESSING : IO_COMMAND_WRITE_I2C
	{
        public override bool CanSplit { get { return true; } }
		
		private IO_COMMAND_WRITE_I2C_BYTE_ADDRESSING(byte deviceAddress, byte[] data)
			: base(deviceAddress, data)
		{}
		
		public IO_COMMAND_WRITE_I2C_BYTE_ADDRESSING(byte deviceAddress, byte registerAddress, params byte[] data)
			: base(deviceAddress)
		{
			this.data = new byte[data.Length + 1];
			Array.Copy(data, 0, this.data, 1, data.Length);
			this.data[0] = registerAddress;
		}		

		public override IO_COMMAND[] Split(int maxLength)
		{
            // The first part takes maxLength minus HEADER_SIZE bytes, and this count includes the
            // register address byte.
            byte[] first = new byte[maxLength - HEADER_SIZE];
            byte[] second = null;
            Array.Copy(this.data, first, first.Length);
            second = new byte[this.data.Length - first.Length + 1];
            // The second part starts where the first stopped. With register 0x10 and first holding
            // 6 bytes (the address plus 5 data bytes), the second part starts at 0x15.
            second[0] = (byte)(first[0] + first.Length - 1);
            Array.Copy(this.data, first.Length, second, 1, second.Length - 1);
            IO_COMMAND[] result = new IO_COMMAND[2];
            result[0] = new IO_COMMAND_WRITE_I2C_BYTE_ADDRESSING(deviceAddress, first);
            result[1] = new IO_COMMAND_WRITE_I2C_BYTE_ADDRESSING(deviceAddress, second);
            return result;
		}
	}
}
