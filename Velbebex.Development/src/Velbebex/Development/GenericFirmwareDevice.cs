/*
 * Finds the attached USB devices, opens each one, wraps it in a firmware device object, loads
 * firmware into it and returns the wrapped devices. The Enumerate overloads pack their arguments
 * into one array for a shared worker, and OpenDevice builds on Enumerate to keep the first fully
 * open device and close the others. The device type is read from the chip itself, and it selects
 * the chip IO object the constructor builds; the I2C and SPI buses are built around this instance.
 * State combines the USB handle state with the firmware status, so a device reads Open only after
 * its firmware has been validated. The firmware status, version and id setters raise their change
 * notifications only when the value actually changes.
 */
using Velbebex.IO;
using Velbebex.IO.Usb;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.I2C;
using System.Linq;
using System.Text;
using DRALAVEX.DeviceModel;

namespace Velbebex.Development
{
    public partial class GenericFirmwareDevice : IDisposable, IBusAccess
    {
        public static GenericFirmwareDevice[] Enumerate()
        {
            // An empty array makes args.Length zero, which selects the branch that calls
            // DownloadFirmware with no arguments.
            return EnumerateFromArguments(new object[0]);
        }

        public static GenericFirmwareDevice[] Enumerate(string firmwareFilename)
        {
            // A string cannot convert to object[], so it becomes the single element of args; a
            // null name therefore arrives as args[0] == null.
            return EnumerateFromArguments(firmwareFilename);
        }

        public static GenericFirmwareDevice[] Enumerate(string firmwareFilename, Stream firmwareData)
        {
            // Both values become the two elements of args; the worker requires both to be non-null
            // and the first to be a string.
            return EnumerateFromArguments(firmwareFilename, firmwareData);
        }

        public static GenericFirmwareDevice[] Enumerate(byte[] firmwareData)
        {
            // A byte[] cannot convert to object[], so the compiler wraps it as the single element
            // of args rather than passing it as the array itself.
            return EnumerateFromArguments(firmwareData);
        }

        /// <summary>
        /// Shared worker for the public Enumerate overloads. No arguments loads the default
        /// firmware, one argument must be a file name or a byte array, and two must be a file name
        /// followed by a Stream. Only devices whose USB handle is open after the open attempt are
        /// wrapped and returned; each returned device is open only if its firmware loaded.
        /// </summary>
        private static GenericFirmwareDevice[] EnumerateFromArguments(params object[] args)
        {
            List<GenericFirmwareDevice> firmwareDevices = new List<GenericFirmwareDevice>();
            // These raw devices are owned by this method until wrapped; the cleanup loop below
            // closes any that were not handed to a wrapper.
            VelbebexDevice[] velbebexDevices = VelbebexDevice.Enumerate();
            for (int i = 0; i < velbebexDevices.Length; i++)
            {
                // Any exception for one device is swallowed, including the argument checks below,
                // so enumeration moves on to the next device and this raw device stays in the
                // array for the cleanup loop.
                try
                {
                    // A Closed device has never been opened, so it is opened here; one that did
                    // not reach Open is not wrapped.
                    if (velbebexDevices[i].DeviceState == Velbebex.IO.DeviceStates.Closed)
                        velbebexDevices[i].Open();

                    if (velbebexDevices[i].DeviceState == Velbebex.IO.DeviceStates.Open)
                    {
                        // The constructor throws for a device that is not a VelbebexUsbDevice2;
                        // that is caught by the catch below and the device is skipped.
                        GenericFirmwareDevice device = new GenericFirmwareDevice(velbebexDevices[i]);
                        // A new wrapper starts with firmware status NoFirmware, so State reports
                        // Closed here and Open is called.
                        if (device.State == DRALAVEX.DeviceModel.DeviceStates.Closed)
                            device.Open();
                        // Open only reads as Open once the firmware status is Success, so the
                        // download below runs only for devices whose firmware already validated.
                        if (device.State == DRALAVEX.DeviceModel.DeviceStates.Open)
                        {
                            if (args.Length == 0)
                                device.DownloadFirmware();
                            else if (args.Length == 1)
                            {
                                // Because this throw sits inside the try, a null argument never
                                // reaches the caller; it only leaves this device out of the
                                // result.
                                if (args[0] == null)
                                    throw new ArgumentNullException("args", "args[0] is null.");

                                string firmwareFilename = args[0] as string;
                                if (firmwareFilename != null)
                                    device.DownloadFirmware(firmwareFilename);
                                else
                                {
                                    byte[] firmwareData = args[0] as byte[];
                                    if (firmwareData != null)
                                        device.DownloadFirmware(firmwareData);
                                    else
                                        throw new ArgumentException(string.Format("Unsupported firmware parameter. firmware={0}", args[0]), "args");
                                }
                            }
                            else if (args.Length == 2)
                            {
                                if (args[0] == null)
                                    throw new ArgumentNullException("args", "args[0] is null.");
                                if (args[1] == null)
                                    throw new ArgumentNullException("args", "args[1] is null.");

                                string firmwareFilename = args[0] as string;
                                // The Stream is taken only when the first argument is a string;
                                // any other first argument leaves firmwareData null and raises the
                                // ArgumentException.
                                Stream firmwareData = firmwareFilename != null ? args[1] as Stream : null;
                                if (firmwareData == null)
                                    throw new ArgumentException(string.Format("Unsupported firmware parameters. firmware={0}, data={1}", args[0], args[1]), "args");

                                device.DownloadFirmware(firmwareFilename, firmwareData);
                            }
                        }

                        // The device is kept even when Open or DownloadFirmware did not bring it
                        // to Open, so callers must check State.
                        firmwareDevices.Add(device);
                        // Clearing the slot hands ownership of the raw device to the wrapper, so
                        // the cleanup loop does not close it.
                        velbebexDevices[i] = null;
                    }
                }
                catch (Exception)
                {
                }
            }

            // Closes every raw device that was not wrapped, whether skipped or failed, unless it
            // was never opened (or is closed again).
            for (int i = 0; i < velbebexDevices.Length; i++)
            {
                if (velbebexDevices[i] != null)
                {
                    // A raw device still in its Closed state is not closed again; one that failed
                    // after Open, or never reached the wrapping step, is closed here.
                    if (velbebexDevices[i].DeviceState != Velbebex.IO.DeviceStates.Closed)
                        velbebexDevices[i].Close();
                    velbebexDevices[i] = null;
                }
            }

            // The result is empty when no device is found or every device failed.
            return firmwareDevices.ToArray();
        }

