using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DRALAVEX.DeviceModel;

using Velbebex.Development.Support.I2C;
using Velbebex.IO;
using Velbebex.IO.Usb;

using DeviceModel = DRALAVEX.DeviceModel;
using DeviceStates = Velbebex.IO.DeviceStates;

namespace Velbebex.Development.Devices
{
    /// <summary>
    /// A <see cref="VelbebexDevice"/> representing the device. 
    /// </summary>
    public sealed partial class Quarovel : GenericFirmwareDevice, IQuarovel, IDisposable
    {
        private const string FirmwareFilePath = "";

        /// <summary>
        /// The name of the firmware image.
        /// </summary>
        private const string FirmwareResourceName = "Velbebex.Development.Devices.Quarovel.Quarovel.hex";

        /// <summary>
        /// The USB identifiers the board enumerates with.
        /// </summary>
        private const int VendorId = VelbebexUsbId.VENDOR_ID_VELBEBEX_TECHNOLOGY;
        private const ushort ProductId = 0x1700;

        /// <summary>
        /// The firmware version.
        /// </summary>
        private static readonly Version ExpectedFirmwareVersion = new(1, 0, 2);

        #region Commands
        private readonly IO_COMMAND StatusCommand;
        private readonly IO_COMMAND ReadFrameCommand;
        #endregion

        private bool isPolling;

        /// <summary>
        /// The USB eeprom.
        /// </summary>
        internal QuarovelEeprom Eeprom;

        private const bool VerboseLogging = false;

        /// <summary>
        /// The LED flashing task cancellation token source.
        /// </summary>
        private CancellationTokenSource? flashCancelSource;

        /// <summary>
        /// The current state of the relays.
        /// </summary>
        RelaySetting relaySetting;

        private static readonly int[,] CalibrationTable;

        private EFM8_Temperature? temperatureSensor;

        private DateTime lastReadTime;

        private TimeSpan minReadInterval;

        /// <summary>
        /// The current state of the relays.
        /// </summary>
        public RelaySetting CurrentRelay
        {
            // Read-only to callers; only this class may change the stored relay setting.
            get => this.relaySetting;
            private set => this.relaySetting = value;
        }

        #region ctor/dtor
        /// <summary>
        /// Creates the instance.
        /// </summary>
        ///
        /// <param name="device">The physical device to wrap.</param>
        public Quarovel(VelbebexDevice device) : this(device, true)
        {
        }

        /// <param name="device">The physical device to wrap.</param>
        /// <param name="open">Opens the USB device first when it is still closed; the search hands on open ones.</param>
        private Quarovel(VelbebexDevice device, bool open) : base(OpenIfClosed(device, open))
        {
            // The status read answers with the ADC's data-ready lines; the frame read clocks one
            // 20-byte sample frame out of the ADC.
            this.StatusCommand = new IO_COMMAND_READ_REGISTER(FX2LP_REGISTERS.IOA);
            this.ReadFrameCommand = new CHENGDU_READ_WRITE_ADC_SPI(new byte[20]);
        }

        private static VelbebexDevice OpenIfClosed(VelbebexDevice device, bool open)
        {
            if (open && device.DeviceState == DeviceStates.Closed)
                device.Open();
            return device;
        }

        /// <summary>
        /// Runs the command on the device; the returned task is already complete.
        /// </summary>
        private Task<byte[]> WriteAsync(IO_COMMAND command) => Task.FromResult(this.IssueIoCommands(command));

