/*
 * Wraps data in an SPI write packet: the opcode, one count byte, then the data, with no response
 * expected. HEADER_SIZE and the protected data field let subclasses build their own payload and
 * split it.
 */
using System.Collections.Generic;

namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_SPI : IO_COMMAND
    {
        protected const int HEADER_SIZE = 3;
        protected byte[] data;
		public override int ResponseLength { get { return 0; } }
		
		public IO_COMMAND_WRITE_SPI(params byte[] data)
		{
			this.data = data;
		}
        
        private IO_COMMAND_WRITE_SPI(){}
		
        public override byte[] ToArray()
        {
            List<byte> buf = new List<byte>();
            buf.Add(COMMAND_WRITE_SPI);
            buf.Add((byte)this.data.Length);
            buf.AddRange(this.data);
            return buf.ToArray();
        }
		
		public override string ToString()
		{
			return "WRITE_SPI";
		}
    }
}
