using System;
using System.Collections.Generic;
using System.IO.I2C;
using System.Threading;

namespace Velbebex.Development.Support.I2C
{    
    /// <summary>
    /// Wraps the boot loader device that sits at a fixed I2C address on the passed bus and forwards
    /// to it.
    /// </summary>
    public class EFM8_Bootloader
    {
        readonly static byte addr = 41;

        static public readonly byte DevType = 190;

        readonly Bus i2c;
        bool is_attached = false;
        Secure_IC bootLoader;
        EventHandler probeState;


        /// <summary>
        /// Constructs the EFM8_Bootloader object 
        /// Uses specified bus passed in.
        /// </summary>
        /// <param name="access">Bus required for interface.</param>
        public EFM8_Bootloader(Bus access)
        {
            i2c = access;

            Secure_IC.feature_set features = new Secure_IC.feature_set();
            // Registers the descriptor only when the address is free, so a descriptor left by
            // AutoDetect or another owner is reused, not replaced.
            if (!i2c.DeviceTypes.ContainsKey(addr)) i2c.DeviceTypes.Add(addr,
                new DeviceDescriptor(
                    "EFM8 boot loader", typeof(Secure_IC), features));

            // The cast yields null when the registered device is not a Secure_IC; Initialize
            // repeats this lookup when bootLoader is null.
            bootLoader = i2c.Devices[addr] as Secure_IC;
        }

        /// <summary>
        /// Gets the Bus the EFM8_Bootloader object is using.
        /// </summary>
        public Bus I2C { get { return i2c; } }

        /// <summary>
        /// Gets a value indicating whether the BootLoader is attached, 
        /// and that state is current.
        /// </summary>
        public bool IsAttached { get { return is_attached; } }

        /// <summary>
        /// Gets the cached Cypress EFM8 BootLoader version Major.Minor.Build tuple.
        /// </summary>
        public Version SecureIC_Version { get { return bootLoader.FirmwareVersion; } }

        /// <summary>
        /// Gets the cached Cypress EFM8 Product ID code.
        /// </summary>
        public byte SecureIC_ProdID
        {
            // Byte 7 of the model data is the product code that AutoDetect compares against
            // DevType.
            get { return bootLoader.GetFirmwareInformation()[7]; }
        }

        /// <summary>
        /// Gets a value indicating whether the cypress EFM8 Device is in 
        /// bootloader mode.
        /// </summary>
        public bool IsInBootloader
        {
            get { return bootLoader.IsInBootloader; }
        }

        /// <summary>
        /// Determines if the Bootloader is attached.
        /// </summary>
        /// <param name="i2c">Bus to poll.</param>
        /// <returns>1 if attached, else 0.</returns>
        public static bool AutoDetect(Bus i2c)
        {
            bool power_12v_req;
            return AutoDetect(i2c, out power_12v_req);
        }

        /// <summary>
        /// Determines if the Bootloader is attached.
        /// </summary>
        /// <param name="i2c">Bus to poll.</param>
        /// <returns>1 if attached, else 0.</returns>
        public static bool AutoDetect(Bus i2c, out bool power_12v_req)
        {
            return AutoDetect(i2c, true, out power_12v_req);
        }

