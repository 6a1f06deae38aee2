namespace System.IO.I2C
{
	/// <summary>
	/// The size given to the constructor is reported by Memory.Size.
	/// </summary>
	public class Eeprom : Memory
	{
		private readonly int size;

		public Eeprom(byte address)
			: base(address)
		{
		}
		public Eeprom(byte address, int size)
			: base(address, size)
		{
			this.size = size;
		}
	}
}
