/*
 * Serializes to one zero byte with no length field and expects no response bytes.
 */
namespace Velbebex.Development
{
    public class IO_COMMAND_NOP : IO_COMMAND
    {
        public override int ResponseLength => 0;

        public override byte[] ToArray()
        {
            return new byte[1];
        }

        public override string ToString()
        {
            return "IO_COMMAND_NOP";
        }
    }
}
