// Stand-in for the USB device: the MT03A board as the program reaches it over WinUSB, which this
// machine lacks. It is a plain model, not the board's firmware or a copy of it: a VelbebexUsbDevice2
// that answers what the project's own code sends, every answer computed from what was written.
// - Control endpoint: vendor request 0xA0 reads and writes the chip's memory (the firmware loader).
//   CPUCS (0xE600) bit 0 holds the processor in reset; once it is cleared the firmware runs, and the
//   next Open enumerates it with five pipes: commands out (0) and their replies in (1), data 2 to 4.
// - Pipe 0: the version query [0x01], answered on pipe 1 with major, minor, build, revision and an id
//   text; command packets [0x02, (opcode, length, payload)...], run against the register file, the
//   memory (XDATA), the I2C bus and the ADC, whose replies go back together as one pipe-1 packet.
// - Relays: GPCR (0x0C) switches phase U (source 0x0B, sink 0x37), 0x0B phase V (source 2, sink 1),
//   0x35 phase W (source 0x1F, sink 0x0D). The ADC converts while GPCR bits 0-4 clock it, shows
//   data-ready on IOA bits 0, 2, 3, 4 (low = ready) and is read as a 20-byte frame: five status
//   bytes, then five 24-bit words (high byte first): the reference resistor, the windings V-W, U-V,
//   U-W and a spare input, from made-up resistances per phase and the current's direction.
// - I2C: the EFM8 temperature chip at 0x29 (12 V supply switch, status pages, temperature count).
using System.Diagnostics;
using System.IO.Usb;
using System.Text;
using Velbebex.IO;
using Velbebex.IO.Usb;

namespace Mt03aBoard;

public sealed unsafe class Board : VelbebexUsbDevice2
{
	const byte REG_0B = 0x0B, GPCR = 0x0C, REG_35 = 0x35, IOA = 0x80, OEA = 0xB2;
	const ushort CPUCS = 0xE600, FNADDR = 0xE687;
	const byte AdcBusyLines = 0x1D;
	const double CountsPerOhm = 1_000_000;
	static readonly TimeSpan ConversionTime = TimeSpan.FromMilliseconds(1);
	static readonly byte[] PipeEndpoints = { 0x01, 0x81, 0x86, 0x88, 0x02 };
	/// <summary>The frame word that reads the winding between two phases (U, V, W).</summary>
	static readonly int[,] PairWord = { { 0, 2, 3 }, { 2, 0, 1 }, { 3, 1, 0 } };

	/// <summary>The firmware's register file: relays, LEDs (GPIOA bit 1 red, bit 2 green), ports.</summary>
	public readonly byte[] Registers = new byte[256];
	readonly byte[] memory = new byte[0x10000];
	readonly Queue<byte[]> replies = new();
	readonly Efm8 efm8;
	readonly Stopwatch clock = Stopwatch.StartNew();
	TimeSpan conversionStart;

	public Board()
	{
		efm8 = new Efm8(this);
		// No firmware at power-up: the processor is held in reset.
		memory[CPUCS] = 1;
	}

	/// <summary>Made-up winding resistances in ohms of phases U, V and W to the star point.</summary>
	static readonly double[] PhaseOhms = { 0.250, 0.262, 0.241 };
	const double ReferenceOhms = 1.0;
	/// <summary>The made-up temperature (degrees C) the temperature chip measures.</summary>
	public ushort Temperature { get; init; } = 23;
	/// <summary>The version the firmware reports once it runs.</summary>
	public Version FirmwareVersion { get; init; } = new(1, 0, 2, 0);
	public string SerialNumber { get; init; } = "MT03A-0001";
	public bool FirmwareRunning => (memory[CPUCS] & 1) == 0;

	public override DeviceStates Open()
	{
		// Each enumeration gets the next USB address; a running firmware brings its pipes.
		memory[FNADDR]++;
		PipeCount = FirmwareRunning ? PipeEndpoints.Length : 0;
		return DeviceState = DeviceStates.Open;
	}

	public override void Close()
	{
		lock (replies)
			replies.Clear();
		DeviceState = DeviceStates.Closed;
	}

	public override int GetVID() => GetDeviceDescriptorInternal().idVendor;
	public override int GetPID() => GetDeviceDescriptorInternal().idProduct;
	public override int GetDID() => GetDeviceDescriptorInternal().bcdDevice;
	public override int GetPipeCount() => PipeCount;
	public override string GetSerialString() => SerialNumber;

	protected internal override USB_DEVICE_DESCRIPTOR GetDeviceDescriptorInternal() => new()
	{
		bLength = 18, bDescriptorType = USB_DESCRIPTOR_TYPES.USB_DEVICE_DESCRIPTOR_TYPE, bcdUSB = 0x0200, bMaxPacketSize0 = 64,
		idVendor = VelbebexUsbId.VENDOR_ID_VELBEBEX_TECHNOLOGY, idProduct = 0x1700, bcdDevice = 0x0100, iSerialNumber = 3, bNumConfigurations = 1
	};

