using System.IO.I2C;
using System.IO.Pin;

namespace OBDAVIA.Tests;

public class I2CTests
{
	[Fact]
	public void Scan_creates_declared_devices_and_drops_silent_ones()
	{
		var adapter = new Adapter(0x50, 0x51);
		var bus = new Bus(adapter, true);
		bus.DeviceTypes[0x50] = new DeviceDescriptor("eeprom", typeof(Eeprom), 256);
		var added = new List<Device>();
		var removed = new List<Device>();
		bus.Devices.DeviceAdded += (s, e) => added.Add(e.Device);
		bus.Devices.DeviceRemoved += (s, e) => removed.Add(e.Device);
		bus.Initialize();
		Assert.Equal(256, Assert.IsType<Eeprom>(bus.Devices[0x50]).Size);
		Assert.IsType<Device>(bus.Devices[0x51]);
		Assert.Equal(2, added.Count);
		adapter.Present.Remove(0x51);
		bus.Scan();
		Assert.Equal(added[1], Assert.Single(removed));
		Assert.Null(bus.Devices[0x51]);
	}

	[Fact]
	public void Read_and_write_reach_the_adapter_and_a_nack_rescans()
	{
		var adapter = new Adapter(0x50);
		var bus = new Bus(adapter, true);
		bus.Initialize();
		var device = bus.Devices[0x50];
		Assert.True(device.Write(3, 0xAB));
		Assert.Equal(0xAB, adapter.Registers[0x50][3]);
		Assert.True(device.Write(3) && device.Read(1, out var data) && data[0] == 0xAB);
		adapter.Present.Remove(0x50);
		Assert.False(device.Read(1));
		Assert.Null(bus.Devices[0x50]);
	}

	[Fact]
	public void Transactions_reach_the_bus_and_the_device()
	{
		var bus = new Bus(new Adapter(0x50), true);
		bus.DeviceTypes[0x50] = new DeviceDescriptor(typeof(Recorder));
		var seen = new List<TransactionEventArgs>();
		bus.I2CTransaction += (s, e) => seen.Add(e);
		bus.Initialize();
		var device = (Recorder)bus.Devices[0x50];
		device.Write(1, 2);
		device.Read(2);
		Assert.Equal(new[] { Directions.Write, Directions.Read }, seen.Select(t => t.Direction));
		Assert.Equal(seen, device.Seen);
	}

	[Fact]
	public void Expander_pin_changes_reach_the_adapter_and_raise_events()
	{
		var adapter = new Adapter(0x20);
		var bus = new Bus(adapter, true);
		bus.DeviceTypes[0x20] = new DeviceDescriptor(typeof(Expander));
		bus.Initialize();
		var pin = ((Expander)bus.Devices[0x20]).Pins[2];
		var events = new List<string>();
		pin.DirectionChanged += (s, e) => events.Add("direction");
		pin.StateChanged += (s, e) => events.Add("state");
		pin.Direction = PinDirection.Output;
		pin.State = PinState.High;
		Assert.Equal(new byte[] { 4, 4 }, adapter.Registers[0x20][..2]);
		adapter.Registers[0x20][1] = 0;
		bus.Update();
		Assert.Equal(PinState.Low, pin.State);
		Assert.Equal(new[] { "direction", "state", "state" }, events);
	}

	[Fact]
	public void Dac_channels_raise_item_events()
	{
		var channels = new DacChannelCollection(2, 100);
		var log = new List<string>();
		channels.ItemRemoved += (s, e) => log.Add($"-{e.Index}:{e.Item}");
		channels.ItemAdded += (s, e) => log.Add($"+{e.Index}:{e.Item}");
		channels[1] = 5;
		Assert.Equal(new[] { "-1:100", "+1:5" }, log);
	}

