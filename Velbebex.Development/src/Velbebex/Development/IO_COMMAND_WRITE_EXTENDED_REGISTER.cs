/*
 * Writes a masked byte to an extended register by passing its enum value as the XDATA address to
 * the base write.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_EXTENDED_REGISTER : IO_COMMAND_WRITE_XDATA
    {
        public IO_COMMAND_WRITE_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS register, byte data, byte dataMask) : base((UInt16)register, data, dataMask)
        {
        }
    }
}
