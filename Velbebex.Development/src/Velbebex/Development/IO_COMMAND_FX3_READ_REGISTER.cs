/*
 * Reads a 32-bit FX3 register. The frame is six bytes: the opcode, a payload length of 4, and the
 * register id laid out by BitConverter, which follows host byte order. For example, on a
 * little-endian host id 0x12345678 is sent as 78 56 34 12. Four response bytes are expected.
 */
using System;

namespace Velbebex.Development
{
    public class IO_COMMAND_FX3_READ_REGISTER : IO_COMMAND
    {
        private readonly FX3_REGISTERS register;

        public override int ResponseLength => 4;

        public FX3_REGISTERS Register { get => register; }

        public IO_COMMAND_FX3_READ_REGISTER(FX3_REGISTERS register)
        {
            this.register = register;
        }

        public override byte[] ToArray()
        {
            byte[] arrRegister = BitConverter.GetBytes((uint)register);
            var retValue = new byte[2 + 4];
            retValue[0] = (byte)COMMAND.READ_REGISTER;
            retValue[1] = 4;  // Length = 4 bytes

            retValue[2] = arrRegister[0];
            retValue[3] = arrRegister[1];
            retValue[4] = arrRegister[2];
            retValue[5] = arrRegister[3];

            return retValue;
        }

        public override string ToString()
        {
            return $"IO_COMMAND_FX3_READ_REGISTER: {register}";
        }
    }
}
