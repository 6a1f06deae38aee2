/*
 * Sends a single command byte to an FPGA address using the register-write opcode. The packet has
 * the same layout as a one-byte register write: the opcode, a count of 3, the address low byte
 * then high byte, then the command. No response bytes are expected.
 */
using System.Collections.Generic;

namespace Velbebex.Development
{
	public class IO_COMMAND_WRITE_FPGA_COMMAND : IO_COMMAND
	{
        private readonly ushort address;
        private readonly byte command;
		public override int ResponseLength { get { return 0; } }
		
		public IO_COMMAND_WRITE_FPGA_COMMAND(ushort address, byte command)
		{
			this.address = address;
			this.command = command;
		}

		public override byte[] ToArray()
		{
			List<byte> buf = new List<byte>();
			buf.Add(COMMAND_WRITE_FPGA_REGISTER);
			// The length byte counts the three payload bytes: the address and the command.
			buf.Add(3);
			buf.Add((byte)(this.address & 0xFF));
			buf.Add((byte)(this.address >> 8 & 0xFF));
			buf.Add(this.command);
			return buf.ToArray();
		}
		
		public override string ToString()
		{
			return "WRITE_COMMAND[" + this.address.ToHexString() + "]";
		}
	}
}
