using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pin;

namespace Velbebex.Development
{
    public class FX3_Io : UsbChipIo
    {
        /// <summary>
        /// Each value is the pin number cast to a byte in every command. The alternate names reuse
        /// the numbers of the GPIO names, so PCLK and GPIO16 are the same key, and any alias
        /// reaches the same GpioPin.
        /// </summary>
        public enum PinNames
        {
            GPIO0 = 0,
            GPIO1 = 1,
            GPIO2 = 2,
            GPIO3 = 3,
            GPIO4 = 4,
            GPIO5 = 5,
            GPIO6 = 6,
            GPIO7 = 7,
            GPIO8 = 8,
            GPIO9 = 9,
            GPIO10 = 10,
            GPIO11 = 11,
            GPIO12 = 12,
            GPIO13 = 13,
            GPIO14 = 14,
            GPIO15 = 15,
            GPIO16 = 16,
            GPIO17 = 17,
            GPIO18 = 18,
            GPIO19 = 19,
            GPIO20 = 20,
            GPIO21 = 21,
            GPIO22 = 22,
            GPIO23 = 23,
            GPIO24 = 24,
            GPIO25 = 25,
            GPIO26 = 26,
            GPIO27 = 27,
            GPIO28 = 28,
            GPIO29 = 29,
            GPIO30 = 30,
            GPIO31 = 31,
            GPIO32 = 32,
            GPIO33 = 33,
            GPIO34 = 34,
            GPIO35 = 35,
            GPIO36 = 36,
            GPIO37 = 37,
            GPIO38 = 38,
            GPIO39 = 39,
            GPIO40 = 40,
            GPIO41 = 41,
            GPIO42 = 42,
            GPIO43 = 43,
            GPIO44 = 44,
            GPIO45 = 45,
            GPIO46 = 46,
            GPIO47 = 47,
            GPIO48 = 48,
            GPIO49 = 49,
            GPIO50 = 50,
            GPIO51 = 51,
            GPIO52 = 52,
            GPIO53 = 53,
            GPIO54 = 54,
            GPIO55 = 55,
            GPIO56 = 56,
            GPIO57 = 57,
            GPIO58 = 58,
            GPIO59 = 59,

            /// <summary>
            /// 60 is the highest value here, and the constructor's loop stops at it.
            /// </summary>
            O60 = 60,

            //Alternate Names

            // GPIF_WIDE_WIDTH_x

            DQ0 = 0,
            DQ1 = 1,
            DQ2 = 2,
            DQ3 = 3,
            DQ4 = 4,
            DQ5 = 5,
            DQ6 = 6,
            DQ7 = 7,
            DQ8 = 8,
            DQ9 = 9,
            DQ10 = 10,
            DQ11 = 11,
            DQ12 = 12,
            DQ13 = 13,
            DQ14 = 14,
            DQ15 = 15,

            // GPIF_ADD_WIDTH_x

            PCLK = 16,
            CTL0 = 17,
            CTL1 = 18,
            CTL2 = 19,
            CTL3 = 20,
            CTL4 = 21,
            CTL5 = 22,
            CTL6 = 23,
            CTL7 = 24,
            CTL8 = 25,
            CTL9 = 26,
            CTL10 = 27,
            CTL11 = 28,
            CTL12 = 29,

            // GPIF_MISC

            PMODE0 = 30,
            PMODE1 = 31,
            PMODE2 = 32,

            // GPIF_ADD_WIDTH32_x

            DQ16 = 33,
            DQ17 = 34,
            DQ18 = 35,
            DQ19 = 36,
            DQ20 = 37,
            DQ21 = 38,
            DQ22 = 39,
            DQ23 = 40,
            DQ24 = 41,
            DQ25 = 42,
            DQ26 = 43,
            DQ27 = 44,
            DQ28 = 46,
            DQ29 = 47,
            DQ30 = 48,
            DQ31 = 49,

            // GPIO_SPI_x

            SPI_SCK = 53,
            SPI_SSN = 54,
            SPI_MISO = 55,
            SPI_MOSI = 56,

            // GPIO_I2C_x

            I2C_SCL = 58,
            I2C_SDA = 59
        }

        /// <summary>
        /// Filled once in the constructor with keys 0 through 60, and not changed after that in
        /// this code.
        /// </summary>
        readonly Dictionary<PinNames, GpioPin> pins = new Dictionary<PinNames, GpioPin>();