	public override PipeInformation GetPipeInformation(int pipeNumber) => pipeNumber < PipeCount
		? new PipeInformation { EndpointAddress = PipeEndpoints[pipeNumber], TransferType = PipeTransferTypes.Bulk, MaxPacketSize = (ushort)(pipeNumber < 2 ? 64 : 512) }
		: throw new ArgumentOutOfRangeException(nameof(pipeNumber));

	internal override VelbebexStatus ControlTransferPointer(RequestTypes bmRequestType, byte bRequest, ushort wValue, ushort wIndex, byte* pData, ushort wLength)
	{
		// Only the loader's vendor request 0xA0 is served (memory at wValue); any other request stalls.
		if (DeviceState != DeviceStates.Open || (bmRequestType & RequestTypes.Reserved) != RequestTypes.Vendor || bRequest != 0xA0)
			return VelbebexStatus.IOError;
		var data = new Span<byte>(pData, wLength);
		Span<byte> target = memory.AsSpan(wValue, Math.Min(wLength, memory.Length - wValue));
		if ((bmRequestType & RequestTypes.DeviceToHost) != 0)
			target.CopyTo(data);
		else
			data[..target.Length].CopyTo(target);
		return VelbebexStatus.Success;
	}

	internal override VelbebexStatus WritePipe(int pipeNumber, byte* buf, int count)
	{
		ValidateState();
		if (pipeNumber >= PipeCount || GetPipeInformation(pipeNumber).Direction == PipeDirection.In)
			return VelbebexStatus.PipeError;
		// The data pipe has no FIFO consumer on this board: what it gets is taken and dropped.
		if (pipeNumber != 0 || count == 0)
			return VelbebexStatus.Success;
		var packet = new ReadOnlySpan<byte>(buf, count);
		lock (replies)
		{
			byte[] reply = packet[0] switch { 0x01 => VersionReply(), 0x02 => RunCommands(packet), _ => Array.Empty<byte>() };
			if (reply.Length > 0)
				replies.Enqueue(reply);
		}
		return VelbebexStatus.Success;
	}

	internal override VelbebexStatus ReadPipe(int pipeNumber, byte* buf, int count)
	{
		ValidateState();
		byte[] packet;
		lock (replies)
			if (pipeNumber != 1 || !replies.TryDequeue(out packet))
				return VelbebexStatus.OperationTimedOut;
		if (packet.Length > count)
			return VelbebexStatus.VELBEBEX_BUFFER_TOO_SMALL;
		packet.CopyTo(new Span<byte>(buf, count));
		return VelbebexStatus.Success;
	}

	public override VelbebexStatus AbortPipe(int pipeNumber) => pipeNumber < PipeCount ? VelbebexStatus.Success : VelbebexStatus.PipeError;
	public override VelbebexStatus ResetPipe(int pipeNumber) => FlushPipe(pipeNumber);

	public override VelbebexStatus FlushPipe(int pipeNumber)
	{
		if (pipeNumber == 1)
			lock (replies)
				replies.Clear();
		return AbortPipe(pipeNumber);
	}

	byte[] VersionReply()
	{
		var reply = new byte[64];
		reply[0] = (byte)FirmwareVersion.Major;
		reply[1] = (byte)FirmwareVersion.Minor;
		reply[2] = (byte)FirmwareVersion.Build;
		reply[3] = (byte)FirmwareVersion.Revision;
		Encoding.ASCII.GetBytes(nameof(Mt03aBoard), reply.AsSpan(4));
		return reply;
	}

	/// <summary>Runs each command of a packet; 0x00 is a one-byte NOP and pads the packet.</summary>
	byte[] RunCommands(ReadOnlySpan<byte> packet)
	{
		var reply = new List<byte>();
		for (int i = 1; i < packet.Length;)
		{
			byte opcode = packet[i];
			if (opcode == 0)
			{
				i++;
				continue;
			}
			ReadOnlySpan<byte> p = packet.Slice(i + 2, packet[i + 1]);
			i += 2 + p.Length;
			switch (opcode)
			{
				case 0x01: reply.Add(ReadRegister(p[0])); break;
				case 0x81: WriteRegister(p[0], p[1], p[2]); break;
				case 0x02: reply.Add(memory[p[0] | p[1] << 8]); break;
				case 0x82: memory[p[0] | p[1] << 8] = (byte)(memory[p[0] | p[1] << 8] & ~p[3] | p[2] & p[3]); break;
				case 0x83: reply.Add(I2cWrite(p[0], p[1..])); break;
				case 0x03: reply.AddRange(I2cRead(p[0], p[1])); break;
				case 0x0D: reply.Add(I2cWrite(p[0], default)); reply.AddRange(I2cRead(p[0], p[1])); break;
				case 0x11: Thread.Sleep(p[0] | p[1] << 8); if (p[2] != 0) reply.Add(1); break;
				case 0x77: reply.AddRange(AdcFrame(p.Length)); break;
				// 0x78 writes the ADC's settings and 0x0F aborts a FIFO read: nothing here depends on them.
			}
		}
		return reply.ToArray();
	}

