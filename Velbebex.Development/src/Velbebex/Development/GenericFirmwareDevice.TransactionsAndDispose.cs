/*
 * Reads a device's unique ID, detects the I2C bus speed, runs command packets against one shared
 * reply buffer, turns I2C replies into transaction events, disposes the underlying device and
 * provides thread-safe event subscription. ExecuteCommandPackets hands each command its own slice
 * of the buffer, raises OnIoCommandTransaction and then calls ProcessTransaction, which builds
 * TransactionEventArgs for OnI2CTransaction. DetectBusSpeed stores its result in _busSpeed.
 * Dispose releases _device once and marks the object with _disposed.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Diagnostics;
using global::System.IO.I2C;
using global::System.Threading;
using global::Velbebex.IO;

namespace Velbebex.Development
{
    public partial class GenericFirmwareDevice: IDisposable, IBusAccess
    {
        /// <summary>
        /// Builds a 64-bit ID from register reads issued in one IssueIoCommands call per device
        /// type, and converts it with BitConverter in the machine's byte order.
        /// </summary>
        public ulong ReadUniqueDeviceId()
        {
            byte[] buf=null;
            var deviceType=DeviceType;
            if (deviceType == DeviceTypes.FX2) //Pro
            {
                buf= IssueIoCommands(new IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS.ID1_EEPROM_0), new IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS.ID2_EEPROM_0), new IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS.ID3_EEPROM_0), new IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS.ID4_EEPROM_0), new IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS.ID5_EEPROM_0), new IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS.ID6_EEPROM_0));
                // Resizing pads the reply with zeros, or truncates it, so ToUInt64 always has its
                // 8 bytes at offset 0; only the first 8 of the 13 bytes are used.
                Array.Resize(ref buf, 13);
                return BitConverter.ToUInt64(buf, 0);
            }
            else if (DeviceType == DeviceTypes.FX3) 
            {
                // No resize here, so BitConverter throws if fewer than 8 bytes come back from the
                // two reads.
                buf = IssueIoCommands(new IO_COMMAND_FX3_READ_REGISTER(FX3_REGISTERS.ID1), new IO_COMMAND_FX3_READ_REGISTER(FX3_REGISTERS.ID2));
                return BitConverter.ToUInt64(buf, 0);
            }
            else
            {
                // The message uses the DeviceType value captured at the start of the method.
                throw new NotSupportedException($"Device type {deviceType} is not supported.");
            }
        }
        
        /// <summary>
        /// Only FX2 is queried; the result is stored in _busSpeed and logged for every device type.
        /// </summary>
        private void DetectBusSpeed()
        {

            switch (DeviceType)
            {
                case DeviceTypes.FX2:
                    // Bit 0 of the I2CS register selects fast mode; any other device type is
                    // reported as standard mode without querying.
                    _busSpeed = (((IssueIoCommands(new IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS.I2CS)))[0] & 0b001) != 0) ? BusSpeed.I2C_400k : BusSpeed.I2C_100k;
                    break; 
                default:
                    _busSpeed = BusSpeed.I2C_100k;
                    break;
            }
            
            log("FIRMWARE SPEED " + ((_busSpeed == BusSpeed.I2C_400k) ? "FAST_MODE" : "STANDARD_MODE"));
        }
        private static VelbebexStatus PassThroughStatus(VelbebexStatus status)
        {
            return status;
        }

        /// <summary>
        /// Slices one shared buffer across every command of every packet in order, so the buffer
        /// must hold at least the sum of all reply lengths; each slice is raised as a transaction.
        /// </summary>
        private void ExecuteCommandPackets(IO_COMMAND_PACKET[] packets, byte[] buffer)
        {
            // Each command's slice starts where the previous one ended, across packet boundaries.
            // For example, replies of 2, 0 and 3 bytes get offsets 0, 2 and 2, and the buffer must
            // hold at least 5 bytes.
            var offset = 0;
            for (var i = 0; i < packets.Length; i++)
            {
                foreach (var command in packets[i])
                {
                    var transaction = new IO_COMMAND_TRANSACTION(command, buffer, offset, command.ResponseLength);
                    // Handlers of OnIoCommandTransaction see each transaction before it is turned
                    // into an I2C event.
                    OnIoCommandTransaction(transaction);
                    ProcessTransaction(transaction);
                    offset += command.ResponseLength;
                }
            }
        }
         /// <summary>
         /// Raises OnI2CTransaction only for I2C commands that are not sent via SPI; other commands
         /// are ignored. Any exception is traced rather than thrown, so a bad reply or a failing
         /// handler does not stop the packet loop in ExecuteCommandPackets.
         /// </summary>
         private void ProcessTransaction(IO_COMMAND_TRANSACTION transaction)
        {
            var i2cCommand = transaction.Command as IO_COMMAND_I2C;
            
            if (i2cCommand != null)
            {
                if (!(transaction.Command is IO_COMMAND_WRITE_I2C_VIA_SPI) && !(transaction.Command is IO_COMMAND_READ_I2C_VIA_SPI))
                {
                    try
                    {
                        if (transaction.Command is IO_COMMAND_WRITE_I2C)
                        {
                            var cmd = (transaction.Command as IO_COMMAND_WRITE_I2C);
                            // The written data is cloned so handlers cannot change the command's
                            // bytes. The first reply byte is the acknowledgement: any nonzero
                            // value counts as acknowledged. An empty reply throws at Response[0],
                            // and the catch below handles it.
                            var e = new TransactionEventArgs
                            {
                                Address = i2cCommand.DeviceAddress,
                                Direction = Directions.Write,
                                Data = (byte[])cmd.Data.Clone(),
                                Offset = 0,
                                Acknowledged = transaction.Response[0] > 0,

                            };
                            e.Count = e.Data.Length;

                            OnI2CTransaction(e);
                        }
                        else if (transaction.Command is IO_COMMAND_READ_I2C)
                        {
                            // The reply array is passed directly rather than copied. The transfer
                            // is always reported as acknowledged, because this command returns no
                            // status byte.
                            var e = new TransactionEventArgs
                            {
                                Address = i2cCommand.DeviceAddress,
                                Direction = Directions.Read,
                                Data = transaction.Response,
                                Offset = 0,
                                Count = transaction.Command.ResponseLength,
                                Acknowledged = true
                            };

                            OnI2CTransaction(e);
                        }
                        else if (transaction.Command is IO_COMMAND_READ_I2C_WITH_STATUS)
                        {
                            // Reply byte 0 is the acknowledgement and the remaining bytes are
                            // data. For example, a 5-byte reply gives 4 data bytes and Count 4. An
                            // empty reply makes the array size -1, which throws OverflowException,
                            // and the catch below handles it.
                            var e = new TransactionEventArgs
                            {
                                Address = i2cCommand.DeviceAddress,
                                Direction = Directions.Read,
                                Data = new byte[transaction.Response.Length - 1],
                                Offset = 0,
                                Count = transaction.Command.ResponseLength - 1,
                                Acknowledged = transaction.Response[0] > 0
                            };
                            Array.Copy(transaction.Response, 1, e.Data, 0, e.Data.Length);

                            OnI2CTransaction(e);

                        }
                        else
                        {
                            // Any other I2C command type is reported with only its address; all
                            // other fields keep their defaults.
                            var e = new TransactionEventArgs
                            {
                                Address = i2cCommand.DeviceAddress
                            };

                            OnI2CTransaction(e);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs the device's runtime type name, the exception type and the
                        // exception message.
                        System.Diagnostics.Trace.TraceError("{0}: {1}: {2}", GetType().Name, ex.GetType().Name, ex.Message);
                    }
                }
            }
           
        }


   
        /// <summary>
        /// Logs the call when tracing is on, then releases resources and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            if (_traceEnabled)
            {
                log($"{nameof(GenericFirmwareDevice)}.{nameof(Dispose)}");
            }
            Dispose(true);
            GC.SuppressFinalize(this);
        }

      
        /// <summary>
        /// Can be called repeatedly: after the first call _disposed makes later calls do nothing.
        /// _device is disposed only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        // An exception from _device.Dispose is swallowed, so _disposed is still
                        // set and disposal is not retried.
                        if (_device != null)
                        {
                            _device.Dispose();
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                _disposed = true;
            }
        }
        public event EventHandler StateChanged
        {
            add
            {
                // This is a lock-free add. If another thread replaced the handler between the read
                // and the CompareExchange, the returned value differs from previous and the
                // combine is retried, so no concurrent subscription is lost.
                EventHandler current = _stateChangedHandler, previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref _stateChangedHandler, (EventHandler)Delegate.Combine(previous, value), previous);
                } while (current != previous);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that was never
                // added leaves the field unchanged.
                EventHandler current = _stateChangedHandler, previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref _stateChangedHandler, (EventHandler)Delegate.Remove(previous, value), previous);
                } while (current != previous);
            }
        }
        public event EventHandler FirmwareStatusChanged
        {
            add
            {
                // Same compare-exchange pattern as StateChanged, applied to
                // _firmwareStatusChangedHandler.
                EventHandler current = _firmwareStatusChangedHandler, previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref _firmwareStatusChangedHandler, (EventHandler)Delegate.Combine(previous, value), previous);
                } while (current != previous);
            }
            remove
            {
                EventHandler current = _firmwareStatusChangedHandler, previous;
                do
                {
                    previous = current;
                    current = Interlocked.CompareExchange(ref _firmwareStatusChangedHandler, (EventHandler)Delegate.Remove(previous, value), previous);
                } while (current != previous);
            }
        }
    }



}
