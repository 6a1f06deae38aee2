/*
 * Writes over SPI with a register map byte and a register address byte placed ahead of the data.
 * The command can split into two commands that cover the same bytes.
 */
using System;

namespace Velbebex.Development
{
	public class IO_COMMAND_WRITE_SPI_TWO_BYTE_ADDRESSING : IO_COMMAND_WRITE_SPI
	{
        public override bool CanSplit { get { return true; } }
		
		private IO_COMMAND_WRITE_SPI_TWO_BYTE_ADDRESSING(params byte[] data)
			: base(data)
		{}
		
		public IO_COMMAND_WRITE_SPI_TWO_BYTE_ADDRESSING(byte registerMap, byte registerAddress, params byte[] data)
			: base()
		{
			this.data = new byte[data.Length + 2];
			Array.Copy(data, 0, this.data, 2, data.Length);
			this.data[1] = registerAddress;
			this.data[0] = registerMap;
		}
		
		public override IO_COMMAND[] Split(int maxLength)
		{
			byte[] first = new byte[maxLength - HEADER_SIZE];
			byte[] second = null;
            Array.Copy(this.data, first, first.Length);
            second = new byte[this.data.Length - first.Length + 2];
            // The register map byte carries over unchanged, and only the register address moves
            // forward.
            second[0] = first[0];
            // Skips the data bytes in first. With address 0x08 and 5 bytes in first (2 header
            // bytes and 3 data bytes), the result is 0x0B.
            second[1] = (byte)(first[1] + first.Length - 2);
            Array.Copy(this.data, first.Length, second, 2, second.Length - 2);
			IO_COMMAND[] result = new IO_COMMAND[2];
			result[0] = new IO_COMMAND_WRITE_SPI_TWO_BYTE_ADDRESSING(first);
			result[1] = new IO_COMMAND_WRITE_SPI_TWO_BYTE_ADDRESSING(second);
			return result;
		}
	}
}
