/*
 * Writes over SPI with a one-byte register address as the first data byte. The command can split
 * into two commands that together cover the same bytes.
 */
using System;

namespace Velbebex.Development
{
	public class IO_COMMAND_WRITE_SPI_BYTE_ADDRESSING : IO_COMMAND_WRITE_SPI
	{
        public override bool CanSplit { get { return true; } }
		
		private IO_COMMAND_WRITE_SPI_BYTE_ADDRESSING(params byte[] data)
			: base(data)
		{}
		
		public IO_COMMAND_WRITE_SPI_BYTE_ADDRESSING(byte registerAddress, params byte[] data)
			: base()
		{
			this.data = new byte[data.Length + 1];
			Array.Copy(data, 0, this.data, 1, data.Length);
			this.data[0] = registerAddress;
		}
		
		public override IO_COMMAND[] Split(int maxLength)
		{
            // The first part keeps maxLength minus HEADER_SIZE bytes, and this count includes the
            // address byte.
            byte[] first = new byte[maxLength - HEADER_SIZE];
            byte[] second = null;
            Array.Copy(this.data, first, first.Length);
            second = new byte[this.data.Length - first.Length + 1];
            // The second part's address skips the data bytes already in first. With address 0x20
            // and first holding 4 bytes (1 address byte and 3 data bytes), the result is 0x23.
            second[0] = (byte)(first[0] + first.Length - 1);
            Array.Copy(this.data, first.Length, second, 1, second.Length - 1);
            IO_COMMAND[] result = new IO_COMMAND[2];
            result[0] = new IO_COMMAND_WRITE_SPI_BYTE_ADDRESSING(first);
            result[1] = new IO_COMMAND_WRITE_SPI_BYTE_ADDRESSING(second);
            return result;
		}
	}
}
