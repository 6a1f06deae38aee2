/*
 * Turns a read of FPGA registers into a fixed six-byte packet. The packet holds the opcode, a
 * payload count, then the address and the length, each written low byte first.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_READ_FPGA_REGISTER : IO_COMMAND
    {
        private readonly ushort address;
        private readonly ushort length;
        /// <summary>
        /// This is the length divided by four and rounded up, so a length of 10 gives 3 and a
        /// length of 0 gives 0.
        /// </summary>
        public override int ResponseLength { get { return (int)Math.Ceiling(this.length / 4D); } }
        
        public IO_COMMAND_READ_FPGA_REGISTER(ushort address, ushort length)
        {
            this.address = address;
            this.length = length;
        }
        
        public override byte[] ToArray()
        {
            byte[] result = new byte[6];
            result[0] = COMMAND_READ_FPGA_REGISTER;
            // Four payload bytes follow: two for the address and two for the length.
            result[1] = 4;
            result[2] = (byte)(this.address & 0xFF);
            result[3] = (byte)(this.address >> 8 & 0xFF);
            result[4] = (byte)(this.length & 0xFF);
            result[5] = (byte)(this.length >> 8 & 0xFF);
            return result;
        }
		
		public override string ToString()
		{
			return "READ_FPGA_REGISTER["+this.address.ToHexString()+ "]--" + this.length.ToString();
		}
    }
}
