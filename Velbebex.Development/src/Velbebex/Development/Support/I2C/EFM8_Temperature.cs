using System;
using System.Collections.Generic;
using System.IO.I2C;
using System.Reflection;

using DRALAVEX.DeviceModel;

namespace Velbebex.Development.Support.I2C
{
    /// <summary>
    /// Interface for the I2C-Chip containing the Temperature sensor and export the PWM signal, EFM8 Family based System
    /// </summary>
    public class EFM8_Temperature
    {
        private readonly Bus i2c = null;                            // The I2C access object
        private Secure_IC sec_chip = null;                          // The detected secure chip
        private bool attached;                                      // Detected?
        private bool hadReset;                                      // Has Reset a Problem, Since the Last Probing?
        private bool temperatureError;                              // Has the Temperature Module a Problem?

        #region Constants

                                        // The I2C-Address
        private static readonly byte I2C_ADDRESS = 0x29;
                               
                                        // I²C-ID of the EFM8 Check-IC
        private static readonly byte I2C_CHIP_ID = 0x27;

        #endregion

        #region Constructor

        /// <summary>
        /// Create new Monitoring Secure IC object
        /// </summary>
        /// <param name="access">I2C-Bus</param>
        public EFM8_Temperature(Bus access)
        {
            i2c = access;
            // The same feature set is used in AutoDetect. Both places must stay equal, or the
            // descriptor registered here differs from the one that was probed.
            Secure_IC.feature_set features = new Secure_IC.feature_set(true, false, true, false, 0xCE);

            #region Test Device

            // Update Feature Set, Before add the description Feature Set
            i2c.DeviceTypes[I2C_ADDRESS] = new DeviceDescriptor("EFM8 Check IC", typeof(Secure_IC), new object[] { features });

            // The 12 V supply is switched on before the chip is addressed.
            BootLoaderControl.SetPower_12V(i2c, true);                                                                                                        // Enable the High-Power

            i2c.Scan(I2C_ADDRESS);

            // sec_chip is always null here, so detection always runs. A failed cast throws from
            // the constructor.
            if (sec_chip == null) { sec_chip = (Secure_IC)Secure_IC.DetectDevice(i2c, I2C_ADDRESS); }                                                 // Try to Detect the Chip

            #endregion

        }

        #endregion

        #region Sensor Data

        /// <summary>
        /// I2C-Bus reference
        /// </summary>
        public Bus I2C { get { return i2c; } }

        /// <summary>
        /// Get the Raw Input, the PWM - FET should get
        /// </summary>
        public UInt16 Temp_Count { get { if (!sec_chip.IsInBootloader) { return sec_chip.ReadInputBuffer()[0]; } else { return 0; } } }

        /// <summary>
        /// There is a new Temperature Measure available
        /// </summary>
        public bool Temp_New { get { if (!sec_chip.IsInBootloader) { return (sec_chip.ReadInputBuffer()[2] & 0x01) != 0; } else { return false; } } }

        /// <summary>
        /// The Temperature Fan PWM Output State
        /// </summary>
        public UInt16 Temp_PWM { get { if (!sec_chip.IsInBootloader) { return sec_chip.ReadInputBuffer()[1]; } else { return 0; } } }

        /// <summary>
        /// The Chip is attached
        /// </summary>
        public bool Attached { get { return attached; } }

        /// <summary>
        /// The EFM8 has been reset
        /// </summary>
        public bool HasReset { get { return hadReset; } }

        /// <summary>
        /// The Target has a Critical Temperature, and was shut down
        /// </summary>
        public bool HasTemperatureError { get { return temperatureError; } }

        /// <summary>
        /// Firmware Version of the Check IC
        /// </summary>
        public Version SecureIC_Version { get { return this.sec_chip.FirmwareVersion; } }

        /// <summary>
        /// The Check IC is in Bootloader Mode
        /// </summary>
        public bool IsInBootloader { get { return this.sec_chip.IsInBootloader; } }

        #endregion

        #region Secure IC Functions

        /// <summary>
        /// Try to Detect the Secure IC
        /// </summary>
        /// <param name="i2c">I2C-Bus to Connect</param>
        public static bool AutoDetect(Bus i2c)
        {
            bool power_12v_req;               // Dummy

            // Uses the overload that restores state, and discards the power requirement.
            return EFM8_Temperature.AutoDetect(i2c, out power_12v_req);
        }

        /// <summary>
        /// Try to Detect the Secure IC
        /// </summary>
        /// <param name="i2c">I2C-Bus to Connect</param>
        /// <param name="power_12v_req">Needs the Target High-power enabled</param>
        public static bool AutoDetect(Bus i2c, out bool power_12v_req)
        {
            // Always restores the bus state after probing.
            return EFM8_Temperature.AutoDetect(i2c, true, out power_12v_req);
        }

