using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.I2C;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Velbebex.IO;
using Usb = Velbebex.IO.Usb;

namespace Velbebex.Development
{
    /// <summary>
    /// Implements common IO control and operation across all firmware devices
    /// </summary>
    public partial class GenericFirmwareDevice : IDisposable, IBusAccess
    {
        #region Device IO Control

        /// <summary>
        /// Issues IO control commands of the specified collection to the device
        /// </summary>
        /// <param name="cmds">Collection of IO commands to execute</param>
        /// <returns>Response data returned by the firmware for this command collection</returns>
        public byte[] IssueIoCommands(IO_COMMAND_COLLECTION cmds)
        {
            if (_traceEnabled)
            {
                Trace.WriteLine($"{nameof(IssueIoCommands)}: {cmds}");
            }
            DeviceStates state = _device.DeviceState;
            if (state == DeviceStates.Removed) throw new InvalidOperationException();
            if (state == DeviceStates.Closed) throw new InvalidOperationException("Device is not open");
            // A copy, so the caller's collection keeps only its own commands.
            cmds = new IO_COMMAND_COLLECTION(cmds);
            if (!cmds.HasFirmwareIdCommand())
            {
                // A firmware-ID register read is prepended when the caller did not include one, so
                // every batch starts with it; the register differs between FX3 and FX2LP boards.
                if (DeviceType == DeviceTypes.FX3) cmds.Insert(0, new IO_COMMAND_FX3_READ_REGISTER(FX3_REGISTERS.REG_FIRMWARE_ID));
                else cmds.Insert(0, new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.REG_FIRMWARE_ID));
            }
            // The collection is split into packets of at most COMMAND_PACKET_SIZE; each packet
            // carries its own expected response length.
            IO_COMMAND_PACKET[] packets = cmds.GetIoCommandPackets(COMMAND_PACKET_SIZE);
            List<byte> responseData = new List<byte>();

            #region Synchronized Block
            // Holding the pipe lock across the whole batch keeps each command packet paired with
            // its own control-endpoint read when several threads issue commands.
            lock (_deviceCommandPipeLock)
            {
                foreach (var packet in packets)
                {
                    byte[] packetBytes = packet.ToArray();
                    VelbebexStatus status = WriteCommand(packetBytes);
                    if (status != VelbebexStatus.Success) throw new InvalidOperationException();
                    byte[] response = new byte[packet.ResponseLength];
                    uint transferCount = (uint)response.Length;
                    // Packets that expect no reply skip the endpoint read and add nothing to the
                    // response buffer.
                    if (transferCount == 0) continue;
                    status = ReadCommand(response, ref transferCount);
                    // InvalidParameter throws InvalidOperationException and any other failing
                    // status (PipeError, a time-out, ...) IOException, so an unread buffer is
                    // never returned as a reply.
                    if (status != VelbebexStatus.Success)
                    {
                        if (status == VelbebexStatus.InvalidParameter) throw new InvalidOperationException();
                        throw new IOException();
                    }
                    responseData.AddRange(response);
                }
            }
            #endregion
            ExecuteCommandPackets(packets, responseData.ToArray());

            // The firmware-ID read is always the first command, so its response bytes lead the
            // buffer and are stripped here; callers get only the replies to their own commands.
            int startIndex = cmds[0].ResponseLength;
            byte[] retval = new byte[responseData.Count - startIndex];
            Array.Copy(responseData.ToArray(), startIndex, retval, 0, retval.Length);
            return retval;
        }
        
        #endregion

        /// <summary>
        /// Issues IO control commands of the specified collection to the device
        /// </summary>
        /// <param name="cmds">Collection of IO commands to execute</param>
        /// <returns>Response data returned by the firmware for this command collection</returns>
        public byte[] IssueIoCommands(params IO_COMMAND[] cmds) => IssueIoCommands(new IO_COMMAND_COLLECTION(cmds));

        /// <summary>
        /// Issues IO control commands of the specified collection to the device
        /// </summary>
        /// <param name="cmds">Collection of IO commands to execute</param>
        /// <returns>Response data returned by the firmware for this command collection</returns>
        public byte[] IssueIoCommands(IEnumerable<IO_COMMAND> cmds) => IssueIoCommands(new IO_COMMAND_COLLECTION(cmds));

        #region Fx3 Read FIFO Settings

        /// <summary>
        /// Reads the device's maximum transfer size of the read-FIFO pipe
        /// </summary>
        /// <returns>Maximum number of bytes allowed in a read-from-FIFO transfer</returns>
        public int GetReadFifoMaxTransferSize() => GetPipeMaxTransferSize(DATA_PIPE_IN);