        /// <summary>
        /// Opens every relay: the phase registers GPCR (A), 0x0B (B) and 0x35 (C) are cleared.
        /// </summary>
        private void zeroRelays()
        {
            this.IssueIoCommands(
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPCR, 0, 0x3F),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_0B, 0, 0x03),
                new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.REG_35, 0, 0x1F));
        }

        /// <summary>
        /// One polling run: readings and the temperature go to the handler round after round, with
        /// Delay milliseconds between rounds, until the token is cancelled.
        /// </summary>
        private sealed class PollArguments
        {
            public int ReadingsPerPoll;
            public Quarovel Device;
            public double Tolerance;
            public DataReady ReadyHandler;
            public int PassCount;
            public int Delay;
            public TimeSpan Timeout;
            public CancellationToken CancelToken;

            public void Poll()
            {
                this.Device.isPolling = true;
                try
                {
                    while (true)
                    {
                        int[][] data = this.Device.GetAdcReadings(this.ReadingsPerPoll, this.PassCount, this.Tolerance, this.Timeout, this.CancelToken);
                        this.ReadyHandler(data, this.Device.GetTemperatureReading());
                        this.CancelToken.WaitHandle.WaitOne(this.Delay);
                        this.CancelToken.ThrowIfCancellationRequested();
                    }
                }
                finally
                {
                    this.Device.isPolling = false;
                }
            }
        }

        /// <summary>
        /// Finds the EFM8 temperature chip on the I2C bus and starts reading from it. The sensor's
        /// firmware image is not part of this code, so nothing is installed and false is returned.
        /// </summary>
        public bool InstallTempProbeFirmwareIfNeeded()
        {
            this.temperatureSensor = new EFM8_Temperature(this.I2CBus);
            this.temperatureSensor.Initialize();
            return false;
        }

        /// <summary>
        /// Returns the hardware state of the device.
        /// </summary>
        public override DeviceModel.DeviceStates State
        {
            get
            {
                // Maps the USB-level state onto the shared device model: both Unconfigured and
                // Configured count as Closed, Ready as Open once the firmware runs, Detached and
                // Closed as Closed.
                switch (this._device.DeviceState)
                {
                    case DeviceStates.Unconfigured:
                    case DeviceStates.Configured:
                        return DeviceModel.DeviceStates.Closed;
                    case DeviceStates.Ready:
                        return base.State;
                    case DeviceStates.Detached:
                    case DeviceStates.Closed:
                        return DeviceModel.DeviceStates.Closed;
                    default:
                        // An unknown state is a bug.
                        throw new InvalidOperationException("BUG: Unhandled DeviceState " + this._device.DeviceState);
                }
            }
        }

        /// <remarks>
        /// Virtual method, overridden from <see cref="Disposable"/>.
        /// </remarks>
        protected override void Dispose(bool disposing)
        {
            // On explicit dispose the LED is left red, and any failure doing so is swallowed so
            // that the token source and base resources are still released.
            if (disposing)
            {
                try
                {
                    this.SetLed(LedState.Red);
                }
                catch
                {
                }
                finally
                {
                    // The flash source is disposed here without Cancel.
                    if (this.flashCancelSource is not null)
                    {
                        this.flashCancelSource.Dispose();
                        this.flashCancelSource = null;
                    }
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region static methods
        /// <summary>
        /// Lists available <see cref="VelbebexDevice">VelbebexDevices</see> that represent a <see cref="Quarovel"/> device. 
        /// </summary>
        ///
        /// <remarks>
        /// Returns a list with any instances of <see cref="Quarovel"/> currently connected to the host.
        /// The list will be empty if no such devices are connected.
        /// </remarks>
        ///
        public static IEnumerable<Quarovel> Enumerate()
        {
            var instances = new List<Quarovel>();

            VelbebexUsbDevice2_WinUsb[] devices = VelbebexUsbDevice2_WinUsb.FindDevices(ProductId);
            for (int i = 0; i < devices.Length; ++i)
            {
                VelbebexUsbDevice2_WinUsb device = devices[i];

                DeviceStates deviceState = device.DeviceState;
                // A device still in Initial is probed once; only if the probe reports Unconfigured
                // is it treated as a candidate.
                if ((deviceState is DeviceStates.Initial) && (device.TryProbe() is DeviceStates.Unconfigured))
                    deviceState = DeviceStates.Unconfigured;

                // Only Unconfigured devices are wrapped. Every other device returned by the search
                // is disposed here, so the caller owns just the listed instances.
                if (deviceState is DeviceStates.Unconfigured)
                {
                    // The identifiers are checked again on the device itself, not just trusted
                    // from the search filter.
                    if ((device.GetVID() == VendorId) && (device.GetPID() == ProductId))
                        instances.Add(item: new Quarovel(device, false));
                    else
                        device.Dispose();
                }
                else
                {
                    device.Dispose();
                }
            }

            return instances;
        }

        /// <summary>
        /// Lists available <see cref="VelbebexDevice">VelbebexDevices</see> that represent a <see cref="Quarovel"/> device. 
        /// </summary>
        ///
        /// <remarks>
        /// Returns a list with any instances of <see cref="Quarovel"/> currently connected to the host.
        /// The list will be empty if no such devices are connected.
        /// </remarks>
        ///
        internal static List<Quarovel> ListDevices()
        {
            var instances = new List<Quarovel>();

            VelbebexUsbDevice2_WinUsb[] devices = VelbebexUsbDevice2_WinUsb.FindDevices(ProductId);
            for (int i = 0; i < devices.Length; ++i)
            {
                VelbebexUsbDevice2_WinUsb device = devices[i];

                DeviceStates deviceState = device.DeviceState;
                if ((deviceState is DeviceStates.Initial) && (device.TryProbe() is DeviceStates.Unconfigured))
                    deviceState = DeviceStates.Unconfigured;

                // Same filtering as Enumerate, but three vendor/product pairs are accepted rather
                // than one.
                if (deviceState == DeviceStates.Unconfigured)
                {
                    if ((device.GetVID() == VendorId) && (device.GetPID() == ProductId))
                    {
                        instances.Add(item: new Quarovel(device, false));
                    }
                    else if (device.GetVID() == VendorId && device.GetPID() == 0x0061)
                    {
                        instances.Add(item: new Quarovel(device, false));
                    }
                    else if (device.GetVID() == 0x0105 && device.GetPID() == 0x0106)
                    {
                        instances.Add(item: new Quarovel(device, false));
                    }
                    else
                    {
                        device.Dispose();
                    }
                }
                else
                {
                    device.Dispose();
                }
            }

            return instances;
        }
        #endregion

        /// <summary>
        /// Download the firmware.
        /// </summary>
        ///
        /// <exception cref="InvalidOperationException">
        /// The firmware image is not embedded in the executable.
        /// </exception>
        ///
        /// <exception cref="InvalidOperationException">
        /// The firmware download failed.
        /// </exception>
        /// 
        public override void DownloadFirmware()
        {
            string message = string.Concat(this.GetType().Name, StringResources.GetString(16083));
            Trace.WriteLine(message);

            // With FirmwareFilePath empty this branch is never taken, so the embedded image is always
            // used.
            if (!string.IsNullOrEmpty(FirmwareFilePath) && File.Exists(FirmwareFilePath))
            {
                this.DownloadFirmware(FirmwareFilePath);
            }
            else
            {
                // The message is only written when a file path was configured but the file does
                // not exist.
                if (!string.IsNullOrEmpty(FirmwareFilePath))
                    this.log(StringResources.GetString(16121));

                Assembly assembly = Assembly.GetExecutingAssembly();

                // A null stream means the resource name does not match an embedded resource in
                // this assembly.
                Stream? hexStream = assembly.GetManifestResourceStream(FirmwareResourceName);
                if (hexStream is null)
                    throw new InvalidOperationException("Unable to obtain the firmware image.");

                this.DownloadFirmware(FirmwareResourceName, hexStream);
            }

            // The version is read back after the download; any mismatch with 1.0.2 (the revision
            // is not compared) throws, so a successful return means the expected firmware is running.
            Version version = this.FirmwareVersion;

            if (new Version(version.Major, version.Minor, version.Build) != ExpectedFirmwareVersion)
                throw new InvalidOperationException(String.Format("The firmware version is {0} not {1}", version, ExpectedFirmwareVersion));
        }
        #region API

#pragma warning disable CS0618 // Type or member is obsolete

        /// <summary>
        /// Sets the on-board <b>Red</b> led to high.
        /// </summary>
        [Obsolete("Use SetLed(LedState.Red) instead.")]
        public void RedHi() => this.WriteAsync(new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Red, 0x02));

        /// <summary>
        /// Sets the on-board red led to low.
        /// </summary>
        [Obsolete("Use SetLed(LedState.Off) instead.")]
        public void RedLo() => this.WriteAsync(new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Off, 0x02));

        /// <summary>
        /// Sets the on-board <b>green</b> led to high.
        /// </summary>
        [Obsolete("Use SetLed(LedState.Green) instead.")]
        public void SetGreenHigh() => this.WriteAsync(new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Green, 0x05));

        /// <summary>
        /// Sets the on-board <b>green</b> led to low.
        /// </summary>
        [Obsolete("Use SetLed(LedState.Off) instead.")]
        public void SetGreenLow() => this.WriteAsync(new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Off, 0x05));

        /// <summary>
        /// Turns on/off the red LED.
        /// </summary>
        ///
        /// <param name="on">
        /// Controls the operation. Pass <see langword="true"/> to light the LED, or <see langword="false"/>
        /// otherwise.
        /// </param>
        [Obsolete("Use SetLed(LedState.Red) or SetLed(LedState.Off) instead.")]
        public void SetRedLed(bool on)
        {
            IO_COMMAND setRegisterCommand;

            if (on)
                setRegisterCommand = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Red, 0x02);
            else
                setRegisterCommand = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Off, 0x02);

            this.WriteAsync(setRegisterCommand);
        }

        /// <summary>
        /// Turns on/off the green LED.
        /// </summary>
        ///
        /// <param name="on">Controls operation.</param>
        ///
        [Obsolete("Use SetLed(LedState.Green) or SetLed(LedState.Off) instead.")]
        public void SetGreenLed(bool on)
        {
            IO_COMMAND setRegisterCommand;

            if (on)
                setRegisterCommand = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Green, 0x05);
            else
                setRegisterCommand = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Off, 0x05);

            this.WriteAsync(setRegisterCommand);
        }