        /// <summary>
        /// Try to Detect the Secure IC
        /// </summary>
        /// <param name="i2c">I2C-Bus to Connect</param>
        /// <param name="restoreState">Restore the Initial State on the Sensor Modules, eg. Shutdown, and so on ...</param>
        /// <param name="high_power_req">Needs the Target High-power enabled</param>
        public static bool AutoDetect(Bus i2c, bool restoreState, out bool high_power_req)
        {
            Secure_IC check;                                                                        // The Detected Chip

            high_power_req = false;                                                                 // Say we may not need any high power

            try
            {
                // Flushes the adapter so that stale bytes are not read as the identification byte
                // below.
                i2c.Adapter.Flush();

                #region Prepare & Approach Target

                i2c.Scan(I2C_ADDRESS);

                #endregion

                #region Test Device

                // Only a first byte equal to 1 goes on to full detection. Any other value returns
                // false and adds no descriptor.
                byte[] code = new byte[1];
                if (i2c.Read(I2C_ADDRESS, code, 0, 1) && code[0] == 1)                                                                // The first Byte is the Code, this Device Belongs to? 
                {
                    Secure_IC.feature_set features = new Secure_IC.feature_set(true, false, true, false, 0xCE);

                    // Update Feature Set, Before add the description Feature Set 
                    i2c.DeviceTypes[I2C_ADDRESS] = new DeviceDescriptor("EFM8 Check IC", typeof(Secure_IC), new object[] { features });

                    i2c.Scan(I2C_ADDRESS);

                    check = Secure_IC.DetectDevice(i2c, I2C_ADDRESS) as Secure_IC;                                                                         // Try to Detect the Chip

                    // Flag 0 is read once before the bootloader check, and read again after
                    // Initialize when the chip was in the bootloader.
                    check.GetFlag(0, 0);

                    if (check.IsInBootloader)
                    {
                        check.Initialize();

                        check.GetFlag(0, 0);
                    }

                    // Found One, it seems, but is it the right One?
                    if (check.GetFirmwareInformation()[7] == I2C_CHIP_ID)
                    {
                        // The high-power flag is set only on a positive match. It stays false on
                        // every other path.
                        high_power_req = true;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                #endregion

            }
            finally
            {
                // Runs on every exit path, including an exception thrown during detection. The
                // descriptor is removed only when it is the only entry in the device list, so
                // entries that other code registered are kept.
                if (restoreState)               // Restore the Original State
                {
                    i2c.Adapter.Flush();

                    if (i2c.DeviceTypes.Count == 1)
                    {
                        i2c.DeviceTypes.Remove(I2C_ADDRESS);
                    }
                }
            }

        }

        /// <summary>
        /// The State of the Device has been Updated
        /// </summary>
        public event EventHandler ProbeState;

        /// <summary>
        /// Handling the State Event Update
        /// </summary>
        /// <param name="sender">Sender of the Event</param>
        /// <param name="e">Event Arguments</param>
        private void OnProbeState(object sender, EventArgs e)
        {
            // Raises ProbeState only when it has subscribers. Nothing in this class attaches
            // OnProbeState itself.
            if (ProbeState == null) { return; }
            else { ProbeState(sender, e); }
        }

        #endregion

        #region Overall Control

        /// <summary>
        /// Enable the Device
        /// </summary>
        public void Initialize()
        {
            // Detects again only when the constructor left sec_chip null.
            if (this.sec_chip == null) { this.sec_chip = (Secure_IC)Secure_IC.DetectDevice(i2c, I2C_ADDRESS); }                                                                         // Try to Detect the Chip

            this.sec_chip.ServeAllFlagSources();
            this.sec_chip.MaskInvalidFlagSources();

            // A chip left in the bootloader is not marked attached. Attached is never reset to
            // false in this class.
            if (!this.sec_chip.IsInBootloader)
            {
                this.attached = true;
            }
        }

        /// <summary>
        /// Update the Target State
        /// </summary>
        public void UpdateState()
        {
            if (!this.sec_chip.IsInBootloader)
            {
                // HasReset holds only the result of the latest ProcessResetRequest call. Each call
                // to UpdateState overwrites it.
                this.hadReset = this.sec_chip.ProcessResetRequest();

                // Only index 0 of the ADC shutdown states is used as the temperature error.
                this.temperatureError = this.sec_chip.ADC_Shutdown_States[0];
            }
            else { this.hadReset = false; this.temperatureError = false; }          // The Powerloss, can be done inside bootloader while the temperature did not collapse, or nothing did. No Thermo-Event was possible

            this.sec_chip.ClearCommand();                                                                                                                   // Clear the Register

            // This is read again after ClearCommand, not taken from the earlier check.
            // ExitBootloader is called only when the chip now reports it is in the bootloader.
            if (this.sec_chip.IsInBootloader)
            {
                this.sec_chip.ExitBootloader();
            }
        }

        #endregion

        #region Chip Control

        /// <summary>
        /// Perform a Command Sequence, defined by the User.
        /// </summary>
        /// <param name="code_message">Command Sequence, to perform</param>
        public void Perform_Encrypted_Sequence(Secure_IC.Encrypted_Code_Message[] code_message)
        {
            // Puts the chip into its bootloader first, because the encrypted message is only
            // written while in bootloader mode. If entering fails, the check below throws instead
            // of writing.
            if (!this.sec_chip.IsInBootloader)
            {
                this.sec_chip.EnterBootloader();
            }

            // This is checked again after EnterBootloader, so the exception is only thrown when
            // the chip did not switch modes.
            if (this.sec_chip.IsInBootloader)                                                                                                                   // Only write it, when we are in ISP-Mode
            {
                this.sec_chip.Set_Encrypted_Message(code_message);                                                                                              // Write The Message

                // Runs the chip's Initialize after the message is written. No exit from the
                // bootloader is called here.
                this.sec_chip.Initialize();

                return;                                                                     // Nothing Left to Do
            }
            else { throw new InvalidOperationException("The Device has to be in its default State, without Boot-Loader"); }
        }

        #endregion
    }
}
