using System;
using System.Threading;
using System.Reflection;
using System.IO;
using Usb = Velbebex.IO.Usb;
using System.Diagnostics;
using Velbebex.IO;
using System.IO.I2C;
using DRALAVEX.DeviceModel;
using DeviceStates = Velbebex.IO.DeviceStates;

namespace Velbebex.Development
{
   public partial class GenericFirmwareDevice : IDisposable, System.IO.I2C.IBusAccess
   {
      public virtual void Open()
      {
         if (_traceEnabled)
         {
            Trace.WriteLine("GenericFirmwareDevice.Open");
         }

         this.VelbebexResetFX3();

         // The first test alone decides this: a state of Unknown is never Ready, so only Unknown
         // throws and every other state carries on.
         if (_device.DeviceState == DeviceStates.Unknown && _device.DeviceState != DeviceStates.Ready)
         {
            throw new DeviceDisconnectedException();
         }

         // With blocking reads set, firmware is always downloaded again, even when the device
         // reports it as already loaded.
         if (_useBlockingReads || !this.ValidateFirmware())
         {
            this.FirmwareStatus = FirmwareStatus.NoFirmware;
            this.DownloadFirmware();
         }
         else
         {
            // Pipes 0 and 1 are reset and then flushed under the command pipe lock, so no other
            // command can slip in between and read stale data.
            lock (_deviceCommandPipeLock)
            {
               _device.ResetPipe(COMMAND_PIPE_OUT);
               _device.ResetPipe(COMMAND_PIPE_IN);
               this.Flush();
            }

            if (this.DeviceType == DeviceTypes.FX3)
            {
               var command = new byte[12];
               command[0] = 0x0D;
               this.WriteCommand(command);
            }

            this.FirmwareStatus = FirmwareStatus.Success;

            this.GetFirmwareVersion();
            // As after a download, the running firmware is set up and the device information read.
            this.InitializeDevice();
         }
         this.OnOpened();
      }

      public void Close()
      {
         if (_traceEnabled)
         {
            Trace.WriteLine("GenericFirmwareDevice.Close");
         }

         try
         {
            if (_device.DeviceState == DeviceStates.Ready)
            {
               try
               {
                  this.OnClosing();
               }
               finally
               {
                  _device.CancelIo();
               }
            }
         }
         finally
         {
            _device.Close();
         }
      }

      public DeviceStates GetDeviceState()
      {
         return _device.DeviceState;
      }

      public bool Ping()
      {
         if (_traceEnabled)
         {
            Trace.WriteLine("GenericFirmwareDevice.Ping");
         }
         if (_device.DeviceState == DeviceStates.Ready)
         {
            byte[] buf = new byte[this.COMMAND_PACKET_SIZE];
            buf[0] = 0x01;

            lock (_deviceCommandPipeLock)
            {
               uint replyLength = 0;

               Velbebex.IO.VelbebexStatus status = this.WriteCommand(buf, 1);
               if (status == Velbebex.IO.VelbebexStatus.DEVICE_NOT_CONNECTED)
                  throw new DeviceDisconnectedException();
               if (status != Velbebex.IO.VelbebexStatus.SUCCESS)
                  throw new DeviceDriverException();

               replyLength = 13;
               status = this.ReadCommand(buf, ref replyLength);
               if (status == Velbebex.IO.VelbebexStatus.DEVICE_NOT_CONNECTED)
                  throw new DeviceDisconnectedException();
               if (status != Velbebex.IO.VelbebexStatus.SUCCESS)
                  throw new DeviceDriverException();

               // Success means that exactly 13 bytes came back, and a shorter reply returns false
               // without throwing.
               return (replyLength == 13);
            }
         }
         return false;
      }

      public int GetPipeCount()
      {
         // The cast throws InvalidCastException when _device is not a VelbebexUsbDevice2; the other
         // pipe helpers below share this rule.
         return ((Usb.VelbebexUsbDevice2)_device).GetPipeCount();
      }

      public Usb.PipeInformation GetPipeInformation(int pipeNumber)
      {
         return ((Usb.VelbebexUsbDevice2)_device).GetPipeInformation(pipeNumber);
      }

      public int GetPipeMaxTransferSize(int pipeNumber)
      {
         if (this.DeviceType == DeviceTypes.FX3 &&
            (pipeNumber == COMMAND_PIPE_OUT || pipeNumber == COMMAND_PIPE_IN))
         {
            // For FX3, pipes 0 and 1 report a fixed 55 bytes in place of the pipe's
            // MaxPacketSize.
            return 55;
         }
         return this.GetPipeInformation(pipeNumber).MaxPacketSize;
      }

