/*
 * Wraps a byte sequence in an SPI read-write packet: the opcode, one count byte, then the data.
 * The expected response is as long as the data sent.
 */
using System.Collections.Generic;

namespace Velbebex.Development
{
	public class IO_COMMAND_READ_WRITE_SPI : IO_COMMAND
	{
		protected byte[] data;
		public override int ResponseLength { get { return this.data.Length; } }
		
		public IO_COMMAND_READ_WRITE_SPI(params byte[] data)
		{
			this.data = data;
		}
		
		public override byte[] ToArray()
		{
			List<byte> buf = new List<byte>();
			buf.Add(COMMAND_READ_WRITE_SPI);
			buf.Add((byte)this.data.Length);
			buf.AddRange(this.data);
			return buf.ToArray();
		}
		
		public override string ToString()
		{
			return "READ_WRITE_SPI";
		}
	}
}
