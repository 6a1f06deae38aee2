using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.I2C;
using Velbebex.IO;
using Velbebex.IO.Usb;
using DRALAVEX.DeviceModel;

namespace Velbebex.Development
{
    /// <summary>
    /// GenericFirmwareDevice allows access to D-Type firmware device with firmware that supports Multi IO extensions
    /// </summary>
    public partial class GenericFirmwareDevice : IDisposable, IBusAccess
    {
        /// <summary>
        /// Read a data stream from the waveform generator FIFO.
        /// </summary>
        /// <param name="waveform">the waveform data stream</param>
        /// <param name="data">the destination for the data values</param>
        /// <param name="offset">the offset into the destination where the transferred data is to placed</param>
        /// <param name="count">the number of values (not bytes) to be retrieved from the FIFO</param>
        public void ReadFifo(byte waveform, short[] data, int offset, int count)
        {
            // The 2-bit slave FIFO is the only waveform rejected here; every other value,
            // including 0, is passed through to the device unchecked.
            if (waveform == GPIF_WAVEFORM_VELBEBEX_2BIT_SLAVE_FIFO)
            {
                throw new ArgumentException("waveform invalid: only 1, 2 and 5 are valid here");
            }

            lock (_deviceFifoReadLock)
            {
                VelbebexStatus status = VelbebexStatus.VELBEBEX_OK;
                // Reading resets the count that the abort methods raise, so a following abort runs
                // the OnAborting and OnAborted hooks again.
                _pendingOperationCount = 0;

                // Setting the operation back sits in the finally block, so the FIFO state is cleared even
                // when one of the status checks below throws.
                SetFifoOperationWaitForIdle(FifoOperation.Read);
                try
                {
                    lock (_deviceCommandPipeLock)
                    {
                        // The WinUSB device skips the abort-read-FIFO command that the other
                        // transport gets before its pipe abort.
                        if (_device is VelbebexUsbDevice2_WinUsb winUsbDevice)
                        {
                            status = winUsbDevice.AbortOperation(DATA_PIPE_IN);
                        }
                        else
                        {
                            IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_ABORT_READ_FIFO() });

                            status = _device.AbortOperation(DATA_PIPE_IN);
                        }
                        // Status mapping: BUFFER_TOO_SMALL raises IOSystemException,
                        // TOO_MANY_SAMPLES raises OutOfMemoryException, and any other failure
                        // raises UsbCommunicationsException. The same mapping follows the read
                        // below.
                        if (status != VelbebexStatus.VELBEBEX_OK)
                        {
                            if (status == VelbebexStatus.VELBEBEX_BUFFER_TOO_SMALL)
                            {
                                throw new IOSystemException();
                            }
                            if (status == VelbebexStatus.VELBEBEX_TOO_MANY_SAMPLES)
                            {
                                throw new OutOfMemoryException();
                            }
                            throw new UsbCommunicationsException();
                        }

                        // The stream length is given in bytes and each short sample is two bytes,
                        // so count = 1000 asks for 2000 bytes. (uint)(count * 2) wraps for a
                        // negative count or one above int.MaxValue / 2.
                        IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_READ_FIFO((uint)(count * 2), waveform, IO_COMMAND_FIFO_FLAGS.NonBlocking) });
                    }

                    // FIFO has now started filling with waveform data
                    // now read back to PC

                    status = ReadData(data, offset, count);