	/// <summary>The acknowledge of an I2C write (1 when a device answers its address); no data is a probe.</summary>
	byte I2cWrite(byte address, ReadOnlySpan<byte> data)
	{
		if (address != Efm8.Address)
			return 0;
		efm8.Write(data);
		return 1;
	}

	/// <summary>A read from an absent device gets the idle bus, all ones.</summary>
	byte[] I2cRead(byte address, int count) => address == Efm8.Address ? efm8.Read(count) : Enumerable.Repeat((byte)0xFF, count).ToArray();

	/// <summary>Port A reads its latches where OEA drives the pins, elsewhere the ADC's data-ready lines.</summary>
	byte ReadRegister(byte register) => register == IOA
		? (byte)(Registers[IOA] & Registers[OEA] | (AdcReady ? 0 : AdcBusyLines) & ~Registers[OEA])
		: Registers[register];

	void WriteRegister(byte register, byte value, byte mask)
	{
		bool clocked = AdcClocked;
		Registers[register] = (byte)(Registers[register] & ~mask | value & mask);
		if (!clocked && AdcClocked)
			conversionStart = clock.Elapsed;
	}

	bool AdcClocked => (Registers[GPCR] & 0x1F) == 0x1F;
	bool AdcReady => AdcClocked && clock.Elapsed - conversionStart >= ConversionTime;

	/// <summary>
	/// The last conversion as the ADC shifts it out while the host clocks length bytes; reading it
	/// starts the next conversion. The reference resistor always carries the test current; the
	/// winding pair switched from a source to a sink phase reads its two resistances, negative when
	/// the current flows from the later phase to the earlier one.
	/// </summary>
	byte[] AdcFrame(int length)
	{
		var words = new int[5];
		words[0] = (int)(ReferenceOhms * CountsPerOhm);
		(int source, int sink) = Connection();
		if (source >= 0 && sink >= 0)
			words[PairWord[source, sink]] = (int)((PhaseOhms[source] + PhaseOhms[sink]) * CountsPerOhm) * (source < sink ? 1 : -1);
		var frame = new byte[length];
		for (int w = 0; w < words.Length && 7 + 3 * w < length; w++)
		{
			frame[5 + 3 * w] = (byte)(words[w] >> 16);
			frame[6 + 3 * w] = (byte)(words[w] >> 8);
			frame[7 + 3 * w] = (byte)words[w];
		}
		conversionStart = clock.Elapsed;
		return frame;
	}

	/// <summary>
	/// The source and sink phase (0 U, 1 V, 2 W; -1 none) as the relay registers switch them. GPCR
	/// bits 0-4 also clock the ADC, so U's source pattern counts only where V or W is left open for
	/// it; bit 5 marks U as sink.
	/// </summary>
	(int Source, int Sink) Connection()
	{
		int v = Registers[REG_0B] & 3, w = Registers[REG_35] & 0x1F;
		int[] roles = { 0, v == 2 ? 1 : v == 1 ? -1 : 0, w == 0x1F ? 1 : w == 0x0D ? -1 : 0 };
		if ((Registers[GPCR] & 0x20) != 0)
			roles[0] = -1;
		else if ((Registers[GPCR] & 0x0B) == 0x0B && (roles[1] == 0 || roles[2] == 0))
			roles[0] = 1;
		return (Array.IndexOf(roles, 1), Array.IndexOf(roles, -1));
	}

	/// <summary>
	/// The EFM8 temperature chip at I2C address 0x29: each write is a command byte with its
	/// arguments, and the reads that follow get that command's answer (the device code 1 after a
	/// command that answers nothing). The 12 V supply powers the measurement; each clear command
	/// frees the command register and the chip converts once, flagging the count new until the
	/// next reset query takes its events.
	/// </summary>
	sealed class Efm8(Board board)
	{
		public const byte Address = 0x29;
		const byte ChipId = 0x27;
		byte[] answer = { 1 };
		bool bootLoader, power12V, fresh, resetPending = true;
		ushort count;

		public void Write(ReadOnlySpan<byte> data)
		{
			if (data.IsEmpty)
				return;
			answer = new byte[] { 1 };
			switch (data[0])
			{
				case 0x00:
					if (power12V && !bootLoader)
						(count, fresh) = (board.Temperature, true);
					break;
				case 0x01: answer = data.Length > 1 && data[1] == 0 ? new byte[] { 1, 0, 0, (byte)(bootLoader ? 1 : 0), 0, 0, 0, ChipId } : new byte[8]; break;
				case 0x02: case 0x04: bootLoader = false; break;
				case 0x03: bootLoader = true; break;
				case 0x06: answer = new byte[] { (byte)count, (byte)(count >> 8), 0, 0, (byte)(fresh ? 1 : 0), 0 }; break;
				case 0x09: answer = new byte[] { (byte)(resetPending ? 1 : 0) }; resetPending = fresh = false; break;
				case 0x0A: answer = new byte[1]; break;
				case 0x0B: power12V = data.Length > 1 && data[1] != 0; break;
			}
		}

		public byte[] Read(int length)
		{
			byte[] data = answer;
			Array.Resize(ref data, length);
			return data;
		}
	}
}
