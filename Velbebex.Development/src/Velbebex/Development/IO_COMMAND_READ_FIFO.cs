/*
 * Builds an eight-byte FIFO read frame with opcode 0x07 carrying a 32-bit transaction counter, a
 * waveform index from 0 to 3 and a flags byte. Whether one status byte comes back depends only on
 * the ReturnStatus flag.
 */
using System;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_READ_FIFO : IO_COMMAND
    {
        readonly uint TransactionCounter;
        readonly byte Waveform;
        readonly IO_COMMAND_FIFO_FLAGS Flags;

        public override int ResponseLength => (((Flags & IO_COMMAND_FIFO_FLAGS.ReturnStatus) != 0) ? 1 : 0);

        public IO_COMMAND_READ_FIFO(UInt32 transactionCounter, Byte waveform, IO_COMMAND_FIFO_FLAGS flags)
        {
            TransactionCounter = transactionCounter;
            // Values 0 to 3 are kept; 4 or more throws before Waveform and Flags are stored.
            if (waveform > 0x03)
            {
                throw new ArgumentOutOfRangeException("waveform", "Waveform MUST not be greater than 4");
            }
            Waveform = waveform;
            Flags = flags;
        }

        public override byte[] ToArray()
        {
            var data = new byte[8];
            data[0] = 0x07;
            data[1] = 0x06;
            // Little-endian, low byte first: 0x12345678 packs as 0x78, 0x56, 0x34, 0x12.
            data[2] = (byte)(TransactionCounter & 0xFF);
            data[3] = (byte)((TransactionCounter >> 0x08) & 0xFF);
            data[4] = (byte)((TransactionCounter >> 0x10) & 0xFF);
            data[5] = (byte)((TransactionCounter >> 0x18) & 0xFF);

            data[6] = Waveform;

            // Only the low eight bits of the flags value are sent.
            data[7] = (byte)Flags;
            return data;
        }

        public override string ToString()
        {
            return String.Concat("READ_FIFO <TRANSCTN: ", TransactionCounter.ToString("X8"), ", WAVEFORM: ",
                Waveform.ToString("X2"), ", FLAGS: ", ((int)Flags).ToString(), ">");
        }
    }
}
