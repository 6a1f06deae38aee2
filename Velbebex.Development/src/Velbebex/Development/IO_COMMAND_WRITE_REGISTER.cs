/*
 * Writes an FX2LP register in a five-byte frame: the opcode, a payload length of 3, the register
 * id's low byte, the value and the mask. No response bytes are expected.
 */
namespace Velbebex.Development
{
    public class IO_COMMAND_WRITE_REGISTER : IO_COMMAND
    {
        private readonly FX2LP_REGISTERS register;
        private readonly byte data;
        private readonly byte dataMask;

        public FX2LP_REGISTERS Register { get => register; }
        public byte RegisterData { get => data; }
        public byte RegisterDataMask { get => dataMask; }

        public override int ResponseLength => 0;

        public IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS register, byte data, byte dataMask)
        {
            this.register = register;
            this.data = data;
            this.dataMask = dataMask;
        }

        public override byte[] ToArray()
        {
            var retValue = new byte[5];
            retValue[0] = (byte)COMMAND.WRITE_REGISTER;
            retValue[1] = 3;    // Length of payload: 3 bytes
            retValue[2] = (byte)register;

            // The value and the mask are sent as given; nothing here combines them before sending.
            retValue[3] = data;
            retValue[4] = dataMask;

            return retValue;
        }

        public override string ToString()
        {
            // The register id is printed in hex as its full 16-bit value, even though only its low
            // byte is sent.
            return $"IO_COMMAND_WRITE_REGISTER: {register} (0x{((ushort)register).ToString("X")}) = {data.ToString("X")}, Mask: {dataMask.ToString("X")}";
        }
    }
}