#pragma warning restore CS0618 // Type or member is obsolete

        /// <summary>
        /// Runs synchronously in the caller for the given number of blinks; zero or a negative
        /// count writes nothing.
        /// </summary>
        [Obsolete("Use SetLed(LedState, 100) instead.")]
        internal void FlashLedLegacy(int blinks)
        {
            for (int i = 0; i < blinks; ++i)
            {
                // Each blink writes off, a 10 ms delay, red, and another delay; the delays are
                // queued as device commands, not host-side sleeps.
                IO_COMMAND ledOffGpioRegCmd = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Off, 0x02);

                this.WriteAsync(ledOffGpioRegCmd);

                IO_COMMAND delay = new IO_COMMAND_DELAY_MS(10, false);

                this.WriteAsync(delay);

                IO_COMMAND ledRedGpioRegCmd = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Red, 0x02);

                this.WriteAsync(ledRedGpioRegCmd);

                delay = new IO_COMMAND_DELAY_MS(10, false);

                this.WriteAsync(delay);
            }
        }

        #endregion

        /// <summary>
        /// Sets the led to <paramref name="state">state</paramref>.
        /// </summary>
        public void SetLed(LedState state, int flashRate = 0)
        {
            // Any running flash loop is cancelled and its token source released before the new
            // state is written, so at most one flash task drives the LED at a time and a steady
            // write is not overwritten by a later toggle.
            if (this.flashCancelSource is not null)
            {
                this.flashCancelSource.Cancel();
                this.flashCancelSource.Dispose();
                this.flashCancelSource = null;
            }

            // Off, or a flash rate of zero or below, means a single steady write with no
            // background task; only a positive rate with a non-off state starts flashing.
            if (state == LedState.Off || flashRate <= 0)
            {
                // need both gotten together because they could be on different registers
                // otherwise 2 operations would be simpler
                var setRegisterCommand = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)state, 0x06);
                this.WriteAsync(setRegisterCommand);
                return;
            }

            // A fresh token source per flash run; the token is captured locally so the loop keeps
            // observing its own run even after the field is replaced or nulled by a later call.
            this.flashCancelSource = new CancellationTokenSource();
            var ct = this.flashCancelSource.Token;

            IO_COMMAND off = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)LedState.Off, 0x06);

            IO_COMMAND on = new IO_COMMAND_WRITE_REGISTER(FX2LP_REGISTERS.GPIOA, (byte)state, 0x06);

            // The task is not awaited, so SetLed returns at once. Cancellation ends the waits at
            // once, so after Cancel no further off/on write follows the one already under way.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    // exit if they cancel
                    if (ct.IsCancellationRequested)
                        return;

                    // Each half of the cycle lasts flashRate milliseconds; for example a rate of
                    // 100 gives 100 ms off then 100 ms on, a 200 ms blink period.
                    await this.WriteAsync(off);
                    await Task.Delay(flashRate, ct);
                    await this.WriteAsync(on);
                    await Task.Delay(flashRate, ct);
                }

            }, ct);
        }
    }
}
