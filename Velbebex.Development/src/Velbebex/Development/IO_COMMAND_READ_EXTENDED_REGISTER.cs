/*
 * Reads one extended register by passing its enum value as the XDATA address.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_READ_EXTENDED_REGISTER : IO_COMMAND_READ_XDATA
    {
        public IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS register) : base((UInt16)register)
        {
        }
    }
}
