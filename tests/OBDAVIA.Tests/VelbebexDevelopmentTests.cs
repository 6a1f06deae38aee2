using System.IO.I2C;
using System.IO.Pin;
using Velbebex.Development;

namespace OBDAVIA.Tests;

public class VelbebexDevelopmentTests
{
	[Fact]
	public void Commands_encode_register_writes_and_fifo_transfers()
	{
		Assert.Equal(new byte[] { 0x81, 3, 0xB2, 0x12, 0x34 }, new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.OEA, 0x12, 0x34).ToArray());

		var fifoIn = new IO_COMMAND_READ_FIFO(0x12345678, 2, IO_COMMAND_FIFO_FLAGS.ReturnStatus);
		Assert.Equal(new byte[] { 0x07, 6, 0x78, 0x56, 0x34, 0x12, 2, 2 }, fifoIn.ToArray());
		Assert.Equal(1, fifoIn.ResponseLength);
		var fifoOut = new IO_COMMAND_WRITE_FIFO(1, 5, IO_COMMAND_FIFO_FLAGS.Blocking);
		Assert.Equal(new byte[] { 0x74, 6, 1, 0, 0, 0, 5, 1 }, fifoOut.ToArray());
		Assert.Equal(0, fifoOut.ResponseLength);
		Assert.Throws<ArgumentOutOfRangeException>(() => new IO_COMMAND_READ_FIFO(0, 4, IO_COMMAND_FIFO_FLAGS.NonBlocking));
		// FPGA: a command byte after the two address bytes; a register exchange of 2 (under 4) answers 1 byte.
		Assert.Equal(new byte[] { 0x85, 3, 0x34, 0x12, 0x56 }, new IO_COMMAND_WRITE_FPGA_COMMAND(0x1234, 0x56).ToArray());
		var fpga = new IO_COMMAND_READ_WRITE_FPGA_REGISTER(0x10, 2, new byte[] { 0xAA });
		Assert.Equal(new byte[] { 0x09, 5, 0x10, 0, 2, 0, 0xAA }, fpga.ToArray());
		Assert.Equal(1, fpga.ResponseLength);
	}

	[Fact]
	public void Collection_packs_commands_into_packets_and_splits_what_does_not_fit()
	{
		var commands = new IO_COMMAND_COLLECTION(new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.IOA),
			new IO_COMMAND_WRITE_I2C_BYTE_ADDRESSING(0x50, 0x00, new byte[20]), new IO_COMMAND_READ_I2C(0x50, 4));

		IO_COMMAND_PACKET[] packets = commands.GetIoCommandPackets(16);

		Assert.Equal(new[] { 2, 1, 5 }, packets.Select(p => p.ResponseLength));
		Assert.Equal(new byte[] { 2, 0x01, 1, 0x80, 0x83, 9, 0x50, 0x00, 0, 0, 0, 0, 0, 0, 0, 0 }, packets[0].ToArray());
		Assert.Equal(new byte[] { 0x83, 12, 0x50, 0x07 }, packets[1].ToArray().Skip(1).Take(4));
		Assert.Equal(new byte[] { 2, 0x83, 5, 0x50, 0x11, 0, 0, 0, 0x03, 2, 0x50, 4, 0, 0, 0, 0 }, packets[2].ToArray());
	}

	[Fact]
	public void Issued_commands_get_their_own_reply_bytes_and_reach_the_chip_io_and_i2c_listeners()
	{
		var board = new Mt03aBoard.Board();
		using var device = new Velbebex.Development.Devices.Quarovel(board);
		device.Open();
		var transactions = new List<IO_COMMAND_TRANSACTION>();
		var i2c = new List<TransactionEventArgs>();
		device.IoCommandTransaction += (s, e) => transactions.Add(e.Transaction);
		device.I2CTransaction += (s, e) => i2c.Add(e);

		// Page 0 of the temperature chip begins with its version 1.0; the idle ADC holds its
		// data-ready lines (IOA bits 0, 2, 3, 4) high.
		var batch = new IO_COMMAND_COLLECTION(new IO_COMMAND_WRITE_I2C(0x29, 0x01, 0), new IO_COMMAND_READ_I2C_WITH_STATUS(0x29, 2), new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.IOA));
		byte[] reply = device.IssueIoCommands(batch);

		Assert.Equal(new byte[] { 1, 1, 1, 0, 0x1D }, reply);
		// The caller's batch keeps only its own commands (the SPI bus slices replies by it).
		Assert.Equal(3, batch.Count);
		Assert.Equal(new byte[] { 1, 1, 0 }, transactions[2].Response);
		Assert.Equal(2, i2c.Count);
		var read = i2c[1];
		Assert.Equal((0x29, Directions.Read, 0, 2, true), (read.Address, read.Direction, read.Offset, read.Count, read.Acknowledged));
		Assert.Equal(new byte[] { 1, 0 }, read.Data);
		// The read register only updates the cached pin levels: nothing is written back.
		var io = (FX2_Io)device.ChipIo;
		Assert.Equal(new[] { PinState.High, PinState.Low, PinState.High }, new[] { io.PA0, io.PA1, io.PA2 }.Select(p => p.CachedState));
		Assert.Equal(0, board.Registers[0x80]);
	}
}
