/*
 * Builds a fixed two-byte frame, opcode 0x0F with a zero second byte, and expects no response.
 */
namespace Velbebex.Development
{
    public class IO_COMMAND_ABORT_READ_FIFO : IO_COMMAND
    {
        public override int ResponseLength => 0;

        public override byte[] ToArray()
        {
            var data = new byte[2];
            data[0] = 0x0F;
            return data;
        }
    }
}
