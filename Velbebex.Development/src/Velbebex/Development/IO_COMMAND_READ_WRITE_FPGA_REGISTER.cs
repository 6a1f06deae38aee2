using System;
using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Development
{
    /// <summary>
    /// Builds the register command; without data it only reads, with data the bytes are appended
    /// after the six-byte header.
    /// </summary>
    public class IO_COMMAND_READ_WRITE_FPGA_REGISTER : IO_COMMAND
    {
        readonly ushort Address;
        readonly ushort length;
        readonly byte[] data = null;

        public override int ResponseLength
        {
            get
            {
                // Rounded up, so a length of 10 gives 3 and any length from 1 to 4 gives 1.
                return (int)Math.Ceiling(length / 4D);
            }
        }

        public IO_COMMAND_READ_WRITE_FPGA_REGISTER(ushort address, ushort length)
        {
            Address = address;
            this.length = length;
        }

        // create a command for set
        public IO_COMMAND_READ_WRITE_FPGA_REGISTER(ushort address, ushort length, byte[] data)
        {
            Address = address;
            // set the length
            this.length = length;
            // set the data
            this.data = data;
        }



        public override byte[] ToArray()
        {
            List<byte> commandBuff = new List<byte>();
            commandBuff.Add(0x09);
            // The second byte is ResponseLength plus 4, so a length of 8 sends 6; above 1004 the
            // cast to byte drops the high bits.
            commandBuff.Add((byte)(ResponseLength + 0x04));
            // Address and length are sent low byte first.
            commandBuff.Add((byte)(Address & 0xFF));
            commandBuff.Add((byte)((Address >> 0x08) & 0xFF));
            commandBuff.Add((byte)(length & 0xFF));
            commandBuff.Add((byte)((length >> 0x08) & 0xFF));
            // The data length is not checked against length; whatever array was passed is sent
            // whole.
            if (data != null)
            {
                commandBuff.AddRange(data);
            }
            return commandBuff.ToArray();
        }

        public override String ToString()
        {
            return String.Concat("WRITE <REG: ", Address.ToString("X4"), " , LEN: ", length.ToString("X4"), ">");


        }
    }
}
