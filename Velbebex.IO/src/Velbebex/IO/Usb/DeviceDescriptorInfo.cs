using System.IO.Usb;

namespace Velbebex.IO.Usb
{
    /// <summary>
    /// The fields of a device's <see cref="USB_DEVICE_DESCRIPTOR"/> under readable names.
    /// </summary>
    public struct DeviceDescriptorInfo
    {
        public byte Length;
        public USB_DESCRIPTOR_TYPES DescriptorType;
        public ushort UsbVersion;
        public byte DeviceClass;
        public byte DeviceSubClass;
        public byte DeviceProtocol;
        public byte MaxPacketSize0;
        public ushort VendorId;
        public ushort ProductId;
        public ushort DeviceVersion;
        public byte ManufacturerIndex;
        public byte ProductIndex;
        public byte SerialNumberIndex;
        public byte NumConfigurations;
    }
}
