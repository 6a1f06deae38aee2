/*
 * Builds a three-byte packet that waits on an EEPROM write for one device address: the opcode, a
 * payload count of 1, then the address. No response bytes are expected unless the caller passes a
 * responseLength, because the one-argument constructor sets it to 0.
 */
namespace Velbebex.Development
{
    public class IO_COMMAND_WAIT_FOR_EEPROM_WRITE : IO_COMMAND
    {
        protected byte deviceAddress;
        protected int responseLength;
		public override int ResponseLength { get { return this.responseLength; } }
        
        public IO_COMMAND_WAIT_FOR_EEPROM_WRITE(byte deviceAddress)
            : this(deviceAddress, 0)
        { }
		
		public IO_COMMAND_WAIT_FOR_EEPROM_WRITE(byte deviceAddress, int responseLength)
		{
			this.deviceAddress = deviceAddress;
			this.responseLength = responseLength;
		}
		
		public override byte[] ToArray()
		{
			byte[] result = new byte[3];
			result[0] = COMMAND_WAIT_FOR_EEPROM_WRITE;
			result[1] = 1;
			result[2] = this.deviceAddress;
			return result;
		}
		
		public override string ToString()
		{
			return "WAIT_FOR_EEPROM_WRITE[" + this.deviceAddress.ToHexString() + "]";
		}
    }
}