        public static GenericFirmwareDevice OpenDevice()
        {
            GenericFirmwareDevice firmwareDevice = null;

            // Enumerate already loads the default firmware, so only devices whose firmware
            // validated can read Open below.
            GenericFirmwareDevice[] firmwareDevices = Enumerate();
            for (int i = 0; i < firmwareDevices.Length; i++)
            {
                // A device that throws while reporting State is skipped, and the search goes on to
                // the next one.
                try
                {
                    if (firmwareDevices[i].State == DRALAVEX.DeviceModel.DeviceStates.Open)
                    {
                        firmwareDevice = firmwareDevices[i];
                        break;
                    }
                }
                catch
                {
                }
            }
            for (int i = 0; i < firmwareDevices.Length; i++)
            {
                // The comparison is by reference, so only the chosen device stays open; every
                // other device is closed unless its USB state is already Closed.
                if (firmwareDevices[i] != firmwareDevice && firmwareDevices[i].GetDeviceState() != Velbebex.IO.DeviceStates.Closed)
                    firmwareDevices[i].Close();
                firmwareDevices[i] = null;
            }

            // A DeviceDriverException is thrown when no device reached Open, including when none
            // was found.
            return (firmwareDevice != null) ? firmwareDevice : throw new DeviceDriverException("Unable to open device. An unexpected error occurred.");
        }

        /// <summary>
        /// Returns FX2 when the Cypress check reports true and FX3 otherwise, so any device that is
        /// not found to be FX2 is treated as FX3.
        /// </summary>
        protected static DeviceTypes DetectCypressDeviceType(VelbebexUsbDevice2 device)
        {
            List<TraceListener> listeners = new List<TraceListener>();
            try
            {
                // Every listener is flushed and set aside before the list is cleared, so trace
                // output is muted for the duration of the chip probe.
                foreach (TraceListener listener in Trace.Listeners)
                {
                    listener.Flush();
                    listeners.Add(listener);
                }
                Trace.Listeners.Clear();
                // The finally block restores the listeners even if the probe throws.
                return Velbebex.IO.Usb.Cypress.CheckDeviceTypeFX3FX2(device) ? DeviceTypes.FX2 : DeviceTypes.FX3;
            }
            finally
            {
                foreach (TraceListener listener in listeners)
                {
                    // The Contains check keeps a listener from being added twice if it was
                    // re-registered while the probe ran.
                    if (!Trace.Listeners.Contains(listener))
                        Trace.Listeners.Add(listener);
                }
            }
        }

