using System.Collections.Generic;

namespace Velbebex.Development
{
    /// <summary>
    /// The commands of one batch in order; packed into command packets when they are issued.
    /// </summary>
    public class IO_COMMAND_COLLECTION : List<IO_COMMAND>
    {
        /// <summary>
        /// A packet is split into when at least this many bytes are free: a header, an address and
        /// some data.
        /// </summary>
        const int MinSplitSpace = 8;

        public IO_COMMAND_COLLECTION(params IO_COMMAND[] commands) : base(commands)
        {
        }

        public IO_COMMAND_COLLECTION(IEnumerable<IO_COMMAND> commands) : base(commands)
        {
        }

        /// <summary>Whether the batch already starts with a read of the firmware-ID register.</summary>
        public bool HasFirmwareIdCommand()
        {
            return Count > 0
                && ((this[0] is IO_COMMAND_READ_REGISTER r && r.Register == FX2LP_REGISTERS.REG_FIRMWARE_ID)
                || (this[0] is IO_COMMAND_FX3_READ_REGISTER r3 && r3.Register == FX3_REGISTERS.REG_FIRMWARE_ID));
        }

        /// <summary>The number of reply bytes of the command at the index.</summary>
        public int GetCommandLength(int index)
        {
            return this[index].ResponseLength;
        }

        /// <summary>
        /// Packs the commands in order into packets of the given size. A command that does not fit
        /// the packet being filled goes into a new one; a splittable command is split to fill the
        /// free space and its rest goes on.
        /// </summary>
        public IO_COMMAND_PACKET[] GetIoCommandPackets(int size)
        {
            var packets = new List<IO_COMMAND_PACKET> { new IO_COMMAND_PACKET(size) };
            var commands = new List<IO_COMMAND>(this);
            for (int i = 0; i < commands.Count; i++)
            {
                IO_COMMAND_PACKET packet = packets[packets.Count - 1];
                IO_COMMAND command = commands[i];
                bool fits = packet.Length + command.Length <= size && packet.ResponseLength + command.ResponseLength <= size;
                if (!fits && command.CanSplit && packet.Space >= MinSplitSpace)
                {
                    IO_COMMAND[] parts = command.Split(packet.Space);
                    command = parts[0];
                    commands.Insert(i + 1, parts[1]);
                }
                else if (!fits && packet.Count > 0)
                {
                    packets.Add(new IO_COMMAND_PACKET(size));
                    i--;
                    continue;
                }
                packet.Add(command);
            }
            return packets.ToArray();
        }
    }
}
