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
        public virtual void SetGPIFFrequency(double value)
        {
            byte _frequency=0x00;

            // Only this USB chip type supports setting the interface frequency. Any other type
            // throws before a command is sent.
            if (this._device.IOType != ID.USBCHIPIO_PID)
                throw new Exception("Invalid enum for USB used: " + _device.IOType.ToString());

            // An exact floating-point match against the two enum values is required. Any other
            // value, including a close one, throws "Invalid setting".
            switch (value)
            {
                case (double)Freq.SPEED_10MHZ:
                    _frequency = 0x00;
                    break;
                case (double)Freq.SPEED_6MHZ:
                    _frequency = 0x04;
                    break;
                default:
                    throw new Exception("Invalid setting");
            }
            if (this._traceEnabled)
                Trace.WriteLine("ADI GPIF USBIO Trigger Frequency Hz: " + value / 3);
            // Command 193 carries the frequency code and is followed by a second command in the
            // same batch. GPIF_Frequency is only updated after Cmds returns, so a throwing send
            // leaves the stored value unchanged.
            this.Cmds(new IO_COMMAND[2] { new IO_COMMAND(193, 0, _frequency, 0, null), new IO_COMMAND(1, false) });
            this.GPIF_Frequency = value;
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
            
            // Waveform 2 is refused here and in the read methods because the trigger-line
            // multi-sweep mode must go through the Raw methods.
            if (waveform == 2)
                throw new InvalidOperationException("This function cannot be used to perform multiple sweeps using the trigger line. Use RawWriteFifo instead.");
            

            // The write lock serialises whole write sequences: start command, data transfer and,
            // in blocking mode, the completion wait.
            lock(_deviceFifoWriteLock)
            {
                this._pendingOperationCount = 0;
                this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.WriteInProgress;
                try
                {
                    
                    // With blocking writes on this device, the start command also asks for an
                    // event. The event loop after the transfer waits for it, so the method only
                    // returns once the device reports completion.
                    if ((this._device.IOType == ID.USBCHIPIO_PID ) && this._useProperBlockingFifoWrite)
                    {
                        //send command to start running of waveform (GEN WAVEFORM)
                        this.Cmds(new IO_COMMAND((uint)count, waveform, IO_COMMAND_FIFO_FLAGS.IO_COMMAND_FIFO_FLAG_ST | IO_COMMAND_FIFO_FLAGS.IO_COMMAND_FIFO_FLAG_EV));
                    }
                    else
                    {
                        this.Cmds(new IO_COMMAND((uint)count, waveform, IO_COMMAND_FIFO_FLAGS.IO_COMMAND_FIFO_FLAG_ST));
                        if (this._device.IOType == ID.USBCHIPIO_PID)
                        {
                            // On this device, without event-based blocking, a fixed pause follows
                            // the start command so the device is ready before the data transfer
                            // begins.
                            Thread.Sleep(69);
                        }
                    }
                    
                    //send data for the waveform to be processed (from PC -> uC (SRAM) -> FPGA) (GEN_USER_DATA)
                    this.RawWriteFifo(data, offset, count);
                    if ((this._device.IOType == ID.USBCHIPIO_PID) && this._useProperBlockingFifoWrite)
                    {
                        byte[] buf = default(byte[]);
                        // Polls one event at a time until the device reports the value 1. There is
                        // no timeout or retry limit, so a device that never reports 1 keeps this
                        // loop spinning while the write lock is held.
                        while (true)
                        {
                            buf = this.RawGetEvents(1);//Get event (GET_EVENTS)
                            if (buf[0] == 1)
                                break;
                        }
                    }
                    
                }
                finally
                {
                    this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.Idle;
                }
            }
        }


        /// <param name="waveform"></param>
        public void BeginFifoRead(byte waveform, long count)
        {
            if (waveform == 2)
                throw new InvalidOperationException("This function cannot be used to perform multiple sweeps using the trigger line. Use RawReadFifo instead.");

            // The state is set before the command lock is taken and is not reset on failure. If a
            // status check throws, the state stays ReadInProgress until EndFifoRead or another
            // FIFO call changes it.
            this._pendingOperationCount = 0;
            this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.ReadInProgress;
            lock(_deviceCommandPipeLock)
            {
                VelbebexStatus status = default(VelbebexStatus);
                // A WinUsb-backed device takes the pipe transfer directly. Any other device first
                // needs command 243 on the command pipe before the transfer on pipe 2.
                VelbebexUsbDevice2_WinUsb bus = this._device as VelbebexUsbDevice2_WinUsb;
                if (!(bus != null))
                {
                    this.Cmds(new IO_COMMAND(243, null));
                    status = VelbebexWinUsbTransfer(this._device, 2);
                }
                else
                    status = VelbebexWinUsbTransfer(bus, 2);
                // Status codes map to exceptions: a bus read error becomes TimeoutException, a
                // disconnect becomes ObjectDisposedException, and anything else becomes
                // IOException.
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
                this.Cmds(new IO_COMMAND((uint)count, waveform, IO_COMMAND_FIFO_FLAGS.IO_COMMAND_FIFO_FLAG_ST));
            }
        }


        public void EndFifoRead()
        {
            // EndFifoRead is only valid after BeginFifoRead has set the ReadInProgress state.
            if (this.CurrentFifoOperation != GenericFirmwareDevice.FifoOperation.ReadInProgress)
                throw new InvalidOperationException("The current operation progress is independent from the number of times");
            lock(_deviceCommandPipeLock)
            {
                VelbebexUsbDevice2_WinUsb bus = this._device as VelbebexUsbDevice2_WinUsb;
                // The transfer status is ignored here, so a failed stop still returns the state to
                // Idle.
                if (bus != null)
                    VelbebexWinUsbTransfer(bus, 2);
                else
                {
                    //Get Pipe 2 to stop
                    this.Cmds(new IO_COMMAND[1] { new IO_COMMAND(243, null) });
                    VelbebexWinUsbTransfer(this._device, 2);
                }
            }
            this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.Idle;
        }

        /// <summary>
        /// Resets the given pipe while holding the read lock, so a read already in progress
        /// finishes first. The state always goes back to Idle, even when an exception is thrown.
        /// </summary>
        public void ResetReadFifo(int pipe)
        {
            //must ensure other reads are completed first
            lock(_deviceFifoReadLock)
            {
                VelbebexStatus status = default(VelbebexStatus);
                this._pendingOperationCount = 0;
                this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.ReadInProgress;

                try
                {
                    //send pipe to RawResetReadFifo
                    status = this.VelbebexWinUsbResetPipe(pipe);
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
                    this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.Idle;
                }

            }
        }


        /// <summary>
        /// Reads straight from the given pipe with no start command. This lets a caller drive
        /// sweeps, such as waveform 2, through its own commands.
        /// </summary>
        public void RawReadFifo(Array data, int offset, int count, int pipe)
        {

            lock (_deviceFifoReadLock)
            {
                VelbebexStatus status = default(VelbebexStatus);
                this._pendingOperationCount = 0;
                this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.ReadInProgress;

                try
                {
                    // The status is mapped as in the other reads. The finally block returns the
                    // state to Idle, so one failed read does not block later ones.
                    status = this.VelbebexWinUsbReadPipe(data, offset, count, pipe);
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
                    this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.Idle;
                }
            }
        }

        /// <summary>
        /// The full read sequence: prepare pipe 2, send the start command with the byte count, then
        /// read the data. Both the read lock and the state cover the whole sequence.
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
                this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.ReadInProgress;
                try
                {
                    // The command lock is held only while the transfer and start commands are
                    // sent. The bulk read below runs under the read lock alone, which frees the
                    // command pipe during the transfer.
                    lock (_deviceCommandPipeLock)
                    {
                        VelbebexUsbDevice2_WinUsb bus = this._device as VelbebexUsbDevice2_WinUsb;
                        if (bus == null)
                        {
                            this.Cmds(new IO_COMMAND(243, null));
                            status = VelbebexWinUsbTransfer(this._device, 2);
                        }
                        else
                            status = VelbebexWinUsbTransfer(bus, 2);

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

                        // The byte array count is passed through as the byte count the firmware
                        // should produce.
                        this.Cmds(new IO_COMMAND[1] { new IO_COMMAND((uint)count, waveform, IO_COMMAND_FIFO_FLAGS.IO_COMMAND_FIFO_FLAG_ST) });
                    }

                    status = VelbebexWinUsbReadPipe(data, offset, count);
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
                    this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.Idle;
                }
            }
        }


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
                this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.ReadInProgress;
                try
                {
                    lock (_deviceCommandPipeLock)
                    {
                        VelbebexUsbDevice2_WinUsb bus = this._device as VelbebexUsbDevice2_WinUsb;
                        if (bus == null)
                        {
                            this.Cmds(new IO_COMMAND(243, null));
                            status = VelbebexWinUsbTransfer(this._device, 2);
                        }
                        else
                            status = VelbebexWinUsbTransfer(bus, 2);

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
                        // The firmware counts in bytes, so the ushort element count is doubled.
                        // For example, 512 samples are requested as 1024 bytes, while the pipe
                        // read below still takes the element count.
                        this.Cmds(new IO_COMMAND((uint)(count * 2), waveform, IO_COMMAND_FIFO_FLAGS.IO_COMMAND_FIFO_FLAG_ST));
                    }
                    status= VelbebexWinUsbReadPipe(data, offset, count);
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
                    this.CurrentFifoOperation = GenericFirmwareDevice.FifoOperation.Idle;
                }
            }
        }
        #endregion

        #endregion
    }
}
