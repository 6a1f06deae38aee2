/*
 * Declares managed mirrors of USB request blocks (URBs) and USB descriptors so they can be
 * marshalled to and from native memory. The request structs all begin with a URB_HEADER, so a
 * pointer to any of them can be read as a URB to reach the shared header before the
 * variant-specific fields. Descriptor structs use Pack = 1 so their fields match the byte-exact
 * USB layout. The URB structs keep default sequential layout, so pointer fields are naturally
 * aligned. Usb100 collects the masks and selectors that decode descriptor and status bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace System.IO.Usb
{
    #region Marshalling Structures

    #region STRUCT LIST_ENTRY
    /// <summary>
    /// Doubly linked list node built from raw pointers, so following it needs unsafe code. It is
    /// embedded by value in URB_HCD_AREA, adding two pointers' worth of bytes each time.
    /// </summary>
    public unsafe struct LIST_ENTRY
    {
        public LIST_ENTRY* Flink;
        public LIST_ENTRY* Blink;
    }
    #endregion

    #region STRUCT URB
    /// <summary>
    /// Common view over the request structs: because each one starts with a URB_HEADER, casting its
    /// pointer to URB* reads the header.
    /// </summary>
    public struct URB
    {
        public URB_HEADER UrbHeader;
    }

    #endregion

    #region STRUCT URB_BULK_OR_INTERRUPT_TRANSFER
    public struct URB_BULK_OR_INTERRUPT_TRANSFER
    {
        public URB_HEADER Hdr;
        /// <summary>
        /// Holds the pipe this transfer runs on. Because it is declared as a struct in place of a
        /// raw pointer, its size must stay pointer-sized for the later offsets to hold.
        /// </summary>
        public USBD_PIPE_HANDLE/*PVOID*/ PipeHandle;
        public uint TransferFlags;
        /// <summary>
        /// Counts bytes in the data area named either by TransferBuffer as a raw address or by
        /// TransferBufferMDL as a memory descriptor list.
        /// </summary>
        public uint TransferBufferLength;
        public IntPtr TransferBuffer;
        public IntPtr TransferBufferMDL;
        /// <summary>
        /// Raw pointer to another request chained after this one, which ties the struct to unsafe
        /// code and native memory.
        /// </summary>
        public unsafe URB* UrbLink;
        /// <summary>
        /// Embedded by value, so its four IntPtr fields and two LIST_ENTRY nodes count toward this
        /// struct's size and move the offset of anything declared after it.
        /// </summary>
        public URB_HCD_AREA HcdArea;
    }
    #endregion

    #region STRUCT URB_CONTROL_DESCRIPTOR_REQUEST
    /// <summary>
    /// Fields after HcdArea, such as Index, DescriptorType and LanguageId, sit at offsets that
    /// depend on pointer size, because every IntPtr and URB* before them is 4 bytes in a 32-bit
    /// process and 8 in a 64-bit one.
    /// </summary>
    public struct URB_CONTROL_DESCRIPTOR_REQUEST
    {
        public URB_HEADER Hdr;
        public IntPtr Reserved;
        public uint Reserved0;
        public uint TransferBufferLength;
        public IntPtr TransferBuffer;
        public IntPtr TransferBufferMDL;
        public unsafe URB* UrbLink;
        public URB_HCD_AREA HcdArea;
        public ushort Reserved1;
        public byte Index;
        public byte DescriptorType;
        /// <summary>
        /// Selects the language when DescriptorType asks for a string descriptor.
        /// </summary>
        public ushort LanguageId;
        public ushort Reserved2;
    }
    #endregion

    #region STRUCT URB_CONTROL_FEATURE_REQUEST
    public struct URB_CONTROL_FEATURE_REQUEST
    {
        public URB_HEADER Hdr;
        public IntPtr Reserved;
        public uint Reserved2;
        public uint Reserved3;
        public IntPtr Reserved4;
        public IntPtr Reserved5;
        public unsafe URB* UrbLink;
        public URB_HCD_AREA HcdArea;
        public ushort Reserved0;
        /// <summary>
        /// Receives one of the Usb100.USB_FEATURE_* selectors, for example
        /// USB_FEATURE_REMOTE_WAKEUP (1).
        /// </summary>
        public ushort FeatureSelector;
        public ushort Index;
        public ushort Reserved1;
    }
    #endregion

    #region STRUCT URB_CONTROL_GET_CONFIGURATION_REQUEST
    public struct URB_CONTROL_GET_CONFIGURATION_REQUEST
    {
        public URB_HEADER Hdr;
        public IntPtr Reserved;
        public uint Reserved0;
        public uint TransferBufferLength;
        public IntPtr TransferBuffer;
        public IntPtr TransferBufferMDL;
        public unsafe URB* UrbLink;
        public URB_HCD_AREA HcdArea;
        /// <summary>
        /// Fixed buffer keeps the eight reserved bytes inline, so the struct has a constant size
        /// but needs unsafe code to touch them.
        /// </summary>
        public unsafe fixed byte Reserved1[8];

    }
    #endregion

    #region STRUCT URB_CONTROL_GET_INTERFACE_REQUEST
    public struct URB_CONTROL_GET_INTERFACE_REQUEST
    {
        public URB_HEADER Hdr;
        public IntPtr Reserved;
        public uint Reserved0;
        public uint TransferBufferLength;
        public IntPtr TransferBuffer;
        public IntPtr TransferBufferMDL;
        public unsafe URB* UrbLink;
        public URB_HCD_AREA HcdArea;
        public unsafe fixed byte Reserved1[4];
        public ushort Interface;
        public ushort Reserved2;
    }
    #endregion

    #region STRUCT URB_CONTROL_GET_STATUS_REQUEST
    public struct URB_CONTROL_GET_STATUS_REQUEST
    {
        public URB_HEADER Hdr;
        public IntPtr Reserved;
        public uint Reserved0;
        public uint TransferBufferLength;
        public IntPtr TransferBuffer;
        public IntPtr TransferBufferMDL;
        public unsafe URB* UrbLink;
        public URB_HCD_AREA HcdArea;
        public unsafe fixed byte Reserved1[4];
        public ushort Index;
        public ushort Reserved2;
    }
    #endregion

    #region STRUCT URB_CONTROL_TRANSFER
    public struct URB_CONTROL_TRANSFER
    {
        public URB_HEADER Hdr;
        public USBD_PIPE_HANDLE/*PVOID*/ PipeHandle;
        public uint TransferFlags;
        public uint TransferBufferLength;
        public IntPtr TransferBuffer;
        public IntPtr TransferBufferMDL;
        public unsafe URB* UrbLink;
        public URB_HCD_AREA HcdArea;
        /// <summary>
        /// The 8-byte setup packet is stored inline, in USB order: bmRequestType, bRequest, wValue,
        /// wIndex, then wLength, with the 16-bit fields little-endian.
        /// </summary>
        public unsafe fixed byte SetupPacket[8];
    }
    #endregion

    #region STRUCT URB_CONTROL_VENDOR_OR_CLASS_REQUEST
    /// <summary>
    /// Request, Value and Index carry the same meaning as the bRequest, wValue and wIndex fields of
    /// a setup packet.
    /// </summary>
    public struct URB_CONTROL_VENDOR_OR_CLASS_REQUEST
    {
        public URB_HEADER Hdr;
        public IntPtr Reserved;
        public uint TransferFlags;
        public uint TransferBufferLength;
        public IntPtr TransferBuffer;
        public IntPtr TransferBufferMDL;
        /// <summary>
        /// Private and readonly, so managed code cannot set a link here, but the slot still takes
        /// pointer-sized space and keeps HcdArea at the same offset as in the other control
        /// requests.
        /// </summary>
        private readonly unsafe URB* UrbLink;
        public URB_HCD_AREA HcdArea;
        public byte RequestTypeReservedBits;
        public byte Request;
        public ushort Value;
        public ushort Index;
        public ushort Reserved1;

    }
    #endregion

    #region STRUCT URB_FRAME_LENGTH_CONTROL
    public struct URB_FRAME_LENGTH_CONTROL
    { 
        public URB_HEADER Hdr;
    }
    #endregion

    #region STRUCT URB_GET_CURRENT_FRAME_NUMBER
    public struct URB_GET_CURRENT_FRAME_NUMBER
    {
        public URB_HEADER Hdr;
        private readonly uint FrameNumber;
    }
    #endregion

    #region STRUCT URB_GET_FRAME_LENGTH
    public struct URB_GET_FRAME_LENGTH
    {
        public URB_HEADER Hdr;
        private readonly uint FrameLength;
        private readonly uint FrameNumber;
    }
    #endregion

    #region STRUCT URB_HCD_AREA
    /// <summary>
    /// Space set aside for the host controller driver. Every field is private readonly, so the
    /// struct only reserves the bytes and exposes none of them.
    /// </summary>
    public struct URB_HCD_AREA
    {
        private readonly IntPtr HcdEndpoint;
        private readonly IntPtr HcdIrp;
        private readonly LIST_ENTRY HcdListEntry;
        private readonly LIST_ENTRY HcdListEntry2;
        private readonly IntPtr HcdCurrentIoFlushPointer;
        private readonly IntPtr HcdExtension;
    }
    #endregion

    #region STRUCT URB_HEADER
    public struct URB_HEADER
    {
        /// <summary>
        /// Length is the byte size of the whole request struct and Function tells which variant it
        /// is. Both are ushort, so a request must fit in 65535 bytes.
        /// </summary>
        public ushort Length;
        public ushort Function;
        /// <summary>
        /// USBD_STATUS wraps a single uint, so it takes exactly 4 bytes here.
        /// </summary>
        public USBD_STATUS Status;
        public IntPtr UsbdDeviceHandle;
        public uint UsbdFlags;
    }
    #endregion

    #region STRUCT URB_ISOCH_TRANSFER
    public struct URB_ISOCH_TRANSFER
    {
        public URB_HEADER Hdr;
        public USBD_PIPE_HANDLE PipeHandle;
        public uint TransferFlags;
        public uint TransferBufferLength;
        public IntPtr TransferBuffer;
        public IntPtr TransferBufferMDL;
        public unsafe URB* UrbLink;
        public URB_HCD_AREA HcdArea;
        public uint StartFrame;
        public uint NumberOfPackets;
        public uint ErrorCount;
        /// <summary>
        /// Holds one packet descriptor inline. Each descriptor's Offset and Length locate a packet
        /// inside TransferBuffer.
        /// </summary>
        public USBD_ISO_PACKET_DESCRIPTOR IsoPacket;
    }
    #endregion

    #region STRUCT URB_PIPE_REQUEST
    public struct URB_PIPE_REQUEST
    {
        public URB_HEADER Hdr;
        public USBD_PIPE_HANDLE/*PVOID*/ PipeHandle;
        public uint Reserved;
    }
    #endregion

    #region STRUCT URB_SELECT_CONFIGURATION
    public struct URB_SELECT_CONFIGURATION
    {
        public URB_HEADER Hdr;
        /// <summary>
        /// Points at a configuration descriptor in native memory; its wTotalLength tells how many
        /// descriptor bytes follow from that address.
        /// </summary>
        public unsafe USB_CONFIGURATION_DESCRIPTOR* ConfigurationDescriptor;
        public USBD_CONFIGURATION_HANDLE/*PVOID*/ ConfigurationHandle;
        public USBD_INTERFACE_INFORMATION Interface;
    }
    #endregion

    #region STRUCT URB_SELECT_INTERFACE
    public struct URB_SELECT_INTERFACE
    {
        public URB_HEADER Hdr;
        public USBD_CONFIGURATION_HANDLE/*PVOID*/ ConfigurationHandle;
        public USBD_INTERFACE_INFORMATION Interface;
    }
    #endregion

    #region STRUCT URB_SET_FRAME_LENGTH
    public struct URB_SET_FRAME_LENGTH
    { 
        public URB_HEADER Hdr;
        private readonly int FrameLengthDelta; 
    }
    #endregion

    #region STRUCT USBD_DEVICE_INFORMATION
    public struct USBD_DEVICE_INFORMATION
    {
        private readonly uint OffsetNext;
        private readonly IntPtr UsbdDeviceHandle;
        private USB_DEVICE_DESCRIPTOR DeviceDescriptor;
    }
    #endregion

    #region STRUCT USBD_INTERFACE_INFORMATION
    public struct USBD_INTERFACE_INFORMATION
    {
        public ushort Length;
        public byte InterfaceNumber;
        public byte AlternateSetting;
        public byte Class;
        public byte SubClass;
        public byte Protocol;
        public byte Reserved;
        public IntPtr/*PVOID*/ InterfaceHandle;
        public uint NumberOfPipes;
    }
    #endregion

    #region STRUCT USBD_ISO_PACKET_DESCRIPTOR
    public struct USBD_ISO_PACKET_DESCRIPTOR
    {
        public uint Offset;
        public uint Length;
        public USBD_STATUS Status;
    }
    #endregion

    #region STRUCT USBD_PIPE_INFORMATION
    public struct USBD_PIPE_INFORMATION
    {
        public ushort MaximumPacketSize;
        public byte EndpointAddress;
        public byte Interval;
        /// <summary>
        /// USBD_PIPE_TYPE is int-backed, so this field is 4 bytes, not the single attribute byte of
        /// an endpoint descriptor.
        /// </summary>
        public USBD_PIPE_TYPE PipeType;
        public IntPtr/*PVOID*/ PipeHandle;
        public uint MaximumTransferSize;
        public uint PipeFlags;
    }
    #endregion

    #region STRUCT USBD_STATUS
    public struct USBD_STATUS
    {
        private readonly uint Value;
    }
    #endregion

    #region STRUCT USBD_VERSION_INFORMATION
    public struct USBD_VERSION_INFORMATION
    {
        private readonly uint UsbdiVersion;
        private readonly uint SupportedUsbVersion;
    }
    #endregion

    #region STRUCT USB_COMMON_DESCRIPTOR
    /// <summary>
    /// Two-byte prefix shared by every descriptor. Reading bLength steps through a packed block,
    /// for example a 9-byte configuration descriptor followed at offset 9 by the next descriptor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USB_COMMON_DESCRIPTOR
    {
        public byte bLength;
        /// <summary>
        /// The enum is byte-backed, so this field stays one byte and Pack = 1 keeps the layout
        /// exact.
        /// </summary>
        public USB_DESCRIPTOR_TYPES bDescriptorType;
    }
    #endregion

    #region STRUCT USB_CONFIGURATION_DESCRIPTOR
    /// <summary>
    /// With Pack = 1 the size is 1+1+2+1+1+1+1+1 = 9 bytes. wTotalLength covers this descriptor
    /// plus every interface and endpoint descriptor after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USB_CONFIGURATION_DESCRIPTOR
    {
        public byte bLength;
        public USB_DESCRIPTOR_TYPES bDescriptorType;
        public ushort wTotalLength;
        public byte bNumInterfaces;
        public byte bConfigurationValue;
        public byte iConfiguration;
        /// <summary>
        /// Decoded with the Usb100 masks. For 0xA0: 0xA0 &amp; USB_CONFIG_POWERED_MASK (0xC0) =
        /// 0x80, which means bus powered, and 0xA0 &amp; USB_CONFIG_REMOTE_WAKEUP (0x20) is
        /// nonzero, so remote wakeup is supported.
        /// </summary>
        public byte bmAttributes;
        /// <summary>
        /// Counts 2 mA units in USB 1.x and 2.0, so 50 means 100 mA.
        /// </summary>
        public byte MaxPower;
    }
    #endregion

    #region STRUCT USB_DESCRIPTOR_TYPES
    public enum USB_DESCRIPTOR_TYPES:byte
    {
        USB_DEVICE_DESCRIPTOR_TYPE = 0x01,
        USB_CONFIGURATION_DESCRIPTOR_TYPE = 0x02,
        USB_STRING_DESCRIPTOR_TYPE = 0x03,
        USB_INTERFACE_DESCRIPTOR_TYPE = 0x04,
        USB_ENDPOINT_DESCRIPTOR_TYPE = 0x05,
        USB_POWER_DESCRIPTOR_TYPE = 0x06
    }
    #endregion

    #region STRUCT USB_ENDPOINT_DESCRIPTOR
    /// <summary>
    /// Packed to 7 bytes. For bEndpointAddress 0x81, &amp; USB_ENDPOINT_DIRECTION_MASK gives 0x80,
    /// an IN endpoint, numbered 1. For bmAttributes 0x02, &amp; USB_ENDPOINT_TYPE_MASK gives 2, a
    /// bulk endpoint in USBD_PIPE_TYPE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USB_ENDPOINT_DESCRIPTOR
    {
        public byte bLength;
        public USB_DESCRIPTOR_TYPES bDescriptorType;
        public byte bEndpointAddress;
        public byte bmAttributes;
        public ushort wMaxPacketSize;
        public byte bInterval;
    }
    #endregion

    #region STRUCT USB_HUB_DESCRIPTOR
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USB_HUB_DESCRIPTOR
    {
        public byte bDescriptorLength;
        public USB_DESCRIPTOR_TYPES bDescriptorType;
        public byte bNumberOfPorts;
        public ushort wHubCharacteristics;
        public byte bPowerOnToPowerGood;
        public byte bHubControlCurrent;
        /// <summary>
        /// The 64-byte mask is stored inline, so the struct has a fixed size whatever
        /// bNumberOfPorts says.
        /// </summary>
        public unsafe fixed byte bRemoveAndPowerMask[64];
    }
    #endregion

    #region STRUCT USB_HUB_NODE
    public enum USB_HUB_NODE : int
    {
        UsbHub = 0,
        UsbMIParent = 1
    }
    #endregion

    #region STRUCT USB_POWER_DESCRIPTOR
    /// <summary>
    /// Pack = 1 places the ushort fields at odd offsets, for example EventNotification at offset 3,
    /// so default alignment would misread them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct USB_POWER_DESCRIPTOR
    {
        public byte bLength;
        public USB_DESCRIPTOR_TYPES bDescriptorType;
        public byte bCapabilitiesFlags;
        public ushort EventNotification;
        public ushort D1LatencyTime;
        public ushort D2LatencyTime;
        public ushort D3LatencyTime;
        public byte PowerUnit;
        public ushort D0PowerConsumption;
        public ushort D1PowerConsumption;
        public ushort D2PowerConsumption;
    }
    #endregion

    #region STRUCT USBD_PIPE_TYPE
    /// <summary>
    /// The values equal the low two bits of an endpoint's bmAttributes and match PipeTransferTypes
    /// one for one.
    /// </summary>
    public enum USBD_PIPE_TYPE : int
    {
        UsbdPipeTypeControl     = 0x00,
        UsbdPipeTypeIsochronous = 0x01,
        UsbdPipeTypeBulk        = 0x02,
        UsbdPipeTypeInterrupt   = 0x03
    }
    #endregion

    #region STRUCT USB_100
    public static class Usb100
    {
        public const int MAXIMUM_USB_STRING_LENGTH = 255;

        /// <summary>
        /// Bit flags for the status word returned by a GET_STATUS request: bit 0 is self-powered
        /// and bit 1 is remote wakeup enabled.
        /// </summary>
        public const byte USB_GETSTATUS_SELF_POWERED = 1; // D0
        public const byte USB_GETSTATUS_REMOTE_WAKEUP_ENABLED = 2; // D1

        public const byte USB_ENDPOINT_TYPE_MASK = 0x03;

        public const byte USB_CONFIG_POWERED_MASK = 0xc0;
        public const byte USB_CONFIG_BUS_POWERED = 0x80;
        public const byte USB_CONFIG_SELF_POWERED = 0x40;
        public const byte USB_CONFIG_REMOTE_WAKEUP = 0x20;

        public const byte USB_ENDPOINT_DIRECTION_MASK = 0x80;

        /// <summary>
        /// Feature selectors meant for URB_CONTROL_FEATURE_REQUEST.FeatureSelector.
        /// </summary>
        public const ushort USB_FEATURE_ENDPOINT_STALL = 0x0000;
        public const ushort USB_FEATURE_REMOTE_WAKEUP = 0x0001;
        public const ushort USB_FEATURE_POWER_D0 = 0x0002;
        public const ushort USB_FEATURE_POWER_D1 = 0x0003;
        public const ushort USB_FEATURE_POWER_D2 = 0x0004;
        public const ushort USB_FEATURE_POWER_D3 = 0x0005;

        public const byte USB_SUPPORT_D0_COMMAND = 0x01;
        public const byte USB_SUPPORT_D1_COMMAND = 0x02;
        public const byte USB_SUPPORT_D2_COMMAND = 0x04;
        public const byte USB_SUPPORT_D3_COMMAND = 0x08;
        public const byte USB_SUPPORT_D1_WAKEUP = 0x10;
        public const byte USB_SUPPORT_D2_WAKEUP = 0x20;
    }
    #endregion

    #endregion
}
