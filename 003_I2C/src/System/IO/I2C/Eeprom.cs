namespace System.IO.I2C
{
	/// <summary>
	/// This size field is separate from Memory.Size, which stays 0 here.
	/// </summary>
	public class Eeprom : Memory
	{
		private readonly int size;

		public Eeprom(byte address)
			: base(address)
		{
		}
		public Eeprom(byte address, int size)
			: base(address)
		{
			this.size = size;
		}
	}
}
