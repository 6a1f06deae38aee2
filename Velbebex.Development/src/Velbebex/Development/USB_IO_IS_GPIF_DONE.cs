/*
 * Builds a two-byte frame with opcode 0x23 and a zero second byte, and expects one response byte.
 */
namespace Velbebex.Development
{
    public class USB_IO_IS_GPIF_DONE : IO_COMMAND
    {
        public override int ResponseLength => 1;

        public override byte[] ToArray()
        {
            var data = new byte[2];
            data[0] = 0x23;            
            return data;
        }
    }
}
