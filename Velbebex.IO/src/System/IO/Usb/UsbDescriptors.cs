using System.Runtime.InteropServices;

namespace System.IO.Usb
{
    #region STRUCT USB_DEVICE_DESCRIPTOR
    /// <summary>
    /// The standard 18-byte device descriptor (1+1+2+1+1+1+1+2+2+2+1+1+1+1).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USB_DEVICE_DESCRIPTOR
    {
        public byte bLength;
        public USB_DESCRIPTOR_TYPES bDescriptorType;
        public ushort bcdUSB;
        public byte bDeviceClass;
        public byte bDeviceSubClass;
        public byte bDeviceProtocol;
        public byte bMaxPacketSize0;
        public ushort idVendor;
        public ushort idProduct;
        public ushort bcdDevice;
        public byte iManufacturer;
        public byte iProduct;
        public byte iSerialNumber;
        public byte bNumConfigurations;
    }
    #endregion

    #region STRUCT USB_INTERFACE_DESCRIPTOR
    /// <summary>
    /// The standard 9-byte interface descriptor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USB_INTERFACE_DESCRIPTOR
    {
        public byte bLength;
        public USB_DESCRIPTOR_TYPES bDescriptorType;
        public byte bInterfaceNumber;
        public byte bAlternateSetting;
        public byte bNumEndpoints;
        public byte bInterfaceClass;
        public byte bInterfaceSubClass;
        public byte bInterfaceProtocol;
        public byte iInterface;
    }
    #endregion

    #region STRUCT USB_STRING_DESCRIPTOR
    /// <summary>
    /// A string descriptor: the 2-byte header followed by the UTF-16 text.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct USB_STRING_DESCRIPTOR
    {
        public byte bLength;
        public USB_DESCRIPTOR_TYPES bDescriptorType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Usb100.MAXIMUM_USB_STRING_LENGTH)]
        public string bString;
    }
    #endregion

    #region STRUCT HubNode
    public struct HubNode
    {
    }
    #endregion
}