        /// <summary>
        /// Determines if the Bootloader is attached.
        /// </summary>
        /// <param name="i2c">Bus to poll.</param>
        /// <param name="restoreState">Restore the bus state when done.</param>
        /// <param name="high_power_req">Set when high power is required.</param>
        /// <returns>1 if attached, else 0.</returns>
        public static bool AutoDetect(Bus i2c, bool restoreState, out bool high_power_req)
        {
            bool attached;
            high_power_req = false;

            try
            {
                // Clears earlier scan results so the count check below reflects only this one
                // address.
                i2c.Devices.Clear();
                i2c.Scan(new byte[] { addr });

                // Exactly one answering device means the boot loader address acknowledged.
                if (i2c.Devices.Count == 1)
                {
                    Secure_IC.feature_set features = new Secure_IC.feature_set(false, false, false, false, 0);

                    // Any existing descriptor is replaced so the probe always uses the all-false
                    // feature set.
                    if (i2c.DeviceTypes.ContainsKey(addr)) i2c.DeviceTypes.Remove(addr);
                    i2c.DeviceTypes.Add(addr,
                            new DeviceDescriptor(
                                "Cypress EFM8 boot loader",
                                typeof(Secure_IC),
                                features));

                    // Scans again so the bus creates the device from the descriptor just added.
                    i2c.Scan(new byte[] { addr });

                    Secure_IC loader = i2c.Devices[addr] as Secure_IC;

                    // Reads the model before the product code is checked.
                    loader.GetFlag(0, 0);

                    // In boot loader mode the device is sent idle and then read again, so the
                    // product code comes from a second read.
                    if (loader.IsInBootloader)
                    {
                        loader.Initialize();
                        loader.GetFlag(0, 0);
                    }

                    if (loader.GetFirmwareInformation()[7] != DevType)
                    {
                        attached = false;
                    }
                    else
                    {
                        // Nothing here ever sets the high power flag, so every overload reports
                        // false.
                        high_power_req = false;
                        attached = true;
                    }
                }
                else
                {
                    attached = false;
                }
            }
            finally
            {
                // Runs on success and on exceptions alike; the descriptor is removed only when it
                // is the sole entry in the map, so other registrations stay.
                if (restoreState)
                {
                    i2c.Devices.Clear();
                    if (i2c.DeviceTypes.Count == 1) i2c.DeviceTypes.Remove(addr);
                }
            }

            return attached;
        }

        /// <summary>
        /// Occurs when the state of the boot loader has been probed;
        /// nothing in this class raises it.
        /// </summary>
        public event EventHandler ProbeState
        {
            // Lock-free subscribe: retries until no other thread has swapped the delegate between
            // the read and the exchange.
            add
            {
                EventHandler handler, previous;
                do
                {
                    handler = probeState;
                    previous = System.Threading.Interlocked.CompareExchange(ref probeState, handler + value, handler);
                    if (handler == previous) break;
                } while (true);
            }

            // Same compare-and-swap loop as add, so concurrent add and remove calls do not lose
            // handlers.
            remove
            {
                EventHandler handler, previous;
                do
                {
                    handler = probeState;
                    previous = System.Threading.Interlocked.CompareExchange(ref probeState, handler - value, handler);
                    if (handler == previous) break;
                } while (true);
            }
        }

        void OnProbeState(object sender, EventArgs e)
        {
            // Copies the delegate first so a concurrent unsubscribe cannot null it between the
            // check and the call.
            EventHandler handler = probeState;

            if (handler == null)
            {
                return;
            }

            handler(sender, e);
        }

        /// <summary>
        /// Must be called before EFM8_Bootloader object is used.
        /// </summary>
        public void Initialize()
        {
            if (bootLoader == null) bootLoader = I2C.Devices[addr] as Secure_IC;
            // Marks the loader attached without polling the bus.
            is_attached = true;
        }

        /// <summary>
        /// Synchronizes the EFM8_Bootloader object with the model,
        /// once synchronized it will independently monitor for changes.
        /// </summary>
        public void UpdateState()
        {
            bootLoader.Update();
        }

        /// <summary>
        /// Executes a sequence start, update, and finish. 
        /// It uses the generic issue message, to send an encrypted message 
        /// of known format.
        /// </summary>
        /// <param name="code_message">Array of commands</param>
        public void Perform_Encrypted_Sequence(Secure_IC.Encrypted_Code_Message[] code_message)
        {
            // Tries to enter boot loader mode only when the device is not already in it.
            if (!bootLoader.IsInBootloader)
            {
                bootLoader.EnterBootloader();
            }

            // If entering failed the sequence is refused rather than sent to a device outside the
            // boot loader.
            if (!bootLoader.IsInBootloader)
            {
                throw new Exception("Device is Null Mode. Requires boot sequence.");
            }

            bootLoader.Set_Encrypted_Message(code_message);
            // Returns the device to idle after the messages are issued; an exception from Set_Encrypted_Message
            // skips this.
            bootLoader.Initialize();
        }

    }

}
