using System.IO.I2C;
using System.IO.Pin;
using Mt03aBoard;
using Velbebex.Development;
using Velbebex.Development.Devices;
using ModelStates = DRALAVEX.DeviceModel.DeviceStates;

// Opening a board detaches every Trace listener for a moment (GenericFirmwareDevice.DetectCypressDeviceType):
// the tests run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBDAVIA.Tests;

/// <summary>The real-device path (Quarovel, GenericFirmwareDevice, the USB layer) on the stand-in board.</summary>
public class BoardTests
{
	static Velbebex.Development.Devices.Quarovel Opened(Board board)
	{
		var quarovel = new Velbebex.Development.Devices.Quarovel(board);
		quarovel.Open();
		return quarovel;
	}

	[Fact]
	public void Open_loads_the_firmware_and_checks_its_version_and_dispose_leaves_the_led_red()
	{
		var board = new Board();
		var quarovel = new Velbebex.Development.Devices.Quarovel(board);
		Assert.Equal(ModelStates.Closed, quarovel.State);

		quarovel.Open();

		Assert.True(board.FirmwareRunning);
		Assert.Equal(ModelStates.Open, quarovel.State);
		Assert.Equal(("Quarovel", board.SerialNumber, new Version(1, 0, 2, 0)), (quarovel.DeviceInformation.Name, quarovel.DeviceInformation.SerialNumber, quarovel.DeviceInformation.Version));
		quarovel.SetLed(LedState.Green);
		Assert.Equal(LedState.Green, (LedState)(board.Registers[0x0A] & 6));
		// A steady state set while the LED flashes (here in its off half) stays.
		quarovel.SetLed(LedState.Green, 200);
		Thread.Sleep(50);
		quarovel.SetLed(LedState.Red);
		Thread.Sleep(300);
		Assert.Equal(LedState.Red, (LedState)(board.Registers[0x0A] & 6));
		quarovel.Dispose();
		Assert.Equal((LedState.Red, Velbebex.IO.DeviceStates.Closed), ((LedState)(board.Registers[0x0A] & 6), board.DeviceState));
	}

	[Fact]
	public void Every_relay_setting_switches_its_relays_and_is_reported()
	{
		var board = new Board();
		using var quarovel = Opened(board);
		// The patterns of GPCR (phase U), 0x0B (V) and 0x35 (W).
		var patterns = new Dictionary<RelaySetting, (int, int, int)>
		{
			[RelaySetting.IDLE] = (0, 0, 0), [RelaySetting.CH_AB] = (0x0B, 1, 0), [RelaySetting.CH_BA] = (0x37, 2, 0),
			[RelaySetting.CH_AC] = (0x0B, 0, 0x0D), [RelaySetting.CH_CA] = (0x37, 0, 0x1F), [RelaySetting.CH_BC] = (0, 2, 0x0D),
			[RelaySetting.CH_CB] = (0, 1, 0x1F), [RelaySetting.ReferenceResistor] = (0, 0, 0), [RelaySetting.DisconnectPhaseU] = (0, 2, 0x0D),
			[RelaySetting.DisconnectPhaseV] = (0x0B, 0, 0x0D), [RelaySetting.DisconnectPhaseW] = (0x0B, 1, 0),
		};

		foreach (var (setting, pattern) in patterns)
		{
			quarovel.SetRelays(setting);
			Assert.Equal((setting, pattern), (quarovel.CurrentRelay, (board.Registers[0x0C], board.Registers[0x0B], board.Registers[0x35])));
		}
	}

	[Fact]
	public async Task Adc_readings_run_on_the_board_up_to_the_hidden_constants()
	{
		var board = new Board();
		using var quarovel = Opened(board);
		var frames = new List<byte[]>();
		quarovel.IoCommandTransaction += (_, e) => { if (e.Transaction.Command is CHENGDU_READ_WRITE_ADC_SPI) frames.Add(e.Transaction.Response); };
		quarovel.SetRelays(RelaySetting.CH_AB);

		// The data-ready polls and the sample frame are answered; the sign mask of its words is a
		// hidden constant (Quarovel.AdcFrames.cs MaskSignBits), as is the tolerance scale polling needs
		// first (ScaleToInt).
		Assert.Equal("hidden constant 257", Assert.Throws<NotSupportedException>(() => quarovel.GetAdcReadings(1)).Message);
		Assert.Equal(20, Assert.Single(frames).Length);
		int callbacks = 0;
		Task polling = quarovel.PollAdcReadings(1, 10, (_, _) => callbacks++, 2, 0.2, TimeSpan.FromSeconds(1), CancellationToken.None);
		Assert.Equal("hidden constant 10", (await Assert.ThrowsAsync<NotSupportedException>(() => polling)).Message);
		Assert.Equal(0, callbacks);
	}

	[Fact]
	public void I2c_bus_scans_writes_and_reads_through_the_firmware_device()
	{
		using var quarovel = Opened(new Board());
		Bus bus = quarovel.I2CBus;

		bus.Scan();

		Assert.Equal(0x29, Assert.Single(bus.Devices).Address);
		var page = new byte[8];
		Assert.True(bus.Write(0x29, new byte[] { 0x01, 0 }, 0, 2) && bus.Read(0x29, page, 0, 8));
		Assert.Equal(0x27, page[7]);
		Assert.False(bus.Write(0x50, new byte[] { 1 }, 0, 1));
	}

	[Fact]
	public void Temperature_is_read_from_the_chip_once_its_supply_is_on()
	{
		var board = new Board();
		using var quarovel = Opened(board);

		Assert.False(quarovel.InstallTempProbeFirmwareIfNeeded());

		Assert.Equal(board.Temperature, quarovel.GetTemperatureReading());
		// A chip found in its boot loader is sent back to its application.
		((Velbebex.Development.Support.I2C.Secure_IC)quarovel.I2CBus.Devices[0x29]).EnterBootloader();
		Assert.Equal(board.Temperature, quarovel.GetTemperatureReading());
	}

	[Fact]
	public void Fx2_pin_direction_and_state_reach_the_board_registers()
	{
		var board = new Board();
		using var quarovel = Opened(board);
		var io = (FX2_Io)quarovel.ChipIo;

		io.PB3.Direction = PinDirection.Output;
		io.PB3.State = PinState.High;

		Assert.Equal((0x08, 0x08), (board.Registers[0xB3], board.Registers[0x90]));
		Assert.Equal(PinDirection.Output, io.PB3.Direction);
	}

	[Fact]
	public void Firmware_version_and_relay_controller_state_are_checked()
	{
		// Major, minor and build must be 1.0.2; the revision may differ.
		Assert.Equal(ModelStates.Open, Opened(new Board { FirmwareVersion = new(1, 0, 2, 7) }).State);
		var outdated = new Velbebex.Development.Devices.Quarovel(new Board { FirmwareVersion = new(1, 0, 1, 0) });
		Assert.Throws<InvalidOperationException>(outdated.Open);

		var board = new Board();
		using var quarovel = Opened(board);
		quarovel.SetRelays(RelaySetting.CH_BC);
		board.Registers[0x0C] = 0x1F;
		Assert.Throws<Exception>(() => quarovel.SetRelays(RelaySetting.CH_AB));
		Assert.Equal(RelaySetting.CH_BC, quarovel.CurrentRelay);
	}
}