      public int GetPipeBurstLength(int pipeNumber)
      {
         // SSMaxBurst counts extra packets per burst, so a value of 0 means a burst length of 1.
         return this.GetPipeInformation(pipeNumber).SSMaxBurst + 1;
      }

      public int GetPipeMaxPacketSize(int pipeNumber)
      {
         // Example: a transfer size of 1024 with SSMaxBurst 3 gives 1024 / 4 = 256 bytes. With the
         // fixed 55 on pipes 0 and 1, integer division truncates, so 55 / 2 = 27.
         return this.GetPipeMaxTransferSize(pipeNumber) / this.GetPipeBurstLength(pipeNumber);
      }

      public virtual void DownloadFirmware()
      {
         ushort pid = (UInt16)_device.GetPID();
         const int emptyFirmwarePid = 83;
         string emptyFirmwareResourceName = "Velbebex.Services.Driver.V5.emptyFirmware.hex";
         string microFirmwareResourceName = @"Velbebex.Services.Driver.V5.micro_firmware.hex";
         // PID 83 selects the empty firmware resource, and every other PID gets the micro
         // firmware.
         string firmwareResourceName = pid == emptyFirmwarePid ? emptyFirmwareResourceName : microFirmwareResourceName;
         System.IO.Stream stream = Assembly.GetAssembly(typeof(GenericFirmwareDevice)).GetManifestResourceStream(firmwareResourceName);

         if (stream != null)
         {
            this.DownloadFirmware(firmwareResourceName, stream);
         }
         else
         {
            throw new Exception(@"Error unable to locate firmware file");
         }
      }

      public void DownloadFirmware(byte[] firmwareData)
      {
         if (_traceEnabled)
         {
            Trace.WriteLine($"GenericFirmwareDevice.DownloadFirmware {firmwareData.Length} bytes");
         }
         this.DownloadFirmware(DeviceType == DeviceTypes.FX3 ? Fx3ImageResourceName : GenericHexResourceName, new MemoryStream(firmwareData));
      }

      public void DownloadFirmware(string filename)
      {
         if (_traceEnabled)
         {
            Trace.WriteLine($"GenericFirmwareDevice.DownloadFirmware {filename}");
         }
         lock (_deviceCommandPipeLock)
         {
            DateTime fwTimer = DateTime.Now;
            _device.DownloadFirmware(filename);
            // The device drops off the bus to run the new firmware; it is opened again before
            // its pipes are waited for.
            _device.ReOpen();
            this.FirmwareStatus = FirmwareStatus.Updating;
            TimeSpan fwElapsed = DateTime.Now - fwTimer;

            if (_traceEnabled) Trace.WriteLine("Firmware Download in " + fwElapsed.TotalSeconds + " seconds.");

            fwTimer = DateTime.Now;

            TimeSpan elapsed;
            Int32 pipes = 0;
            do
            {
               elapsed = DateTime.Now - fwTimer;
               if (elapsed.TotalSeconds > 10.0)
               {
                  this.FirmwareStatus = FirmwareStatus.Failure;
                  throw new DeviceDriverException("The firmware download has timed out.", new Exception("Timeout occurred"));
               }
               if (_device.DeviceState == DeviceStates.Ready) // Don't do this in case of a download failure.
               {
                  pipes = this.GetPipeCount();
               }
            } while (pipes == 0);

            lock (_deviceCommandPipeLock)
            {
               for (int i = 0; i < pipes; ++i)
               {
                  _device.ResetPipe(i);
               }
            }

            elapsed = DateTime.Now - fwTimer;
            if (_traceEnabled) Trace.WriteLine("Firmware Download complete in " + elapsed.TotalSeconds + " seconds.");

            // The status is polled before re-enumeration because ReOpen may drop the
            // connection and throw, and that exception is swallowed.
            this.PollFirmwareStatus();
            try
            {
               _device.ReOpen();
            }
            catch { } // Ignore the error as it is probably due to the reenumeration and not an
                      // actual error.

            this.log("Firmware Status: " + this.FirmwareStatus);

            // The status is set to Success here whatever the poll reported; the poll result only
            // reaches the status message above it.
            this.FirmwareStatus = FirmwareStatus.Success;
         }

         this.GetFirmwareVersion();
         this.InitializeDevice();
      }

