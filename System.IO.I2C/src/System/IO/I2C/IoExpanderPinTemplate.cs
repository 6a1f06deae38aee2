/*
 * Links to one pin of an expander at a fixed bus address, following that address as devices are
 * added to and removed from the bus's collection.
 */
namespace System.IO.I2C
{
	using Diagnostics;
	using Pin;

	public class IoExpanderPinTemplate : PinLink
	{
		private readonly Bus bus;
		private readonly byte address;
		private readonly int pinIndex;
		public IoExpanderPinTemplate(Bus bus, byte address, int pinIndex)
		{
			this.bus = bus;
			this.address = address;
			this.pinIndex = pinIndex;

			bus.Devices.DeviceAdded += Devices_DeviceAdded;
			bus.Devices.DeviceRemoved += Devices_DeviceRemoved;
		}

		private void Devices_DeviceAdded(object sender, DeviceEventArgs e)
		{
			// Devices at other addresses are ignored; a non-expander at this address is traced as
			// an error and leaves Target unchanged.
			if (e.Device.Address != address) return;
			var expander = e.Device as IOExpander;
			if (expander == null)
			{
				Trace.TraceError("{0} with address 0x{1:x} given by {2} is not an IO Expander.",
					GetType().Name, address, e.Device.GetType().Name);
				return;
			}
			Target = expander.Pins[pinIndex];
		}
		private void Devices_DeviceRemoved(object sender, DeviceEventArgs e)
		{
			if (e.Device.Address == address) Target = null;
		}
	}
}
