using System.IO.I2C;
using System.IO.Pin;
using static OBDAVIA.Tests.I2CTests;

namespace OBDAVIA.Tests;

public class PinTests
{
	[Fact]
	public void Template_link_follows_its_expander_pin_through_changes_and_device_loss()
	{
		var adapter = new Adapter(0x20);
		var bus = new Bus(adapter, true);
		bus.DeviceTypes[0x20] = new DeviceDescriptor(typeof(Expander));
		var link = new IoExpanderPinTemplate(bus, 0x20, 1);
		bus.Initialize();
		var pin = ((Expander)bus.Devices[0x20]).Pins[1];
		Assert.Same(pin, link.Target);
		link.Direction = PinDirection.Output;
		pin.State = PinState.High;
		Assert.Equal(new byte[] { 2, 2 }, adapter.Registers[0x20][..2]);
		Assert.Equal((pin, PinDirection.Output, PinState.High), (link.Target, link.CachedDirection, link.CachedState));

		adapter.Present.Remove(0x20);
		bus.Scan();
		Assert.True(link.IsOrphaned);
		Assert.Equal("The pin link has no target pin.", Assert.Throws<OrphanedLinkException>(() => link.State = PinState.Low).Message);

		adapter.Present.Add(0x20);
		bus.Scan();
		bus.Update();
		Assert.Same(((Expander)bus.Devices[0x20]).Pins[1], link.Target);
		Assert.Equal((PinDirection.Output, PinState.High), (link.CachedDirection, link.CachedState));
	}
}
