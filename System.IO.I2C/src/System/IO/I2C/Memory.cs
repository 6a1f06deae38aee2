/*
 * I2C device with an optional size; the address-only constructor leaves Size at zero.
 */
namespace System.IO.I2C
{
	public class Memory : Device
	{
		private readonly int size;

		public Memory(byte address)
			: base(address)
		{
		}
		public Memory(byte address, int size)
			: this(address)
		{
			this.size = size;
		}

		public int Size => size;
	}
}
