/*
 * Event data carrying the device that was added or removed.
 */
namespace System.IO.I2C
{
	public class DeviceEventArgs : EventArgs
	{
		private readonly Device device;

		public Device Device => device;

		public DeviceEventArgs(Device device)
		{
			this.device = device;
		}
	}
}
