using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velbebex.Development
{
    /// <summary>
    /// A fixed-size command packet: one type byte, then commands in order, zero padded up to the
    /// packet size.
    /// </summary>
    public class IO_COMMAND_PACKET : IList<IO_COMMAND>
    {
        #region Class methods

        const int header_length = 1;
        const int reserved_length = 1;
        const byte packet_type = 2;

        /// <summary>
        /// Shared by every later packet built without an explicit size; changing DefaultSize does
        /// not resize existing packets.
        /// </summary>
        static int default_size = 55;

        readonly int size = default_size;
        readonly List<IO_COMMAND> Commands = new List<IO_COMMAND>();

        /// <summary>Creates an empty packet of the default size.</summary>
        public IO_COMMAND_PACKET() : this(default_size)
        {
        }

        /// <summary>Creates an empty packet of the passed size.</summary>
        /// <param name="packetSize">Size of the packet in bytes.</param>
        public IO_COMMAND_PACKET(int packetSize)
        {
            size = packetSize;
        }

        /// <summary>Creates a packet of the default size holding the passed commands.</summary>
        /// <param name="commands">Commands to hold.</param>
        public IO_COMMAND_PACKET(params IO_COMMAND[] commands) : this(default_size, commands)
        {
        }

        /// <summary>Creates a packet of the passed size holding the passed commands.</summary>
        /// <param name="packetSize">Size of the packet in bytes.</param>
        /// <param name="commands">Commands to hold.</param>
        public IO_COMMAND_PACKET(int packetSize, params IO_COMMAND[] commands) : this(packetSize)
        {
            Commands.AddRange(commands);
        }

        /// <summary>Creates a packet of the default size holding the passed commands.</summary>
        /// <param name="commands">Commands to hold.</param>
        public IO_COMMAND_PACKET(IEnumerable<IO_COMMAND> commands) : this(default_size, commands)
        {
        }

        /// <summary>Creates a packet of the passed size holding the passed commands.</summary>
        /// <param name="packetSize">Size of the packet in bytes.</param>
        /// <param name="commands">Commands to hold.</param>
        public IO_COMMAND_PACKET(int packetSize, IEnumerable<IO_COMMAND> commands) : this(packetSize)
        {
            Commands.AddRange(commands);
        }

        /// <summary>Gets or sets the size used for new packets.</summary>
        public static int DefaultSize
        {
            get { return default_size; }
            set { default_size = value; }
        }

        /// <summary>Gets the length of the packet header.</summary>
        public static int HeaderLength
        {
            get { return header_length; }
        }

        /// <summary>Gets the space available for commands in a packet of the default size.</summary>
        public static int MaxSpace
        {
            // Counts only the header byte and not the reserved byte, so it is one more than the
            // command space of an empty default packet.
            get { return default_size - header_length; }
        }

        /// <summary>Gets or sets the command at the passed index.</summary>
        /// <param name="index"></param>
        public IO_COMMAND this[int index]
        {
            get { return Commands[index]; }
            set { Commands[index] = value; }
        }

        /// <summary>Gets the number of bytes the commands of this packet take.</summary>
        public int Length
        {
            get
            {
                // Length starts at 2 (header plus reserved byte), so an empty packet reports
                // Length 2 and, at the default 55, Space 53.
                int length = header_length + reserved_length;
                foreach (IO_COMMAND command in Commands)
                {
                    length += command.Length;
                }
                return length;
            }
        }

        /// <summary>Gets the size of this packet.</summary>
        public int Size
        {
            get { return size; }
        }

        /// <summary>Gets the space left in this packet.</summary>
        public int Space
        {
            get { return size - Length; }
        }

        /// <summary>Gets the number of bytes the responses to the commands of this packet take.</summary>
        public int ResponseLength
        {
            get
            {
                int length = 0;
                foreach (IO_COMMAND command in Commands)
                {
                    length += command.ResponseLength;
                }
                return length;
            }
        }

        /// <summary>Builds the bytes of this packet.</summary>
        /// <returns>The packet bytes.</returns>
        public byte[] ToArray()
        {
            byte[] buffer = new byte[size];
            buffer[0] = packet_type;
            int offset = header_length;

            // The header is 1 byte, so with size 55 this is 55 - 1 % 55 = 54 bytes free for
            // commands.
            int remaining = size - offset % size;
            for (int i = 0; i < Commands.Count; i++)
            {
                // Checked before copying, so a command that would overrun the buffer throws
                // instead of being cut short.
                if (Commands[i].Length > remaining)
                {
                    throw new Exception(StringResources.GetString(11640));
                }

                byte[] bytes = Commands[i].ToArray();
                Array.Copy(bytes, 0, buffer, offset, bytes.Length);
                offset += bytes.Length;

                // The modulo makes remaining wrap back to size exactly when offset reaches size,
                // e.g. offset 55 of 55 gives 55.
                remaining = size - offset % size;
                // A packet filled to the last byte is returned at once; a further command has no
                // room and throws.
                if (remaining == size)
                {
                    if (i < Commands.Count - 1)
                    {
                        throw new Exception(StringResources.GetString(11640));
                    }
                    return buffer;
                }
            }

            if (remaining == size)
            {
                return buffer;
            }

            // The buffer is new and already zeroed, so this loop only restates the zero padding
            // after the last command.
            while (offset < buffer.Length)
            {
                buffer[offset] = 0;
                offset++;
            }

            return buffer;
        }

        /// <summary>Checks that the passed command and its response fit into this packet.</summary>
        /// <param name="item">Command to check.</param>
        /// <exception cref="Exception"></exception>
        public void CheckSpaceWhenAddingCommand(IO_COMMAND item)
        {
            // Each command is checked against the whole packet size on its own and then together
            // with the commands already held.
            if (item.Length > size)
            {
                throw new Exception(StringResources.GetString(11976));
            }

            // Length already counts the header and reserved bytes, so with size 55 the commands
            // may total at most 53 bytes.
            if (Length + item.Length > size)
            {
                throw new Exception(StringResources.GetString(12012));
            }

            // Replies are bounded by the same packet size, with no header allowance.
            if (item.ResponseLength > size)
            {
                throw new Exception(StringResources.GetString(11784));
            }

            // The combined reply of all commands must also fit into one packet.
            if (ResponseLength + item.ResponseLength > size)
            {
                throw new Exception(StringResources.GetString(11813));
            }
        }

        #endregion

        #region IList<IO_COMMAND> Members

        /// <summary>Adds an object to the end of the <see cref="IO_COMMAND_PACKET"/>.</summary>
        /// <param name="item">The object to be added to the end of the <see cref="IO_COMMAND_PACKET"/>. 
        /// The value can be {nullref} for reference types.</param>
        /// <exception cref="Exception"></exception>
        public void Add(IO_COMMAND item)
        {
            CheckSpaceWhenAddingCommand(item);
            Commands.Add(item);
        }

        /// <summary>Adds a range(n) items to the end of the the <see cref="IO_COMMAND_PACKET"/>.</summary>
        /// <param name="items">The objects to be added to the end of the <see cref="IO_COMMAND_PACKET"/>. 
        /// The value can be {nullref} for reference types.</param>
        public void AddRange(params IO_COMMAND[] items)
        {
            foreach (IO_COMMAND item in items)
            {
                // Calls the single-item overload, so each command is checked in turn; commands
                // added before a failing one stay in the packet.
                AddRange(item);
            }
        }

        /// <summary>Adds a range(n) items to the end of the the <see cref="IO_COMMAND_PACKET"/>.</summary>
        /// <param name="items">The objects to be added to the end of the <see cref="IO_COMMAND_PACKET"/>. 
        /// The value can be {nullref} for reference types.</param>
        public void AddRange(IEnumerable<IO_COMMAND> items)
        {
            using (IEnumerator<IO_COMMAND> e = items.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    AddRange(e.Current);
                }
            }
        }

        /// <summary>Adds a range(1) object to the end of the <see cref="IO_COMMAND_PACKET"/>.</summary>
        /// <param name="item">The object to be added to the end of the <see cref="IO_COMMAND_PACKET"/>. 
        /// The value can be {nullref} for reference types.</param>
        public void AddRange(IO_COMMAND item)
        {
            // Checked before adding, so a rejected command leaves the packet as it was.
            CheckSpaceWhenAddingCommand(item);
            Commands.Add(item);
        }

        /// <summary>Removes all items from this <see cref="IO_COMMAND_PACKET"/>.</summary>
        public void Clear()
        {
            Commands.Clear();
        }

        /// <summary>Determines whether or not the passed command was found in this packet.</summary>
        /// <param name="item">Command to search for.</param>
        /// <returns>True, if found.</returns>
        public bool Contains(IO_COMMAND item)
        {
            return Commands.Contains(item);
        }

        /// <summary>Copies the items from this <see cref="IO_COMMAND_PACKET"/> to the passed
        /// array starting at the index.</summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex">Starting index within the array.</param>
        public void CopyTo(IO_COMMAND[] array, int arrayIndex)
        {
            Commands.CopyTo(array, arrayIndex);
        }

        /// <summary>Inserts an item into this <see cref="IO_COMMAND_PACKET"/> at the passed index.</summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, IO_COMMAND item)
        {
            // Inserting uses the same space checks as adding; setting through the indexer does not
            // check at all.
            CheckSpaceWhenAddingCommand(item);
            Commands.Insert(index, item);
        }

        /// <summary>Removes a given item from this <see cref="IO_COMMAND_PACKET"/>.</summary>
        /// <param name="item"></param>
        /// <returns>True, if found.</returns>
        public bool Remove(IO_COMMAND item)
        {
            return Commands.Remove(item);
        }

        /// <summary>Removes an item from this <see cref="IO_COMMAND_PACKET"/> at the passed index.</summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            Commands.RemoveAt(index);
        }

        /// <summary>Locates the index of the passed <see cref="IO_COMMAND"/>.</summary>
        /// <param name="item">Command to search for.</param>
        /// <returns>Index, if found.</returns>
        public int IndexOf(IO_COMMAND item)
        {
            return Commands.IndexOf(item);
        }

        /// <summary>Gets an enumerator for this <see cref="IO_COMMAND_PACKET"/>.</summary>
        /// <returns></returns>
        public IEnumerator<IO_COMMAND> GetEnumerator()
        {
            return Commands.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Commands.GetEnumerator();
        }

        #endregion

        #region ICollection<IO_COMMAND>

        /// <summary>Gets a value indicating how many commands are within this <see cref="IO_COMMAND_PACKET"/>.</summary>
        public int Count
        {
            get { return Commands.Count; }
        }

        /// <summary>Gets a value indicating whether read-only attribute is set.</summary>
        public bool IsReadOnly
        {
            get { return false; }
        }
        #endregion

    }
}