        /// <summary>
        /// The USB device being wrapped; Flush and State go through it, and the constructor casts
        /// it to VelbebexUsbDevice2.
        /// </summary>
        protected VelbebexDevice _device;
        private readonly DeviceTypes _deviceType;
        private DeviceInformation _deviceInformation;
        private DriverInformation _driverInformation;

        protected bool _traceEnabled;
        private bool _disposed;

        private const string GenericHexResourceName = "Velbebex.Development.Devices.Generic.Generic.hex";
        private const string Fx3ImageResourceName = "Velbebex.Development.Devices.Generic.FX3_Generic.img";

        /// <summary>
        /// Pipe indices passed to the USB device; Flush clears the command pipes 0 and 1.
        /// </summary>
        protected const int COMMAND_PIPE_OUT = 0;
        protected const int COMMAND_PIPE_IN = 1;
        protected const int DATA_PIPE_IN = 2;
        protected const int DATA_PIPE_OUT = 3;

        /// <summary>
        /// The command pipe lock serialises flushes of pipes 0 and 1 against other command pipe
        /// access that takes the same lock.
        /// </summary>
        protected readonly object _deviceCommandPipeLock = new object();
        protected readonly object _deviceFifoReadLock = new object();
        protected readonly object _deviceFifoWriteLock = new object();
        protected int COMMAND_PACKET_SIZE = 64;

        protected const int GPIF_WAVEFORM_NONE = 0;
        protected const int GPIF_WAVEFORM_LEGACY_GPIF_STREAM = 1;
        protected const int GPIF_WAVEFORM_LEGACY_GPIF_READ = 2;
        protected const int GPIF_WAVEFORM_LEGACY_GPIF_WRITE = 3;
        protected const int GPIF_WAVEFORM_VELBEBEX_2BIT_SLAVE_FIFO = 4;
        protected const int GPIF_WAVEFORM_FPGA_PROG_CTLPINCLOCK = 5;

        /// <summary>Milliseconds the board needs after a FIFO start command before data flows.</summary>
        protected const int FIFO_START_DELAY = 69;

        protected int _eepromScrambledSectionOffset = 0x40;
        protected int _eepromTableOffset = 0x40;

        private int _readFifoPacketSize = -1;
        private int _maxPacketSize = 0x40;
        private bool _useProperBlockingFifoWrite;
        protected readonly object _deviceFifoOperationLock = new object();
        protected FifoOperation _deviceFifoOperation;

        private int _pendingOperationCount;
        private readonly bool _useBlockingReads;
        /// <summary>
        /// Starts at NoFirmware, so State reports Closed until the firmware status is set to
        /// Success.
        /// </summary>
        private FirmwareStatus _firmwareStatus = FirmwareStatus.NoFirmware;
        private Version _firmwareVersion;
        private string _firmwareId = string.Empty;
        private double _gpifClockFrequency;
        private double _usbClockFrequency;
        protected UsbChipIo _io;
        private readonly DefaultSpiBus _spiBus;
        private BusSpeed _busSpeed;
        protected Bus _i2cBus;
        protected IBusEvents _i2cEvents;
        protected byte _eepromAddress;
        protected int _eepromSize;
        protected const int MAX_LOG_LENGTH = 4000;
        /// <summary>
        /// The initial capacity is 4096 / 50, which is 81 by integer division; the builder grows as
        /// the log is written.
        /// </summary>
        protected StringBuilder _logStringBuilder = new StringBuilder(4096 / 50);

        public bool SpiState = false;

        #region Device Event Declarations
        /// <summary>
        /// These delegates back the device's change events; the setters below raise them only on a
        /// real change.
        /// </summary>
        private EventHandler
            _stateChangedHandler,
            _firmwareStatusChangedHandler,
            _firmwareVersionChangedHandler,
            _firmwareIdChangedHandler,
            _logChangedHandler;

        private EventHandler<IoCommandTransactionEventArgs> _ioCommandTransactionHandler;
        private EventHandler<TransactionEventArgs> _i2cTransactionHandler;
        #endregion

        protected bool TraceEnabled
        {
            get { return _traceEnabled; }
            set { _traceEnabled = value; }
        }

