/*
 * Runs the device's FIFO transfers and sets its GPIF clock. Firmware command objects go out
 * through IssueIoCommands, and data moves through WriteData, ReadData, RawReadData and
 * ResetReadData. Each FIFO method resets the pending operation counter, marks the shared FIFO
 * state as Write or Read, and sets Idle again in a finally block; BeginFifoRead is the exception
 * and leaves Read set for EndFifoRead to clear. Writes are serialized on the write lock and reads
 * on the read lock. Each read's abort-then-start command pair runs under the command pipe lock, so
 * no other command can be sent between the two. Non-OK statuses that are checked become
 * TimeoutException, ObjectDisposedException or IOException.
 */
using Velbebex.IO;
using Velbebex.IO.Usb;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.I2C;
using System.Linq;
using System.Threading;

namespace Velbebex.Development
{
    public partial class GenericFirmwareDevice : IDisposable, IBusAccess
    {
        #region Methods
        #region USBIO
        /// <summary>
        /// Sets the GPIF clock on FX2 devices and only accepts the two Freq values handled in the
        /// switch. On success the requested value is kept in _gpifClockFrequency.
        /// </summary>
        public virtual void SetGPIFFrequency(double value)
        {
            byte frequencyCode=0x00;

            // The device type is checked before the value, so a non-FX2 device throws even when
            // given a valid frequency.
            if (this.DeviceType != DeviceTypes.FX2)
                throw new Exception("Invalid enum for USB used: " + DeviceType.ToString());

            // The switch compares doubles against enum values cast to double, so only exact
            // matches are accepted. A value of 10 MHz selects code 0x00 and 6 MHz selects 0x04;
            // any other number throws before any command is sent.
            switch (value)
            {
                case (double)Freq.SPEED_10MHZ:
                    frequencyCode = 0x00;
                    break;
                case (double)Freq.SPEED_6MHZ:
                    frequencyCode = 0x04;
                    break;
                default:
                    throw new Exception("Invalid setting");
            }
            // Tracing only runs when _traceEnabled is set and does not affect what is sent to the
            // device.
            if (this._traceEnabled)
                Trace.WriteLine("ADI GPIF USBIO Trigger Frequency Hz: " + value / 3);
            // Command 193 carries the frequency code and is followed by a second command in the
            // same batch. The GPIF frequency is only stored after the commands return, so a throwing
            // send leaves the stored value unchanged.
            this.IssueIoCommands(new IO_COMMAND[2] { new USB_IO_WRITE_GPIF_FREQ(frequencyCode), new IO_COMMAND_DELAY_MS(1, false) });
            this._gpifClockFrequency = value;
        }


        #endregion