	[Fact]
	public void Bus_survives_a_failed_update_and_a_changed_device_type()
	{
		var adapter = new Adapter(0x20, 0x50);
		var bus = new Bus(adapter, true);
		bus.DeviceTypes[0x20] = new DeviceDescriptor(typeof(Expander));
		bus.Initialize();
		var removed = new List<Device>();
		bus.Devices.DeviceRemoved += (s, e) => removed.Add(e.Device);
		adapter.Present.Remove(0x20);
		bus.Update();
		bus.DeviceTypes[0x50] = new DeviceDescriptor(typeof(Recorder));
		bus.Scan();
		Assert.Null(bus.Devices[0x20]);
		Assert.IsType<Recorder>(bus.Devices[0x50]);
		Assert.Equal(2, removed.Count);
	}

	/// <summary>The I2C adapter a caller hands in: answering addresses and a register map per address (first written byte selects the register).</summary>
	public class Adapter : IBusAccess
	{
		public readonly HashSet<byte> Present = new();
		public readonly Dictionary<byte, byte[]> Registers = new();
		private readonly Dictionary<byte, byte> pointer = new();

		public Adapter(params byte[] present) => Present.UnionWith(present);

		public BusSpeed Speed { get; set; }
		public event EventHandler<TransactionEventArgs> I2CTransaction;
		public byte[] Scan() => Present.Order().ToArray();
		public byte[] Scan(params byte[] addressMasks) => addressMasks.Where(Present.Contains).ToArray();
		public void Flush() { }

		public bool Write(byte address, byte[] data, int offset, int count)
		{
			if (Present.Contains(address) && count > 0)
			{
				pointer[address] = data[offset];
				Array.Copy(data, offset + 1, Map(address), data[offset], count - 1);
			}
			return Transfer(address, Directions.Write, data, offset, count);
		}

		public bool Read(byte address, byte[] data, int offset, int count)
		{
			if (Present.Contains(address)) Array.Copy(Map(address), pointer.GetValueOrDefault(address), data, offset, count);
			return Transfer(address, Directions.Read, data, offset, count);
		}

		private byte[] Map(byte address) => Registers.TryGetValue(address, out var map) ? map : Registers[address] = new byte[256];

		private bool Transfer(byte address, Directions direction, byte[] data, int offset, int count)
		{
			var acknowledged = Present.Contains(address);
			I2CTransaction?.Invoke(this, new TransactionEventArgs { Address = address, Direction = direction, Data = data, Offset = offset, Count = count, Acknowledged = acknowledged });
			return acknowledged;
		}
	}

	/// <summary>A caller's expander driver: register 0 holds direction bits (1 = output), register 1 state bits; Update reads both into the pins.</summary>
	public class Expander(byte address) : IoExpanderBase(address, 8)
	{
		private readonly byte[] registers = new byte[2];

		public override bool Update()
		{
			if (!Write(0) || !Read(registers, 0, 2)) return false;
			foreach (Pin pin in Pins)
			{
				pin.CachedDirection = ReadPinDirection(pin.Index);
				pin.CachedState = ReadPinState(pin.Index);
			}
			return true;
		}

		protected override PinDirection ReadPinDirection(int index) => (PinDirection)(registers[0] >> index & 1);
		protected override PinState ReadPinState(int index) => (PinState)(registers[1] >> index & 1);
		protected override void WritePinDirection(int index, PinDirection direction) => Set(0, index, direction == PinDirection.Output);
		protected override void WritePinState(int index, PinState state) => Set(1, index, state == PinState.High);

		private void Set(byte register, int bit, bool on)
		{
			registers[register] = (byte)(on ? registers[register] | 1 << bit : registers[register] & ~(1 << bit));
			Write(register, registers[register]);
		}
	}

	/// <summary>A caller's device that records the transactions the bus hands it.</summary>
	public class Recorder(byte address) : Device(address)
	{
		public readonly List<TransactionEventArgs> Seen = new();
		protected override void OnTransaction(TransactionEventArgs args) => Seen.Add(args);
	}
}
