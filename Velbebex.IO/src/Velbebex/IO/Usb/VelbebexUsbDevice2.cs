/*
 * Abstract USB device that builds shared behaviour on three members each subclass supplies: the
 * device descriptor, pipe information and a pointer-based control transfer. Device counting and
 * listing go through VelbebexUsbDevice2_WinUsb. Every array-based SendRequest and ControlTransfer
 * overload pins its buffer and ends in ControlTransferPointer, which is also what Cypress uses for
 * firmware loads. After a successful firmware download the device is closed and its DeviceState
 * set to DRIVER_NOT_INSTALLED.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Usb;

namespace Velbebex.IO.Usb
{
    public abstract class VelbebexUsbDevice2 : VelbebexDevice
    {
        #region "Operators"

        /// <summary>
        /// TryProbe treats any exception from this call as the device not answering.
        /// </summary>
        protected internal abstract USB_DEVICE_DESCRIPTOR GetDeviceDescriptorInternal();

        public abstract PipeInformation GetPipeInformation(int pipeNumber);

        /// <summary>
        /// pData can be null when there is no data stage, as when ControlTransfer pins an empty
        /// span.
        /// </summary>
        internal abstract unsafe VelbebexStatus ControlTransferPointer(RequestTypes bmRequestType, byte bRequest, ushort wValue, ushort wIndex, byte* pData, ushort wLength);

        #endregion "Operators"

        #region "Methods"

        #region "Internal/Private"

        internal static int CountDevices()
        {
            return VelbebexUsbDevice2_WinUsb.Enumerate().Length;
        }

        /// <summary>
        /// Filtering by product ID happens inside FindDevices, and the IDs are passed through
        /// unchanged.
        /// </summary>
        internal static int CountDevicesMatching(params ushort[] productIds)
        {
            return VelbebexUsbDevice2_WinUsb.FindDevices(productIds).Length;
        }

        /// <summary>
        /// Only the WinUsb implementation is a source; its results are copied into a fresh array
        /// through a list.
        /// </summary>
        internal static VelbebexUsbDevice2[] GetAllDevices()
        {
            var rval = new List<VelbebexUsbDevice2>();
            rval.AddRange(VelbebexUsbDevice2_WinUsb.Enumerate());
            return rval.ToArray();
        }

        internal static VelbebexUsbDevice2[] GetDevicesMatching(params ushort[] productIds)
        {
            var rval = new List<VelbebexUsbDevice2>();
            rval.AddRange(VelbebexUsbDevice2_WinUsb.FindDevices(productIds));
            return rval.ToArray();
        }

        /// <summary>
        /// Returns true only when the vendor ID is 0x0CD9 (Velbebex Technology) and the product ID is
        /// in pids; an empty pids list always gives false.
        /// </summary>
        internal static bool HasMatchingProductId(VelbebexUsbDevice2 device, params ushort[] pids)
        {
            // The product IDs are scanned linearly, and the first match returns, so duplicates in
            // pids are harmless.
            if (device.GetVID() == VelbebexUsbId.VENDOR_ID_VELBEBEX_TECHNOLOGY)
            {
                for (int i = 0; i < pids.Length; i += 0x1)
                {
                    if ((device.GetPID() == pids[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion "Internal/Private"

        #region "Public"

        public override Version GetUsbVersion()
        {
            ushort bcdUsb = GetDeviceDescriptorInternal().bcdUSB;
            // bcdUSB is BCD: the high byte is the major version and bits 4-7 the minor. For
            // example, 0x0200 gives 2.0 and 0x0210 gives 2.1.
            return new Version((bcdUsb >> 8) & 0xff, (bcdUsb >> 4) & 0x0f);
        }

        /// <summary>
        /// Each descriptor field is copied one-to-one. UsbVersion and DeviceVersion stay raw BCD
        /// values, unlike GetUsbVersion, which decodes bcdUSB.
        /// </summary>
        internal virtual DeviceDescriptorInfo GetDeviceInfo()
        {
            DeviceDescriptorInfo info = default(DeviceDescriptorInfo);
            USB_DEVICE_DESCRIPTOR descriptor = GetDeviceDescriptorInternal();
            info.Length = descriptor.bLength;
            info.DescriptorType = descriptor.bDescriptorType;
            info.UsbVersion = descriptor.bcdUSB;
            info.DeviceClass = descriptor.bDeviceClass;
            info.DeviceSubClass = descriptor.bDeviceSubClass;
            info.DeviceProtocol = descriptor.bDeviceProtocol;
            info.MaxPacketSize0 = descriptor.bMaxPacketSize0;
            info.VendorId = descriptor.idVendor;
            info.ProductId = descriptor.idProduct;
            info.DeviceVersion = descriptor.bcdDevice;
            info.ManufacturerIndex = descriptor.iManufacturer;
            info.ProductIndex = descriptor.iProduct;
            info.SerialNumberIndex = descriptor.iSerialNumber;
            info.NumConfigurations = descriptor.bNumConfigurations;
            return info;
        }

        /// <summary>
        /// Asks an opened device for its device descriptor once: Unconfigured when it answers,
        /// otherwise the state it is in.
        /// </summary>
        public DeviceStates TryProbe()
        {
            try
            {
                GetDeviceDescriptorInternal();
                return DeviceStates.Unconfigured;
            }
            catch (Exception)
            {
                return DeviceState;
            }
        }

        #endregion "Public"

        #region "Virtual/Overridable"

        internal override Boolean SupportsAbort { get { return true; } }

        /// <summary>
        /// Both file types are checked here, but only .img is handed to Cypress. A .hex file goes
        /// through the virtual DownloadFirmware(records), which closes the device and sets the
        /// state itself on success. An unknown extension throws before the stream is read.
        /// </summary>
        public override VelbebexStatus DownloadFirmware(String filename, Stream stream)
        {
            VelbebexStatus rval;
            String ext = Path.GetExtension(filename).ToLower(CultureInfo.InvariantCulture);
            if (ext == ".hex")
            {
                rval = DownloadFirmware(IntelHexRecord.ParseStream(stream));
            }
            else if (ext == ".img")
            {
                rval = Cypress.DownloadFirmwareFromFile(this, filename, stream);
            }
            else throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "Firmware format '{0}' is not supported.", ext));
            // On failure the device stays open and its DeviceState is unchanged, so the caller can
            // inspect or retry.
            if (rval == VelbebexStatus.Success)
            {
                Close();
                DeviceState = DeviceStates.DRIVER_NOT_INSTALLED;
            }
            return rval;
        }

        /// <summary>
        /// Cypress throws InvalidOperationException unless DeviceState is ER_NONE. Any non-success
        /// status returns as is, without closing the device.
        /// </summary>
        internal override VelbebexStatus DownloadFirmware(IntelHexRecord[] records)
        {
            VelbebexStatus rval;
            if ((rval = Cypress.DownloadFirmwareRecords(this, records)) != VelbebexStatus.SUCCESS)
                return rval;
            Close();
            DeviceState = DeviceStates.DRIVER_NOT_INSTALLED;
            return VelbebexStatus.SUCCESS;
        }

        /// <summary>
        /// These overloads send the whole array with start 0 and length pData.Length. The private
        /// ones accept a standard request code and cast it to its byte value.
        /// </summary>
        private VelbebexStatus SendRequest(RequestTypes bmRequestType, StandardRequestCodes bRequest, ushort wValue, ushort wIndex, Byte[] pData)
        {
            return ControlTransfer(bmRequestType, (byte)bRequest, wValue, wIndex, pData, 0, pData.Length);
        }

        internal VelbebexStatus SendRequest(RequestTypes bmRequestType, Byte bRequest, ushort wValue, ushort wIndex, Byte[] pData)
        {
            return ControlTransfer(bmRequestType, bRequest, wValue, wIndex, pData, 0, pData.Length);
        }

        private VelbebexStatus SendRequest(RequestTypes bmRequestType, StandardRequestCodes bRequest, ushort wValue, ushort wIndex, Byte[] pData, int start, int length)
        {
            return ControlTransfer(bmRequestType, (byte)bRequest, wValue, wIndex, pData, start, length);
        }

        /// <summary>
        /// Pins the buffer at start for the native call. start may equal the array's length, as
        /// for a request without a data stage; the pointer is then null. The length is truncated
        /// to 16 bits to fit wLength.
        /// </summary>
        internal virtual unsafe VelbebexStatus ControlTransfer(RequestTypes bmRequestType, Byte bRequest, ushort wValue, ushort wIndex, Byte[] pData, int start, int length)
        {
            // AsSpan throws ArgumentOutOfRangeException when start is greater than the array's
            // length. The length is not checked against the remaining bytes, and the cast wraps
            // it: 0x10001 becomes 1.
            fixed (byte* pDataPtr = pData.AsSpan(start)) return ControlTransferPointer(bmRequestType, bRequest, wValue, wIndex, pDataPtr, (ushort)length);
        }

        #endregion "Virtual/Overridable"

        #endregion "Methods"

        #region "Nested Types"

        /// <summary>
        /// Members combine into a setup packet's bmRequestType: recipient in bits 0–1, type in bits
        /// 5–6, direction in bit 7. Device, Standard and HostToDevice are 0 and add nothing when
        /// OR'd. So Vendor | HostToDevice is 0x40 and Vendor | DeviceToHost is 0xC0.
        /// </summary>
        [Flags]
        public enum RequestTypes : byte
        {
            Device = 0x00,
            Standard = 0x00,
            HostToDevice = 0x00,
            Interface = 0x01,
            Endpoint = 0x02,
            Other = 0x03,
            Class = 0x20,
            Vendor = 0x40,
            Reserved = 0x60,
            DeviceToHost = 0x80
        }

        /// <summary>
        /// These are the bRequest codes of the standard device requests. Values 2 and 4 are
        /// reserved, and their members only keep the numbering contiguous.
        /// </summary>
        public enum StandardRequestCodes : byte
        {
            GET_STATUS = 0,
            CLEAR_FEATURE = 1,
            Reserved_2 = 2,
            SET_FEATURE = 3,
            Reserved_4 = 4,
            SET_ADDRESS = 5,
            GET_DESCRIPTOR = 6,
            SET_DESCRIPTOR = 7,
            GET_CONFIGURATION = 8,
            SET_CONFIGURATION = 9,
            GET_INTERFACE = 10,
            SET_INTERFACE = 11,
            SYNCH_FRAME = 12
        }

        #endregion "Nested Types"
    }
}