                    if (status != VelbebexStatus.VELBEBEX_OK)
                    {
                        if (status == VelbebexStatus.VELBEBEX_BUFFER_TOO_SMALL)
                        {
                            throw new IOSystemException();
                        }
                        if (status == VelbebexStatus.VELBEBEX_TOO_MANY_SAMPLES)
                        {
                            throw new OutOfMemoryException();
                        }
                        throw new UsbCommunicationsException();
                    }
                }
                finally
                {
                    SetFifoOperation(FifoOperation.Idle);
                }
            }
        }

        /// <summary>
        /// stops any asynchronous FIFO reads using a new device handle. Called when closing ADC
        /// </summary>
        public void AbortFifoReadNewHandle()
        {
            if (_traceEnabled)
                Trace.WriteLine("\r\nAbortFifoReadNewHandle");

            // The abort goes through a second handle, so it does not wait behind a read on the
            // first handle that may be blocked.
            VelbebexDevice newHandle = _device.NewHandle();
            if (newHandle == null)
            {
                // device must be reconnected
                throw new DeviceDriverException("the device 'new' and needs to be reconnected");
            }

            GenericFirmwareDevice newDevice = new GenericFirmwareDevice(newHandle);

            try
            {
                // OnAborting runs only when no abort has run since the last ReadFifo. The same
                // check comes before OnAborted, so the two hooks stay paired.
                if (_pendingOperationCount == 0)
                {
                    OnAborting(true, newDevice);
                }
                newDevice.IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_ABORT_READ_FIFO() });
                // The pipe reset and abort act on the new handle, not on _device.
                newHandle.ResetPipe(DATA_PIPE_IN);
                newHandle.AbortOperation(DATA_PIPE_IN);
                if (_pendingOperationCount == 0)
                {
                    OnAborted(true, newDevice);
                }
            }
            finally
            {
                // newDevice is disposed even if a command throws, which also releases the extra
                // handle.
                if (newDevice != null)
                {
                    newDevice.Dispose();
                }
            }
        }

        /// <summary>
        /// Stops any asynchronous FIFO Read as initiated by
        /// <see cref="ReadFifo"/>
        /// for waveform 0.
        /// </summary>
        public void AbortFifoReadSameHandle()
        {
            AbortFifoReadSameHandle(0);
        }

        /// <summary>
        /// Stops any asynchronous FIFO Read as initiated by
        /// <see cref="ReadFifo"/>,
        /// for the given waveform.
        /// </summary>
        /// <param name="waveform"></param>
        public void AbortFifoReadSameHandle(byte waveform)
        {
            if (_traceEnabled)
                Trace.WriteLine("\r\nAbortFifoReadSameHandle");

            if (_pendingOperationCount == 0)
            {
                OnAborting(false, null);
            }

            // Pipe 2 is the read pipe in ReadFifo and the abort methods, and pipe 4 is the one
            // used by AbortFifoWrite.
            ResetReadData(DATA_PIPE_IN);

            // A 2-bit slave FIFO stream never sent the abort-read-FIFO command, so it is not
            // sent here either.
            if (waveform != GPIF_WAVEFORM_VELBEBEX_2BIT_SLAVE_FIFO)
            {
                IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_ABORT_READ_FIFO() });
            }

            _device.ResetPipe(DATA_PIPE_IN);
            _device.AbortOperation(DATA_PIPE_IN);
            // The FIFO state goes back to Idle here, since this can be called from outside
            // ReadFifo's finally block.
            SetFifoOperation(FifoOperation.Idle);

            if (_pendingOperationCount == 0)
            {
                OnAborted(false, null);
            }
        }

        /// <summary>
        /// Stops any asynchronous FIFO Read as initiated by
        /// <see cref="ReadFifo"/>
        /// </summary>
        public void AbortFifoRead()
        {
            AbortFifoRead(0);
        }

        /// <summary>
        /// Stops any asynchronous FIFO Read as initiated by
        /// <see cref="ReadFifo"/>
        /// </summary>
        /// <param name="waveform"></param>
        public void AbortFifoRead(byte waveform)
        {
            if (_traceEnabled)
                Trace.WriteLine("\r\nAbortFifoRead");

            AbortFifoReadSameHandle(waveform);

            // The counter goes up after the abort, so the abort hooks run only on the first
            // abort after a read. Later aborts skip them until ReadFifo resets the counter to 0.
            _pendingOperationCount++;
        }

        /// <summary>
        /// Stops any asynchronous FIFO Write as initiated by
        /// <see cref="WriteFifo"/>
        /// </summary>
        public void AbortFifoWrite()
        {
            if (_traceEnabled)
                Trace.WriteLine("\r\nAbortFifoWrite");

            ResetReadData(0x04);

            _device.ResetPipe(4);
            _device.AbortOperation(4);
            // Counted the same way as AbortFifoRead, so a following same-handle read abort skips
            // the abort hooks.
            _pendingOperationCount++;
        }

        /// <summary>
        /// scans the I2C bus over the default address range.
        /// </summary>
        /// <returns>an array of I2C bytes containing the available I2C addresses</returns>
        public byte[] ScanI2C()
        {
            return ScanI2C(null);
        }

        /// <summary>
        /// Scans the I2C bus, either over the default address range or over the given addresses.
        /// </summary>
        /// <param name="addressMask">the addresses that should exist</param>
        /// <returns>an array of I2C bytes containing the I2C addresses that responded</returns>
        public byte[] ScanI2C(byte[] addressMask)
        {
            List<byte> devices = new List<byte>();

            // With no mask, addresses 0 to 0xFE (the shifted EEPROM addresses 0xA0 and 0xC0
            // included) are probed one by one, and each probe may hit a bus time-out.
            if (addressMask == null)
                for (byte i = 0; i < 0xFF; ++i)
                {
                    if (ScanI2C(i))
                    {
                        devices.Add(i);
                    }
                }
            else
                for (int i = 0; i < addressMask.Length; ++i)
                {
                    // Addresses are kept in mask order, and a duplicate in the mask gives a
                    // duplicate result. An empty mask returns an empty array.
                    if (ScanI2C(addressMask[i]))
                    {
                        devices.Add(addressMask[i]);
                    }
                }

            return devices.ToArray();
        }

        /// <summary>
        /// Writes I2C data to the I2C device specified by deviceAddress.
        /// </summary>
        /// <param name="deviceAddress">byte address of the I2C device</param>
        /// <param name="data">an array of data that is to be written to it</param>
        /// <returns>if the I2C write was ACK'd.</returns>
        public bool WriteI2C(byte deviceAddress, params byte[] data)
        {
            // A null data array throws at data.Length before anything is sent.
            return WriteI2C(deviceAddress, data, 0, data.Length);
        }

        /// <summary>
        /// Writes I2C data to the I2C device specified by deviceAddress.
        /// </summary>
        /// <param name="deviceAddress">byte address of the I2C device</param>
        /// <param name="data">an array of byte data that is to be written</param>
        /// <param name="offset">point to start fetching from the data array</param>
        /// <param name="count">number of bytes to read from data</param>
        /// <returns>if the I2C write was ACK'd</returns>
        public bool WriteI2C(byte deviceAddress, byte[] data, int offset, int count)
        {
            // Only the requested slice is copied, so the command carries exactly count bytes. An
            // out-of-range offset or count makes Array.Copy throw.
            byte[] payload = new byte[count];
            Array.Copy(data, offset, payload, 0, count);

            byte[] reply = IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_WRITE_I2C(deviceAddress, payload) });
            // The first reply byte is the acknowledge flag. Any non-zero value counts as ACK'd.
            return reply[0] > 0;
        }

        /// <summary>
        /// Reads I2C data from the I2C device specified by deviceAddress.
        /// </summary>
        /// <param name="deviceAddress">byte address of the I2C device</param>
        /// <param name="data">an array of data that read from it</param>
        /// <param name="offset">point to start placing data in the data array</param>
        /// <param name="count">number of bytes to read</param>
        /// <returns>always true</returns>
        public bool ReadI2C(byte deviceAddress, byte[] data, int offset, int count)
        {
            // count is cast to byte, so values above 255 wrap (256 becomes 0). The copy still uses
            // the full count and throws if the reply is shorter.
            byte[] result = IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_READ_I2C(deviceAddress, (byte)count) });
            Array.Copy(result, 0, data, offset, count);
            return true;
        }

        private static byte ToSpeedFlag(BusSpeed speed)
        {
            switch (speed)
            {
                case BusSpeed.I2C_100k: return 0;
                case BusSpeed.I2C_400k: return 1;
                // FX2LP only supports flags 0 and 1, so 1000k is rejected here. ToSpeedCode
                // accepts 1000k for FX3.
                default: throw new ArgumentException("cannot manage fast-fast mode yet");
            }
        }

        private static byte ToSpeedCode(BusSpeed speed)
        {
            byte code;
            switch (speed)
            {
                case BusSpeed.I2C_100k: code = 0; break;
                case BusSpeed.I2C_400k: code = 1; break;
                case BusSpeed.I2C_1000k: code = 2; break;
                default: throw new ArgumentException("cannot manage fast-fast mode yet");
            }
            return code;
        }

        BusSpeed IBusAccess.Speed
        {
            get
            {
                return _busSpeed;
            }
            set
            {
                try
                {
                    switch (DeviceType)
                    {
                        case DeviceTypes.FX2:
                            IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_WRITE_EXTENDED_REGISTER((FX2LP_EXTENDED_REGISTERS)0x56, ToSpeedFlag(value), 1) });
                            break;
                        case DeviceTypes.FX3:
                            byte[] fx3Command = new byte[2];
                            fx3Command[0] = 0x07;
                            fx3Command[1] = ToSpeedCode(value);

                            WriteCommand(fx3Command);
                            break;

                        default:
                            throw new InvalidOperationException("unknown controller: " + DeviceType);
                    }

                    // The cached speed is updated only after the device command goes through. Any
                    // failure, including an unsupported speed or controller, is rethrown as
                    // UsbCommunicationsException and leaves the cache unchanged.
                    _busSpeed = value;
                }
                catch (Exception)
                {
                    throw new UsbCommunicationsException();
                }
            }
        }

        byte[] IBusAccess.Scan()
        {
            return ScanI2C();
        }

        byte[] IBusAccess.Scan(byte[] addressMask)
        {
            return ScanI2C(addressMask);
        }

        bool IBusAccess.Write(byte deviceAddress, byte[] data, int offset, int count)
        {
            return WriteI2C(deviceAddress, data, offset, count);
        }

        bool IBusAccess.Read(byte deviceAddress, byte[] data, int offset, int count)
        {
            return ReadI2C(deviceAddress, data, offset, count);
        }

        /// <summary>
        /// Scans I2C bus - just one address
        /// </summary>
        /// <param name="address">I2C bus address to scan</param>
        /// <returns>If access to given address was ACK'd</returns>
        public bool ScanI2C(byte address)
        {
            byte[] reply;
            // FX3 firmware from 1.4.2 on is probed with a one-byte read that returns the ACK
            // state. Older FX3 and FX2LP are probed with a zero-length write instead.
            if (DeviceType == DeviceTypes.FX3 && FirmwareVersion >= new Version(1, 4, 2))
            {
                reply = IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_READ_I2C_WITH_STATUS(address, 1) });
                return reply[0] > 0;
            }

            reply = IssueIoCommands(new IO_COMMAND[] { new IO_COMMAND_WRITE_I2C(address, new byte[0]) });
            return reply[0] > 0;
        }

        /// <summary>
        /// attempts to obtain EEPROM access on the I2C bus.
        /// The bus time-outs may be long (hanging for a second or so)
        /// </summary>
        /// <returns>the address of the EEPROM, or 0 if none was found</returns>
        public byte FindEEPROM()
        {
            // Known types skip bus probing entirely and get address 0xA0 with 64 KiB and zeroed
            // table offsets, avoiding the slow probes.
            if (IsKnownEepromType)
            {
                // 0x50 << 1 = 0xA0, the 7-bit address shifted into the 8-bit form that ScanI2C and
                // the I2C commands take here.
                _eepromAddress = 0x50 << 1;
                _eepromSize = 0x10000;
                _eepromScrambledSectionOffset = 0;
                _eepromTableOffset = 0;
                return _eepromAddress;
            }

            log("\r\nTesting default EEPROM address");

            // default address 0xA0: 7-bit 0x50 format
            if (ScanI2C((byte)(0x50 << 1)))
            {
                log("\r\nKnown EEProm type: address offsets are 256");
                _eepromAddress = 0x50 << 1;
                // Both branches set the same 64 KiB size.
                if (DeviceType == DeviceTypes.FX2)
                {
                    _eepromSize = 0x10000;
                }
                else
                {
                    _eepromSize = 0x10000;
                }
                return _eepromAddress;
            }

            // This is the second probe, at 0x60 << 1 = 0xC0, and only runs when 0xA0 did not
            // answer.
            if (ScanI2C((byte)(0x60 << 1)))
            {
                log("\r\nTesting address of USB Port on OEM Digitizer");
                _eepromAddress = 0x60 << 1;
                _eepromSize = 0x10000;
                return _eepromAddress;
            }

            log("\r\nErased EEPROM address");
            // A result of 0 with size 0 means no EEPROM was found. Callers should check for 0
            // before using the address.
            _eepromAddress = 0;
            _eepromSize = 0;
            return _eepromAddress;
        }

        /// <summary>
        /// indicates whether dedicated firmware functions to write, erase or verify flash memory
        /// are available for this device
        /// </summary>
        public bool DedicatedFlashCommandsAvailable
        {
            get
            {
                switch (DeviceType)
                {
                    case DeviceTypes.FX3:
                        return FirmwareVersion >= new Version(1, 12, 20, 0);

                    default: return false;
                }
            }
        }
    }
}