        public FX3_Io(GenericFirmwareDevice device) : base(device)
        {
            // This registers pins 0 through 60 (O60). Any other PinNames value has no entry in
            // pins.
            for (int i = 0; i < 61; i++)
            {
                AddPin((PinNames)i);
            }
        }


        /// <summary>
        /// All pins are created in the constructor, so this sends no commands.
        /// </summary>
        public override void Initialize()
        {

        }

        /// <summary>
        /// Throws KeyNotFoundException for a value cast from outside 0 to 60, since only those keys
        /// are registered.
        /// </summary>
        public IPin this[PinNames pin]
        {
            get
            {
                return pins[pin];
            }
        }

        public IPin GPIO0
        {
            get
            {
                return pins[PinNames.GPIO0];
            }
        }

        public IPin GPIO1
        {
            get
            {
                return pins[PinNames.GPIO1];
            }
        }

        public IPin GPIO2
        {
            get
            {
                return pins[PinNames.GPIO2];
            }
        }

        public IPin GPIO3
        {
            get
            {
                return pins[PinNames.GPIO3];
            }
        }

        public IPin GPIO4
        {
            get
            {
                return pins[PinNames.GPIO4];
            }
        }

        public IPin GPIO5
        {
            get
            {
                return pins[PinNames.GPIO5];
            }
        }

        public IPin GPIO6
        {
            get
            {
                return pins[PinNames.GPIO6];
            }
        }

        public IPin GPIO7
        {
            get
            {
                return pins[PinNames.GPIO7];
            }
        }

        public IPin GPIO8
        {
            get
            {
                return pins[PinNames.GPIO8];
            }
        }

        public IPin GPIO9
        {
            get
            {
                return pins[PinNames.GPIO9];
            }
        }

        public IPin GPIO10
        {
            get
            {
                return pins[PinNames.GPIO10];
            }
        }

        public IPin GPIO11
        {
            get
            {
                return pins[PinNames.GPIO11];
            }
        }

        public IPin GPIO12
        {
            get
            {
                return pins[PinNames.GPIO12];
            }
        }

        public IPin GPIO13
        {
            get
            {
                return pins[PinNames.GPIO13];
            }
        }

        public IPin GPIO14
        {
            get
            {
                return pins[PinNames.GPIO14];
            }
        }

        public IPin GPIO15
        {
            get
            {
                return pins[PinNames.GPIO15];
            }
        }

        public IPin GPIO16
        {
            get
            {
                return pins[PinNames.GPIO16];
            }
        }

        public IPin GPIO17
        {
            get
            {
                return pins[PinNames.GPIO17];
            }
        }

        public IPin GPIO18
        {
            get
            {
                return pins[PinNames.GPIO18];
            }
        }

        public IPin GPIO19
        {
            get
            {
                return pins[PinNames.GPIO19];
            }
        }

        public IPin GPIO20
        {
            get
            {
                return pins[PinNames.GPIO20];
            }
        }

        public IPin GPIO21
        {
            get
            {
                return pins[PinNames.GPIO21];
            }
        }

        public IPin GPIO22
        {
            get
            {
                return pins[PinNames.GPIO22];
            }
        }

        public IPin GPIO23
        {
            get
            {
                return pins[PinNames.GPIO23];
            }
        }

        public IPin GPIO24
        {
            get
            {
                return pins[PinNames.GPIO24];
            }
        }

        public IPin GPIO25
        {
            get
            {
                return pins[PinNames.GPIO25];
            }
        }

        public IPin GPIO26
        {
            get
            {
                return pins[PinNames.GPIO26];
            }
        }

        public IPin GPIO27
        {
            get
            {
                return pins[PinNames.GPIO27];
            }
        }

        public IPin GPIO28
        {
            get
            {
                return pins[PinNames.GPIO28];
            }
        }

        public IPin GPIO29
        {
            get
            {
                return pins[PinNames.GPIO29];
            }
        }

        public IPin GPIO30
        {
            get
            {
                return pins[PinNames.GPIO30];
            }
        }

        public IPin GPIO31
        {
            get
            {
                return pins[PinNames.GPIO31];
            }
        }

        public IPin GPIO32
        {
            get
            {
                return pins[PinNames.GPIO32];
            }
        }

        public IPin GPIO33
        {
            get
            {
                return pins[PinNames.GPIO33];
            }
        }

