/*
 * Builds byte frames for an ADC reached over SPI, sends them through IssueIoCommands, and converts
 * values between doubles and raw integers. PackWords splits integer values into byte pairs, and
 * AssembleMessage places those pairs into a body behind a header from PackHeader.
 * CheckDeviceResponse sends three commands in a fixed order: a request carrying the code, a
 * header-only trigger, then a read frame from BuildFrame. It then judges the code against a status
 * taken from the read's response. TryReadEeprom is separate: it checks the EEPROM contents against
 * this device's address.
 */
using System;
using DRALAVEX.DeviceModel;

namespace Velbebex.Development.Devices
{
	public sealed partial class Quarovel : GenericFirmwareDevice, IQuarovel, IDisposable
	{
		internal bool TryReadEeprom()
		{
			// The buffer is sized from the same constant as the requested read length, so the
			// direct read fills it exactly.
			byte[] buffer = new byte[ConstantDecoder.byd(83)];
			ReadEEPROM_I2C_Direct(_eepromAddress, ConstantDecoder.byd(0), ConstantDecoder.byd(83), buffer, ConstantDecoder.byd(0));
			QuarovelEeprom eeprom = new QuarovelEeprom(buffer);
			// The result depends on this device's address.
			return eeprom.IsValid(DeviceAddress);
		}

		private static byte[] BuildFrame(int wordCount)
		{
			// The length is a fixed prefix plus one stride for each word and one extra stride, so
			// a frame for zero words still has room.
			int length = ConstantDecoder.byd(3) + (wordCount + ConstantDecoder.byd(1)) * ConstantDecoder.byd(4);
			byte[] frame = new byte[length];
			// Every byte is written with the same filler value, so a read frame carries no data of
			// its own.
			for (int index = ConstantDecoder.byd(0); index <= length - ConstantDecoder.byd(1); index += ConstantDecoder.byd(1))
			{
				frame[index] = (byte)ConstantDecoder.byd(0);
			}
			return frame;
		}

		private static byte[] PackHeader(int direction, int address, int length)
		{
			// Direction goes in the high bits of the first byte and part of the address goes in
			// the low bits, each through its own shift and mask.
			byte first = (byte)(direction << ConstantDecoder.byd(7) | address >> ConstantDecoder.byd(1) & ConstantDecoder.byd(28));
			byte second = (byte)(address << ConstantDecoder.byd(12) | length & ConstantDecoder.byd(178));
			byte third = (byte)ConstantDecoder.byd(0);
			byte[] header = new byte[ConstantDecoder.byd(4)];
			header[ConstantDecoder.byd(0)] = first;
			header[ConstantDecoder.byd(1)] = second;
			header[ConstantDecoder.byd(2)] = third;
			return header;
		}

		private static byte[] AssembleMessage(int direction, int address, int length, params byte[] payload)
		{
			byte[] header = PackHeader(direction, address, length);
			// Integer division drops an odd trailing payload byte.
			int wordCount = payload.GetLength(ConstantDecoder.byd(0)) / ConstantDecoder.byd(2);
			int bodyLength = wordCount * ConstantDecoder.byd(4) + ConstantDecoder.byd(4);
			byte[] body = new byte[bodyLength];
			for (int index = ConstantDecoder.byd(0); index <= wordCount * ConstantDecoder.byd(2) - ConstantDecoder.byd(1); index += ConstantDecoder.byd(1))
			{
				// Each target index is shifted by index divided by the pair size, which leaves gap
				// slots between the placed bytes.
				body[index + index / ConstantDecoder.byd(2)] = payload[index];
			}
			// This stride loop writes the filler into the slots the payload loop skipped.
			for (int index = ConstantDecoder.byd(2); index <= bodyLength - ConstantDecoder.byd(1); index += ConstantDecoder.byd(4))
			{
				body[index] = (byte)ConstantDecoder.byd(0);
			}
			// The final block of the body is forced to filler even when payload bytes landed
			// there.
			for (int index = bodyLength - ConstantDecoder.byd(4); index <= bodyLength - ConstantDecoder.byd(1); index += ConstantDecoder.byd(1))
			{
				body[index] = (byte)ConstantDecoder.byd(0);
			}
			int headerLength = header.GetLength(ConstantDecoder.byd(0));
			int messageBodyLength = body.GetLength(ConstantDecoder.byd(0));
			byte[] message = new byte[headerLength + messageBodyLength];
			// The message is the header followed directly by the body.
			Array.Copy(header, ConstantDecoder.byd(0), message, ConstantDecoder.byd(0), header.GetLength(ConstantDecoder.byd(0)));
			Array.Copy(body, ConstantDecoder.byd(0), message, header.GetLength(ConstantDecoder.byd(0)), body.GetLength(ConstantDecoder.byd(0)));
			return message;
		}

