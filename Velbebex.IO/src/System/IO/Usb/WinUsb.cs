using Microsoft.Win32.SafeHandles;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace System.IO.Usb
{
    /// Defines the wrappers for the Windows WinUsb APIs.
    public static class WinUsb
    {
        #region Logging
        /// <summary>
        /// Calls to this method, and the evaluation of their arguments, are removed by the compiler
        /// unless TRACE is defined where the call is made. That makes the Tracing check below a
        /// second, runtime switch.
        /// </summary>
        [Conditional("TRACE")]
        private static void LogText(string Message)
        {
            // Every log method returns before touching StreamLog when Tracing is false, so
            // StreamLog is only used while tracing is on.
            if (!Tracing) { return; }

            try
            {
                // LogSync is shared by all the log methods, so an entry from one thread is never
                // split by an entry from another.
                lock (LogSync)
                {
                    StreamLog.Write(Message);
                    // Flushing after every entry keeps the log complete up to the last call, even
                    // if the process ends inside the native code that follows.
                    StreamLog.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds one line per native call. The first parameter follows the "()" directly, and each
        /// later one gets "; " in front. For example, LogCall("WinUsb_ResetPipe", h, 3) writes
        /// "WinUsb_ResetPipe()" plus h's ToString text, then "; 3", then CRLF.
        /// </summary>
        [Conditional("TRACE")]
        private static void LogCall(string Method, params object[] Parameters)
        {
            if (!Tracing) { return; }

            try
            {
                String Line = Method + "()";
                // A null first parameter throws here, outside the per-item try. The outer catch
                // then drops the whole line.
                if (Parameters.Length > 0) Line += Parameters[0].ToString();

                for (int i = 1; i < Parameters.Length; ++i)
                {
                    string Parm;
                    // A parameter whose ToString throws is logged as "Exception" plus the
                    // exception type name. The rest of the line is still written.
                    try
                    {
                        Parm = Parameters[i].ToString();
                    }
                    catch (Exception EE) { Parm = "Exception " + (EE.GetType() == null ? "null" : EE.GetType().ToString()) + "()"; }
                    Line += "; " + Parm;
                }

                // The line is ended by hand because Write is used below. The "Result: ..." line
                // from LogResult then starts on its own line.
                Line += "\r\n";
                lock(LogSync)
                {
                    StreamLog.Write(Line);
                    StreamLog.Flush();
                }
            }
            catch (Exception) { }
        }

        [Conditional("TRACE")]
        private static void LogLine(string Message)
        {
            if (!Tracing) { return; }

            try
            {
                lock (LogSync)
                {
                    StreamLog.WriteLine(Message);
                    StreamLog.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same format as LogCall, but WriteLine adds a second line break after the CRLF appended
        /// here. Each entry is therefore followed by an empty line.
        /// </summary>
        [Conditional("TRACE")]
        private static void LogCallLine(string Method, params object[] Parameters)
        {
            if (!Tracing) { return; }

            try
            {
                String Line = Method + "()";
                if (Parameters.Length > 0) Line += Parameters[0].ToString();

                for (int i = 1; i < Parameters.Length; ++i)
                {
                    string Parm;
                    try
                    {
                        Parm = Parameters[i].ToString();
                    }
                    catch (Exception EE) { Parm = "Exception " + (EE.GetType() == null ? "null" : EE.GetType().ToString()) + "()"; }
                    Line += "; " + Parm;
                }

                Line += "\r\n";
                lock (LogSync)
                {
                    StreamLog.WriteLine(Line);
                    StreamLog.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Prefixes a line break so the exception text starts on a fresh line, even if a LogCall-style
        /// entry was left open.
        /// </summary>
        [Conditional("TRACE")]
        private static void LogExceptionText(string Message)
        {
            if (!Tracing) { return; }

            try
            {
                lock (LogSync)
                {
                    StreamLog.WriteLine("\r\nException: " + Message);
                    StreamLog.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the Boolean returned by the native call on the line after the entry from LogCall.
        /// Out values such as LengthTransferred are not logged; only their label ends the LogCall
        /// line.
        /// </summary>
        [Conditional("TRACE")]
        private static void LogResult(object Result)
        {
            if (!Tracing) { return; }

            // Logging failures are swallowed so that a broken log can never change the outcome of
            // a USB call.
            try
            {
                lock (LogSync)
                {
                    StreamLog.WriteLine("Result: " + Result.ToString());
                    StreamLog.Flush();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Used by every wrapper's catch before it rethrows. The log then records failures such as
        /// a missing winusb.dll or entry point.
        /// </summary>
        [Conditional("TRACE")]
        private static void LogException(Exception Error)
        {
            if (!Tracing) { return; }

            try
            {
                lock (LogSync)
                {
                    StreamLog.WriteLine("Exception: " + Error.ToString());
                    StreamLog.Flush();
                }
            }
            catch (Exception) { }
        }
        #endregion

        private const string WinUsbDll = "winusb.dll";

        /// <summary>
        /// SetLastError = true makes the runtime keep the Win32 error code from the native call.
        /// After a false result, callers can read it with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_Initialize(SafeFileHandle DeviceHandle, out WinUsbInterfaceHandle InterfaceHandle);

        /// This function initializes a WinUSB device and returns a WinUSB interface handle for the first USB interface on
        /// a USB device.
        /// A handle returned by a call to the CreateFile function
        /// This parameter returns a WinUSB interface handle for the first USB interface on the device
        public static bool Initialize(SafeFileHandle DeviceHandle, out WinUsbInterfaceHandle InterfaceHandle)
        {
            // Every wrapper follows the same pattern: log the arguments, call the native function,
            // log the Boolean, return it. A false result is returned, not thrown. Only managed
            // exceptions reach the catch, and "throw;" rethrows them with their original stack.
            try
            {
                // The out handle is only written by the native call, so just its label is logged
                // here.
                LogCall("WinUsb_Initialize", DeviceHandle, ", InterfaceHandle: ");
                // On success the returned handle must later be passed to Free. The struct holds a
                // raw pointer and nothing releases it automatically. IsZero can be used to test
                // the handle.
                bool Result = WinUsb_Initialize(DeviceHandle, out InterfaceHandle);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_Free(WinUsbInterfaceHandle InterfaceHandle);

        /// This routine releases all resources associated with the specified interface of a WinUSB device.
        /// Interface handle for which all resources are to be released.
        public static bool Free(WinUsbInterfaceHandle InterfaceHandle)
        {
            try
            {
                // After Free returns, this handle and any handle copied from it must not be used
                // again, because copies of the struct share the same pointer.
                LogCall("WinUsb_Free", InterfaceHandle);
                bool Result = WinUsb_Free(InterfaceHandle);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_GetAssociatedInterface(WinUsbInterfaceHandle InterfaceHandle, byte AssociatedInterfaceIndex, out WinUsbInterfaceHandle AssociatedInterfaceHandle);

        /// This routine returns a WinUSB handle to an associated interface on the same device.
        /// Handle to the device that supports the "associated interface" descriptors. 
        /// Index number of the associated interface whose device handle is to be retrieved.
        /// Device handle that can be used to manage the associated interface
        public static bool GetAssociatedInterface(WinUsbInterfaceHandle InterfaceHandle, byte AssociatedInterfaceIndex, out WinUsbInterfaceHandle AssociatedInterfaceHandle)
        {
            try
            {
                LogCall("WinUsb_GetAssociatedInterface", InterfaceHandle, AssociatedInterfaceIndex, ", AssociatedInterfaceHandle: ");
                bool Result = WinUsb_GetAssociatedInterface(InterfaceHandle, AssociatedInterfaceIndex, out AssociatedInterfaceHandle);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// The array is pinned only for the length of the call. BufferLength tells the native code
        /// how many bytes it may write, so it must not exceed Buffer.Length.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_GetDescriptor(WinUsbInterfaceHandle InterfaceHandle, USB_DESCRIPTOR_TYPES DescriptorType, byte Index, ushort LanguageID, [In, Out] byte[] Buffer, uint BufferLength, out uint LengthTransferred);

        /// This routine retrieves the specified USB descriptor for the device.
        /// Handle to a WinUSB interface. 
        /// Type of descriptor to be retrieved. 
        /// Index number for the descriptor to be retrieved. 
        /// Language ID for the descriptor string to be retrieved. 
        /// Buffer that receives the descriptor. 
        /// Size of the Buffer array.
        /// Actual number of bytes that the routine transfers into Buffer.
        public static bool GetDescriptor(WinUsbInterfaceHandle InterfaceHandle, USB_DESCRIPTOR_TYPES DescriptorType, byte Index, ushort LanguageID, byte[] Buffer, uint BufferLength, out uint LengthTransferred)
        {
            try
            {
                LogCall("WinUsb_GetDescriptor", InterfaceHandle, DescriptorType, Index, LanguageID, Buffer, BufferLength, ", LengthTransferred: ");
                bool Result = WinUsb_GetDescriptor(InterfaceHandle, DescriptorType, Index, LanguageID, Buffer, BufferLength, out LengthTransferred);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }
        
        /// <summary>
        /// Overload for unmanaged memory. The caller must make sure that BufferLength bytes are
        /// writable at Buffer.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_GetDescriptor(WinUsbInterfaceHandle InterfaceHandle, USB_DESCRIPTOR_TYPES DescriptorType, byte Index, ushort LanguageID, IntPtr Buffer, uint BufferLength, out uint LengthTransferred);

        /// This routine retrieves the specified USB descriptor for the device.
        /// Handle to a WinUSB interface. 
        /// Type of descriptor to be retrieved. 
        /// Index number for the descriptor to be retrieved. 
        /// Language ID for the descriptor string to be retrieved. 
        /// Buffer that receives the descriptor. 
        /// Size of the Buffer array.
        /// Actual number of bytes that the routine transfers into Buffer.
        public static bool GetDescriptor(WinUsbInterfaceHandle InterfaceHandle, USB_DESCRIPTOR_TYPES DescriptorType, byte Index, ushort LanguageID, IntPtr Buffer, uint BufferLength, out uint LengthTransferred)
        {
            try
            {
                LogCall("WinUsb_GetDescriptor", InterfaceHandle, DescriptorType, Index, LanguageID, Buffer, BufferLength, ", LengthTransferred: ");
                bool Result = WinUsb_GetDescriptor(InterfaceHandle, DescriptorType, Index, LanguageID, Buffer, BufferLength, out LengthTransferred);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_QueryInterfaceSettings(WinUsbInterfaceHandle InterfaceHandle, byte AlternateInterfaceNumber, ref USB_INTERFACE_DESCRIPTOR UsbAltInterfaceDescriptor);

        /// This routine retrieves a selected alternate interface setting for the specified interface.
        /// Handle to a WinUSB interface.
        /// Alternate interface number. 
        public static bool QueryInterfaceSettings(WinUsbInterfaceHandle InterfaceHandle, byte AlternateInterfaceNumber, ref USB_INTERFACE_DESCRIPTOR UsbAltInterfaceDescriptor)
        {
            try
            {
                LogCall("WinUsb_QueryInterfaceSettings", InterfaceHandle, AlternateInterfaceNumber, ", UsbAltInterfaceDescriptor: ");
                bool Result = WinUsb_QueryInterfaceSettings(InterfaceHandle, AlternateInterfaceNumber, ref UsbAltInterfaceDescriptor);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_SetCurrentAlternateSetting(WinUsbInterfaceHandle InterfaceHandle, byte SettingNumber);

        /// This routine sets the currently selected alternate interface setting for the specified interface. 
        /// Handle to a WinUSB interface.
        /// New alternate setting (AlternateSetting member of the USB_INTERFACE_DESCRIPTOR). 
        public static bool SetCurrentAlternateSetting(WinUsbInterfaceHandle InterfaceHandle, byte SettingNumber)
        {
            try
            {
                LogCall("WinUsb_SetCurrentAlternateSetting", InterfaceHandle, SettingNumber);
                bool Result = WinUsb_SetCurrentAlternateSetting(InterfaceHandle, SettingNumber);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_GetCurrentAlternateSetting(WinUsbInterfaceHandle InterfaceHandle, out byte SettingNumber);

        /// This routine returns the currently selected alternate interface setting for the specified interface. 
        /// Handle to a WinUSB interface.
        /// Receives the current alternate setting (AlternateSetting member of the USB_INTERFACE_DESCRIPTOR). 
        public static bool GetCurrentAlternateSetting(WinUsbInterfaceHandle InterfaceHandle, out byte SettingNumber)
        {
            try
            {
                LogCall("WinUsb_GetCurrentAlternateSetting", InterfaceHandle, ", SettingNumber: ");
                bool Result = WinUsb_GetCurrentAlternateSetting(InterfaceHandle, out SettingNumber);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_QueryPipe(WinUsbInterfaceHandle InterfaceHandle, byte AlternateInterfaceNumber, byte PipeIndex, ref WinUsbPipeInformation PipeInformation);

        /// This routine returns information about the indexed pipe associated with a selected alternate setting.
        /// Handle to a WinUSB interface.
        /// Alternate interface number for which pipe information is requested. 
        /// Zero-based pipe index. 
        /// Structure that receives information on the pipe. 
        public static bool QueryPipe(WinUsbInterfaceHandle InterfaceHandle, byte AlternateInterfaceNumber, byte PipeIndex, ref WinUsbPipeInformation PipeInformation)
        {
            try
            {
                // PipeInformation is logged before the call, so the log shows its incoming
                // contents, not the values the native code fills in.
                LogCall("WinUsb_QueryPipe", InterfaceHandle, AlternateInterfaceNumber, PipeIndex, PipeInformation);
                bool Result = WinUsb_QueryPipe(InterfaceHandle, AlternateInterfaceNumber, PipeIndex, ref PipeInformation);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// ValueLength is the number of bytes the native code reads at Value. With this overload it
        /// must be 1, because Value refers to a single byte.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_SetPipePolicy(WinUsbInterfaceHandle InterfaceHandle, byte PipeIndex, uint PolicyType, uint ValueLength, ref byte Value);

        /// This routine sets the value for a specified policy type on the indexed pipe. 
        /// Handle to a WinUSB interface.
        /// Zero-based pipe index. 
        /// Policy type to set. 
        /// Number of bytes in the buffer pointed to by parameter Value. 
        /// Buffer that contains the new value of the policy. 
        public static bool SetPipePolicy(WinUsbInterfaceHandle InterfaceHandle, byte PipeIndex, uint PolicyType, uint ValueLength, ref byte Value)
        {
            try
            {
                // The log shows the policy value being set; ValueLength is not logged.
                LogCall("WinUsb_SetPipePolicy", InterfaceHandle, PipeIndex, PolicyType, Value);
                bool Result = WinUsb_SetPipePolicy(InterfaceHandle, PipeIndex, PolicyType, ValueLength, ref Value);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// The native code writes ValueLength bytes at Value. With this byte overload that count
        /// must be 1 to stay inside the variable.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_GetPipePolicy(WinUsbInterfaceHandle InterfaceHandle, byte PipeIndex, uint PolicyType, uint ValueLength, out byte Value);

        /// This routine gets the current value of a specified policy on the indexed pipe.
        /// Handle to a WinUSB interface.
        /// Zero-based pipe index. 
        /// Policy type to get. 
        /// Number of bytes in the buffer pointed to by parameter Value. 
        /// Buffer that receives the current value of the policy. 
        public static bool GetPipePolicy(WinUsbInterfaceHandle InterfaceHandle, byte PipeIndex, uint PolicyType, uint ValueLength, out byte Value)
        {
            try
            {
                LogCall("WinUsb_GetPipePolicy", InterfaceHandle, PipeIndex, PolicyType, ", Value: ");
                bool Result = WinUsb_GetPipePolicy(InterfaceHandle, PipeIndex, PolicyType, ValueLength, out Value);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }
        
        /// <summary>
        /// Same as the byte overload, but Value is a 4-byte uint, so ValueLength must be 4 or less.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_SetPipePolicy(WinUsbInterfaceHandle InterfaceHandle, byte PipeIndex, uint PolicyType, uint ValueLength, ref uint Value);

        /// This routine sets the value for a specified policy type on the indexed pipe. 
        /// Handle to a WinUSB interface.
        /// Zero-based pipe index. 
        /// Policy type to set. 
        /// Number of bytes in the buffer pointed to by parameter Value. 
        /// Buffer that contains the new value of the policy. 
        public static bool SetPipePolicy(WinUsbInterfaceHandle InterfaceHandle, byte PipeIndex, uint PolicyType, uint ValueLength, ref uint Value)
        {
            try
            {
                LogCall("WinUsb_SetPipePolicy", InterfaceHandle, PipeIndex, PolicyType, Value);
                bool Result = WinUsb_SetPipePolicy(InterfaceHandle, PipeIndex, PolicyType, ValueLength, ref Value);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// The native code writes up to ValueLength bytes into the 4-byte Value, so ValueLength
        /// must be 4 or less.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_GetPipePolicy(WinUsbInterfaceHandle InterfaceHandle, byte PipeIndex, uint PolicyType, uint ValueLength, out uint Value);

        /// This routine gets the current value of a specified policy on the indexed pipe.
        /// Handle to a WinUSB interface.
        /// Zero-based pipe index. 
        /// Policy type to get. 
        /// Number of bytes in the buffer pointed to by parameter Value. 
        /// Buffer that receives the current value of the policy. 
        public static bool GetPipePolicy(WinUsbInterfaceHandle InterfaceHandle, byte PipeIndex, uint PolicyType, uint ValueLength, out uint Value)
        {
            try
            {
                LogCall("WinUsb_GetPipePolicy", InterfaceHandle, PipeIndex, PolicyType, ", Value: ");
                bool Result = WinUsb_GetPipePolicy(InterfaceHandle, PipeIndex, PolicyType, ValueLength, out Value);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// Overlapped is IntPtr.Zero for a synchronous read. The managed array is pinned only while
        /// the call runs. For an overlapped read the memory must stay fixed until the request
        /// completes, which the byte* overload allows when the caller keeps it fixed.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_ReadPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID, [In, Out] byte[] Buffer, uint BufferLength, out UInt32 LengthTransferred, IntPtr Overlapped);

        /// This routine reads or receives data from a pipe associated with the interface.
        /// Handle to a WinUSB interface.
        /// Zero-based endpoint pipe.
        /// Buffer for storing received data.
        /// Number of bytes to read.
        /// Bytes read.
        /// Must be NULL: the array is pinned only for the call, so an overlapped request takes the byte* overload.
        public static bool ReadPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID, byte[] Buffer, uint BufferLength, out uint LengthTransferred, IntPtr Overlapped)
        {
            if (Overlapped != IntPtr.Zero) throw new ArgumentException("An overlapped read needs the byte* overload and memory kept fixed until it completes.", nameof(Overlapped));
            try
            {
                LogCall("WinUsb_ReadPipe", InterfaceHandle, PipeID, Buffer, BufferLength, ", LengthTransferred: ", Overlapped);
                bool Result = WinUsb_ReadPipe(InterfaceHandle, PipeID, Buffer, BufferLength, out LengthTransferred, Overlapped);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// Formats a pointer as "0x" and at least eight uppercase hex digits, with the invariant
        /// culture so the log text does not depend on locale. For example, 0xABCD is written as
        /// 0x0000ABCD.
        /// </summary>
        private static unsafe string PointerToString(void* Pointer)
        {
            return "0x" + ((ulong) Pointer).ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The pointer overloads let callers read into memory they have fixed or allocated
        /// themselves. BufferLength bytes must be writable there until the request completes.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe bool WinUsb_ReadPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID, byte* Buffer, uint BufferLength, out UInt32 LengthTransferred, IntPtr Overlapped);

        /// This routine reads or receives data from a pipe associated with the interface.
        /// Handle to a WinUSB interface.
        /// Zero-based endpoint pipe.
        /// Buffer for storing received data.
        /// Number of bytes to read.
        /// Bytes read.
        /// Handle to a user-allocated WINUSB_OVERLAPPED structure, or NULL for a synchronous request.
        public static unsafe bool ReadPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID, byte* Buffer, uint BufferLength, out uint LengthTransferred, IntPtr Overlapped)
        {
            try
            {
                // The buffer is logged as an address, because there is no array to print.
                LogCall("WinUsb_ReadPipe", InterfaceHandle, PipeID, PointerToString(Buffer), BufferLength, ", LengthTransferred: ", Overlapped);
                bool Result = WinUsb_ReadPipe(InterfaceHandle, PipeID, Buffer, BufferLength, out LengthTransferred, Overlapped);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// For an overlapped write the same pinning rule as ReadPipe applies: the array is pinned
        /// only for the call, not until completion.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_WritePipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID, [In, Out] byte[] Buffer, uint BufferLength, out UInt32 LengthTransferred, IntPtr Overlapped);

        /// This routine writes data to a pipe associated with the interface.
        /// Handle to a WinUSB interface.
        /// Zero-based endpoint pipe.
        /// Buffer containing the data to write.
        /// Number of bytes to write.
        /// Bytes written.
        /// Must be NULL: the array is pinned only for the call, so an overlapped request takes the byte* overload.
        public static bool WritePipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID, byte[] Buffer, uint BufferLength, out uint LengthTransferred, IntPtr Overlapped)
        {
            if (Overlapped != IntPtr.Zero) throw new ArgumentException("An overlapped write needs the byte* overload and memory kept fixed until it completes.", nameof(Overlapped));
            try
            {
                LogCall("WinUsb_WritePipe", InterfaceHandle, PipeID, Buffer, BufferLength, ", LengthTransferred: ", Overlapped);
                bool Result = WinUsb_WritePipe(InterfaceHandle, PipeID, Buffer, BufferLength, out LengthTransferred, Overlapped);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// The caller's memory at Buffer must hold BufferLength readable bytes until the request
        /// completes.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern unsafe bool WinUsb_WritePipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID, byte* Buffer, uint BufferLength, out UInt32 LengthTransferred, IntPtr Overlapped);

        /// This routine writes data to a pipe associated with the interface.
        /// Handle to a WinUSB interface.
        /// Zero-based endpoint pipe.
        /// Buffer containing the data to write.
        /// Number of bytes to write.
        /// Bytes written.
        /// Handle to a user-allocated WINUSB_OVERLAPPED structure, or NULL for a synchronous request.
        public static unsafe bool WritePipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID, byte* Buffer, uint BufferLength, out uint LengthTransferred, IntPtr Overlapped)
        {
            try
            {
                LogCall("WinUsb_WritePipe", InterfaceHandle, PipeID, PointerToString(Buffer), BufferLength, ", LengthTransferred: ", Overlapped);
                bool Result = WinUsb_WritePipe(InterfaceHandle, PipeID, Buffer, BufferLength, out LengthTransferred, Overlapped);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// Public raw entry point bound by EntryPoint to the native WinUsb_ControlTransfer. Calling
        /// it directly skips the logging and rethrow done by ControlTransfer.
        /// </summary>
        [DllImport("winusb.dll", EntryPoint = "WinUsb_ControlTransfer", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public extern static bool _ControlTransfer(WinUsbInterfaceHandle InterfaceHandle, WinUsbSetupPacket SetupPacket, [In, Out] byte[] Buffer, uint BufferLength, out int LengthTransferred, IntPtr Overlapped);

        /// This routine transmits control data over the default control endpoint.
        /// Handle to a WinUSB interface.
        /// Buffer for the data to transfer.
        /// Size of the buffer.
        /// Bytes transferred.
        /// Must be NULL: the array is pinned only for the call, so it cannot wait for an overlapped request.
        public static bool ControlTransfer(WinUsbInterfaceHandle InterfaceHandle, WinUsbSetupPacket SetupPacket, byte[] Buffer, uint BufferLength, out int LengthTransferred, IntPtr Overlapped)
        {
            if (Overlapped != IntPtr.Zero) throw new ArgumentException("An overlapped control transfer needs memory kept fixed until it completes.", nameof(Overlapped));
            try
            {
                LogCall("WinUsb_ControlTransfer", InterfaceHandle, SetupPacket, Buffer, BufferLength, ", LengthTransferred: ", Overlapped);
                // SetupPacket is passed by value as its 8 bytes. For device-to-host requests,
                // Buffer receives up to BufferLength bytes.
                bool Result = _ControlTransfer(InterfaceHandle, SetupPacket, Buffer, BufferLength, out LengthTransferred, Overlapped);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// <summary>
        /// Takes a pipe ID, while QueryPipe and the policy calls take a pipe index. PipeId from
        /// WinUsbPipeInformation is the value that belongs here.
        /// </summary>
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_ResetPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID);

        /// This routine resets the data toggle and clears the stall condition on a pipe. This routine does not reset the
        /// pipe policy parameters to their default values.
        /// Handle to the WinUSB interface that owns the pipe.
        /// Zero-based pipe index for the pipe to reset.
        public static bool ResetPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID)
        {
            try
            {
                LogCall("WinUsb_ResetPipe", InterfaceHandle, PipeID);
                bool Result = WinUsb_ResetPipe(InterfaceHandle, PipeID);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }
        
        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_AbortPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID);

        /// This routine terminates all outstanding transfer requests for the specified endpoint pipe.
        /// Handle to the WinUSB interface that owns the pipe.
        /// Zero-based pipe index for the pipe whose queued transfer requests you wish to terminate.
        public static bool AbortPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID)
        {
            try
            {
                LogCall("WinUsb_AbortPipe", InterfaceHandle, PipeID);
                bool Result = WinUsb_AbortPipe(InterfaceHandle, PipeID);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        [DllImport("winusb.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WinUsb_FlushPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID);

        /// This routine discards any data that is cached in a pipe.
        /// Handle to an WinUSB interface.
        /// Pipe ID specifying the pipe whose buffer is to be flushed.
        public static bool FlushPipe(WinUsbInterfaceHandle InterfaceHandle, byte PipeID)
        {
            try
            {
                LogCall("WinUsb_FlushPipe", InterfaceHandle, PipeID);
                bool Result = WinUsb_FlushPipe(InterfaceHandle, PipeID);
                LogResult(Result);
                return Result;
            }
            catch (Exception ee) { LogException(ee); throw; }
        }

        /// This enumeration defines the "request type" of the SETUP_PACKET request of a USB control setup data packet.
        /// This specifies the general behavior of the USB device for the request. The USB Specification defines these
        /// flags as "bitmap" bits that can be combined, although certain combinations are valid or invalid, depending on
        /// the context in which they are used.
        [Flags]
        public enum RequestTypes : byte
        {
            /// This value indicates that this request is aimed at the device. 
            Device = 0,

            /// This value indicates that this request is aimed at an interface of the device.
            Interface = 1,

            /// This value indicates that this request is aimed at an endpoint on the device. 
            Endpoint = 2,

            /// This value indicates that this request is aimed at another recipient.
            Other = 3,

            /// Request type is a standard USB request 
            Standard = 0,

            /// Request type is a class type request 
            Class = 0x1 << 5,

            /// Request type is a vendor specific request 
            Vendor = 0x2 << 5,

            /// Request type is reserved for future use 
            Reserved = 0x3 << 5,

            /// The request is a host to device type request 
            HostToDevice = 0x0 << 7,

            /// The request is a device to host type request 
            DeviceToHost = 0x01 << 7
        }

        /// <summary>
        /// Plain struct, so fields are laid out sequentially in declaration order for marshalling.
        /// The order must match the native pipe information structure.
        /// </summary>
        [DebuggerDisplay("{PipeType} {PipeId} {MaximumPacketSize} {Interval}")]
        public struct WinUsbPipeInformation
        {
            public USBD_PIPE_TYPE PipeType;
            public byte PipeId;
            public ushort MaximumPacketSize;
            public byte Interval;
        }

        /// <summary>
        /// Holds exactly one pointer, so it marshals as a native interface handle of pointer size.
        /// Copies share the same native handle, and releasing it is the caller's job through Free.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct WinUsbInterfaceHandle
        {
            /// <summary>
            /// Readonly and private, so only native calls can set it, through out parameters.
            /// </summary>
            private readonly unsafe void* ptr;

            public unsafe bool IsZero()
            {
                // True for a default-constructed handle and for one where the native call stored a
                // null pointer. Check this before using a handle from Initialize or
                // GetAssociatedInterface.
                return (IntPtr) ptr == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Pack = 1 keeps the struct at exactly 8 bytes with no padding: 1 + 1 + 2 + 2 + 2. That is
        /// the layout of a USB setup packet.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        [DebuggerDisplay("{RequestType} {Request} {Value} {Index} {Length}")]
        public struct WinUsbSetupPacket
        {
            /// <summary>
            /// Takes a byte built from RequestTypes flags, cast from the enum.
            /// </summary>
            public byte RequestType;
            public byte Request;
            public ushort Value;
            public ushort Index;
            /// <summary>
            /// The data stage length announced to the device. It is set independently of the
            /// BufferLength argument of ControlTransfer.
            /// </summary>
            public ushort Length;
        }

        public static readonly Guid TestGuid = new Guid(0xc32b95f6, 0x9553, 0x4e21, 0x87, 0xf6, 0x0c, 0xdd, 0x67, 0xc2, 0x53, 0x9c);
        
        #region Logging Internals
        /// <summary>
        /// Readonly and without an initializer here, so it keeps whatever value the static
        /// initialization gives it. When false, every log method returns at once.
        /// </summary>
        private static readonly bool Tracing;
        private static readonly StreamWriter StreamLog;
        /// <summary>
        /// A single lock object for all log output. It is created inline so it exists before any
        /// log method can run.
        /// </summary>
        private static readonly object LogSync = new object();
        #endregion
    }
}