        /// <summary>
        /// Reads the device's burst length of the read-FIFO pipe
        /// </summary>
        /// <returns>Burst length of read-from-FIFO transfers</returns>
        public int GetReadFifoBurstLength() => GetPipeBurstLength(DATA_PIPE_IN);

        /// <summary>
        /// Gets the maximum transfer size divided by the burst length, the
        /// maximum packet size in bytes for the read-FIFO interface.
        /// </summary>
        public int GetReadFifoMaxPacketSize() => GetReadFifoMaxTransferSize() / GetReadFifoBurstLength();

        /// <summary>
        /// Sets the REG_READ_FIFO_MAX_XFER_SIZE or packet size in bytes for the read-FIFO interface
        /// </summary>
        /// <param name="size">Size of the data payload, in bytes, of the packet data to send to firmware</param>
        public void SetReadFifoPacketSize(int size)
        {
            // The size travels in the 16-bit address field, so values above short.MaxValue are
            // truncated by the cast.
            IssueIoCommands(new IO_COMMAND_SET_FIFO_PKT_SIZE(DATA_PIPE_IN, (short)size));
            // The size is cached and returned by GetReadFifoPacketSize without reading the device
            // back.
            _readFifoPacketSize = size;
        }

        /// <summary>
        /// Returns the current read-FIFO packet size for the device
        /// </summary>
        public int GetReadFifoPacketSize() => _readFifoPacketSize;

        /// <summary>
        /// Resets the REG_READ_FIFO_MAX_XFER_SIZE or packet size to its default
        /// </summary>
        public void ResetReadFifoPacketSize()
        {
            if (DeviceType == DeviceTypes.FX2)
            {
                IssueIoCommands(new IO_COMMAND_SET_FIFO_PKT_SIZE(DATA_PIPE_IN));
                // FX2LP boards get the command with no size, and the cached value is set to the
                // computed maximum packet size.
                _readFifoPacketSize = GetReadFifoMaxPacketSize();
            }
            else
            {
                // The default is the maximum transfer size divided by the burst length; for
                // example 16384 bytes with a burst of 16 gives 1024.
                SetReadFifoPacketSize(GetReadFifoMaxPacketSize());
            }
        }

        #endregion

        #region Public/Protected FIFO Control

        /// <summary>
        /// Attempts to set the FIFO operation to the one specified
        /// </summary>
        /// <param name="op">New operation to set</param>
        /// <returns>True when successful, false otherwise</returns>
        protected bool TrySetFifoOperation(FifoOperation op)
        {
            bool retval = false;
            lock (_deviceFifoOperationLock)
            {
                // Fails without waiting when any operation other than Idle is running, so the
                // caller decides whether to retry.
                if (_deviceFifoOperation != FifoOperation.Idle)
                {
                    retval = false;
                }
                else
                {
                    _deviceFifoOperation = op;
                    System.Threading.Monitor.PulseAll(_deviceFifoOperationLock);
                    retval = true;
                }
            }
            return retval;
        }

        /// <summary>
        /// Sets the FIFO operation to the one specified
        /// </summary>
        /// <param name="op">New operation to set</param>
        protected void SetFifoOperation(FifoOperation op)
        {
            lock (_deviceFifoOperationLock)
            {
                _deviceFifoOperation = op;
                System.Threading.Monitor.PulseAll(_deviceFifoOperationLock);
            }
        }

        /// <summary>
        /// Sets the FIFO operation to the one specified, when there is no operation in progress
        /// </summary>
        /// <param name="op">New operation to set</param>
        protected void SetFifoOperationWaitForIdle(FifoOperation op)
        {
            lock (_deviceFifoOperationLock)
            {
                // Wait is inside a loop because PulseAll wakes every waiter, and another thread
                // may have claimed the FIFO before this one reacquires the lock.
                while (_deviceFifoOperation != FifoOperation.Idle)
                {
                    System.Threading.Monitor.Wait(_deviceFifoOperationLock);
                }
                _deviceFifoOperation = op;
                System.Threading.Monitor.PulseAll(_deviceFifoOperationLock);
            }
        }

        /// <summary>
        /// Gets the FIFO operation currently in progress
        /// </summary>
        /// <returns>FIFO operation in progress</returns>
        protected FifoOperation GetFifoOperation()
        {
            lock (_deviceFifoOperationLock)
            {
                return _deviceFifoOperation;
            }
        }

        /// <summary>
        /// Blocks the current execution thread until the FIFO 
        /// operation state is signalled and returns
        /// </summary>
        protected void WaitForFifoOperationCompletion()
        {
            lock (_deviceFifoOperationLock)
            {
                // Returns once the operation is back at Idle, at once when it already is; the loop
                // waits again after a pulse of any other state change.
                while (_deviceFifoOperation != FifoOperation.Idle)
                {
                    System.Threading.Monitor.Wait(_deviceFifoOperationLock);
                }
            }
        }

