using System.IO.Usb;
using System.Text;
using Velbebex.IO;
using Velbebex.IO.Usb;

namespace OBDAVIA.Tests;

public class VelbebexIoTests
{
	[Fact]
	public void Ids_are_named_and_unknown_ids_are_marked_invalid()
	{
		int vendor = VelbebexUsbId.VENDOR_ID_VELBEBEX_TECHNOLOGY;
		Assert.Equal("USB TC-08 (Mk 2)", VelbebexUsbId.GetProductString(vendor, VelbebexUsbId.PRODUCT_ID_USB_TC08, VelbebexUsbId.DEVICE_ID_USB_TC08MK2_CLEAN));
		Assert.Equal("USB TC-08, IdDevice=9 (Invalid)", VelbebexUsbId.GetProductString(vendor, VelbebexUsbId.PRODUCT_ID_USB_TC08, 9));
		Assert.Equal("IdVendor=4660 (Invalid)", VelbebexUsbId.GetProductString(0x1234, 1, 1));
	}

	[Fact]
	public void Intel_hex_text_becomes_records_up_to_end_of_file_and_a_bad_digit_is_refused()
	{
		var stream = new MemoryStream(Encoding.ASCII.GetBytes(":03E60000027A1E7F\n:00000001FF\nnot a record\n"));
		IntelHexRecord[] records = IntelHexRecord.ParseStream(stream);

		Assert.Equal(2, records.Length);
		Assert.Equal(0xE600, records[0].Address);
		Assert.Equal(new byte[] { 0x02, 0x7A, 0x1E }, records[0].Data);
		Assert.Contains("Type = EndOfFile", records[1].ToString());
		Assert.True(stream.CanRead); // the caller that opened the stream closes it
		Assert.Throws<ArgumentException>(() => IntelHexRecord.ParseStream(new MemoryStream(Encoding.ASCII.GetBytes(":03E600000G7A1E7F\n"))));
	}

	[Fact]
	public void Image_firmware_from_a_stream_that_reads_in_pieces_reaches_the_board_and_a_request_without_data_goes_out()
	{
		var board = new Mt03aBoard.Board();
		board.Open();
		Assert.Equal(VelbebexStatus.Success, board.SendRequest(VelbebexUsbDevice2.RequestTypes.Vendor, 0xA0, 0x1000, 0, Array.Empty<byte>()));
		// "CY" header, one word for 0x1000, the end of the sections, then the entry address
		byte[] image = { (byte)'C', (byte)'Y', 0, 0, 1, 0, 0, 0, 0x00, 0x10, 0, 0, 0xDE, 0xAD, 0xBE, 0xEF, 0, 0, 0, 0, 0x00, 0x10, 0, 0 };

		Assert.Equal(VelbebexStatus.Success, board.DownloadFirmware("fx3.img", new TrickleStream(image)));
	}

	/// <summary>A stream as a caller may hand it in: one byte per read call.</summary>
	private sealed class TrickleStream(byte[] bytes) : MemoryStream(bytes)
	{
		public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
		public override int Read(Span<byte> buffer) => base.Read(buffer[..Math.Min(buffer.Length, 1)]);
	}

	[Fact]
	public void Guard_refuses_a_second_owner_until_released_also_after_a_refused_attempt()
	{
		string name = SingleInstanceGuard.GetGlobalName("obdavia-test-" + Guid.NewGuid().ToString("N"));
		var first = new SingleInstanceGuard(name, out bool firstCreated);
		new SingleInstanceGuard(name, out bool secondCreated);
		first.Release();
		var third = new SingleInstanceGuard(name, out bool thirdCreated);
		third.Release();

		Assert.Equal((true, false, true), (firstCreated, secondCreated, thirdCreated));
	}

	[Fact]
	public void Descriptor_values_give_the_usb_version_and_the_velbebex_vendor_match()
	{
		var device = new DescriptorDevice();

		Assert.Equal(new Version(2, 1), device.GetUsbVersion());
		Assert.True(VelbebexUsbDevice2.HasMatchingProductId(device, 0x1700));
	}

	/// <summary>A USB device as a caller hands it in: a fixed descriptor, no transfers.</summary>
	private sealed unsafe class DescriptorDevice : VelbebexUsbDevice2
	{
		public override DeviceStates Open() => DeviceStates.Open;
		public override void Close() { }
		public override int GetVID() => 0x0CD9;
		public override int GetPID() => 0x1700;
		public override int GetDID() => 0;
		public override int GetPipeCount() => 0;
		public override string GetSerialString() => null;
		internal override VelbebexStatus ReadPipe(int pipeNumber, byte* buf, int count) => VelbebexStatus.IOError;
		internal override VelbebexStatus WritePipe(int pipeNumber, byte* buf, int count) => VelbebexStatus.IOError;
		public override VelbebexStatus AbortPipe(int pipeNumber) => VelbebexStatus.Success;
		public override VelbebexStatus ResetPipe(int pipeNumber) => VelbebexStatus.Success;
		public override VelbebexStatus FlushPipe(int pipeNumber) => VelbebexStatus.Success;
		protected internal override USB_DEVICE_DESCRIPTOR GetDeviceDescriptorInternal() => new USB_DEVICE_DESCRIPTOR { bcdUSB = 0x0210, idVendor = 0x0CD9, idProduct = 0x1700 };
		public override PipeInformation GetPipeInformation(int pipeNumber) => default;
		internal override VelbebexStatus ControlTransferPointer(RequestTypes bmRequestType, byte bRequest, ushort wValue, ushort wIndex, byte* pData, ushort wLength) => VelbebexStatus.IOError;
	}
}
