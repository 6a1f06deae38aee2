/*
 * Drives a USB firmware device through numbered pipes: request/reply commands go over the command
 * pipes, data writes go to pipe 4, and reads come from the data-in pipe. InitializeDevice sets the
 * command packet size from the command pipes, reads the firmware version and id, aborts the read
 * FIFO, resets and flushes pipes, then reads device info and initializes chip I/O. Command
 * exchanges run under _deviceCommandPipeLock so a write and its reply are not interleaved with
 * another command. log keeps a rolling text buffer and raises LogChanged, and the virtual On*
 * hooks either trace or raise the matching events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.I2C;
using Velbebex.IO;

namespace Velbebex.Development
{
	public partial class GenericFirmwareDevice : IDisposable, IBusAccess
	{
		/// <summary>
		/// Supported only on FX2 devices. It first writes the pin's bit into the mapped register,
		/// then sends a 4-byte control packet [0x07, enable, register, mask] on pipe 4. For
		/// example, pinIndex 10 gives 10 &amp; 7 = 2, so the mask is 0x04.
		/// </summary>
		public void EnableSofStrobe(FX2LP_REGISTERS pinReg, byte pinIndex)
		{
			// This function is only valid if we have an FX2LP.
			if (DeviceType != DeviceTypes.FX2)
				throw new NotSupportedException("Unable to enable SOFstrobe on anything besides the FX2LP");

			FX2LP_REGISTERS strobeRegister = MapRegisterAddress(pinReg);

			// The pin mask is the bit of pinIndex within its port (0-7).
			byte pinMask = (byte)(1 << (pinIndex & 0x07));

			IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_WRITE_REGISTER(strobeRegister, pinMask, pinMask) });

			byte[] args = new byte[4];
			bool enable = true;

			args[0] = 0x07;
			args[1] = (byte)(enable ? 1 : 0);
			args[2] = (byte)pinReg;
			args[3] = pinMask;

			// The byte[] argument makes overload resolution pick WriteData(byte[], int, int), so
			// this send is also logged.
			WriteData(args, 0, args.Length);
		}

		/// <summary>
		/// Sends the same 0x07 control packet with the enable byte and the register and mask bytes
		/// all set to zero. Unlike enabling, it does not check the device type.
		/// </summary>
		public void DisableSofStrobe()
		{
			byte[] args = new byte[] { 0x07, 0x00, 0x00, 0x00 };
			WriteData(args, 0, args.Length);
		}

		/// <summary>
		/// Firmware counts as valid when the device exposes at least four pipes; subclasses can
		/// override this with stricter checks.
		/// </summary>
		protected virtual bool ValidateFirmware()
		{
			if (_device.PipeCount < 4)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Keeps only the most recent 2000 characters: at 2050 characters, the first 50 are
		/// removed. Exceptions, including any thrown by LogChanged subscribers, are swallowed, so
		/// logging never fails the caller.
		/// </summary>
		protected void log(string message)
		{
			Debug.WriteLine($"{nameof(GenericFirmwareDevice)}::{nameof(log)}({message})");

			try
			{
				_logStringBuilder.Append(message);
				_logStringBuilder.Append("\n");

				if (_logStringBuilder.Length > 2000)
				{
					_logStringBuilder.Remove(0, _logStringBuilder.Length - 2000);
				}

				OnLogChanged();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Requires an open device. It sends only the first byte (0x01) of a COMMAND_PACKET_SIZE
		/// buffer, then reads a 64-byte reply into that same buffer. NotConnected and other
		/// failures throw a generic Exception, Timedout throws TimeoutException, and a reply length
		/// other than 64 is also treated as a timeout.
		/// </summary>
		protected Version GetFirmwareVersion()
		{
			if (_traceEnabled)
			{
				Debug.WriteLine($"{nameof(GetFirmwareVersion)}() - enter");
			}

			VelbebexStatus status;
			if (_device.DeviceState != DeviceStates.Open)
			{
				throw new InvalidOperationException();
			}

			var firmwareVersionCommand = new byte[COMMAND_PACKET_SIZE];

			firmwareVersionCommand[0] = 0x01;

			uint replyLength = 0;

			lock (_deviceCommandPipeLock)
			{
				if ((status = WriteCommand(firmwareVersionCommand, 1)) != VelbebexStatus.Success)
				{
					if (status == VelbebexStatus.NotConnected)
					{
						throw new Exception($"{nameof(GetFirmwareVersion)}() Failed.");
					}

					if (status == VelbebexStatus.Timedout)
					{
						throw new TimeoutException();
					}

					throw new Exception($"{nameof(GetFirmwareVersion)}() Failed. Winusb Error: {status}");
				}

				replyLength = 64;
				if ((status = ReadCommand(firmwareVersionCommand, ref replyLength)) != VelbebexStatus.Success)
				{
					if (status == VelbebexStatus.NotConnected)
					{
						throw new Exception($"{nameof(GetFirmwareVersion)}() Failed.");
					}

					if (status == VelbebexStatus.Timedout)
					{
						throw new TimeoutException();
					}

					throw new Exception($"{nameof(GetFirmwareVersion)}() Failed. Winusb Error: {status}");
				}
			}

			if (replyLength != 64)
			{
				throw new TimeoutException();
			}

			// Reply bytes 0 to 3 become major.minor.build.revision; for example, bytes 1,2,0,5
			// give 1.2.0.5.
			FirmwareVersion = new Version(firmwareVersionCommand[0], firmwareVersionCommand[1], firmwareVersionCommand[2], firmwareVersionCommand[3]);

			var chars = new List<char>();
			// The id is read from byte 4 up to the first zero byte or the end of the buffer, with
			// each byte cast directly to a char.
			for (int i = 4; i < firmwareVersionCommand.Length; ++i)
			{
				var ch = (char)firmwareVersionCommand[i];
				if (ch == '\0')
				{
					break;
				}

				chars.Add(ch);
			}

			var firmwareId = new string(chars.ToArray());

			FirmwareId = firmwareId;

			if (_traceEnabled)
			{
				Debug.WriteLine("Firmware version: " + FirmwareVersion.ToString());
			}

			if (string.IsNullOrEmpty(firmwareId))
			{
				return FirmwareVersion;
			}

			if (_traceEnabled)
			{
				Debug.WriteLine("Firmware id: {0}", new object[] { firmwareId });
			}

			return FirmwareVersion;
		}

		/// <summary>
		/// Dumps at most 10 bytes, also capped at the buffer length, as space-separated hex. It
		/// appends "..." whenever fewer bytes than the whole buffer are shown: a 4-byte buffer with
		/// length 2 gives "AB CD...".
		/// </summary>
		public static string ArrayToHexString(byte[] buffer, uint length)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			length = Math.Min(length, (uint)buffer.Length);
			length = Math.Min(length, 10);

			var hex = BitConverter.ToString(buffer, 0, (int)length).Replace("-", " ");

			if (length < buffer.Length)
			{
				hex = hex + "...";
			}

			return hex;
		}

		protected VelbebexStatus WriteCommand(byte[] buf)
		{
			if (_traceEnabled)
			{
				Debug.WriteLine($"{nameof(WriteCommand)}(buf={ArrayToHexString(buf, 10)})");
			}

			return _device.WritePipe(COMMAND_PIPE_OUT, buf, 0, buf.Length);
		}

		/// <summary>
		/// Sends only the first size bytes of buf on the command pipe.
		/// </summary>
		protected VelbebexStatus WriteCommand(byte[] buf, uint size)
		{
			if (_traceEnabled)
			{
				Debug.WriteLine($"{nameof(WriteCommand)}"
					+ $"(buf={ArrayToHexString(buf, size)}"
					+ $",size={size}"
					+ $")");
			}

			return _device.WritePipe(COMMAND_PIPE_OUT, buf, 0, (int)size);
		}

		/// <summary>
		/// The ref size is passed to ReadPipe as the requested byte count.
		/// </summary>
		protected VelbebexStatus ReadCommand(byte[] buf, ref uint size)
		{
			if (_traceEnabled)
			{
				Debug.WriteLine($"{nameof(ReadCommand)}(buf={ArrayToHexString(buf, size)})");
			}

			return _device.ReadPipe(COMMAND_PIPE_IN, buf, 0, (int)size);
		}

		/// <summary>
		/// The Array overloads use BulkOut, while the byte[] overloads below use WritePipe and log
		/// the count; all of them write to pipe 4.
		/// </summary>
		protected VelbebexStatus WriteData(Array buf, int offset, int count)
		{
			return _device.BulkOut(4, buf, offset, count);
		}

		protected VelbebexStatus RawWriteData(Array buf, int offset, int count, int pipe)
		{
			return _device.BulkOut(pipe, buf, offset, count);
		}

		protected VelbebexStatus WriteData(byte[] buf, int offset, int count)
		{
			log($"Sending {count} packets...");
			return _device.WritePipe(4, buf, offset, count);
		}

		protected VelbebexStatus WriteData(byte[] buf, uint size)
		{
			log($"Sending {size} packets...");

			return _device.WritePipe(4, buf, 0, (int)size);
		}

		protected VelbebexStatus RawReadData(Array buf, int offset, int count, int pipe)
		{
			return _device.BulkIn(pipe, buf, offset, count);
		}

		/// <summary>
		/// The byte[] overload reads with ReadPipe; the typed-array overloads use BulkIn, all on
		/// DATA_PIPE_IN.
		/// </summary>
		protected VelbebexStatus ReadData(byte[] buf, int offset, int count)
		{
			return _device.ReadPipe(DATA_PIPE_IN, buf, offset, count);
		}

		protected VelbebexStatus ReadData(sbyte[] buf, int offset, int count)
		{
			return _device.BulkIn(DATA_PIPE_IN, buf, offset, count);
		}

		protected VelbebexStatus ReadData(ushort[] buf, int offset, int count)
		{
			// The count is logged after the read returns, whatever status it returns.
			VelbebexStatus status = _device.BulkIn(DATA_PIPE_IN, buf, offset, count);

			log($"Reading {count} packets...");

			return status;
		}

		protected VelbebexStatus ReadData(short[] buf, int offset, int count)
		{
			return _device.BulkIn(DATA_PIPE_IN, buf, offset, count);
		}

		protected VelbebexStatus ResetReadData(int pipe)
		{
			return _device.FlushPipe(pipe);
		}

		protected virtual void OnStateChanged(object sender, EventArgs args)
		{
			if (_traceEnabled)
			{
				Debug.WriteLine($"{nameof(GenericFirmwareDevice)}::{nameof(OnStateChanged)}()");
			}

			// Raises StateChanged.
			_stateChangedHandler?.Invoke(this, null);
		}

		protected virtual void OnFirmwareDownload()
		{
			if (!_traceEnabled)
			{
				return;
			}

			Debug.WriteLine($"{nameof(GenericFirmwareDevice)}::{nameof(OnFirmwareDownload)}() - enter");
		}

		protected virtual void OnInitializeFirmware()
		{
			if (!_traceEnabled)
			{
				return;
			}

			Debug.WriteLine($"{nameof(GenericFirmwareDevice)}::{nameof(OnInitializeFirmware)}() - enter");
		}

		protected virtual void OnAborting(bool withNewHandle, GenericFirmwareDevice newHandle)
		{
			if (_traceEnabled)
			{
				Debug.WriteLine("GenericFirmwareDevice::OnAborting(withNewHandle={0},newHandle={1})", withNewHandle, newHandle);
			}
		}

		protected virtual void OnAborted(bool withNewHandle, GenericFirmwareDevice newHandle)
		{
			if (_traceEnabled)
			{
				Debug.WriteLine("GenericFirmwareDevice::OnAborted(withNewHandle={0},newHandle={1})", withNewHandle, newHandle);
			}
		}

		protected virtual void OnOpening()
		{
		}

		protected virtual void OnOpened()
		{
		}

		protected virtual void OnClosing()
		{
		}

		protected virtual void OnClosed()
		{
		}

		/// <summary>
		/// A firmware status change also raises StateChanged.
		/// </summary>
		protected virtual void OnFirmwareStatusChanged()
		{
			_firmwareStatusChangedHandler?.Invoke(this, null);

			OnStateChanged(this, null);
		}

		protected virtual void OnFirmwareVersionChanged()
		{
			_firmwareVersionChangedHandler?.Invoke(this, null);
		}

		protected virtual void OnFirmwareIdChanged()
		{
			_firmwareIdChangedHandler?.Invoke(this, null);
		}

		protected virtual void OnLogChanged()
		{
			_logChangedHandler?.Invoke(this, null);
		}

		/// <summary>
		/// The handler is copied to a local before the null check. Subscriber exceptions are traced
		/// rather than propagated to the I/O path.
		/// </summary>
		protected virtual void OnIoCommandTransaction(IO_COMMAND_TRANSACTION transaction)
		{
			try
			{
				var handler = _ioCommandTransactionHandler;

				if (handler == null)
				{
					return;
				}

				handler(this, new IoCommandTransactionEventArgs(transaction));
			}
			catch (Exception ex)
			{
				Trace.TraceError("{0}::OnIoCommandTransaction() - exception {1}: {2}", GetType().Name, ex.GetType().Name, ex.Message);
			}
		}

		protected void OnI2CTransaction(TransactionEventArgs args)
		{
			_i2cTransactionHandler?.Invoke(this, args);
		}

		/// <summary>
		/// The order matters: the packet size must be set before GetFirmwareVersion sizes its
		/// buffer, and the version query runs before the FIFO abort and pipe resets.
		/// </summary>
		private void InitializeDevice()
		{
			if (_traceEnabled)
			{
				Debug.WriteLine($"{nameof(GenericFirmwareDevice)}::{nameof(InitializeDevice)}() - enter");
			}

			COMMAND_PACKET_SIZE = Math.Max(GetPipeMaxPacketSize(COMMAND_PIPE_OUT), GetPipeMaxPacketSize(COMMAND_PIPE_IN));

			GetFirmwareVersion();

			log(string.Format("Firmware version: {0}", FirmwareVersion.ToString(4)));

			IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_ABORT_READ_FIFO() });

			lock (_deviceCommandPipeLock)
			{
				// Only FX3 devices flush and reset the data-in pipe and detect the bus speed. Pipe
				// 4 is then reset and flushed on every device type.
				if (DeviceType == DeviceTypes.FX3)
				{
					_device.FlushPipe(DATA_PIPE_IN);
					_device.ResetPipe(DATA_PIPE_IN);
					DetectBusSpeed();
				}

				_device.ResetPipe(4);
				_device.FlushPipe(4);
			}

			// If reading DeviceAddress throws, it is logged as unknown instead of aborting
			// initialization.
			try
			{
				log(string.Format("Device address: {0}", DeviceAddress));
			}
			catch (Exception)
			{
				log("Device address: unknown");
			}

			ReadDeviceInfo();
			ChipIo.Initialize();
			OnInitializeFirmware();
			SpiState = DedicatedFlashCommandsAvailable;
			_maxPacketSize = GetMaxPacketSize();
		}

		/// <summary>
		/// Scans all pipes for the largest max packet size and caches it in _maxPacketSize. Any
		/// exception stops the scan and keeps the largest size found so far, which is 0 if the
		/// first query fails.
		/// </summary>
		public int GetMaxPacketSize()
		{
			int maxPacketSize = 0;

			try
			{
				for (int i = 0; i < GetPipeCount(); i++)
				{
					if (GetPipeMaxPacketSize(i) > maxPacketSize)
					{
						maxPacketSize = GetPipeMaxPacketSize(i);
					}
				}
			}
			catch (Exception)
			{
			}

			_maxPacketSize = maxPacketSize;

			return maxPacketSize;
		}
	}
}
