/*
 * Loads firmware into a USB device's memory with vendor control requests that all use request code
 * 0xA0. A .hex stream is parsed into records and written in order, between writing 1 and then 0 to
 * two register addresses. A .img stream is read whole and walked as a "CY"-tagged image of
 * address-tagged blocks. Each chunk is written, read back and compared, with one retry, and the
 * image path ends with a zero-length write to an entry address. All traffic goes through
 * VelbebexUsbDevice2's SendRequest or ControlTransfer, so a device-side failure surfaces as a
 * non-success status.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace Velbebex.IO.Usb
{
    public static class Cypress
    {
        #region "Constants"

        /// <summary>
        /// This single vendor request code serves both writes and reads. The direction bit in
        /// bmRequestType decides which, and the target address rides in wValue, plus wIndex in the
        /// image path.
        /// </summary>
        private const byte _VM_REQUEST_ACTION = 0xA0;
        /// <summary>
        /// Both register addresses always get the same one-byte value in turn: 1 before the records
        /// are sent and 0 after them.
        /// </summary>
        private const ushort _REG_CPUCS = 0xE600;
        private const ushort _REG_FX3_CPUCS = 0x7F92;

        #endregion "Constants"

        #region "Methods"

        #region "Internal/Private"

        /// <summary>
        /// Lower-casing with the invariant culture makes the check case-insensitive, so "FW.HEX"
        /// takes the Intel HEX path. Any other extension, including none, throws
        /// NotSupportedException before the stream is read.
        /// </summary>
        internal static VelbebexStatus DownloadFirmwareFromFile(VelbebexUsbDevice2 device, string filename, Stream stream)
        {
            var extension = Path.GetExtension(filename).ToLower(CultureInfo.InvariantCulture);
            if (extension == ".hex")
            {
                return DownloadFirmwareRecords(device, IntelHexRecord.ParseStream(stream));
            }
            else if (extension == ".img")
            {
                return DownloadFirmwareImage(device, stream);
            }
            throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "Firmware format '{0}' is not supported.", extension));
        }

        /// <summary>
        /// The state check runs before any traffic and throws unless DeviceState is ER_NONE. The
        /// first failed transfer returns FILE_NOT_LOADED at once, so a failure after the first
        /// register write skips the later writes of 0.
        /// </summary>
        internal static VelbebexStatus DownloadFirmwareRecords(VelbebexUsbDevice2 device, IntelHexRecord[] records)
        {
            if (device.DeviceState != DeviceStates.ER_NONE)
            {
                throw new InvalidOperationException("Unable to call DownloadFirmware. Device is in wrong state.");
            }

            // This one-byte payload is reused for all four register writes: 1 for the first two,
            // then cleared to 0 for the last two.
            byte[] cpucs = new byte[1] { 1 };

            //put the processor in reset mode
            if (device.SendRequest(VelbebexUsbDevice2.RequestTypes.Vendor | VelbebexUsbDevice2.RequestTypes.HostToDevice, _VM_REQUEST_ACTION, _REG_CPUCS, 0, cpucs) != VelbebexStatus.Success)
            {
                // Logs the system message for the last Win32 error code recorded on this thread
                // before giving up.
                Trace.TraceError(new Win32Exception(Marshal.GetLastWin32Error()).Message);
                return VelbebexStatus.FILE_NOT_LOADED;
            }
            //put the processor in reset mode
            if (device.SendRequest(VelbebexUsbDevice2.RequestTypes.Vendor | VelbebexUsbDevice2.RequestTypes.HostToDevice, _VM_REQUEST_ACTION, _REG_FX3_CPUCS, 0, cpucs) != VelbebexStatus.Success)
            {
                Trace.TraceError(new Win32Exception(Marshal.GetLastWin32Error()).Message);
                return VelbebexStatus.FILE_NOT_LOADED;
            }

            // The loop ends at the first record whose DataLength is 0, and the index is never
            // compared with the array length. The array must therefore contain such a record, and
            // records after it are not sent.
            int i = 0;
            while (records[i].DataLength != 0)
            {
                // Each record goes out as one request: its Address in wValue, wIndex 0, and
                // DataLength bytes from the start of its Data.
                if (device.ControlTransfer(VelbebexUsbDevice2.RequestTypes.Vendor | VelbebexUsbDevice2.RequestTypes.HostToDevice, _VM_REQUEST_ACTION, records[i].Address, 0, records[i].Data, 0, records[i].DataLength) != VelbebexStatus.Success)
                {
                    Trace.TraceError(new Win32Exception(Marshal.GetLastWin32Error()).Message);
                    return VelbebexStatus.FILE_NOT_LOADED;
                }
                i++;
            }

            //remove processor from reset mode
            cpucs[0] = 0;
            if (device.SendRequest(VelbebexUsbDevice2.RequestTypes.Vendor | VelbebexUsbDevice2.RequestTypes.HostToDevice, _VM_REQUEST_ACTION, _REG_CPUCS, 0, cpucs) != VelbebexStatus.Success)
            {
                Trace.TraceError(new Win32Exception(Marshal.GetLastWin32Error()).Message);
                return VelbebexStatus.FILE_NOT_LOADED;
            }
            //remove processor from reset mode
            if (device.SendRequest(VelbebexUsbDevice2.RequestTypes.Vendor | VelbebexUsbDevice2.RequestTypes.HostToDevice, _VM_REQUEST_ACTION, _REG_FX3_CPUCS, 0, cpucs) != VelbebexStatus.Success)
            {
                Trace.TraceError(new Win32Exception(Marshal.GetLastWin32Error()).Message);
                return VelbebexStatus.FILE_NOT_LOADED;
            }
            return VelbebexStatus.SUCCESS;
        }

        /// <summary>
        /// Reads the whole stream into memory and hands it to DownloadImage. ReadExactly keeps
        /// reading until the buffer is full, also from a stream that returns less per call.
        /// </summary>
        private static VelbebexStatus DownloadFirmwareImage(VelbebexUsbDevice2 device, Stream stream)
        {
            // The buffer is sized from stream.Length, so the stream must support Length, which
            // means it must be seekable. The whole image is held in memory at once.
            byte[] buffer = new byte[stream.Length];
            stream.ReadExactly(buffer, 0, buffer.Length);
            uint length = (uint)buffer.Length;

            // DownloadImage reports only success or failure, so every cause of failure maps to
            // FILE_NOT_LOADED.
            if (!DownloadImage(device, ref buffer, ref length))
            {
                return VelbebexStatus.FILE_NOT_LOADED;
            }
            return VelbebexStatus.SUCCESS;
        }

        /// <summary>
        /// Layout as read here: two bytes 'C','Y' and two more unchecked bytes. Then blocks follow,
        /// each a little-endian 32-bit count of 4-byte words, a 32-bit address, and count*4 data
        /// bytes. A zero count ends the blocks, and the next 32-bit value is the entry address. A
        /// block with count 0x100 and address 0x4000 sends 0x400 bytes to 0x4000–0x43FF.
        /// </summary>
        private static bool DownloadImage(VelbebexUsbDevice2 device, ref byte[] data, ref uint size)
        {
            uint address = 0;
            uint count = 0;
            uint dataAddress = 0;
            uint maxChunkLength = 0x3d;

            // An image shorter than two bytes throws IndexOutOfRangeException here rather than
            // returning false.
            if (data[0] != 'C' || data[1] != 'Y')
            {
                return false;
            }

            // Steps past the signature and the two bytes after it, which are never examined.
            dataAddress += 4;
            byte[] buffer = new byte[maxChunkLength];
            do
            {
                // ReadUInt32 does not move the offset, so every call is followed by an explicit
                // advance of 4.
                ReadUInt32(ref count, ref data, ref dataAddress);
                dataAddress += 4;
                if (count == 0)
                    break;
                // Converts the word count to bytes: 0x100 words become 0x400 bytes.
                count = count << 2;

                ReadUInt32(ref address, ref data, ref dataAddress);
                dataAddress += 4;

                while (count > 0)
                {
                    // Chunks are capped at maxChunkLength (0x3d = 61 bytes); for example, 0x400 bytes go out
                    // as 16 full chunks and one 48-byte chunk.
                    uint chunkLength = Math.Min(count, maxChunkLength);
                    // Each chunk gets two attempts, counting retry down from 2 to 1. An attempt
                    // fails when the write fails, the read-back fails, or any byte differs. The
                    // first clean attempt breaks out, and a second failure returns false.
                    for (uint retry = 2; retry > 0; retry--)
                    {
                        // The write is sent straight from the image buffer at dataAddress, so no
                        // copy of the chunk is made.
                        if (!WriteMemory(device, ref data, (int)dataAddress, (int)chunkLength, address))
                        {
                            if (retry == 1)
                                return false;
                        }
                        else if (!ReadMemory(device, ref buffer, 0, (int)chunkLength, address))
                        {
                            if (retry == 1)
                                return false;
                        }
                        else
                        {
                            // Compares the read-back bytes with the chunk's bytes in the image. A
                            // single mismatch counts as a failed attempt.
                            int errors = 0;
                            for (int index = 0; index < chunkLength; ++index)
                            {
                                if (data[index + dataAddress] != buffer[index])
                                    ++errors;
                            }
                            if (errors <= 0)
                                break;
                            if (retry == 1)
                                return false;
                        }
                    }
                    // Advances only after a verified chunk, keeping the device address and the
                    // image offset in step.
                    address += chunkLength;
                    dataAddress += chunkLength;
                    count -= chunkLength;
                }
            } while (dataAddress < size);

            // dataAddress already points past the zero count, so this reads the entry address that
            // follows it.
            ReadUInt32(ref address, ref data, ref dataAddress);
            byte[] entry = new byte[1];
            // A zero-length write carries the entry address with no data stage. The one-byte array
            // gives ControlTransfer a valid buffer to pin.
            return WriteMemory(device, ref entry, 0, 0, address);
        }

        #endregion "Internal/Private"

        #region "Public"

        /// <summary>
        /// Issues a one-byte vendor device-to-host read of the first register address into
        /// cpucs[1]. The result is true only when the transfer reports Success, and the byte read
        /// is not examined.
        /// </summary>
        public static bool CheckDeviceTypeFX3FX2(VelbebexUsbDevice2 device)
        {
            byte[] cpucs = new byte[2];
            return device.ControlTransfer(VelbebexUsbDevice2.RequestTypes.Vendor | VelbebexUsbDevice2.RequestTypes.DeviceToHost, _VM_REQUEST_ACTION, _REG_CPUCS, 0, cpucs, 1, 1) == VelbebexStatus.Success;
        }

        #endregion "Public"

        #region "Helpers"

        /// <summary>
        /// Splits the 32-bit address over the two 16-bit setup fields: 0x00041234 sends 0x1234 in
        /// wValue and 0x0004 in wIndex. deviceToHost picks the direction bit.
        /// </summary>
        private static bool TransferMemory(VelbebexUsbDevice2 device, ref byte[] data, int offset, int length, bool deviceToHost, byte bRequest, uint address)
        {
            ushort addressLow = (ushort)(address & 0x0000ffff);
            ushort addressHigh = (ushort)((address & 0xffff0000) >> 0x10);

            return device.ControlTransfer(VelbebexUsbDevice2.RequestTypes.Vendor | (deviceToHost ? VelbebexUsbDevice2.RequestTypes.DeviceToHost : VelbebexUsbDevice2.RequestTypes.HostToDevice), bRequest, addressLow, addressHigh, data, offset, length) == VelbebexStatus.Success;
        }

        // Abbreviated method signatures
        private static bool WriteMemory(VelbebexUsbDevice2 device, ref byte[] data, int offset, int length, uint address)
        {
            return TransferMemory(device, ref data, offset, length, false, _VM_REQUEST_ACTION, address);
        }

        private static bool ReadMemory(VelbebexUsbDevice2 device, ref byte[] data, int offset, int length, uint address)
        {
            return TransferMemory(device, ref data, offset, length, true, _VM_REQUEST_ACTION, address);
        }

        /// <summary>
        /// Assembles a little-endian value from four bytes starting at offset: bytes 78 56 34 12
        /// give 0x12345678. The offset is passed by ref but left unchanged.
        /// </summary>
        private static void ReadUInt32(ref uint value, ref byte[] data, ref uint offset)
        {
            value = data[offset];
            value = value | (uint)data[offset + 1] << 8;
            value = value | (uint)data[offset + 2] << 16;
            value = value | (uint)data[offset + 3] << 24;
        }

        #endregion "Helpers"

        #endregion "Methods"
    }
}
