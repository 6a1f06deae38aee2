/*
 * Finds WinUSB device interfaces through SetupAPI and drives each one through WinUSB calls.
 * Enumerate builds one object per interface in the DeviceNull state, holding only its path and
 * registry strings. Open takes a named guard derived from the path, opens the file handle, starts
 * WinUSB, reads the descriptors and caches pipe information for alternate setting 0. Transfers
 * require DeviceOpen, map pipe numbers to endpoint ids through that cache, and hold the base
 * class's per-pipe operation flag for the duration of each call. Dispose frees the interface
 * handle, file handle and guard, then returns the object to DeviceNull.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using System.IO.Usb;
using static System.IO.Usb.WinUsb;
using static Microsoft.Win32.SetupApi;

namespace Velbebex.IO.Usb
{
    /// <summary>
    /// USB device controller object for devices with USBD/API support.
    /// </summary>
    public class VelbebexUsbDevice2_WinUsb : VelbebexUsbDevice2
    {
        //global variables
        static readonly Guid winusbGuid = new Guid(Blobs.GetInt(94), (short)Blobs.GetInt(95), (short)Blobs.GetInt(96),
            (byte)Blobs.GetInt(97), (byte)Blobs.GetInt(98), (byte)Blobs.GetInt(99), (byte)Blobs.GetInt(87),
            (byte)Blobs.GetInt(83), (byte)Blobs.GetInt(100), (byte)Blobs.GetInt(38), (byte)Blobs.GetInt(101));
        /// <summary>
        /// Computed once per process as Math.Pow of two Blobs doubles, truncated to int. It is only
        /// the default for the per-instance read chunk limit below.
        /// </summary>
        static readonly int defaultBufferSize = (int)Math.Pow(Blobs.GetDouble(0), Blobs.GetDouble(1));
        /// <summary>
        /// ReadPipe caps each native read at this many bytes and loops until the requested count
        /// has been read.
        /// </summary>
        readonly int inputBufferSize = defaultBufferSize;

        //instance variables
        string devicePath;
        /// <summary>
        /// Non-null only while this object holds the named guard from AcquireInstanceGuard. Dispose
        /// treats a non-null guard as a reason to release resources even when the state is
        /// DeviceNull.
        /// </summary>
        SingleInstanceGuard instanceGuard;
        /// <summary>
        /// Kept upper-cased with the invariant culture, because the Parse methods read fixed
        /// character offsets and compare prefixes against it.
        /// </summary>
        string deviceHardwareId;
        string deviceDescription;
        string deviceFriendlyName;
        /// <summary>
        /// Set to true only in Open, after the device descriptor has been read. While true, GetVID,
        /// GetPID and GetDID return descriptor fields instead of parsing deviceHardwareId.
        /// </summary>
        bool isWin32;
        USB_DEVICE_DESCRIPTOR deviceDescriptor;
        /// <summary>
        /// Indexed by pipe number, from 0 to endpointCount - 1, and filled by Open. GetPipeId and
        /// GetPipeInformation index it directly, so an out-of-range pipe number throws
        /// IndexOutOfRangeException.
        /// </summary>
        WinUsbPipeInformation[] pipeInfos;
        /// <summary>
        /// Latches to true on the first Open that reads a serial string. After that, later Opens,
        /// such as those made by ReOpen, leave serialString unchanged.
        /// </summary>
        bool serialStringKept;
        /// <summary>
        /// Read by GetSerialString without a state check, so it stays available after Close. It is
        /// null if no Open ever found a serial number.
        /// </summary>
        string serialString;
        /// <summary>
        /// Opened in Open and closed in Dispose. It must stay open while interfaceHandle is in use,
        /// because WinUSB was initialized from it.
        /// </summary>
        SafeFileHandle deviceHandle;
        /// <summary>
        /// Either the default interface from WinUsb.Initialize or, on multi-interface devices, the
        /// associated interface that replaced it. Every descriptor, pipe and control call goes
        /// through it.
        /// </summary>
        WinUsbInterfaceHandle interfaceHandle;


        #region Global/Static Methods

        /// <summary>
        /// Closes any open USB device connections.
        /// </summary>
        /// <returns>
        /// The number of connections that were closed.
        /// </returns>
        internal static int CloseAllDevices()
        {
            VelbebexUsbDevice2_WinUsb[] devices = Enumerate();
            int closed = 0;

            // Close throws on DeviceNull, so only devices in another state are closed and counted.
            // The state check also keeps the loop from throwing.
            for (int i = 0; i < devices.Length; i++)
            {
                if (devices[i].DeviceState != DeviceStates.DeviceNull)
                {
                    devices[i].Close();
                    closed++;
                }
                devices[i] = null;
            }

            return closed;
        }


        /// <summary>
        /// Closes any open USB device connections.
        /// </summary>
        /// <param name="productIds">
        /// USB Product ID numbers used to determine which device connections close.
        /// </param>
        /// <returns>
        /// The number of connections that were closed.
        /// </returns>
        internal static int CloseDevices(params ushort[] productIds)
        {
            // FindDevices returns only objects it opened itself, so each one is DeviceOpen and
            // Close is valid. The returned count therefore equals the array length.
            VelbebexUsbDevice2_WinUsb[] devices = FindDevices(productIds);

            for (int i = 0; i < devices.Length; i++)
            {
                devices[i].Close();
                devices[i] = null;
            }

            return devices.Length;
        }


        /// <summary>
        /// Retrieves and reports all USB devices using WinUSB.
        /// </summary>
        /// <returns>
        /// A collection of all USB devices using WinUSB, in the form of an array
        /// of <see cref="VelbebexUsbDevice2"/>-derived objects.
        /// </returns>
        public static VelbebexUsbDevice2_WinUsb[] Enumerate()
        {
            List<VelbebexUsbDevice2_WinUsb> uDevList
                = new List<VelbebexUsbDevice2_WinUsb>();

            Guid guid;
            HDEVINFO hDevInfo;
            uint memberIndex;
            uint reqSize = 0;
            SP_DEVICE_INTERFACE_DETAIL_DATA devDetail;
            string devicePath, hardwareId, friendlyName, deviceDescription;

            // Gets USB class GUID
            guid = winusbGuid;

            // Gets USB device information
            hDevInfo = SetupApi.SetupDiGetClassDevs(ref guid, null, IntPtr.Zero,
                DIGCF.DIGCF_PRESENT | DIGCF.DIGCF_DEVICEINTERFACE);

            // Check if the creation of hDevInfo succeeded
            if (hDevInfo.IsInvalid)
            {
                throw new Exception("error accessing WinUSB devices");
            }

            // Loops through all existing USB devices
            SP_DEVICE_INTERFACE_DATA interfaceData = new SP_DEVICE_INTERFACE_DATA();
            // SetupAPI checks cbSize against the structure size, so it must be set before the
            // first enumeration call.
            interfaceData.cbSize = (uint)Marshal.SizeOf(interfaceData);
            memberIndex = 0;

            // memberIndex walks the interface list until the call fails with ERROR_NO_MORE_ITEMS.
            // Any other failure throws and discards the devices collected so far.
            while (true)
            {
                if (SetupApi.SetupDiEnumDeviceInterfaces(hDevInfo, IntPtr.Zero,
                    ref guid, memberIndex, ref interfaceData) != true)
                {
                    if (Marshal.GetLastWin32Error() == VelbebexWin32ErrorCodes.ERROR_NO_MORE_ITEMS)
                    {
                        break;
                    }

                    throw new Exception("error accessing WinUSB devices");
                }

                // First call gets size value needed for allocating device detail structure
                if (SetupApi.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref interfaceData, IntPtr.Zero,
                    (uint)0, out reqSize, IntPtr.Zero) != true)
                {
                    // The first detail call passes no buffer only to learn reqSize. The expected
                    // failure is ERROR_INSUFFICIENT_BUFFER, and a success is accepted as well.
                    if (Marshal.GetLastWin32Error() != VelbebexWin32ErrorCodes.ERROR_INSUFFICIENT_BUFFER)
                    {
                        throw new Exception("error accessing device information");
                    }
                }

                SP_DEVINFO_DATA deviceInfoData = new SP_DEVINFO_DATA();

                // cbSize is set again before the second detail call, which reads interfaceData by
                // ref.
                interfaceData.cbSize = (uint)Marshal.SizeOf(interfaceData);
                devDetail = new SP_DEVICE_INTERFACE_DETAIL_DATA(true);
                deviceInfoData.cbSize = (uint)Marshal.SizeOf(deviceInfoData);

                // This call fills both the device path in devDetail and deviceInfoData.
                // GetStringProperty needs deviceInfoData to look up the registry properties.
                if (!SetupApi.SetupDiGetDeviceInterfaceDetail(hDevInfo, ref interfaceData, ref devDetail, reqSize, IntPtr.Zero, ref deviceInfoData))
                {
                    throw new Exception("error accessing WinUSB devices");
                }

                devicePath = devDetail.DevicePath;

                // Each property can come back null when SetupAPI reports ERROR_INVALID_DATA for
                // it, which GetStringProperty treats as an absent property.
                hardwareId = GetStringProperty(hDevInfo, ref deviceInfoData, SPDRP.SPDRP_HARDWAREID);
                deviceDescription = GetStringProperty(hDevInfo, ref deviceInfoData, SPDRP.SPDRP_DEVICEDESC);
                friendlyName = GetStringProperty(hDevInfo, ref deviceInfoData, SPDRP.SPDRP_FRIENDLYNAME);

                if (devicePath != null)
                {
                    // Success
                    uDevList.Add(new VelbebexUsbDevice2_WinUsb(devicePath,
                        hardwareId, deviceDescription, friendlyName));
                }
                else
                {
                    throw new Exception("error adding WinUSB device");
                }

                // The index advances only after a successful add, and every failure path above
                // throws, so no interface is skipped silently.
                memberIndex++;
            }

            return uDevList.ToArray();
        }


        /// <summary>
        /// Retrieves and reports those USB devices using WinUSB that match the criteria
        /// given by the USB PID arguments.
        /// </summary>
        /// <param name="productIds">
        /// Any number (including none) of USB device Product ID numbers used in selecting
        /// devices to return. Only those devices having at least one of the Product IDs
        /// given here will be returned.
        /// </param>
        /// <returns>
        /// The matching USB devices using WinUSB, in the form of an array of
        /// <see cref="VelbebexUsbDevice2"/>-derived objects.
        /// </returns>
        public static VelbebexUsbDevice2_WinUsb[] FindDevices(params ushort[] productIds)
        {
            VelbebexUsbDevice2_WinUsb[] devs;
            List<VelbebexUsbDevice2_WinUsb> desired = new List<VelbebexUsbDevice2_WinUsb>();
            DeviceStates devState;
            int iCandidate;

            // Enumerate creates fresh objects in DeviceNull, so each candidate is opened here.
            // Open reports DeviceInUse when the named guard for that path is already held, and
            // such devices are dropped.
            devs = Enumerate();

            for (iCandidate = 0; iCandidate < devs.Length; iCandidate++)
            {
                devState = devs[iCandidate].DeviceState;

                // If the device isn't open, then open it first
                if (devState == DeviceStates.DeviceNull)
                {
                    devState = devs[iCandidate].Open();
                }

                // Only a device that this call could open is kept; GetVID throws for the others.
                if (devState == DeviceStates.DeviceOpen)
                {
                    // See if we want this one
                    if (HasMatchingProductId(devs[iCandidate], productIds))
                    {
                        desired.Add(devs[iCandidate]);
                        continue;
                    }
                }

                // Forget about it
                devs[iCandidate].Dispose();
            }

            // The returned devices are open, and the caller owns them; they stay open until Close
            // or Dispose is called.
            return desired.ToArray();
        }


        /// <summary>
        /// Reads a string-type device property from the registry.
        /// </summary>
        static unsafe string GetStringProperty(HDEVINFO hDevInfo, ref SP_DEVINFO_DATA deviceInfoData, SPDRP propertyKey)
        {
            // Uses the usual two-call pattern: the first call, with a null buffer, reports the
            // size in bytes; the second call fills the buffer.
            uint regType = 0, reqSize = 0;
            byte[] buf;
            int errCode;

            // This gets the required allocation size value
            // by purposely failing to get the string
            if (SetupApi.SetupDiGetDeviceRegistryProperty(hDevInfo, ref deviceInfoData, propertyKey,
                out regType, null, 0, out reqSize) == true)
            {
                // A success with a zero-length buffer is unexpected here, so it is reported as an
                // error rather than read as an empty string.
                throw new Exception(Strings.GetText(16287) + propertyKey.ToString() + Strings.GetText(15949));
            }

            // The last Win32 error is read right after the P/Invoke, before any other call can
            // overwrite it.
            errCode = Marshal.GetLastWin32Error();

            if (errCode != VelbebexWin32ErrorCodes.ERROR_INSUFFICIENT_BUFFER)
            {
                // ERROR_INVALID_DATA means the device has no such property, so null is returned
                // instead of throwing.
                if (errCode == VelbebexWin32ErrorCodes.ERROR_INVALID_DATA)
                {
                    return null;
                }

                throw new Exception(Strings.GetText(16330) + errCode.ToString() + Strings.GetText(16354)
                    + propertyKey.ToString() + Strings.GetText(16358) + new Win32Exception(errCode).Message);
            }

            // Prepares the buffer with the required number of bytes
            buf = new byte[reqSize];

            // Gets the string associated with the property of the device
            if (SetupApi.SetupDiGetDeviceRegistryProperty(hDevInfo, ref deviceInfoData, propertyKey,
                IntPtr.Zero, buf, reqSize, IntPtr.Zero) != true)
            {
                // Property does not exist
                errCode = Marshal.GetLastWin32Error();

                if (errCode == VelbebexWin32ErrorCodes.ERROR_INVALID_DATA)
                {
                    return null;
                }

                throw new Exception(Strings.GetText(16330) + errCode.ToString() + Strings.GetText(16325)
                    + propertyKey.ToString() + Strings.GetText(16358) + new Win32Exception(errCode).Message);
            }

            // The buffer is pinned so its address can be passed to PtrToStringUni, which reads
            // UTF-16 characters up to the first null character.
            fixed (void* p = &buf[0])
            {
                return Marshal.PtrToStringUni((IntPtr)p);
            }
        }

        #endregion


        /// <summary>
        /// The constructor opens no handle. The object starts in DeviceNull with only the path and
        /// registry strings, and the hardware id is upper-cased for the Parse methods.
        /// </summary>
        private VelbebexUsbDevice2_WinUsb(string devicePath, string hardwareId, string description, string friendlyName)
        {
            this.devicePath = devicePath;
            deviceHardwareId = hardwareId.ToUpper(CultureInfo.InvariantCulture);
            deviceDescription = description;
            deviceFriendlyName = friendlyName;
            DeviceState = DeviceStates.DeviceNull;
        }


        /// <summary>
        /// The finalizer closes an object that was not disposed and swallows every exception,
        /// because an exception escaping a finalizer would end the process.
        /// </summary>
        ~VelbebexUsbDevice2_WinUsb()
        {
            try
            {
                if (DeviceState != DeviceStates.DeviceNull)
                {
                    Close();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Returns the resulting state instead of throwing for most failures. DeviceInUse means the
        /// guard or file could not be taken; DeviceNull means a later step failed and everything
        /// was released. Only a call on an already open device throws.
        /// </summary>
        public override DeviceStates Open()
        {
            bool serialFound;
            string serial;
            byte altSetting;
            int endpointCount;
            WinUsbInterfaceHandle associatedHandle = default(WinUsbInterfaceHandle);
            USB_CONFIGURATION_DESCRIPTOR configDesc;

            Trace.TraceInformation(Strings.GetText(15943));

            if (DeviceState == DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(15997));
            }

            try
            {
                // The guard is taken before CreateFile, so a second object for the same path gets
                // DeviceInUse without touching the device.
                if (!AcquireInstanceGuard(devicePath))
                {
                    DeviceState = DeviceStates.DeviceInUse;
                    // No handle has been opened on this path yet, so returning directly leaves
                    // nothing to release.
                    return DeviceStates.DeviceInUse;
                }

                // The handle is opened read/write with shared access and the overlapped flag.
                // WinUsb.Initialize below requires a handle opened this way.
                deviceHandle = Kernel32.CreateFile(devicePath, FileAccess.ReadWrite, FileShare.ReadWrite, IntPtr.Zero,
                    FileMode.Open, EFileAttributes.Normal | EFileAttributes.Overlapped, IntPtr.Zero);

                if (deviceHandle.IsInvalid)
                {
                    // CreateFile failed after the guard was taken, so the guard is released here.
                    ReleaseInstanceGuard();
                    DeviceState = DeviceStates.DeviceInUse;
                    return DeviceStates.DeviceInUse;
                }

                // A failure throws into the catch at the end of Open, whose Dispose releases the
                // file handle and the guard taken above.
                if (!WinUsb.Initialize(deviceHandle, out interfaceHandle))
                {
                    throw new IOException(Strings.GetText(15917));
                }

                Trace.TraceInformation(Strings.GetText(16078));

                try
                {
                    // The first descriptor read may fail right after initialization. It is retried
                    // once after a Blobs-defined delay, and a second failure aborts Open through
                    // the outer catch.
                    deviceDescriptor = GetDeviceDescriptorInternal();
                }
                catch (Exception)
                {
                    Thread.Sleep(Blobs.GetInt(73));
                    deviceDescriptor = GetDeviceDescriptorInternal();
                }

                Trace.TraceInformation(Strings.GetText(16119));

                Trace.TraceInformation(Strings.GetText(16063));
                isWin32 = true;
                serialFound = false;
                serial = null;

                // The product and manufacturer strings are read only when their descriptor index
                // is nonzero. A failure on either aborts Open through the outer catch.
                if (deviceDescriptor.iProduct > 0)
                {
                    ReadStringDescriptor(deviceDescriptor.iProduct);
                }

                if (deviceDescriptor.iManufacturer > 0)
                {
                    ReadStringDescriptor(deviceDescriptor.iManufacturer);
                }

                if (deviceDescriptor.iSerialNumber > 0)
                {
                    // serialFound is true only when the serial descriptor yields a non-null
                    // string.
                    serialFound = (serial = ReadStringDescriptor(deviceDescriptor.iSerialNumber)) != null;
                }

                // Only the first successful serial read is kept. On later opens the stored value
                // is left as it is, even if the new read differs or fails.
                if (!serialStringKept)
                {
                    serialStringKept = serialFound;
                    serialString = serial;
                }

                Trace.TraceInformation(Strings.GetText(15639));

                try
                {
                    // Only configuration index 0 is read, and only its header is needed, for
                    // bNumInterfaces.
                    configDesc = GetConfigurationDescriptor(0);
                }
                catch (Exception)
                {
                    Trace.TraceWarning(Strings.GetText(15760));
                    throw;
                }

                Trace.TraceInformation(Strings.GetText(15412));

                // On a device with more than one interface, the handle is switched to associated
                // interface index 0, which is the first interface after the default one. The
                // original handle is freed first, so interfaceHandle always holds exactly one live
                // handle.
                if (configDesc.bNumInterfaces > 1)
                {
                    Trace.TraceInformation(Strings.GetText(15587));

                    if (WinUsb.GetAssociatedInterface(interfaceHandle, 0, out associatedHandle))
                    {
                        WinUsb.Free(interfaceHandle);
                        interfaceHandle = associatedHandle;
                    }
                    else
                    {
                        // An error equal to Blobs.GetInt(27) is tolerated, and the default
                        // interface is kept. ERROR_NO_MORE_ITEMS becomes an IOException, and any
                        // other error becomes a Win32Exception; both abort Open.
                        int error = Marshal.GetLastWin32Error();

                        if (error != Blobs.GetInt(27))
                        {
                            if (error == VelbebexWin32ErrorCodes.ERROR_NO_MORE_ITEMS)
                            {
                                throw new IOException(Strings.GetText(15504));
                            }

                            throw new Win32Exception(error);
                        }
                    }
                }

                Trace.TraceInformation(Strings.GetText(15540));

                Trace.TraceInformation(Strings.GetText(15229));
                // The pipe cache is always built for alternate setting 0. QueryPipe also
                // hard-codes that setting, so the two must change together.
                altSetting = 0;
                SetAlternateSetting(altSetting);
                endpointCount = QueryInterfaceSettings(altSetting).bNumEndpoints;
                pipeInfos = new WinUsbPipeInformation[endpointCount];

                for (int i = 0; i < endpointCount; i++)
                {
                    pipeInfos[i] = QueryPipe(i);
                }

                // PipeCount is set before the state flips to DeviceOpen, so once the object is
                // open the count matches the cached pipeInfos.
                PipeCount = endpointCount;
                DeviceState = DeviceStates.DeviceOpen;
            }
            catch (Exception e)
            {
                Trace.TraceWarning(Strings.GetText(15141), e.GetType().Name);
                // Dispose frees whatever was acquired and forces DeviceNull, so a failed Open
                // reports DeviceNull instead of leaving a half-open device.
                Dispose();
            }

            Trace.TraceInformation(Strings.GetText(15339), DeviceState);
            return DeviceState;
        }


        /// <summary>
        /// Unlike Dispose, Close throws on DeviceNull, so closing twice is an error.
        /// </summary>
        public override void Close()
        {
            Trace.TraceInformation(Strings.GetText(15250));

            if (DeviceState == DeviceStates.DeviceNull)
            {
                throw new InvalidOperationException(Strings.GetText(15284));
            }

            Dispose();
        }


        /// <summary>
        /// Closes the device, then polls enumeration until an interface whose normalized path
        /// matches the old one opens, or until the timeout throws. The Close at the start throws if
        /// the device is already DeviceNull.
        /// </summary>
        public override DeviceStates ReOpen()
        {
            TimeSpan samePathDelay, timeout;
            DateTime start;
            bool timedOut;
            VelbebexUsbDevice2_WinUsb[] devices;

            Close();

            // For the first 3 seconds an interface with exactly the old path is skipped. Only a
            // path that differs but normalizes to the same value can be reopened before then.
            samePathDelay = new TimeSpan(0, 0, 3);
            // The overall limit is Blobs.GetInt(74) seconds, measured from start, and it is
            // checked after each enumeration pass.
            timeout = new TimeSpan(0, 0, Blobs.GetInt(74));
            start = DateTime.Now;

            do
            {
                Thread.Sleep(Blobs.GetInt(75));

                // A failed Open inside the loop can leave DeviceInUse, so the object is closed
                // again before the next pass.
                if (DeviceState != DeviceStates.DeviceNull)
                {
                    Close();
                }

                devices = Enumerate();

                for (int i = 0; i < devices.Length; i++)
                {
                    // Both paths are lower-cased and passed through the same regex replacement,
                    // and the results are compared ignoring case. Paths that differ only in the
                    // replaced part count as the same device.
                    Regex regex = new Regex(Strings.GetText(14938));
                    string thisPath = regex.Replace(devicePath.ToLower(CultureInfo.InvariantCulture), Strings.GetText(14930));
                    string otherPath = regex.Replace(devices[i].devicePath.ToLower(CultureInfo.InvariantCulture), Strings.GetText(14930));

                    if (devices[i].devicePath.Equals(devicePath, StringComparison.OrdinalIgnoreCase)
                        && DateTime.Now - start < samePathDelay)
                    {
                        continue;
                    }

                    if (otherPath.Equals(thisPath, StringComparison.OrdinalIgnoreCase))
                    {
                        // The identity fields are copied from the newly enumerated object before
                        // Open, because Open uses devicePath to take the guard and the file
                        // handle.
                        devicePath = devices[i].devicePath;
                        deviceHardwareId = devices[i].deviceHardwareId.ToUpper(CultureInfo.InvariantCulture);
                        deviceDescription = devices[i].deviceDescription;
                        deviceFriendlyName = devices[i].deviceFriendlyName;
                        Open();

                        if (DeviceState == DeviceStates.DeviceOpen)
                        {
                            break;
                        }
                    }
                }

                // timedOut is computed before the success check, so a device that opens on the
                // last pass still returns normally.
                timedOut = DateTime.Now - start > timeout;

                if (DeviceState == DeviceStates.DeviceOpen)
                {
                    break;
                }
            } while (!timedOut);

            // The loop ends only on success or on timeout, so when the device is not open this
            // throws and never returns a failed state.
            if (DeviceState != DeviceStates.DeviceOpen && timedOut)
            {
                throw new TimeoutException(Strings.GetText(14954));
            }

            return DeviceState;
        }


        /// <summary>
        /// The id is read from the device descriptor that Open cached. The parse path applies only
        /// when isWin32 is false.
        /// </summary>
        public override int GetVID()
        {
            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(14856));
            }

            if (isWin32)
            {
                return deviceDescriptor.idVendor;
            }

            return ParseVendorId();
        }


        public override int GetPID()
        {
            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(14885));
            }

            if (isWin32)
            {
                return deviceDescriptor.idProduct;
            }

            return ParseProductId();
        }


        /// <summary>
        /// Returns bcdDevice, the device release number in BCD, e.g. 0x0210 for release 2.10.
        /// </summary>
        public override int GetDID()
        {
            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(15078));
            }

            if (isWin32)
            {
                return deviceDescriptor.bcdDevice;
            }

            return ParseDeviceRevision();
        }


        /// <summary>
        /// There is no state check, so this returns the serial latched by an earlier Open, or null,
        /// even while the device is closed.
        /// </summary>
        public override string GetSerialString()
        {
            return serialString;
        }


        /// <summary>
        /// The device is queried live for alternate setting 0 rather than read from the pipeInfos
        /// cache. Any failure is reported as 0 pipes.
        /// </summary>
        public override int GetPipeCount()
        {
            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(15090));
            }

            try
            {
                return QueryInterfaceSettings(0).bNumEndpoints;
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// There is no state check: the result comes from the pipeInfos cache filled by the last
        /// successful Open. A pipe type outside the four cases leaves TransferType at its default
        /// value.
        /// </summary>
        public override PipeInformation GetPipeInformation(int pipeNumber)
        {
            PipeInformation info = default(PipeInformation);

            info.EndpointAddress = pipeInfos[pipeNumber].PipeId;

            switch (pipeInfos[pipeNumber].PipeType)
            {
                case USBD_PIPE_TYPE.UsbdPipeTypeControl:
                    info.TransferType = PipeTransferTypes.Control;
                    break;

                case USBD_PIPE_TYPE.UsbdPipeTypeIsochronous:
                    info.TransferType = PipeTransferTypes.Isochronous;
                    break;

                case USBD_PIPE_TYPE.UsbdPipeTypeBulk:
                    info.TransferType = PipeTransferTypes.Bulk;
                    break;

                case USBD_PIPE_TYPE.UsbdPipeTypeInterrupt:
                    info.TransferType = PipeTransferTypes.Interrupt;
                    break;
            }

            info.MaxPacketSize = pipeInfos[pipeNumber].MaximumPacketSize;
            info.Interval = pipeInfos[pipeNumber].Interval;
            info.Status = PipeStatus.StatusOK;

            return info;
        }


        /// <summary>
        /// Arguments are checked before the state, so a bad buffer throws ArgumentException even on
        /// a closed device.
        /// </summary>
        internal override VelbebexStatus ControlTransfer(RequestTypes requestType, byte request, ushort value, ushort index, byte[] buffer, int offset, int count)
        {
            WinUsbSetupPacket packet = default(WinUsbSetupPacket);
            byte[] data;
            int transferred = 0;

            if (buffer == null)
            {
                throw new ArgumentNullException(Strings.GetText(15018));
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException(Strings.GetText(15014), Strings.GetText(15009));
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(Strings.GetText(15028), Strings.GetText(14670));
            }

            // The buffer must hold the whole range. For example, Length 10 with offset 4 and count
            // 8 needs 12 bytes, so this throws.
            if (buffer.Length < offset + count)
            {
                throw new ArgumentException(Strings.GetText(14660), Strings.GetText(15018));
            }

            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(14696));
            }

            packet.RequestType = (byte)requestType;
            packet.Request = request;
            packet.Value = value;
            packet.Index = index;
            packet.Length = (ushort)count;

            data = buffer;

            // A nonzero offset copies the range into a new array of count bytes because the native
            // call writes from the start of the array; with offset 0 the caller's buffer is passed
            // directly. Data read from the device is copied back into the caller's range.
            if (offset > 0)
            {
                data = new byte[count];
                Buffer.BlockCopy(buffer, offset, data, 0, count);
            }

            bool success = WinUsb.ControlTransfer(interfaceHandle, packet, data, packet.Length, out transferred, IntPtr.Zero);

            // Only device-to-host requests copy data back. Host-to-device data needs no copy-back,
            // and with offset 0 the device already wrote into the caller's array.
            if (offset > 0 && (requestType & RequestTypes.DeviceToHost) != 0)
            {
                Buffer.BlockCopy(data, 0, buffer, offset, count);
            }

            if (!success)
            {
                Trace.TraceError(Strings.GetText(14708));
                Trace.TraceError(new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }

            // A call that succeeds but moves fewer bytes than packet.Length is still reported as
            // IOError.
            if (!success || transferred != packet.Length)
            {
                return VelbebexStatus.IOError;
            }

            return VelbebexStatus.Success;
        }


        internal override unsafe VelbebexStatus ControlTransferPointer(RequestTypes requestType, byte request, ushort value, ushort index, byte* buffer, ushort length)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// The operation flag for the pipe is claimed before the transfer. If another read or write
        /// already holds it, the call returns PipeBusy without touching the device.
        /// </summary>
        public override VelbebexStatus WritePipe(int pipeNumber, byte[] buf, int offset, int count)
        {
            byte pipeId;
            byte[] data;
            uint written = 0;
            VelbebexStatus status, result;

            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(14797));
            }

            ValidateState();

            if (!TrySetPipeOperation(pipeNumber, VelbebexDevice.PipeOperations.Write))
            {
                return VelbebexStatus.PipeBusy;
            }

            try
            {
                status = VelbebexStatus.Success;
                pipeId = GetPipeId(pipeNumber);
                data = buf;

                // A nonzero offset copies count bytes into a new array, because the native call
                // writes from the start of the array it is given.
                if (offset != 0)
                {
                    data = new byte[count];
                    Array.Copy(buf, offset, data, 0, count);
                }

                if (WinUsb.WritePipe(interfaceHandle, pipeId, data, (uint)count, out written, IntPtr.Zero))
                {
                    // A partial write is reported as IOError even though the native call
                    // succeeded.
                    if (written != count)
                    {
                        status = VelbebexStatus.IOError;
                    }
                }
                else
                {
                    Trace.TraceError(Strings.GetText(14809));
                    status = GetLastErrorStatus();
                }

                // If the pipe's operation was switched to Abort while the write ran,
                // OperationAborted replaces whatever status the transfer produced.
                result = FetchPipeOperation(pipeNumber) == VelbebexDevice.PipeOperations.Abort ? VelbebexStatus.OperationAborted : status;
            }
            finally
            {
                // The flag goes back to Idle in finally, so an exception cannot leave the pipe
                // marked busy for later calls.
                SetPipeOperation(pipeNumber, VelbebexDevice.PipeOperations.Idle);
            }

            return result;
        }


        public override VelbebexStatus FlushPipe(int pipeNumber)
        {
            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(14746));
            }

            // No pipe-operation flag is claimed here, so a flush can run while a read or write
            // holds the pipe. The same holds for AbortPipe and ResetPipe.
            byte pipeId = GetPipeId(pipeNumber);

            if (WinUsb.FlushPipe(interfaceHandle, pipeId))
            {
                return VelbebexStatus.Success;
            }

            Trace.TraceError(Strings.GetText(14758));
            return GetLastErrorStatus();
        }


        public override VelbebexStatus AbortPipe(int pipeNumber)
        {
            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(14443));
            }

            byte pipeId = GetPipeId(pipeNumber);

            if (WinUsb.AbortPipe(interfaceHandle, pipeId))
            {
                return VelbebexStatus.Success;
            }

            Trace.TraceError(Strings.GetText(14455));
            return GetLastErrorStatus();
        }


        public override VelbebexStatus ResetPipe(int pipeNumber)
        {
            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(14392));
            }

            byte pipeId = GetPipeId(pipeNumber);

            if (WinUsb.ResetPipe(interfaceHandle, pipeId))
            {
                return VelbebexStatus.Success;
            }

            // The failure is traced and Success is still returned, so ReadPipe's retry path goes
            // on to the next attempt whatever the reset outcome.
            int error = Marshal.GetLastWin32Error();
            Trace.TraceError(Strings.GetText(14532), new Win32Exception(error).Message);
            return VelbebexStatus.Success;
        }


        /// <summary>
        /// Unlike Close, Dispose can be called in any state and any number of times; each call ends
        /// in DeviceNull.
        /// </summary>
        public override void Dispose()
        {
            Trace.TraceInformation(Strings.GetText(14591));

            // Handles and the guard are released in the Open or Closed states, and while the guard
            // is held after an Open that failed in DeviceNull; Closed means the device vanished
            // while it was open, so its handles are still held.
            if (DeviceState == DeviceStates.DeviceOpen || DeviceState == DeviceStates.DeviceClosed || instanceGuard != null)
            {
                WinUsb.Free(interfaceHandle);
                // The field is reset to the default handle so that a later Dispose does not free
                // the same interface handle twice.
                interfaceHandle = default(WinUsbInterfaceHandle);
                deviceHandle?.Close();
                ReleaseInstanceGuard();
            }

            DeviceState = DeviceStates.DeviceNull;
        }


        /// <summary>
        /// Returns the friendly name if set, then the description, then a fixed text, so it never
        /// returns null.
        /// </summary>
        public override string ToString()
        {
            if (deviceFriendlyName != null)
            {
                return deviceFriendlyName;
            }

            if (deviceDescription != null)
            {
                return deviceDescription;
            }

            return Strings.GetText(14495);
        }


        /// <summary>
        /// Reads count bytes into buffer in chunks of at most inputBufferSize. Short reads are
        /// completed by further reads, and failed reads are classified as retry, abort, stop or
        /// device gone. For example, with count equal to 2.5 times inputBufferSize, the loop
        /// requests two full chunks and then one half chunk.
        /// </summary>
        internal override unsafe VelbebexStatus ReadPipe(int pipeNumber, byte* buffer, int count)
        {
            byte pipeId;
            int retries;
            uint bytesRead = 0;
            uint total, chunk;
            bool failed, retry;
            int error;
            VelbebexStatus status, result;

            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(14511));
            }

            ValidateState();

            if (!TrySetPipeOperation(pipeNumber, VelbebexDevice.PipeOperations.Read))
            {
                return VelbebexStatus.PipeBusy;
            }

            try
            {
                status = VelbebexStatus.Success;
                pipeId = GetPipeId(pipeNumber);
                retries = 0;
                total = 0;

                do
                {
                    // chunk is whatever is still missing, capped at inputBufferSize. The loop
                    // condition keeps total at or below count, so the subtraction cannot go
                    // negative.
                    chunk = (uint)count - total;

                    if (chunk >= inputBufferSize)
                    {
                        chunk = (uint)inputBufferSize;
                    }

                    // buffer + total advances the write position past the bytes already read, so
                    // each chunk lands right after the previous one.
                    failed = !WinUsb.ReadPipe(interfaceHandle, pipeId, buffer + total, chunk, out bytesRead, IntPtr.Zero);

                    // bytesRead is added even when the call failed, so any partial data already
                    // delivered is counted.
                    total += bytesRead;

                    // A short read is only traced, and the loop then requests the remainder on the
                    // next pass.
                    if (bytesRead != chunk)
                    {
                        Trace.TraceWarning(Strings.GetText(14523), bytesRead, chunk);
                    }

                    if (failed)
                    {
                        error = Marshal.GetLastWin32Error();
                        Trace.TraceError(Strings.GetText(10015), error, new Win32Exception(error).Message);

                        retry = false;

                        // Error classification: above the first blob threshold, one code means
                        // abort and another ends the loop with Success (a short read then gives
                        // IOError below); code 2 (file not found) means the device is gone;
                        // everything else is retried.
                        if (error > Blobs.GetInt(76))
                        {
                            if (error == Blobs.GetInt(77))
                            {
                                status = VelbebexStatus.OperationAborted;
                            }
                            else if (error != Blobs.GetInt(78))
                            {
                                retry = true;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (error == 2)
                        {
                            status = TranslateErrorStatus(error);
                        }
                        else
                        {
                            retry = true;
                        }

                        if (retry)
                        {
                            // retries counts across the whole call and is not reset per chunk. The
                            // pipe is reset before each retry, and continue goes straight to the
                            // loop test, where status is still Success.
                            if (retries++ < Blobs.GetInt(40))
                            {
                                Trace.TraceWarning(Strings.GetText(10204),
                                    retries == 1 ? Strings.GetText(10132)
                                    : retries == 2 ? Strings.GetText(10141)
                                    : retries == 3 ? Strings.GetText(10115)
                                    : Strings.GetText(10120));
                                ResetPipe(pipeNumber);
                                continue;
                            }

                            // Once retries run out, the error is translated. A translation to
                            // Success is turned into IOError and returned at once; the finally
                            // block still resets the pipe flag.
                            status = TranslateErrorStatus(error);

                            if (status == VelbebexStatus.Success)
                            {
                                return VelbebexStatus.IOError;
                            }
                        }

                        if (status != VelbebexStatus.Success)
                        {
                            break;
                        }
                    }
                } while (status == VelbebexStatus.Success && total < count);

                // The loop can end early on a break with Success, so a final shortfall is reported
                // here as IOError.
                if (status == VelbebexStatus.Success && total != count)
                {
                    status = VelbebexStatus.IOError;
                }

                // An Abort set on the pipe during the read overrides any status, in the same way
                // as in WritePipe.
                result = FetchPipeOperation(pipeNumber) == VelbebexDevice.PipeOperations.Abort ? VelbebexStatus.OperationAborted : status;
            }
            finally
            {
                SetPipeOperation(pipeNumber, VelbebexDevice.PipeOperations.Idle);
            }

            return result;
        }


        /// <summary>
        /// Same flow as the array overload, minus the offset copy: the caller's pointer goes
        /// straight to the native write.
        /// </summary>
        internal override unsafe VelbebexStatus WritePipe(int pipeNumber, byte* buffer, int count)
        {
            uint written = 0;
            byte pipeId;
            VelbebexStatus status, result;

            if (DeviceState != DeviceStates.DeviceOpen)
            {
                throw new InvalidOperationException(Strings.GetText(10158));
            }

            ValidateState();

            if (!TrySetPipeOperation(pipeNumber, VelbebexDevice.PipeOperations.Write))
            {
                return VelbebexStatus.PipeBusy;
            }

            try
            {
                status = VelbebexStatus.Success;
                pipeId = GetPipeId(pipeNumber);

                // written is compared with count, so a partial write becomes IOError, while a
                // failed call is translated from the last Win32 error.
                if (WinUsb.WritePipe(interfaceHandle, pipeId, buffer, (uint)count, out written, IntPtr.Zero))
                {
                    if (written != count)
                    {
                        status = VelbebexStatus.IOError;
                    }
                }
                else
                {
                    Trace.TraceError(Strings.GetText(10170));
                    status = GetLastErrorStatus();
                }

                result = FetchPipeOperation(pipeNumber) == VelbebexDevice.PipeOperations.Abort ? VelbebexStatus.OperationAborted : status;
            }
            finally
            {
                SetPipeOperation(pipeNumber, VelbebexDevice.PipeOperations.Idle);
            }

            return result;
        }


        /// <summary>
        /// Returns true only when this call created the named guard. The guard is then held in
        /// instanceGuard until ReleaseInstanceGuard.
        /// </summary>
        bool AcquireInstanceGuard(string path)
        {
            string name;
            bool created;

            Trace.TraceInformation(Strings.GetText(9855), GetType().Name, path);

            // The guard name is the text after the last occurrence of the character from
            // Blobs.GetInt(79). If that character is absent, LastIndexOf returns -1 and the whole
            // path is used.
            name = path.Substring(path.LastIndexOf((char)Blobs.GetInt(79)) + 1);
            Trace.TraceInformation(Strings.GetText(9735), GetType().Name, SingleInstanceGuard.GetGlobalName(name));
            instanceGuard = new SingleInstanceGuard(SingleInstanceGuard.GetGlobalName(name), out created);

            // When the guard already existed, the reference is dropped, so this object neither
            // holds nor releases it.
            if (!created)
            {
                instanceGuard = null;
            }

            Trace.TraceInformation(Strings.GetText(9764), GetType().Name, created);
            return created;
        }


        void ReleaseInstanceGuard()
        {
            // The null check makes repeated releases do nothing, which Dispose and the CreateFile
            // failure path in Open rely on.
            if (instanceGuard != null)
            {
                instanceGuard.Release();
                instanceGuard = null;
            }
        }


        VelbebexStatus GetLastErrorStatus()
        {
            return TranslateErrorStatus(Marshal.GetLastWin32Error());
        }


        /// <summary>
        /// Error 2 and Blobs.GetInt(80) mark the device as gone and set DeviceClosed. That state
        /// makes Dispose still release the handles it holds.
        /// </summary>
        VelbebexStatus TranslateErrorStatus(int errorCode)
        {
            Trace.TraceError(new Win32Exception(errorCode).Message);

            if (errorCode == 2 || errorCode == Blobs.GetInt(80))
            {
                // The device is gone
                DeviceState = DeviceStates.DeviceClosed;
                return VelbebexStatus.DeviceNotConnected;
            }

            // Above Blobs.GetInt(80), one code means OperationAborted and another counts as
            // Success. Every other code, including those not above the threshold, becomes IOError.
            if (errorCode > Blobs.GetInt(80))
            {
                if (errorCode == Blobs.GetInt(77))
                {
                    return VelbebexStatus.OperationAborted;
                }

                if (errorCode == Blobs.GetInt(78))
                {
                    return VelbebexStatus.Success;
                }
            }

            return VelbebexStatus.IOError;
        }


        /// <summary>
        /// The pipe number is an index into the cached pipeInfos, and the result is the endpoint id
        /// the WinUSB pipe calls expect.
        /// </summary>
        byte GetPipeId(int pipeNumber)
        {
            return pipeInfos[pipeNumber].PipeId;
        }


        int ParseVendorId()
        {
            if (deviceHardwareId != null)
            {
                if (deviceHardwareId.StartsWith(Strings.GetText(9942), StringComparison.OrdinalIgnoreCase))
                {
                    // The vendor id is the four hex characters at index 8, e.g. "1A2B" parses to
                    // 6699.
                    return ushort.Parse(deviceHardwareId.Substring(8, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
            }

            throw new Exception(Strings.GetText(9967));
        }


        int ParseProductId()
        {
            if (deviceHardwareId != null)
            {
                if (deviceHardwareId.ToUpper(CultureInfo.InvariantCulture).StartsWith(Strings.GetText(9870), StringComparison.Ordinal))
                {
                    if (deviceHardwareId.ToUpper(CultureInfo.InvariantCulture).Contains(Strings.GetText(9863)))
                    {
                        // The product id is the four hex characters at index 17, parsed only when
                        // both text checks pass.
                        return ushort.Parse(deviceHardwareId.Substring(17, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    }
                }
            }

            throw new Exception(Strings.GetText(9857));
        }


        int ParseDeviceRevision()
        {
            if (deviceHardwareId != null)
            {
                if (deviceHardwareId.ToUpper(CultureInfo.InvariantCulture).StartsWith(Strings.GetText(9888), StringComparison.Ordinal))
                {
                    if (deviceHardwareId.ToUpper(CultureInfo.InvariantCulture).Contains(Strings.GetText(9913)))
                    {
                        // The four characters at index 26 are passed through a fixed chain of
                        // replacements before the hex parse.
                        return ushort.Parse(deviceHardwareId.Substring(26, 4)
                            .Replace(Strings.GetText(9907), Strings.GetText(9905))
                            .Replace(Strings.GetText(9551), Strings.GetText(9549))
                            .Replace(Strings.GetText(9547), Strings.GetText(9545))
                            .Replace(Strings.GetText(9543), Strings.GetText(9541))
                            .Replace(Strings.GetText(9539), Strings.GetText(9537))
                            .Replace(Strings.GetText(9567), Strings.GetText(9565)),
                            NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    }
                }
            }

            throw new Exception(Strings.GetText(9563));
        }


        bool SetAlternateSetting(byte altSetting)
        {
            return WinUsb.SetCurrentAlternateSetting(interfaceHandle, altSetting);
        }


        /// <summary>
        /// The descriptor is read straight into a stack struct through its address. The type byte
        /// check rejects a reply that is not a device descriptor.
        /// </summary>
        protected internal override unsafe USB_DEVICE_DESCRIPTOR GetDeviceDescriptorInternal()
        {
            USB_DEVICE_DESCRIPTOR descriptor = default(USB_DEVICE_DESCRIPTOR);
            uint transferred = 0;

            if (!WinUsb.GetDescriptor(interfaceHandle, USB_DESCRIPTOR_TYPES.USB_DEVICE_DESCRIPTOR_TYPE, 0, 0,
                (IntPtr)(&descriptor), (uint)Marshal.SizeOf(descriptor), out transferred))
            {
                throw new Exception(new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }

            if (descriptor.bDescriptorType != USB_DESCRIPTOR_TYPES.USB_DEVICE_DESCRIPTOR_TYPE)
            {
                throw new Exception(Strings.GetText(9594));
            }

            return descriptor;
        }


        /// <summary>
        /// Only the fixed-size header is requested, which is enough for bNumInterfaces. The
        /// interface and endpoint descriptors that follow it are not read here.
        /// </summary>
        unsafe USB_CONFIGURATION_DESCRIPTOR GetConfigurationDescriptor(int configIndex)
        {
            USB_CONFIGURATION_DESCRIPTOR configDesc = default(USB_CONFIGURATION_DESCRIPTOR);
            uint transferred = 0;

            if (!WinUsb.GetDescriptor(interfaceHandle, USB_DESCRIPTOR_TYPES.USB_CONFIGURATION_DESCRIPTOR_TYPE, (byte)configIndex, 0,
                (IntPtr)(&configDesc), (uint)Marshal.SizeOf(configDesc), out transferred))
            {
                throw new Exception(new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }

            if (configDesc.bDescriptorType != USB_DESCRIPTOR_TYPES.USB_CONFIGURATION_DESCRIPTOR_TYPE)
            {
                throw new Exception(Strings.GetText(9498));
            }

            return configDesc;
        }


        /// <summary>
        /// The reply is read into unmanaged memory sized to the marshaled struct, then copied into
        /// a managed struct before that memory is freed.
        /// </summary>
        USB_STRING_DESCRIPTOR GetStringDescriptor(int stringIndex)
        {
            int size = Marshal.SizeOf(typeof(USB_STRING_DESCRIPTOR));
            IntPtr ptr = Marshal.AllocHGlobal(size);
            uint transferred = 0;

            if (!WinUsb.GetDescriptor(interfaceHandle, USB_DESCRIPTOR_TYPES.USB_STRING_DESCRIPTOR_TYPE, (byte)stringIndex, 0,
                ptr, (uint)size, out transferred))
            {
                throw new Exception(new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }

            USB_STRING_DESCRIPTOR stringDesc = (USB_STRING_DESCRIPTOR)Marshal.PtrToStructure(ptr, typeof(USB_STRING_DESCRIPTOR));
            Marshal.FreeHGlobal(ptr);

            if (stringDesc.bDescriptorType != USB_DESCRIPTOR_TYPES.USB_STRING_DESCRIPTOR_TYPE)
            {
                throw new Exception(Strings.GetText(9525));
            }

            return stringDesc;
        }


        string ReadStringDescriptor(int stringIndex)
        {
            USB_STRING_DESCRIPTOR stringDesc = GetStringDescriptor(stringIndex);
            // bLength counts bytes, including the 2-byte header, and each UTF-16 character takes 2
            // bytes. For example, bLength 10 gives 10 / 2 - 1 = 4 characters, and Math.Min caps
            // this at the marshaled string length.
            return stringDesc.bString.Substring(0, Math.Min(stringDesc.bLength / 2 - 1, stringDesc.bString.Length));
        }


        USB_INTERFACE_DESCRIPTOR QueryInterfaceSettings(byte altSetting)
        {
            USB_INTERFACE_DESCRIPTOR interfaceDesc = default(USB_INTERFACE_DESCRIPTOR);
            // bLength is preset to the struct size before the query. The bDescriptorType check
            // below then confirms that the device filled an interface descriptor.
            interfaceDesc.bLength = (byte)Marshal.SizeOf(interfaceDesc);

            if (!WinUsb.QueryInterfaceSettings(interfaceHandle, altSetting, ref interfaceDesc))
            {
                throw new Exception(new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }

            if (interfaceDesc.bDescriptorType != USB_DESCRIPTOR_TYPES.USB_INTERFACE_DESCRIPTOR_TYPE)
            {
                throw new Exception(Strings.GetText(9685));
            }

            return interfaceDesc;
        }


        WinUsbPipeInformation QueryPipe(int pipeIndex)
        {
            WinUsbPipeInformation pipeInfo = default(WinUsbPipeInformation);

            // Alternate setting 0 is hard-coded, matching the setting Open selects, and pipeIndex
            // counts endpoints within that setting.
            if (!WinUsb.QueryPipe(interfaceHandle, 0, (byte)pipeIndex, ref pipeInfo))
            {
                throw new Exception(new Win32Exception(Marshal.GetLastWin32Error()).Message);
            }

            return pipeInfo;
        }
    }
}