        #endregion

        #region Public FIFO Data Transfer Methods

        #region Private RAW API

        /// <summary>
        /// Writes firmware simulated FIFO data to the device
        /// </summary>
        /// <param name="data">Array of data to write</param>
        /// <param name="offset">Relative client array index at which to begin transferring sample data</param>
        /// <param name="count"># of bytes to transfer</param>
        /// <param name="pipe">Endpoint pipe number</param>
        public void RawWriteFifo(Array data, int offset, int count, int pipe)
        {
            lock (_deviceFifoWriteLock)
            {
                _pendingOperationCount = 0;
                SetFifoOperationWaitForIdle(FifoOperation.Write);
                try
                {
                            RawWriteData(data, offset, count, pipe);
                }
                finally
                {
                    // Restoring Idle in finally wakes any thread blocked in
                    // SetFifoOperationWaitForIdle, even when the write fails.
                    SetFifoOperation(FifoOperation.Idle);
                }
            }
        }

        #endregion
        /// <summary>
        /// Writes data to the device
        /// </summary>
        /// <param name="waveform">Waveform to write with</param>
        /// <param name="data">Array of data to write</param>
        /// <param name="offset">Relative client array index at which to begin transferring sample data</param>
        /// <param name="count"># of elements to transfer</param>
        public void WriteFifo(byte waveform, Array data, int offset, int count)
        {
            // Simulated-FIFO waveforms go through RawWriteFifo instead, which sends no start
            // command.
            if (waveform == GPIF_WAVEFORM_VELBEBEX_2BIT_SLAVE_FIFO) throw new ArgumentException("Use ReadFifo(mem) functions for simulated FIFO RD/WR!", "waveform");
            lock (_deviceFifoWriteLock)
            {
                // The write lock serializes writers, and waiting for Idle keeps a write from
                // starting while another FIFO operation is in progress.
                _pendingOperationCount = 0;
                SetFifoOperationWaitForIdle(FifoOperation.Write);
                try
                {
                    // Sample size comes from the array element type, so the byte count sent to the
                    // firmware scales with it; for example 100 ushort elements give 200 bytes.
                    int sampleSize = Marshal.SizeOf(data.GetType().GetElementType());
                    int byteCount = count * sampleSize;
                    if (DeviceType == DeviceTypes.FX3 && _useProperBlockingFifoWrite)
                    {
                        IssueIoCommands(new IO_COMMAND_WRITE_FIFO((uint)byteCount, waveform, IO_COMMAND_FIFO_FLAGS.Blocking));
                    }
                    else
                    {
                        IssueIoCommands(new IO_COMMAND_WRITE_FIFO((uint)byteCount, waveform, IO_COMMAND_FIFO_FLAGS.NonBlocking));
                        if (DeviceType == DeviceTypes.FX3)
                        {
                            // Without blocking mode, FX3 boards get FIFO_START_DELAY after the
                            // start command before data is streamed.
                            Thread.Sleep(FIFO_START_DELAY);
                        }
                    }
                    WriteData(data, offset, count);
                    if (DeviceType == DeviceTypes.FX3 && _useProperBlockingFifoWrite)
                    {
                        // In blocking mode the write is finished only when the firmware status
                        // reports 1; this loop polls with no delay or timeout.
                        byte[] status;
                        do
                        {
                            status = IssueIoCommands(new USB_IO_IS_GPIF_DONE());
                        } while (status[0] != 1);
                    }
                }
                finally
                {
                    // The operation is restored to Idle even when the transfer throws, so
                    // threads waiting for idle are released.
                    SetFifoOperation(FifoOperation.Idle);
                }
            }
        }

        #endregion

        #region Fx3-Unique Functions

        /// <summary>
        /// Switches the device control operation to a device-to-host FIFO data stream
        /// </summary>
        public virtual void SwitchToSlaveFifo()
        {
            // Waiting for idle and then setting Idle keeps this switch from interrupting a FIFO
            // transfer already in progress.
            SetFifoOperationWaitForIdle(FifoOperation.Idle);
            // A zero-length blocking start with the simulated waveform puts the board into
            // device-to-host streaming, followed by the start delay.
            IssueIoCommands(new IO_COMMAND_WRITE_FIFO(0u, GPIF_WAVEFORM_VELBEBEX_2BIT_SLAVE_FIFO, IO_COMMAND_FIFO_FLAGS.Blocking));
            Thread.Sleep(FIFO_START_DELAY);
        }

        #endregion
    }
}