      public void DownloadFirmware(string filename, System.IO.Stream stream)
      {
         if (_traceEnabled)
         {
            Trace.WriteLine("GenericFirmwareDevice.DownloadFirmware");
         }
         // FX3 needs VelbebexResetFX3 sent before the command pipe lock is
         // taken and the download begins.
         if (this.DeviceType == DeviceTypes.FX3)
         {
            this.VelbebexResetFX3();
         }

         lock (_deviceCommandPipeLock)
         {
            this.FirmwareStatus = FirmwareStatus.Updating;
            DateTime fwTimer = DateTime.Now;
            _device.DownloadFirmware(filename, stream);
            // The device drops off the bus to run the new firmware; it is opened again before
            // its pipes are waited for.
            _device.ReOpen();
            TimeSpan fwElapsed = DateTime.Now - fwTimer;

            if (_traceEnabled) Trace.WriteLine("Firmware Download in " + fwElapsed.TotalSeconds + " seconds.");

            fwTimer = DateTime.Now;

            Int32 pipes = 0;
            do
            {
               TimeSpan elapsed = DateTime.Now - fwTimer;
               if (elapsed.TotalSeconds > 10.0)
               {
                  this.FirmwareStatus = FirmwareStatus.Failure;
                  throw new DeviceDriverException("The firmware download has timed out.", new Exception("Timeout occurred"));
               }
               if (_device.DeviceState == DeviceStates.Ready) // Don't do this in case of a download failure.
               {
                  pipes = ((Usb.VelbebexUsbDevice2)_device).GetPipeCount();
               }
            } while (pipes == 0);

            for (int i = 0; i < pipes; ++i)
            {
               ((Usb.VelbebexUsbDevice2)_device).ResetPipe(i);
            }

            TimeSpan totalElapsed = DateTime.Now - fwTimer;
            if (_traceEnabled)
            {
               Trace.WriteLine($"Firmware Download complete in {totalElapsed.TotalSeconds} seconds.");
            }

            this.PollFirmwareStatus();

            this.log("Firmware Status: " + this.FirmwareStatus);

            this.FirmwareStatus = FirmwareStatus.Success;
         }

         // Unlike the filename overload, this one checks that the firmware is actually running and
         // throws if it is not, even though the status was already set to Success.
         if (this.ValidateFirmware())
         {
            this.GetFirmwareVersion();
         }
         else
         {
            throw new InvalidOperationException("The firmware is not running.");
         }
         this.InitializeDevice();
      }

      protected void VelbebexResetFX3()
      {
         if (this.DeviceType != DeviceTypes.FX3)
         {
            return;
         }

         Int32 pipes = ((Usb.VelbebexUsbDevice2)_device).GetPipeCount();

         // Fewer than 5 pipes skips the reset, so the command is sent only when the device has 5
         // or more pipes.
         if (pipes < 5)
         {
            return;
         }

         byte[] command = new byte[1];
         command[0] = 0x0C;

         this.WriteCommand(command);
         DateTime sendCmdTime = DateTime.Now;

         // After the reset command, this waits for the pipe count to fall to 0, which shows the
         // device has dropped off (a device that is no longer Ready counts as 0), and times out
         // after 10 seconds. Note the reversed condition compared with the download loops.
         pipes = 0;
         do
         {
            TimeSpan elapsed = DateTime.Now - sendCmdTime;
            if (elapsed.TotalSeconds > 10.0)
            {
               this.FirmwareStatus = FirmwareStatus.Failure;
               throw new DeviceDriverException("Command has timed out.", new Exception("Timeout occurred"));
            }
            if (_device.DeviceState == DeviceStates.Ready)
            {
               pipes = ((Usb.VelbebexUsbDevice2)_device).GetPipeCount();
            }
            else
            {
               pipes = 0;
            }
         } while (pipes != 0);
      }

      private static bool HasWriteFifoCommand(IO_COMMAND_COLLECTION commands)
      {
         foreach (IO_COMMAND command in commands)
         {
            IO_COMMAND_WRITE_FIFO fifo = command as IO_COMMAND_WRITE_FIFO;
            if (fifo != null)
            {
               // Only a write FIFO command whose Flags have bit 0 set counts. An empty collection
               // returns false.
               if ((fifo.Flags & IO_COMMAND_FIFO_FLAGS.Blocking) > 0)
               {
                  return true;
               }
            }
         }
         return false;
      }
   }
}