        public IPin GPIO34
        {
            get
            {
                return pins[PinNames.GPIO34];
            }
        }

        public IPin GPIO35
        {
            get
            {
                return pins[PinNames.GPIO35];
            }
        }

        public IPin GPIO36
        {
            get
            {
                return pins[PinNames.GPIO36];
            }
        }

        public IPin GPIO37
        {
            get
            {
                return pins[PinNames.GPIO37];
            }
        }

        public IPin GPIO38
        {
            get
            {
                return pins[PinNames.GPIO38];
            }
        }

        public IPin GPIO39
        {
            get
            {
                return pins[PinNames.GPIO39];
            }
        }

        public IPin GPIO40
        {
            get
            {
                return pins[PinNames.GPIO40];
            }
        }

        public IPin GPIO41
        {
            get
            {
                return pins[PinNames.GPIO41];
            }
        }

        public IPin GPIO42
        {
            get
            {
                return pins[PinNames.GPIO42];
            }
        }

        public IPin GPIO43
        {
            get
            {
                return pins[PinNames.GPIO43];
            }
        }

        public IPin GPIO44
        {
            get
            {
                return pins[PinNames.GPIO44];
            }
        }

        public IPin GPIO45
        {
            get
            {
                return pins[PinNames.GPIO45];
            }
        }

        public IPin GPIO46
        {
            get
            {
                return pins[PinNames.GPIO46];
            }
        }

        public IPin GPIO47
        {
            get
            {
                return pins[PinNames.GPIO47];
            }
        }

        public IPin GPIO48
        {
            get
            {
                return pins[PinNames.GPIO48];
            }
        }

        public IPin GPIO49
        {
            get
            {
                return pins[PinNames.GPIO49];
            }
        }

        public IPin GPIO50
        {
            get
            {
                return pins[PinNames.GPIO50];
            }
        }

        public IPin GPIO51
        {
            get
            {
                return pins[PinNames.GPIO51];
            }
        }

        public IPin GPIO52
        {
            get
            {
                return pins[PinNames.GPIO52];
            }
        }

        public IPin GPIO53
        {
            get
            {
                return pins[PinNames.GPIO53];
            }
        }

        public IPin GPIO54
        {
            get
            {
                return pins[PinNames.GPIO54];
            }
        }

        public IPin GPIO55
        {
            get
            {
                return pins[PinNames.GPIO55];
            }
        }

        public IPin GPIO56
        {
            get
            {
                return pins[PinNames.GPIO56];
            }
        }

        public IPin GPIO57
        {
            get
            {
                return pins[PinNames.GPIO57];
            }
        }

        public IPin GPIO58
        {
            get
            {
                return pins[PinNames.GPIO58];
            }
        }

        public IPin GPIO59
        {
            get
            {
                return pins[PinNames.GPIO59];
            }
        }

        public IPin O60
        {
            get
            {
                return pins[PinNames.O60];
            }
        }

