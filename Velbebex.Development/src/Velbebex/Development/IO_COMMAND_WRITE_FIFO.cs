/*
 * Builds an eight-byte FIFO write frame with opcode 0x74, a 32-bit transaction counter, a waveform
 * index from 0 to 5 and a flags byte. The ReturnStatus flag alone decides whether one status byte
 * is expected, and the flags are exposed for callers to inspect.
 */
using System;
using System.Linq;

namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_FIFO : IO_COMMAND
    {
        readonly uint TransactionCounter;
        readonly byte Waveform;
        readonly IO_COMMAND_FIFO_FLAGS flags;

        public override int ResponseLength => (((flags & IO_COMMAND_FIFO_FLAGS.ReturnStatus) != 0) ? 1 : 0);

        public IO_COMMAND_FIFO_FLAGS Flags => flags;

        public IO_COMMAND_WRITE_FIFO(UInt32 transactionCounter, Byte waveform, IO_COMMAND_FIFO_FLAGS flags)
        {
            TransactionCounter = transactionCounter;
            // Values 0 to 5 are kept; 6 or more throws before Waveform and flags are stored.
            if (waveform > 0x05)
            {
                throw new ArgumentOutOfRangeException("waveform", "Waveform MUST not be greater than 7");
            }
            Waveform = waveform;
            this.flags = flags;
        }

        public override byte[] ToArray()
        {
            var data = new byte[8];
            data[0] = 0x74;
            data[1] = 0x06;
            // Little-endian, low byte first: a counter of 0x00000100 packs as 0x00, 0x01, 0x00,
            // 0x00.
            data[2] = (byte)(TransactionCounter & 0xFF);
            data[3] = (byte)((TransactionCounter >> 0x08) & 0xFF);
            data[4] = (byte)((TransactionCounter >> 0x10) & 0xFF);
            data[5] = (byte)((TransactionCounter >> 0x18) & 0xFF);

            data[6] = Waveform;

            // Only the low eight bits of the flags value are sent.
            data[7] = (byte)flags;
            return data;
        }

        public override string ToString()
        {
            return String.Concat("WRITE_FIFO <TRANSCTN: ", TransactionCounter.ToString("X8"), ", WAVEFORM: ",
                Waveform.ToString("X2"), ", FLAGS: ", ((int)flags).ToString(), ">");
        }
    }
}