		private static byte[] PackWords(int direction, int address, int length, params int[] values)
		{
			int byteCount = values.GetLength(ConstantDecoder.byd(0)) * ConstantDecoder.byd(2);
			byte[] data = new byte[byteCount];
			for (int index = ConstantDecoder.byd(0); index <= byteCount - ConstantDecoder.byd(1); index += ConstantDecoder.byd(1))
			{
				// Every position first receives the low byte of its value by plain truncation.
				data[index] = (byte)values[index / ConstantDecoder.byd(2)];
				if (index % ConstantDecoder.byd(2) == 0)
				{
					// At positions where the index modulo the pair size is zero, that low byte is
					// replaced by the shifted upper part, so each pair carries the high part
					// first.
					data[index] = (byte)(values[index / ConstantDecoder.byd(2)] >> ConstantDecoder.byd(13));
				}
			}
			return AssembleMessage(direction, address, length, data);
		}

		private static int ScaleToInt(double value)
		{
			// The product is truncated to an int before the integer division, so the fraction is
			// lost first and the division then rounds toward zero.
			return (int)(value * ConstantDecoder.eib(10)) / ConstantDecoder.byd(268);
		}

		private static int MaskSignBits(int value)
		{
			// When every bit of the test mask is set, the extension bits are ORed onto the masked
			// value; otherwise only the mask is applied.
			if ((value & ConstantDecoder.byd(257)) == ConstantDecoder.byd(257))
			{
				return ConstantDecoder.byd(249) | value & ConstantDecoder.byd(258);
			}
			return value & ConstantDecoder.byd(258);
		}

		private static double[] ScaleValues(int[] raw)
		{
			// The output length is fixed, and entries past raw.Length stay 0.0.
			double[] scaled = new double[ConstantDecoder.byd(5)];
			double factor = ConstantDecoder.eib(9);
			for (int index = ConstantDecoder.byd(0); index < raw.Length; index += ConstantDecoder.byd(1))
			{
				scaled[index] = raw[index] * factor;
			}
			return scaled;
		}

		/// <summary>
		/// The frame read is sent twice, and only the second call's response is returned.
		/// </summary>
		private byte[] ExecuteCommand()
		{
			IO_COMMAND[] first = new IO_COMMAND[ConstantDecoder.byd(1)];
			first[ConstantDecoder.byd(0)] = ReadFrameCommand;
			IssueIoCommands(first);
			IO_COMMAND[] second = new IO_COMMAND[ConstantDecoder.byd(1)];
			second[ConstantDecoder.byd(0)] = ReadFrameCommand;
			// The first response is discarded, and each call gets its own one-element command
			// array.
			return IssueIoCommands(second);
		}

		private bool CheckDeviceResponse(int code)
		{
			int[] arguments = new int[ConstantDecoder.byd(1)];
			arguments[ConstantDecoder.byd(0)] = code;
			IO_COMMAND request = new CHENGDU_WRITE_ADC_SPI(PackWords(ConstantDecoder.byd(4), ConstantDecoder.byd(3), ConstantDecoder.byd(0), arguments));

			IO_COMMAND[] requestCommands = new IO_COMMAND[ConstantDecoder.byd(1)];
			requestCommands[ConstantDecoder.byd(0)] = request;
			IssueIoCommands(requestCommands);

			// The trigger sends only a header, with no word body.
			IO_COMMAND trigger = new CHENGDU_WRITE_ADC_SPI(PackHeader(ConstantDecoder.byd(7), ConstantDecoder.byd(3), ConstantDecoder.byd(0)));
			IO_COMMAND[] triggerCommands = new IO_COMMAND[ConstantDecoder.byd(1)];
			triggerCommands[ConstantDecoder.byd(0)] = trigger;
			IssueIoCommands(triggerCommands);

			IO_COMMAND read = new CHENGDU_READ_WRITE_ADC_SPI(BuildFrame(ConstantDecoder.byd(0)));
			IO_COMMAND[] readCommands = new IO_COMMAND[ConstantDecoder.byd(1)];
			readCommands[ConstantDecoder.byd(0)] = read;
			// Only the masked status of the first response byte is kept.
			int status = IssueIoCommands(readCommands)[ConstantDecoder.byd(0)] & ConstantDecoder.byd(1);

			// The two recognised codes each pair with one expected status, and any other
			// combination falls through to the final return.
			if (status == 0 && code == ConstantDecoder.byd(266))
			{
				return ConstantDecoder.byd(1) != 0;
			}
			if (status == ConstantDecoder.byd(1) && code == ConstantDecoder.byd(260))
			{
				return ConstantDecoder.byd(1) != 0;
			}
			return ConstantDecoder.byd(0) != 0;
		}
	}
}
