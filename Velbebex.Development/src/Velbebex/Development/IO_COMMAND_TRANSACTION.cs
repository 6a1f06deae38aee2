using System;

namespace Velbebex.Development
{
    /// <summary>
    /// One executed command together with its share of the reply bytes.
    /// </summary>
    public class IO_COMMAND_TRANSACTION
    {
        public IO_COMMAND Command { get; }

        public byte[] Response { get; }

        /// <summary>Takes count reply bytes of the buffer from offset on.</summary>
        public IO_COMMAND_TRANSACTION(IO_COMMAND command, byte[] buffer, int offset, int count)
        {
            Command = command;
            Response = new byte[count];
            Array.Copy(buffer, offset, Response, 0, count);
        }
    }
}