        /// <summary>
        /// Flushes the command and reply pipes (0 and 1) under the command pipe lock. This is the
        /// I2C adapter's flush.
        /// </summary>
        public void Flush()
        {
            lock (_deviceCommandPipeLock)
            {
                _device.FlushPipe(COMMAND_PIPE_OUT);
                _device.FlushPipe(COMMAND_PIPE_IN);
            }
        }

        public DeviceInformation DeviceInformation
        {
            get { return _deviceInformation; }
            protected set { _deviceInformation = value; }
        }

        public DriverInformation DriverInformation
        {
            get { return _driverInformation; }
            protected set { _driverInformation = value; }
        }

        /// <summary>
        /// Maps the underlying USB state onto the device model. An Open USB handle still reports
        /// Closed until the firmware status is Success, so Open here means usable firmware is running.
        /// Opening also reports Closed.
        /// </summary>
        public virtual DRALAVEX.DeviceModel.DeviceStates State
        {
            get
            {
                Velbebex.IO.DeviceStates state = _device.DeviceState;
                switch (state)
                {
                    case Velbebex.IO.DeviceStates.Undefined:
                        return DRALAVEX.DeviceModel.DeviceStates.Undefined;
                    case Velbebex.IO.DeviceStates.Closed:
                    case Velbebex.IO.DeviceStates.Opening:
                        return DRALAVEX.DeviceModel.DeviceStates.Closed;
                    case Velbebex.IO.DeviceStates.Open:
                        // With an open USB handle but a firmware status of NoFirmware or Failure,
                        // the device still reports Closed.
                        if (FirmwareStatus != FirmwareStatus.Success)
                            return DRALAVEX.DeviceModel.DeviceStates.Closed;
                        return DRALAVEX.DeviceModel.DeviceStates.Open;
                    default:
                        // Any USB state not listed is logged as a warning and treated as Closed.
                        Trace.TraceWarning("Unexpected device state. state={0}", state);
                        return DRALAVEX.DeviceModel.DeviceStates.Closed;
                }
            }
        }

        public DeviceTypes DeviceType
        {
            get { return _deviceType; }
        }

        /// <summary>
        /// The address the host gave the device on the USB, read from the chip's FNADDR register.
        /// </summary>
        public byte DeviceAddress
        {
            get { return IssueIoCommands(new IO_COMMAND_READ_EXTENDED_REGISTER(FX2LP_EXTENDED_REGISTERS.FNADDR))[0]; }
        }

        public Version UsbVersion
        {
            get { return _device.GetUsbVersion(); }
        }

        public string GuessUSBVersion()
        {
            int maxPacketSize = 0;
            try
            {
                // The largest max packet size over all pipes decides the result; if the scan
                // throws, the largest value found so far is kept.
                for (int i = 0; i < GetPipeCount(); i++)
                {
                    if (GetPipeMaxPacketSize(i) > maxPacketSize)
                        maxPacketSize = GetPipeMaxPacketSize(i);
                }
            }
            catch (Exception)
            {
            }

            // For example, pipes of 64 and 512 bytes give 512, which is "USB 2.0"; no pipes, or
            // any other size, gives "Unknown".
            if (maxPacketSize == 64)
                return "USB 1.1";
            if (maxPacketSize == 512)
                return "USB 2.0";
            if (maxPacketSize == 1024)
                return "USB 3.0";
            return "Unknown";
        }

        public FirmwareStatus FirmwareStatus
        {
            get { return _firmwareStatus; }
            protected set
            {
                // An equal value raises no notification, so polling that repeats the same result
                // stays silent.
                if (_firmwareStatus != value)
                {
                    _firmwareStatus = value;
                    OnFirmwareStatusChanged();
                }
            }
        }

        /// <summary>
        /// Reads back whether the device runs usable firmware: Success when it offers the command
        /// and data pipes, Failure otherwise.
        /// </summary>
        private void PollFirmwareStatus()
        {
            FirmwareStatus = ValidateFirmware() ? FirmwareStatus.Success : FirmwareStatus.Failure;
        }

        /// <summary>
        /// Fills the device and driver information from the USB device and the running firmware.
        /// </summary>
        private void ReadDeviceInfo()
        {
            // FirmwareVersion is captured at the time of this call, so the version has to be set
            // first for it to appear in the device information.
            DeviceInformation = new DeviceInformation("Velbebex Technology", GetType().Name, DeviceType.ToString(), _device.GetSerialString(), FirmwareVersion);
            DriverInformation = new DriverInformation("Velbebex Technology", _device.GetType().Name, _device.GetUsbVersion(), typeof(VelbebexDevice).Assembly.GetName().Version);
        }

