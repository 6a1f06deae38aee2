using System.IO.Pin;

namespace Velbebex.Development
{
    /// <summary>
    /// Abstract Base of a ChipIo to encapsulate a device driver. A device driver
    /// makes use of OSes that provide a driver to make the USB comms, and provides
    /// as much support as the chip-io implementation, which can make use of as much
    /// info provided by the driver as it wants, or manually respond to the USB 
    /// packets as they become available.
    /// </summary>
    public abstract class UsbChipIo : PinCollection
    {
        readonly GenericFirmwareDevice firmware;

        protected UsbChipIo(GenericFirmwareDevice firmware)
        {
            this.firmware = firmware;
            // Subscribed in the constructor and never removed, so the firmware device keeps this
            // object reachable for its own lifetime.
            firmware.IoCommandTransaction += OnIoCommandTransaction;
        }

        protected GenericFirmwareDevice Firmware
        {
            get { return firmware; }
        }

        public virtual void Initialize()
        {
        }

        protected virtual void OnIoCommandTransaction(object sender, IoCommandTransactionEventArgs args)
        {
        }

        /// <summary>
        /// Called for each pin the chip creates; the pin joins this collection.
        /// </summary>
        protected virtual void OnPinAdded(IPin pin)
        {
            Add(pin);
        }
    }
}
