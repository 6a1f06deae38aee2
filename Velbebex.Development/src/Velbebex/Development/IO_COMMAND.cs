/*
 * Serves as the base for device commands. Each command serializes itself with ToArray and declares
 * how many response bytes it expects. By default Length is taken from the serialized form, and
 * splitting is unsupported.
 */
using System;

namespace Velbebex.Development
{
    public abstract class IO_COMMAND
    {
        /// <summary>Opcodes that some commands name as constants.</summary>
        protected const byte COMMAND_READ_FPGA_REGISTER = (byte)COMMAND.READ_FPGA_REGISTER;
        protected const byte COMMAND_WRITE_FPGA_REGISTER = (byte)COMMAND.WRITE_FPGA_REGISTER;
        protected const byte COMMAND_READ_WRITE_SPI = (byte)COMMAND.READ_WRITE_SPI;
        protected const byte COMMAND_WRITE_SPI = (byte)COMMAND.WRITE_SPI;
        protected const byte COMMAND_WAIT_FOR_EEPROM_WRITE = (byte)COMMAND.WAIT_FOR_EEPROM_WRITE;

        /// <summary>
        /// This builds a new array on every read unless a subclass overrides it.
        /// </summary>
        public virtual int Length => ToArray().Length;
        public abstract int ResponseLength { get; }

        public virtual bool CanSplit => false;

        public abstract byte[] ToArray();

        /// <summary>
        /// Callers should check CanSplit first, because the base implementation always throws.
        /// </summary>
        public virtual IO_COMMAND[] Split(int maxLength)
        {
            throw new NotSupportedException();
        }
    }
}
