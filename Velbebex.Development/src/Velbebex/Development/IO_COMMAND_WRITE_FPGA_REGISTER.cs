/*
 * Turns a write of arbitrary data to an FPGA address into a packet: the opcode, a count byte, the
 * address low byte then high byte, then the data. No response bytes are expected.
 */
using System.Collections.Generic;

namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_FPGA_REGISTER : IO_COMMAND
    {
        private readonly ushort address;
        private readonly byte[] data;

        public override int ResponseLength { get { return 0; } }

        public IO_COMMAND_WRITE_FPGA_REGISTER(ushort address, byte[] data)
        {
            this.address = address;
            this.data = data;
        }

        public override byte[] ToArray()
        {
            List<byte> buf = new List<byte>();
            buf.Add(COMMAND_WRITE_FPGA_REGISTER);
            // The count covers the two address bytes plus the data, so three data bytes give a
            // count of 5.
            buf.Add((byte)(this.data.Length + 2));
            buf.Add((byte)(this.address & 0xFF));
            buf.Add((byte)(this.address >> 8 & 0xFF));
            buf.AddRange(this.data);
            return buf.ToArray();
        }

        public override string ToString()
        {
            return "WRITE_FPGA_REGISTER[" + this.address.ToHexString() + "]";
        }
    }
}