        public Version FirmwareVersion
        {
            get { return _firmwareVersion; }
            protected set
            {
                // System.Version overloads != to compare values, so setting an equal version
                // raises nothing.
                if (_firmwareVersion != value)
                {
                    _firmwareVersion = value;
                    OnFirmwareVersionChanged();
                }
            }
        }

        public string FirmwareId
        {
            get { return _firmwareId; }
            protected set
            {
                if (_firmwareId != value)
                {
                    _firmwareId = value;
                    OnFirmwareIdChanged();
                }
            }
        }

        public virtual double GpifClockFrequency
        {
            get { return _gpifClockFrequency; }
            protected set
            {
                // FX2 accepts only 0.0 and stores it even when unchanged; any other value throws
                // ArgumentException.
                if (DeviceType == DeviceTypes.FX2)
                {
                    if (value != 0.0)
                        throw new ArgumentException("Unsupported GPIF clock frequency.");
                    _gpifClockFrequency = value;
                    return;
                }

                if (DeviceType != DeviceTypes.FX3)
                    throw new DeviceDriverException(string.Format("Unexpected device type. deviceType={0}", DeviceType));

                // FX3 accepts 0.0 or 100 MHz; for example 48 MHz throws ArgumentException.
                if (value != 0.0 && value != 100000000.0)
                    throw new ArgumentException("Unsupported GPIF clock frequency.");
                _gpifClockFrequency = value;
            }
        }

        public virtual double UsbClockFrequency
        {
            get { return _usbClockFrequency; }
            // The value is stored without validation and raises no notification.
            protected set
            {
                if (_usbClockFrequency != value)
                    _usbClockFrequency = value;
            }
        }

        public UsbChipIo ChipIo
        {
            get { return _io; }
        }

        public DefaultSpiBus SpiBus
        {
            get { return _spiBus; }
        }

        public Bus I2CBus
        {
            get { return _i2cBus; }
        }

        public string Log
        {
            // Returns a copy of the log as it stands, so later writes do not change a string
            // already returned.
            get { return _logStringBuilder.ToString(); }
        }

        /// <summary>
        /// Whether the device's EEPROM is known to sit at 0xA0 with 64 KiB, so FindEEPROM need not
        /// probe the bus; a plain firmware device does not know.
        /// </summary>
        protected virtual bool IsKnownEepromType => false;

        public bool UseProperBlockingFifoWrite
        {
            get { return _useProperBlockingFifoWrite; }
            protected set { _useProperBlockingFifoWrite = value; }
        }

        #region EZ-USB FX3 Device Definition

        /// <summary>
        /// The device type is detected from the chip itself. A device that is not a
        /// VelbebexUsbDevice2 fails this cast with InvalidCastException.
        /// </summary>
        public GenericFirmwareDevice(VelbebexDevice device) : this(device, DetectCypressDeviceType((VelbebexUsbDevice2)device))
        {
        }

        public GenericFirmwareDevice(VelbebexDevice device, DeviceTypes deviceType)
        {
            if (TraceEnabled)
                Trace.WriteLine(nameof(GenericFirmwareDevice) + ": Creating " + device + " device driver.");

            _device = device;

            // Detection runs here again even after the one-argument constructor has detected the
            // type, so the stated type is always checked against the chip; on a mismatch the
            // ArgumentException is thrown after _device has already been assigned.
            DeviceTypes detectedType = DetectCypressDeviceType((VelbebexUsbDevice2)device);
            if (deviceType != detectedType)
                throw new ArgumentException(string.Format("Unsupported device type applied: deviceType={0}, detectedType={1}", deviceType, detectedType), "deviceType");

            _deviceType = deviceType;
            // The chip IO object is chosen by type: FX2_Io for FX2 and FX3_Io for FX3.
            if (deviceType == DeviceTypes.FX2)
                _io = new FX2_Io(this, 56);
            else if (deviceType == DeviceTypes.FX3)
                _io = new FX3_Io(this);
            else
                throw new ArgumentException(string.Format("Unexpected device type. Device type must be USB2 or USB3. deviceType={0}", deviceType), "deviceType");
            // Both buses are given this instance, which implements IBusAccess, so they reach the
            // hardware through this device.
            _i2cBus = new Bus(this, true);
            _spiBus = new DefaultSpiBus(this);
        }
        #endregion
    }
}