        #region Fifo Methods
        /// <summary>
        /// Writes an number of a predefined WaveForm to an IO Pin
        /// </summary>
        /// <param name="waveform"></param>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public void WriteFifo(byte waveform, byte[] data, int offset, int count)
        {
            
            // Waveform 2 is rejected here; the exception message points callers to RawWriteFifo
            // for that case.
            if (waveform == 2)
                throw new InvalidOperationException("This function cannot be used to perform multiple sweeps using the trigger line. Use RawWriteFifo instead.");
            

            // The write lock stops two writers from interleaving their start commands and data
            // blocks. It does not exclude readers, which use separate locks.
            lock(_deviceFifoWriteLock)
            {
                // The pending operation counter is cleared before each transfer so that counts
                // from an earlier operation do not carry over.
                this._pendingOperationCount = 0;
                this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Write);
                try
                {
                    
                    // FX2 devices with blocking writes enabled send the write command with both
                    // flags. The code then waits for completion after the data is sent, rather
                    // than sleeping before it.
                    if ((this.DeviceType == DeviceTypes.FX2 ) && this._useProperBlockingFifoWrite)
                    {
                        //send command to start running of waveform (GEN WAVEFORM)
                        this.IssueIoCommands(new IO_COMMAND_WRITE_FIFO((uint)count, waveform, IO_COMMAND_FIFO_FLAGS.NonBlocking | IO_COMMAND_FIFO_FLAGS.Blocking));
                    }
                    else
                    {
                        // In every other case the write command is non-blocking. This is the only
                        // path with no completion poll afterwards.
                        this.IssueIoCommands(new IO_COMMAND_WRITE_FIFO((uint)count, waveform, IO_COMMAND_FIFO_FLAGS.NonBlocking));
                        if (this.DeviceType == DeviceTypes.FX2)
                        {
                            // Non-blocking FX2 writes pause for FIFO_START_DELAY after the start
                            // command so the device has time to begin before WriteData pushes the
                            // payload.
                            Thread.Sleep(FIFO_START_DELAY);
                        }
                    }
                    
                    //send data for the waveform to be processed (from PC -> uC (SRAM) -> FPGA) (GEN_USER_DATA)
                    this.WriteData(data, offset, count);
                    // This is the same condition as the first branch, so the poll only runs when
                    // the blocking command was sent.
                    if ((this.DeviceType == DeviceTypes.FX2) && this._useProperBlockingFifoWrite)
                    {
                        byte[] status = default(byte[]);
                        // The loop polls the device repeatedly and only leaves once the first
                        // status byte equals 1; any other value issues another query.
                        while (true)
                        {
                            status = this.IssueIoCommands(new USB_IO_IS_GPIF_DONE());//Get event (GET_EVENTS)
                            if (status[0] == 1)
                                break;
                        }
                    }
                    
                }
                finally
                {
                    // Idle is restored even when a command or WriteData throws, so the shared FIFO
                    // state never stays at Write after this method returns.
                    this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Idle);
                }
            }
        }


        /// <param name="waveform"></param>
        public void BeginFifoRead(byte waveform, long count)
        {
            // This is the same waveform 2 guard as WriteFifo; the message directs callers to
            // RawReadFifo instead.
            if (waveform == 2)
                throw new InvalidOperationException("This function cannot be used to perform multiple sweeps using the trigger line. Use RawReadFifo instead.");

            // The state is set before the command lock is taken and is not reset on failure. If a
            // status check throws, the state stays Read until EndFifoRead or another
            // FIFO call changes it.
            this._pendingOperationCount = 0;
            this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Read);
            // Unlike ReadFifo, this takes only the command pipe lock and not the FIFO read lock.
            // The data itself is expected to be read later by the caller.
            lock(_deviceCommandPipeLock)
            {
                VelbebexStatus status = default(VelbebexStatus);
                // When the device is the WinUsb type, only the host-side pipe abort is needed.
                // Other device types first send the firmware abort-read command and then abort the
                // pipe.
                VelbebexUsbDevice2_WinUsb winUsbDevice = this._device as VelbebexUsbDevice2_WinUsb;
                if (winUsbDevice == null)
                {
                    this.IssueIoCommands(new IO_COMMAND_ABORT_READ_FIFO());
                    status = this._device.AbortOperation(DATA_PIPE_IN);
                }
                else
                    status = winUsbDevice.AbortOperation(DATA_PIPE_IN);
                // The status checked here comes only from AbortOperation. Failures from
                // IssueIoCommands surface, if at all, as exceptions from that call.
                if(status != VelbebexStatus.VELBEBEX_OK)
                {
                    if (status == VelbebexStatus.VELBEBEX_BUS_READ_ERROR)
                    {
                        throw new TimeoutException();
                    }
                    if (status == VelbebexStatus.VELBEBEX_DEVICE_DISCONNECTED)
                    {
                        throw new ObjectDisposedException("The device is unplugged.");
                    }
                    throw new IOException("Could not send command to device.");
                }
                //**********************************This is the command that starts the sweep *******************************************************
                this.IssueIoCommands(new IO_COMMAND_READ_FIFO((uint)count, waveform, IO_COMMAND_FIFO_FLAGS.NonBlocking));
            }
        }


        /// <summary>
        /// Stops a read started by BeginFifoRead by aborting the inbound data pipe, then returns
        /// the FIFO state to Idle.
        /// </summary>
        public void EndFifoRead()
        {
            // EndFifoRead is only valid after BeginFifoRead has set the Read state.
            if (this.GetFifoOperation() != GenericFirmwareDevice.FifoOperation.Read)
                throw new InvalidOperationException("The current operation progress is independent from the number of times");
            // The abort runs under the command pipe lock so it cannot fall between another
            // caller's abort-and-start pair.
            lock(_deviceCommandPipeLock)
            {
                VelbebexUsbDevice2_WinUsb winUsbDevice = this._device as VelbebexUsbDevice2_WinUsb;
                // The statuses returned by AbortOperation here are not checked, so a failed abort
                // still ends with the state set to Idle.
                if (winUsbDevice != null)
                    winUsbDevice.AbortOperation(DATA_PIPE_IN);
                else
                {
                    //Get Pipe 2 to stop
                    this.IssueIoCommands(new IO_COMMAND[1] { new IO_COMMAND_ABORT_READ_FIFO() });
                    this._device.AbortOperation(DATA_PIPE_IN);
                }
            }
            // Idle is set after the lock is released. If the abort throws, this line is skipped
            // and the state stays at Read.
            this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Idle);
        }

        /// <summary>
        /// Flushes the given pipe through ResetReadData while holding the read lock, with the state
        /// marked Read for the length of the call.
        /// </summary>
        public void ResetReadFifo(int pipe)
        {
            //must ensure other reads are completed first
            lock(_deviceFifoReadLock)
            {
                VelbebexStatus status = default(VelbebexStatus);
                this._pendingOperationCount = 0;
                // Marking Read here lets GetFifoOperation report a read in progress while the
                // flush runs.
                this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Read);

                try
                {
                    //flush the pipe through ResetReadData
                    status = this.ResetReadData(pipe);
                    // Status mapping: a bus read error becomes TimeoutException, a disconnected
                    // device becomes ObjectDisposedException, and any other failure becomes
                    // IOException.
                    if (status != VelbebexStatus.VELBEBEX_OK)
                    {
                        if (status == VelbebexStatus.VELBEBEX_BUS_READ_ERROR)
                        {
                            throw new TimeoutException();
                        }
                        if (status == VelbebexStatus.VELBEBEX_DEVICE_DISCONNECTED)
                        {
                            throw new ObjectDisposedException("The device is unplugged.");
                        }
                        throw new IOException("Could not send command to device.");
                    }

                }
                finally
                {
                    // Idle is always restored here, including after one of the exceptions above.
                    this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Idle);
                }

            }
        }


        /// <summary>
        /// Reads raw data from an explicit pipe into any Array with no start command and no
        /// waveform check. This is the path the waveform 2 messages refer to.
        /// </summary>
        public void RawReadFifo(Array data, int offset, int count, int pipe)
        {

            // Holding the read lock keeps this read from overlapping ResetReadFifo or ReadFifo on
            // the same device.
            lock (_deviceFifoReadLock)
            {
                VelbebexStatus status = default(VelbebexStatus);
                this._pendingOperationCount = 0;
                this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Read);

                try
                {
                    // The offset and count are passed through unchanged; their units depend on
                    // RawReadData.
                    status = this.RawReadData(data, offset, count, pipe);
                    if (status != VelbebexStatus.VELBEBEX_OK)
                    {
                        if (status == VelbebexStatus.VELBEBEX_BUS_READ_ERROR)
                        {
                            throw new TimeoutException();
                        }
                        if (status == VelbebexStatus.VELBEBEX_DEVICE_DISCONNECTED)
                        {
                            throw new ObjectDisposedException("The device is unplugged.");
                        }
                        throw new IOException("Could not send command to device.");
                    }
                }
                finally
                {
                    this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Idle);
                }
            }
        }

        /// <summary>
        /// Starts a FIFO read of count bytes and fills data from offset. It covers the whole
        /// sequence: abort any earlier read, send the read command, then receive the data.
        /// </summary>
        public void ReadFifo(byte waveform, byte[] data, int offset, int count)
        {
            if (waveform == 2)
            {
                throw new InvalidOperationException("This function cannot be used to perform multiple sweeps using the trigger line. Use RawReadFifo instead.");
            }
            lock (_deviceFifoReadLock)
            {
                this._pendingOperationCount = 0;
                VelbebexStatus status = default(VelbebexStatus);
                this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Read);
                try
                {
                    // The command pipe lock is nested inside the read lock and held only while
                    // commands are sent. It is released before the data transfer, which may take a
                    // long time.
                    lock (_deviceCommandPipeLock)
                    {
                        // The earlier read is aborted before the new command is sent, so stale
                        // data from a previous transfer is not returned as part of this one.
                        VelbebexUsbDevice2_WinUsb winUsbDevice = this._device as VelbebexUsbDevice2_WinUsb;
                        if (winUsbDevice == null)
                        {
                            this.IssueIoCommands(new IO_COMMAND_ABORT_READ_FIFO());
                            status = this._device.AbortOperation(DATA_PIPE_IN);
                        }
                        else
                            status = winUsbDevice.AbortOperation(DATA_PIPE_IN);

                        if (status != VelbebexStatus.VELBEBEX_OK)
                        {
                            if (status == VelbebexStatus.VELBEBEX_BUS_READ_ERROR)
                            {
                                throw new TimeoutException();
                            }
                            if (status == VelbebexStatus.VELBEBEX_DEVICE_DISCONNECTED)
                            {
                                throw new ObjectDisposedException("The device is unplugged.");
                            }
                            throw new IOException("Could not send command to device.");
                        }

                        // The byte count sent to the device equals count, because each element of
                        // a byte buffer is one byte.
                        this.IssueIoCommands(new IO_COMMAND[1] { new IO_COMMAND_READ_FIFO((uint)count, waveform, IO_COMMAND_FIFO_FLAGS.NonBlocking) });
                    }

                    // ReadData runs outside the command lock, so other commands can go out while
                    // this thread waits for the data.
                    status = ReadData(data, offset, count);
                    if (status != VelbebexStatus.VELBEBEX_OK)
                    {
                        if (status == VelbebexStatus.VELBEBEX_BUS_READ_ERROR)
                        {
                            throw new TimeoutException();
                        }
                        if (status == VelbebexStatus.VELBEBEX_DEVICE_DISCONNECTED)
                        {
                            throw new ObjectDisposedException("The device is unplugged.");
                        }
                        throw new IOException("Could not send command to device.");
                    }

                    // Returning here still runs the finally block, which sets the state back to
                    // Idle.
                    return;
                }
                finally
                {
                    this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Idle);
                }
            }
        }


        /// <summary>
        /// This overload does the same as the byte overload but for 16-bit samples, so the device
        /// is asked for twice as many bytes as there are elements.
        /// </summary>
        public void ReadFifo(byte waveform, ushort[] data, int offset, int count)
        {
            if (waveform == 2)
            {
                throw new InvalidOperationException("This function cannot be used to perform multiple sweeps using the trigger line. Use RawReadFifo instead.");
            }
            lock (_deviceFifoReadLock)
            {
                this._pendingOperationCount = 0;
                VelbebexStatus status = default(VelbebexStatus);
                this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Read);
                try
                {
                    lock (_deviceCommandPipeLock)
                    {
                        VelbebexUsbDevice2_WinUsb winUsbDevice = this._device as VelbebexUsbDevice2_WinUsb;
                        if (winUsbDevice == null)
                        {
                            this.IssueIoCommands(new IO_COMMAND_ABORT_READ_FIFO());
                            status = this._device.AbortOperation(DATA_PIPE_IN);
                        }
                        else
                            status = winUsbDevice.AbortOperation(DATA_PIPE_IN);

                        if (status != VelbebexStatus.VELBEBEX_OK)
                        {
                            if (status == VelbebexStatus.VELBEBEX_BUS_READ_ERROR)
                            {
                                throw new TimeoutException();
                            }
                            if (status == VelbebexStatus.VELBEBEX_DEVICE_DISCONNECTED)
                            {
                                throw new ObjectDisposedException("The device is unplugged.");
                            }
                            throw new IOException("Could not send command to device.");
                        }
                        // The device count is in bytes, so count is doubled. For example, 512
                        // samples become a request for 1024 bytes. The multiply is in int before
                        // the cast, so a count above int.MaxValue / 2 overflows.
                        this.IssueIoCommands(new IO_COMMAND_READ_FIFO((uint)(count * 2), waveform, IO_COMMAND_FIFO_FLAGS.NonBlocking));
                    }
                    // ReadData receives the element count and not the byte count, so this count
                    // must match the halved size of the device request above.
                    status= ReadData(data, offset, count);
                    if (status != VelbebexStatus.VELBEBEX_OK)
                    {
                        if (status == VelbebexStatus.VELBEBEX_BUS_READ_ERROR)
                        {
                            throw new TimeoutException();
                        }
                        if (status == VelbebexStatus.VELBEBEX_DEVICE_DISCONNECTED)
                        {
                            throw new ObjectDisposedException("The device is unplugged.");
                        }
                        throw new IOException("Could not send command to device.");
                    }
                    return;
                }
                finally
                {
                    this.SetFifoOperation(GenericFirmwareDevice.FifoOperation.Idle);
                }
            }
        }
        #endregion

        #endregion
    }
}