        /// <summary>
        /// Transactions whose command is not one of the three matched types fall through the switch
        /// and are ignored.
        /// </summary>
        protected override void OnIoCommandTransaction(object sender, IoCommandTransactionEventArgs args)
        {
            try
            {
                IO_COMMAND_TRANSACTION transaction = args.Transaction;

                switch (transaction.Command)
                {
                    // Only the direction is kept from a configure command. The two impedance
                    // values are passed on but OnGpioConfigured does not store them.
                    case IO_COMMAND_FX3_CONFIG_GPIO configCommand:

                        OnGpioConfigured(
                            (PinNames)configCommand.GPIO_No,
                            configCommand.ImpHiState,
                            configCommand.ImpLoState,
                            configCommand.Direction
                        );

                        break;

                    case IO_COMMAND_FX3_WRITE_GPIO writeCommand:
                        OnGpioStateWritten(
                            (PinNames)writeCommand.GPIO_No,
                            writeCommand.State
                        );
                        break;

                    // The state comes from the first byte of the firmware's reply. This case, not
                    // ReadGpio's return value, is what updates a pin's cached state after a read.
                    case IO_COMMAND_FX3_READ_GPIO readCommand:
                        OnGpioStateRead(
                            (PinNames)readCommand.GPIO_No,
                            (PinState)transaction.Response[0]
                        );
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure is only traced, so nothing reaches the firmware's event source. One
                // example is a GPIO_No above 60, whose cast has no dictionary entry and throws
                // KeyNotFoundException.
                Trace.TraceError("OnIoCommandTransaction error. ({0}, {1}, {2}", GetType().Name, ex.TargetSite, ex.Message);
            }
        }

        /// <summary>
        /// The pin is stored before OnPinAdded runs, so handlers can already find it through the
        /// indexer.
        /// </summary>
        private void AddPin(PinNames pinName)
        {
            pins[pinName] = new GpioPin(this, pinName);

            OnPinAdded(pins[pinName]);
        }

        /// <summary>
        /// False releases the pin with the unuse command and true claims it with the use command.
        /// </summary>
        void SetPinEnabled(PinNames pinName, bool enabled)
        {
            if (enabled == false)
            {
                Firmware.IssueIoCommands(new IO_COMMAND_FX3_UNUSE_GPIO((byte)pinName));
            }
            else
            {
                Firmware.IssueIoCommands(new IO_COMMAND_FX3_USE_GPIO((byte)pinName));
            }
        }

        /// <summary>
        /// The drive type's bit 1 sets the drive flag and bit 0 sets the impedance flag. For
        /// example, a value of 2 gives drive 1 and impedance 0, and a value of 3 gives 1 for both.
        /// </summary>
        void ConfigureGpio(PinNames pinName, PinDirection direction, PinState state, PinDriveType driveType, PinPull pinPull)
        {
            PinImpedance pinDrive = (PinImpedance)(((int)driveType & 0x02) != 0 ? 1 : 0);

            PinImpedance pinImpedance = (PinImpedance)(((int)driveType & 0x01) != 0 ? 1 : 0);

            Firmware.IssueIoCommands(new IO_COMMAND_FX3_CONFIG_GPIO((byte)pinName, direction, state, pinDrive, pinImpedance, pinPull));
        }

        void WriteGpio(PinNames pinName, PinState state)
        {
            Firmware.IssueIoCommands(new IO_COMMAND_FX3_WRITE_GPIO((byte)pinName, state));
        }

        /// <summary>
        /// Returns the first byte of the firmware's reply cast to PinState.
        /// </summary>
        PinState ReadGpio(PinNames pinName)
        {
            return (PinState)Firmware.IssueIoCommands(new IO_COMMAND_FX3_READ_GPIO((byte)pinName))[0];
        }

        /// <summary>
        /// Only updates the cache through SetCachedDirection, so no command is sent back to the
        /// firmware.
        /// </summary>
        void OnGpioConfigured(PinNames pinName, PinImpedance drive, PinImpedance impedance, PinDirection direction)
        {
            pins[pinName].SetCachedDirection(direction);
        }

        void OnGpioStateWritten(PinNames pinName, PinState state)
        {
            pins[pinName].SetCachedState(state);
        }

        void OnGpioStateRead(PinNames pinName, PinState state)
        {
            pins[pinName].SetCachedState(state);
        }

        /// <summary>
        /// The pin keeps its use state in local flags. Commands go out through the outer class's
        /// private methods, and the outer class fills in its cached direction and state.
        /// </summary>
        internal class GpioPin : PinBase
        {
            readonly FX3_Io parent;
            readonly PinNames pinName;

            /// <summary>
            /// True after the use command was sent. The IsEnabled setter is the only shown way to
            /// change it from outside.
            /// </summary>
            bool enabled;
            /// <summary>
            /// Set once a configure command has been sent for the current enabled period, or is
            /// about to be sent by the Direction setter. Cleared when the pin is disabled, so the
            /// next enable configures it again.
            /// </summary>
            bool directionCommitted;
            /// <summary>
            /// Marks that the Direction setter must send the configure command itself after storing
            /// the new direction.
            /// </summary>
            bool directionChanged;

            public bool IsEnabled
            {
                get
                {
                    return enabled;
                }
                set
                {
                    // This acts only on a real change, so repeated enables send no more use
                    // commands.
                    if (enabled != value)
                    {
                        SetEnabled(value);

                        OnPinEvent(this, null);
                    }
                }
            }

            protected void SetEnabled(bool value)
            {
                // The use or unuse command goes out before the flag is updated. If it throws, enabled
                // keeps its old value.
                parent.SetPinEnabled(pinName, value);

                enabled = value;

                if (enabled && !directionCommitted)
                {
                    CommitDirection();

                    directionCommitted = true;
                }

                if (!enabled)
                {
                    directionCommitted = false;
                }
            }

            protected virtual void OnPinEvent(object sender, EventArgs e)
            {

            }

            /// <summary>
            /// Every pin uses weak drive and no pull, since neither field is changed after
            /// construction.
            /// </summary>
            readonly PinDriveType driveType = PinDriveType.WeakDrive;
            readonly PinPull pinPull = PinPull.None;
            /// <summary>
            /// Casts the number directly, so an int outside 0 to 60 gives a pin whose name has no
            /// entry in the parent's dictionary.
            /// </summary>
            public GpioPin(FX3_Io parent, int pinNumber) : this(parent, (PinNames)pinNumber)
            { }

            public GpioPin(FX3_Io parent, PinNames pinName)
            {
                this.parent = parent;
                this.pinName = pinName;
            }

            /// <summary>
            /// Any read or write of the direction first claims the pin with a use command if it has
            /// not been claimed yet.
            /// </summary>
            public override PinDirection Direction
            {
                // On the first access this enables the pin, and SetEnabled then sends a configure
                // command with the current base direction.
                get
                {
                    IsEnabled = true;
                    return base.Direction;
                }
                set
                {
                    // Marking the direction as committed stops SetEnabled from sending a configure
                    // command with the old direction. The single configure command is then sent
                    // below, after the new value is stored.
                    if (!IsEnabled)
                    {
                        directionCommitted = true;

                        directionChanged = true;
                    }

                    IsEnabled = true;

                    base.Direction = value;

                    // When the pin was already enabled, this flag is still false and no configure
                    // command is sent here. Anything further is left to the base setter.
                    if (directionChanged)
                    {
                        CommitDirection();
                    }
                }
            }

            public override PinState State
            {
                // This sends a read command and then returns base.State. The firmware's reply
                // reaches the cache only through OnIoCommandTransaction.
                get
                {
                    IsEnabled = true;
                    UpdateState();

                    return base.State;
                }
                // Enables the pin and configures it on first use, before the base setter handles
                // the new state.
                set
                {
                    IsEnabled = true;
                    base.State = value;
                }
            }

            protected override void UpdateDirection()
            {
            }

            /// <summary>
            /// Goes through the State getter rather than base.State. That means each configure
            /// command is preceded by a read command, and it carries the state seen after that
            /// read.
            /// </summary>
            protected override void CommitDirection()
            {
                // The pin has already been enabled when this runs from SetEnabled, so this
                // line does nothing in that path.
                IsEnabled = true;

                directionChanged = false;

                parent.ConfigureGpio(pinName, base.Direction, State, driveType, pinPull);
            }

            /// <summary>
            /// The value returned by ReadGpio is dropped. The pin's cached state changes only when
            /// the read transaction is handled by the outer class.
            /// </summary>
            protected override void UpdateState()
            {
                IsEnabled = true;

                parent.ReadGpio(pinName);
            }

            /// <summary>
            /// Sends the base state as it is, without enabling the pin first. The State setter is
            /// what enables it before the base setter runs.
            /// </summary>
            protected override void CommitState()
            {
                parent.WriteGpio(pinName, base.State);
            }

            /// <summary>
            /// Stores the direction reported by the firmware without sending a command.
            /// </summary>
            public void SetCachedDirection(PinDirection direction)
            {
                CachedDirection = direction;
            }

            /// <summary>
            /// Stores a written or read state reported by the firmware without sending a command.
            /// </summary>
            public void SetCachedState(PinState state)
            {
                CachedState = state;
            }

            /// <summary>
            /// Reading Direction for the trace goes through the overriding getter, so a pin that is
            /// not enabled would be enabled here.
            /// </summary>
            protected override void OnDirectionChanged()
            {
                Trace.TraceInformation("{0} PinDirection changed to {1}", this, Direction);

                base.OnDirectionChanged();
            }

            protected override void OnStateChanged()
            {
                base.OnStateChanged();
            }

            /// <summary>
            /// Values 0 through 49 and 53 through 59 each have two enum names, and Enum.ToString
            /// does not say which name it returns for a shared value. A pin may therefore print as
            /// GPIO16 or as PCLK.
            /// </summary>
            public override string ToString()
            {
                return pinName.ToString();
            }
        }
    }
}
