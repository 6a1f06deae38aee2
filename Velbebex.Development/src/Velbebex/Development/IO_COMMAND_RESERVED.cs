/*
 * Marks a command that can never be sent. ToArray throws, and so does the inherited Length, which
 * calls it.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_RESERVED : IO_COMMAND
    {
        public override int ResponseLength => 0;

        public override byte[] ToArray()
        {
            throw new NotSupportedException("This command cannot be used to send commands to device.");
        }

        public override string ToString()
        {
            return "IO_COMMAND_RESERVED";
        }
    }
}
