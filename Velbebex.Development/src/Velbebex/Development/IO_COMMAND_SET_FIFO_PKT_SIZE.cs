/*
 * Builds the packet-size frame with opcode 0x10 for an endpoint, in a short three-byte form when
 * no block size is given and a five-byte form when one is.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_SET_FIFO_PKT_SIZE : IO_COMMAND
    {
        readonly Byte Endpoint;
        public override int ResponseLength => 0;

        /// <summary>
        /// -1 marks that no block size was given; the range check keeps any given size at 0 or
        /// above, so it never matches this marker.
        /// </summary>
        readonly short blockSize = -1;

        public IO_COMMAND_SET_FIFO_PKT_SIZE(byte endpoint)
        {
            Endpoint = endpoint;
        }

        public IO_COMMAND_SET_FIFO_PKT_SIZE(byte endpoint, short blockSize) : this(endpoint)
        {
            if (blockSize < 0) throw new ArgumentOutOfRangeException("blockSize",
                "Minimum block size is 0");
            if (blockSize > 0x51) throw new ArgumentOutOfRangeException("blockSize",
                "Maximum block size is 81");
            this.blockSize = blockSize;
        }

        public override byte[] ToArray()
        {
            if (blockSize == -1)
            {
                var command = new byte[3];
                command[0] = 0x10;
                command[1] = 0x01;
                command[2] = Endpoint;

                return command;
            }
            else
            {
                // The size goes before the endpoint here, while the short form puts the endpoint
                // at byte 2; since sizes stop at 81, the high byte is always 0.
                var command = new byte[5];
                command[0] = 0x10;
                command[1] = 0x03;
                command[2] = (byte)(blockSize & 0xFF);
                command[3] = (byte)((blockSize >> 0x08) & 0xFF);
                command[4] = Endpoint;

                return command;
            }
        }
    }
}
