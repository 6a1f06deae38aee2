/*
 * Reads one FX2LP register in a three-byte frame: the opcode, a payload length of 1 and the
 * register id, and expects one response byte.
 */
namespace Velbebex.Development
{
    public class IO_COMMAND_READ_REGISTER : IO_COMMAND
    {
        private readonly FX2LP_REGISTERS register;

        public override int ResponseLength => 1;

        public FX2LP_REGISTERS Register { get => register; }

        public IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS register)
        {
            this.register = register;
        }

        public override byte[] ToArray()
        {
            var retValue = new byte[3];
            retValue[0] = (byte)COMMAND.READ_REGISTER;
            retValue[1] = 1;  // Length = 1 byte
            // The cast keeps only the low 8 bits of the enum value.
            retValue[2] = (byte)register;

            return retValue;
        }

        public override string ToString()
        {
            return $"IO_COMMAND_READ_REGISTER: {register}";
        }
    }
}
