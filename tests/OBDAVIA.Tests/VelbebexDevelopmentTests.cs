using System.IO.I2C;
using System.IO.Pin;
using System.IO.Usb;
using Velbebex.Development;
using Velbebex.Development.Devices;
using Velbebex.IO;
using Velbebex.IO.Usb;

namespace OBDAVIA.Tests;

public class VelbebexDevelopmentTests
{
	[Fact]
	public void Commands_encode_registers_i2c_writes_with_their_split_and_fifo_transfers()
	{
		Assert.Equal(new byte[] { 0x81, 3, 0xB2, 0x12, 0x34 }, new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.OEA, 0x12, 0x34).ToArray());
		var read = new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.IOB);
		Assert.Equal(new byte[] { 0x01, 1, 0x90 }, read.ToArray());
		Assert.Equal(1, read.ResponseLength);

		var write = new IO_COMMAND_WRITE_I2C_BYTE_ADDRESSING(0x50, 0x10, 1, 2, 3, 4, 5, 6);
		Assert.Equal(new byte[] { 0x83, 8, 0x50, 0x10, 1, 2, 3, 4, 5, 6 }, write.ToArray());
		IO_COMMAND[] halves = write.Split(7);
		Assert.Equal(new byte[] { 0x83, 5, 0x50, 0x10, 1, 2, 3 }, halves[0].ToArray());
		Assert.Equal(new byte[] { 0x83, 5, 0x50, 0x13, 4, 5, 6 }, halves[1].ToArray());

		var fifoIn = new IO_COMMAND_READ_FIFO(0x12345678, 2, IO_COMMAND_FIFO_FLAGS.ReturnStatus);
		Assert.Equal(new byte[] { 0x07, 6, 0x78, 0x56, 0x34, 0x12, 2, 2 }, fifoIn.ToArray());
		Assert.Equal(1, fifoIn.ResponseLength);
		var fifoOut = new IO_COMMAND_WRITE_FIFO(1, 5, IO_COMMAND_FIFO_FLAGS.FIFO_BLOCKING);
		Assert.Equal(new byte[] { 0x74, 6, 1, 0, 0, 0, 5, 1 }, fifoOut.ToArray());
		Assert.Equal(0, fifoOut.ResponseLength);
		Assert.Throws<ArgumentOutOfRangeException>(() => new IO_COMMAND_READ_FIFO(0, 4, IO_COMMAND_FIFO_FLAGS.NonBlocking));
	}

	[Fact]
	public void Collection_packs_commands_into_packets_and_splits_what_does_not_fit()
	{
		var commands = new IO_COMMAND_COLLECTION(new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.IOA),
			new IO_COMMAND_WRITE_I2C_BYTE_ADDRESSING(0x50, 0x00, new byte[20]), new IO_COMMAND_READ_I2C(0x50, 4));

		IO_COMMAND_PACKET[] packets = commands.GetIoCommandPackets(16);

		Assert.Equal(new[] { 1, 1, 4 }, Enumerable.Range(0, 3).Select(commands.GetCommandLength));
		Assert.Equal(new[] { 2, 1, 5 }, packets.Select(p => p.ResponseLength));
		Assert.Equal(new byte[] { 2, 0x01, 1, 0x80, 0x83, 9, 0x50, 0x00, 0, 0, 0, 0, 0, 0, 0, 0 }, packets[0].ToArray());
		Assert.Equal(new byte[] { 0x83, 12, 0x50, 0x07 }, packets[1].ToArray().Skip(1).Take(4));
		Assert.Equal(new byte[] { 2, 0x83, 5, 0x50, 0x11, 0, 0, 0, 0x03, 2, 0x50, 4, 0, 0, 0, 0 }, packets[2].ToArray());
	}

	[Fact]
	public void Issued_commands_get_their_own_reply_bytes_and_reach_the_chip_io_and_i2c_listeners()
	{
		var board = new Board();
		var device = new GenericFirmwareDevice(board);
		var transactions = new List<IO_COMMAND_TRANSACTION>();
		var i2c = new List<TransactionEventArgs>();
		device.IoCommandTransaction += (s, e) => transactions.Add(e.Transaction);
		device.I2CTransaction += (s, e) => i2c.Add(e);
		board.Replies.Enqueue(new byte[] { 0xEE, 1, 0xAA, 0xBB, 0x05 });

		byte[] reply = device.IssueIoCommands(new IO_COMMAND_READ_I2C_WITH_STATUS(0x29, 2), new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.IOA));

		Assert.Equal(new byte[] { 1, 0xAA, 0xBB, 0x05 }, reply);
		Assert.Equal(new byte[] { 2, 0x01, 1, 0x00, 0x0D, 2, 0x29, 2, 0x01, 1, 0x80 }, Assert.Single(board.Written).Take(11));
		Assert.Equal(new byte[] { 1, 0xAA, 0xBB }, transactions[1].Response);
		var read = Assert.Single(i2c);
		Assert.Equal((0x29, Directions.Read, 0, 2, true), (read.Address, read.Direction, read.Offset, read.Count, read.Acknowledged));
		Assert.Equal(new byte[] { 0xAA, 0xBB }, read.Data);
		// The read register only updates the cached pin levels; nothing is written back.
		var io = (FX2_Io)device.ChipIo;
		Assert.Equal(new[] { PinState.High, PinState.Low, PinState.High }, new[] { io.PA0, io.PA1, io.PA2 }.Select(p => p.CachedState));
		Assert.Single(board.Written);

		// The SPI batch slices each buffer's reply although the firmware-ID read went first (the
		// first batch also sets up the chip-select pins).
		byte[][] buffers = { new byte[3], new byte[5] };
		device.SpiBus.Transactions(buffers);
		board.Replies.Enqueue(new byte[] { 0xEE, 1, 2, 3, 4, 5, 6, 7, 8 });
		device.SpiBus.Transactions(buffers);
		Assert.Equal(new byte[] { 4, 5, 6, 7, 8 }, buffers[1]);
	}

	[Fact]
	public void Opened_board_reports_open_and_each_relay_setting_is_sent_and_recorded()
	{
		var board = new Board();
		var quarovel = new Velbebex.Development.Devices.Quarovel(board);
		Assert.Equal(DRALAVEX.DeviceModel.DeviceStates.Closed, quarovel.State);

		quarovel.Open();

		Assert.Equal(DRALAVEX.DeviceModel.DeviceStates.Open, quarovel.State);
		Assert.Equal(("Quarovel", "A123", new Version(1, 0, 2, 0)), (quarovel.DeviceInformation.Name, quarovel.DeviceInformation.SerialNumber, quarovel.DeviceInformation.Version));
		List<byte[]> Send(RelaySetting setting)
		{
			board.Written.Clear();
			quarovel.SetRelays(setting);
			Assert.Equal(setting, quarovel.CurrentRelay);
			return board.Written.ToList();
		}
		Assert.Equal(Send(RelaySetting.CH_AB), Send(RelaySetting.DisconnectPhaseW));
		Assert.Equal(Send(RelaySetting.CH_BC), Send(RelaySetting.DisconnectPhaseU));
		Assert.Equal(Send(RelaySetting.CH_AC), Send(RelaySetting.DisconnectPhaseV));
		Assert.Equal(2, Send(RelaySetting.ReferenceResistor).Count);
		// The green LED bit (4) is inside the mask the LED write uses.
		board.Written.Clear();
		quarovel.SetLed(LedState.Green);
		Assert.Equal(new byte[] { 0x81, 3, 0x0A, 4, 6 }, board.Written[0].Skip(4).Take(5));
	}

	/// <summary>
	/// A USB board as a caller hands it in: it keeps the packets written to it and answers each
	/// read with the next queued reply, the firmware version after a version request, else zeros.
	/// </summary>
	private sealed unsafe class Board : VelbebexUsbDevice2
	{
		public readonly List<byte[]> Written = new();
		public readonly Queue<byte[]> Replies = new();

		public Board()
		{
			DeviceState = DeviceStates.Open;
			PipeCount = 5;
		}

		public override DeviceStates Open() => DeviceState = DeviceStates.Open;
		public override void Close() => DeviceState = DeviceStates.Closed;
		public override int GetVID() => 0x0CD9;
		public override int GetPID() => 0x1700;
		public override int GetDID() => 0;
		public override int GetPipeCount() => 5;
		public override string GetSerialString() => "A123";

		public override VelbebexStatus WritePipe(int pipeNumber, byte[] buf, int offset, int count)
		{
			Written.Add(buf.Skip(offset).Take(count).ToArray());
			return VelbebexStatus.Success;
		}

		public override VelbebexStatus ReadPipe(int pipeNumber, byte[] buf, int offset, int count)
		{
			byte[] reply = Replies.Count > 0 ? Replies.Dequeue() : Written[^1] is [0x01] ? new byte[] { 1, 0, 2, 0 } : new byte[0];
			Array.Copy(reply, 0, buf, offset, Math.Min(reply.Length, count));
			return VelbebexStatus.Success;
		}

		internal override VelbebexStatus ReadPipe(int pipeNumber, byte* buf, int count) => VelbebexStatus.IOError;
		internal override VelbebexStatus WritePipe(int pipeNumber, byte* buf, int count) => VelbebexStatus.IOError;
		public override VelbebexStatus AbortPipe(int pipeNumber) => VelbebexStatus.Success;
		public override VelbebexStatus ResetPipe(int pipeNumber) => VelbebexStatus.Success;
		public override VelbebexStatus FlushPipe(int pipeNumber) => VelbebexStatus.Success;
		protected internal override USB_DEVICE_DESCRIPTOR GetDeviceDescriptorInternal() => new USB_DEVICE_DESCRIPTOR { bcdUSB = 0x0200 };
		public override PipeInformation GetPipeInformation(int pipeNumber) => new PipeInformation { MaxPacketSize = 64 };
		internal override VelbebexStatus ControlTransferPointer(RequestTypes bmRequestType, byte bRequest, ushort wValue, ushort wIndex, byte* pData, ushort wLength) => VelbebexStatus.Success;
	}
}
