/*
 * Writes to an I2C device with a two-byte register address placed ahead of the data, high byte
 * first. The command can split into two commands that cover the same bytes.
 */
using System;

namespace Velbebex.Development
{
	public class IO_COMMAND_WRITE_I2C_WORD_ADDRESSING : IO_COMMAND_WRITE_I2C
	{
        public override bool CanSplit { get { return true; } }
		
		private IO_COMMAND_WRITE_I2C_WORD_ADDRESSING(byte deviceAddress, params byte[] data)
			: base(deviceAddress, data)
		{}
		
		public IO_COMMAND_WRITE_I2C_WORD_ADDRESSING(byte deviceAddress, ushort registerAddress, params byte[] data)
			: base(deviceAddress)
		{
			this.data = new byte[data.Length + 2];
			Array.Copy(data, 0, this.data, 2, data.Length);
			this.data[1] = (byte)registerAddress;
			this.data[0] = (byte)(registerAddress >> 8);
		}		

		public override IO_COMMAND[] Split(int maxLength)
		{
            // The first part keeps maxLength minus HEADER_SIZE bytes, and this count includes both
            // address bytes.
            byte[] first = new byte[maxLength - HEADER_SIZE];
            byte[] second = null;
			ushort secondAddress;
            Array.Copy(this.data, first, first.Length);
            second = new byte[this.data.Length - first.Length + 2];
            // Rebuilds the 16-bit address and moves it forward by the number of data bytes in
            // first. With address 0x01FE and 8 bytes in first (2 address bytes and 6 data bytes),
            // the result is 0x0204.
            secondAddress = (ushort)((first[0] << 8) + first[1] + first.Length - 2);
            second[0] = (byte)(secondAddress >> 8);
            second[1] = (byte)secondAddress;
            Array.Copy(this.data, first.Length, second, 2, second.Length - 2);
			IO_COMMAND[] result = new IO_COMMAND[2];
			result[0] = new IO_COMMAND_WRITE_I2C_WORD_ADDRESSING(deviceAddress, first);
			result[1] = new IO_COMMAND_WRITE_I2C_WORD_ADDRESSING(deviceAddress, second);
			return result;
		}
	}
}
