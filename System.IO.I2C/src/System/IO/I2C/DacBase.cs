/*
 * Abstract I2C device base that builds its DAC channel collection from a channel count and default
 * value.
 */
namespace System.IO.I2C
{
	public abstract class DacBase : Device, IDac
	{
		private readonly DacChannelCollection channels;

		public DacBase(byte address, int channelCount, int defaultDacValue)
			: base(address)
		{
			channels = new DacChannelCollection(channelCount, defaultDacValue);
		}

		public DacChannelCollection Channels => channels;
	}
}
