/*
 * Traces calls into the Windows SetupAPI device-enumeration functions. Each public wrapper writes
 * its arguments to a shared log writer, calls the private or public extern whose name adds a
 * leading underscore, writes the result, and on an exception writes it and rethrows. The usual
 * SetupAPI order is to get an HDEVINFO set from SetupDiGetClassDevs, then walk its interfaces with
 * SetupDiEnumDeviceInterfaces using a rising MemberIndex, then query
 * SetupDiGetDeviceInterfaceDetail and SetupDiGetDeviceRegistryProperty per entry. Defining TRACE
 * here keeps the [Conditional("TRACE")] logging calls in this file compiled in. Debug_Flag then
 * gates them at run time, and Debug_Lock serializes them.
 */
#define TRACE

using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.Win32
{
  public static class SetupApi
  {
    private const string CDevLib = "setupapi.dll";
    /// <summary>
    /// Every logging method returns at once unless this is set, so tracing costs one field read
    /// when off.
    /// </summary>
    private static readonly bool Debug_Flag;
    private static readonly StreamWriter Debug_Writer;
    /// <summary>
    /// Held around each write and its Flush so that lines from concurrent callers do not interleave
    /// in the log.
    /// </summary>
    private static readonly object Debug_Lock = new object();

    /// <summary>
    /// SetLastError = true lets callers read the native error code through
    /// Marshal.GetLastWin32Error after a false or invalid result. CharSet.Auto picks the wide entry
    /// points on current Windows.
    /// </summary>
    [DllImport(CDevLib, EntryPoint = "SetupDiGetClassDevs", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern SetupApi.HDEVINFO _SetupDiGetClassDevs(ref Guid ClassGuid, string Enumerator, IntPtr hwndParent, SetupApi.DIGCF Flags);

    [DllImport(CDevLib, EntryPoint = "SetupDiEnumDeviceInterfaces", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool _SetupDiEnumDeviceInterfaces(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVINFO_DATA DeviceInfoData, ref Guid InterfaceClassGuid, uint MemberIndex, ref SetupApi.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

    /// <summary>
    /// Passing IntPtr.Zero through this overload asks SetupAPI to enumerate interfaces across all
    /// devices in the set rather than one device.
    /// </summary>
    [DllImport(CDevLib, EntryPoint = "SetupDiEnumDeviceInterfaces", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool _SetupDiEnumDeviceInterfaces(SetupApi.HDEVINFO DeviceInfoSet, IntPtr DeviceInfoData, ref Guid InterfaceClassGuid, uint MemberIndex, ref SetupApi.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData);

    /// <summary>
    /// This overload takes a raw buffer and an out size, which suits the size-query call that
    /// passes IntPtr.Zero and 0. That call fails with ERROR_INSUFFICIENT_BUFFER and reports
    /// RequiredSize.
    /// </summary>
    [DllImport(CDevLib, EntryPoint = "SetupDiGetDeviceInterfaceDetail", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool _SetupDiGetDeviceInterfaceDetail(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, IntPtr DeviceInterfaceDetailData, uint DeviceInterfaceDetailDataSize, out uint RequiredSize, IntPtr DeviceInfoData);

    [DllImport(CDevLib, EntryPoint = "SetupDiGetDeviceInterfaceDetail", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool _SetupDiGetDeviceInterfaceDetail(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, ref SetupApi.SP_DEVICE_INTERFACE_DETAIL_DATA DeviceInterfaceDetailData, uint DeviceInterfaceDetailDataSize, IntPtr RequiredSize, ref SetupApi.SP_DEVINFO_DATA DeviceInfoData);

    [DllImport(CDevLib, EntryPoint = "SetupDiGetDeviceRegistryProperty", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool _SetupDiGetDeviceRegistryProperty(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVINFO_DATA DeviceInfoData, SetupApi.SPDRP Property, out uint PropertyRegDataType, byte[] PropertyBuffer, uint PropertyBufferSize, out uint RequiredSize);

    /// <summary>
    /// IntPtr.Zero may be passed for PropertyRegDataType or RequiredSize when the caller does not
    /// need them.
    /// </summary>
    [DllImport(CDevLib, EntryPoint = "SetupDiGetDeviceRegistryProperty", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool _SetupDiGetDeviceRegistryProperty(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVINFO_DATA DeviceInfoData, SetupApi.SPDRP Property, IntPtr PropertyRegDataType, byte[] PropertyBuffer, uint PropertyBufferSize, IntPtr RequiredSize);

    /// <summary>
    /// Returns the set handle unchanged. A failed call shows up as HDEVINFO.IsInvalid rather than
    /// as an exception.
    /// </summary>
    public static SetupApi.HDEVINFO SetupDiGetClassDevs(ref Guid ClassGuid, string Enumerator, IntPtr hwndParent, SetupApi.DIGCF Flags)
    {
      // Logging happens on both sides of the native call, and the bare throw rethrows with the
      // original stack. Failures such as a missing DLL or entry point are therefore recorded and
      // still reach the caller.
      try
      {
        SetupApi.Debug(Strings.GetText(13065), ClassGuid, Enumerator, hwndParent, Flags);
        SetupApi.HDEVINFO result = SetupApi._SetupDiGetClassDevs(ref ClassGuid, Enumerator, hwndParent, Flags);
        SetupApi.Debug(result);
        return result;
      }
      catch (Exception ex)
      {
        SetupApi.Debug(ex);
        throw;
      }
    }

    /// <summary>
    /// Callers set DeviceInterfaceData.cbSize before the call and increase MemberIndex from 0 until
    /// the call returns false.
    /// </summary>
    public static bool SetupDiEnumDeviceInterfaces(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVINFO_DATA DeviceInfoData, ref Guid InterfaceClassGuid, uint MemberIndex, ref SetupApi.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData)
    {
      try
      {
        SetupApi.Debug(Strings.GetText(13077), DeviceInfoSet, DeviceInfoData, InterfaceClassGuid, MemberIndex, DeviceInterfaceData);
        bool result = SetupApi._SetupDiEnumDeviceInterfaces(DeviceInfoSet, ref DeviceInfoData, ref InterfaceClassGuid, MemberIndex, ref DeviceInterfaceData);
        SetupApi.Debug(result);
        return result;
      }
      catch (Exception ex)
      {
        SetupApi.Debug(ex);
        throw;
      }
    }

    public static bool SetupDiEnumDeviceInterfaces(SetupApi.HDEVINFO DeviceInfoSet, IntPtr DeviceInfoData, ref Guid InterfaceClassGuid, uint MemberIndex, ref SetupApi.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData)
    {
      try
      {
        SetupApi.Debug(Strings.GetText(13113), DeviceInfoSet, DeviceInfoData, InterfaceClassGuid, MemberIndex, DeviceInterfaceData);
        bool result = SetupApi._SetupDiEnumDeviceInterfaces(DeviceInfoSet, DeviceInfoData, ref InterfaceClassGuid, MemberIndex, ref DeviceInterfaceData);
        SetupApi.Debug(result);
        return result;
      }
      catch (Exception ex)
      {
        SetupApi.Debug(ex);
        throw;
      }
    }

    /// <summary>
    /// RequiredSize is an out parameter that is unassigned before the call, so a text value is
    /// logged in its slot instead.
    /// </summary>
    public static bool SetupDiGetDeviceInterfaceDetail(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, IntPtr DeviceInterfaceDetailData, uint DeviceInterfaceDetailDataSize, out uint RequiredSize, IntPtr DeviceInfoData)
    {
      try
      {
        SetupApi.Debug(Strings.GetText(13275), DeviceInfoSet, DeviceInterfaceData, DeviceInterfaceDetailData, DeviceInterfaceDetailDataSize, Strings.GetText(13307), DeviceInfoData);
        bool result = SetupApi._SetupDiGetDeviceInterfaceDetail(DeviceInfoSet, ref DeviceInterfaceData, DeviceInterfaceDetailData, DeviceInterfaceDetailDataSize, out RequiredSize, DeviceInfoData);
        SetupApi.Debug(result);
        return result;
      }
      catch (Exception ex)
      {
        SetupApi.Debug(ex);
        throw;
      }
    }

    public static bool SetupDiGetDeviceInterfaceDetail(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVICE_INTERFACE_DATA DeviceInterfaceData, ref SetupApi.SP_DEVICE_INTERFACE_DETAIL_DATA DeviceInterfaceDetailData, uint DeviceInterfaceDetailDataSize, IntPtr RequiredSize, ref SetupApi.SP_DEVINFO_DATA DeviceInfoData)
    {
      try
      {
        // A text value is logged in the RequiredSize slot rather than the pointer itself.
        SetupApi.Debug(Strings.GetText(13192), DeviceInfoSet, DeviceInterfaceData, DeviceInterfaceDetailData, DeviceInterfaceDetailDataSize, Strings.GetText(13222), DeviceInfoData);
        bool result = SetupApi._SetupDiGetDeviceInterfaceDetail(DeviceInfoSet, ref DeviceInterfaceData, ref DeviceInterfaceDetailData, DeviceInterfaceDetailDataSize, RequiredSize, ref DeviceInfoData);
        SetupApi.Debug(result);
        return result;
      }
      catch (Exception ex)
      {
        SetupApi.Debug(ex);
        throw;
      }
    }

    /// <summary>
    /// A null PropertyBuffer with size 0 is the usual first call to learn RequiredSize before
    /// allocating the real buffer.
    /// </summary>
    public static bool SetupDiGetDeviceRegistryProperty(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVINFO_DATA DeviceInfoData, SetupApi.SPDRP Property, out uint PropertyRegDataType, byte[] PropertyBuffer, uint PropertyBufferSize, out uint RequiredSize)
    {
      try
      {
        // PropertyRegDataType and RequiredSize are out parameters, so text values stand in their
        // argument slots in the log line.
        SetupApi.Debug(Strings.GetText(13239), DeviceInfoSet, DeviceInfoData, Property, Strings.GetText(12884), PropertyBuffer, PropertyBufferSize, Strings.GetText(12922));
        bool result = SetupApi._SetupDiGetDeviceRegistryProperty(DeviceInfoSet, ref DeviceInfoData, Property, out PropertyRegDataType, PropertyBuffer, PropertyBufferSize, out RequiredSize);
        SetupApi.Debug(result);
        return result;
      }
      catch (Exception ex)
      {
        SetupApi.Debug(ex);
        throw;
      }
    }

    public static bool SetupDiGetDeviceRegistryProperty(SetupApi.HDEVINFO DeviceInfoSet, ref SetupApi.SP_DEVINFO_DATA DeviceInfoData, SetupApi.SPDRP Property, IntPtr PropertyRegDataType, byte[] PropertyBuffer, uint PropertyBufferSize, IntPtr RequiredSize)
    {
      try
      {
        SetupApi.Debug(Strings.GetText(12811), DeviceInfoSet, DeviceInfoData, Property, PropertyRegDataType, PropertyBuffer, PropertyBufferSize, RequiredSize);
        bool result = SetupApi._SetupDiGetDeviceRegistryProperty(DeviceInfoSet, ref DeviceInfoData, Property, PropertyRegDataType, PropertyBuffer, PropertyBufferSize, RequiredSize);
        SetupApi.Debug(result);
        return result;
      }
      catch (Exception ex)
      {
        SetupApi.Debug(ex);
        throw;
      }
    }

    /// <summary>
    /// Builds one line as text, "; len=", the first argument, then each further argument after a
    /// comma, and ends it with "\n". For example, text "T" with arguments 1, 2 and 3 gives "T;
    /// len=1,2,3".
    /// </summary>
    [Conditional("TRACE")]
    private static unsafe void Debug(string text, params object[] objects)
    {
      if (!SetupApi.Debug_Flag)
        return;
      try
      {
        lock (SetupApi.Debug_Lock)
        {
          string line = text + "; len=";
          // The first argument's ToString sits outside the inner try. A null first argument
          // therefore throws to the outer catch and the whole line is dropped.
          if (objects.Length != 0)
            line += objects[0].ToString();
          for (int index = 1; index < objects.Length; ++index)
          {
            string argumentText;
            // A failing ToString on a later argument is replaced by "[Exp:" plus the exception
            // type name, so one bad argument does not lose the rest of the line.
            try
            {
              argumentText = objects[index].ToString();
            }
            catch (Exception ex)
            {
              argumentText = "[Exp:" + (ex.GetType() == null ? null : ex.GetType().ToString()) + "]";
            }
            line = line + "," + argumentText;
          }
          // The "\n" is appended explicitly rather than through WriteLine, so the line ending does
          // not follow Environment.NewLine.
          SetupApi.Debug_Writer.Write(line + "\n");
          SetupApi.Debug_Writer.Flush();
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Writes the text with no line ending, so a later write continues on the same line.
    /// </summary>
    [Conditional("TRACE")]
    private static void Debug(string text)
    {
      if (!SetupApi.Debug_Flag)
        return;
      try
      {
        lock (SetupApi.Debug_Lock)
        {
          SetupApi.Debug_Writer.Write(text);
          SetupApi.Debug_Writer.Flush();
        }
      }
      catch (Exception)
      {
      }
    }

    [Conditional("TRACE")]
    private static void DebugLine(string text)
    {
      if (!SetupApi.Debug_Flag)
        return;
      try
      {
        lock (SetupApi.Debug_Lock)
        {
          SetupApi.Debug_Writer.WriteLine(text);
          SetupApi.Debug_Writer.Flush();
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Formats like the params overload of Debug but builds the line before taking the lock,
    /// holding it only for the write. The "!!!!" suffix sets these lines apart in the log.
    /// </summary>
    [Conditional("TRACE")]
    private static void DebugLine(string text, params object[] objects)
    {
      if (!SetupApi.Debug_Flag)
        return;
      try
      {
        string line = text + "; len=";
        if (objects.Length != 0)
          line += objects[0].ToString();
        for (int index = 1; index < objects.Length; ++index)
        {
          string argumentText;
          try
          {
            argumentText = objects[index].ToString();
          }
          catch (Exception ex)
          {
            argumentText = "[Exp:" + (ex.GetType() == null ? null : ex.GetType().ToString()) + "]";
          }
          line = line + "," + argumentText;
        }
        string markedLine = line + "!!!!";
        lock (SetupApi.Debug_Lock)
        {
          SetupApi.Debug_Writer.WriteLine(markedLine);
          SetupApi.Debug_Writer.Flush();
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// The "@@@@@" prefix marks a line as a marker.
    /// </summary>
    [Conditional("TRACE")]
    private static void DebugMark(string text)
    {
      if (!SetupApi.Debug_Flag)
        return;
      try
      {
        lock (SetupApi.Debug_Lock)
        {
          SetupApi.Debug_Writer.WriteLine("@@@@@" + text);
          SetupApi.Debug_Writer.Flush();
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Picked for the boxed bool or HDEVINFO results in the wrappers, since they are not strings.
    /// The "[[[" prefix marks a return value. A null result throws inside the try and is dropped.
    /// </summary>
    [Conditional("TRACE")]
    private static void Debug(object result)
    {
      if (!SetupApi.Debug_Flag)
        return;
      try
      {
        lock (SetupApi.Debug_Lock)
        {
          SetupApi.Debug_Writer.WriteLine("[[[" + result.ToString());
          SetupApi.Debug_Writer.Flush();
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// The "&lt;&lt;&lt;" prefix marks an exception. Exception.ToString includes the type, message
    /// and stack trace.
    /// </summary>
    [Conditional("TRACE")]
    private static void Debug(Exception exception)
    {
      if (!SetupApi.Debug_Flag)
        return;
      try
      {
        lock (SetupApi.Debug_Lock)
        {
          SetupApi.Debug_Writer.WriteLine("<<<" + exception.ToString());
          SetupApi.Debug_Writer.Flush();
        }
      }
      catch (Exception)
      {
      }
    }

    private static unsafe string HandleToString(void* handle) => "hDevInfo=0x" + ((int) handle).ToString("X16", CultureInfo.InvariantCulture);

    /// <summary>
    /// A single pointer field with sequential layout, so it has the same size as the native
    /// HDEVINFO. It can be returned and passed by value directly in the DllImports.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HDEVINFO
    {
      private const int INVALID_HANDLE_VALUE = -1;
      private unsafe void* _hHandle;

      /// <summary>
      /// SetupDiGetClassDevs signals failure with INVALID_HANDLE_VALUE. The pointer is compared as
      /// an int against -1.
      /// </summary>
      public unsafe bool IsInvalid => (int) this._hHandle == INVALID_HANDLE_VALUE;
    }

    /// <summary>
    /// Flags combine bitwise. For example, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE = 2 | 16 = 18
    /// lists interfaces only on devices currently present.
    /// </summary>
    [Flags]
    public enum DIGCF : uint
    {
      DIGCF_DEFAULT = 1,
      DIGCF_PRESENT = 2,
      DIGCF_ALLCLASSES = 4,
      DIGCF_PROFILE = 8,
      DIGCF_DEVICEINTERFACE = 16, // 0x00000010
    }

    /// <summary>
    /// Selects which registry property SetupDiGetDeviceRegistryProperty returns. The values must
    /// match the native SPDRP codes exactly, since they pass through as a uint.
    /// </summary>
    public enum SPDRP : uint
    {
      SPDRP_DEVICEDESC = 0,
      SPDRP_HARDWAREID = 1,
      SPDRP_COMPATIBLEIDS = 2,
      SPDRP_UNUSED0 = 3,
      SPDRP_SERVICE = 4,
      SPDRP_UNUSED1 = 5,
      SPDRP_UNUSED2 = 6,
      SPDRP_CLASS = 7,
      SPDRP_CLASSGUID = 8,
      SPDRP_DRIVER = 9,
      SPDRP_CONFIGFLAGS = 10, // 0x0000000A
      SPDRP_MFG = 11, // 0x0000000B
      SPDRP_FRIENDLYNAME = 12, // 0x0000000C
      SPDRP_LOCATION_INFORMATION = 13, // 0x0000000D
      SPDRP_PHYSICAL_DEVICE_OBJECT_NAME = 14, // 0x0000000E
      SPDRP_CAPABILITIES = 15, // 0x0000000F
      SPDRP_UI_NUMBER = 16, // 0x00000010
      SPDRP_UPPERFILTERS = 17, // 0x00000011
      SPDRP_LOWERFILTERS = 18, // 0x00000012
      SPDRP_BUSTYPEGUID = 19, // 0x00000013
      SPDRP_LEGACYBUSTYPE = 20, // 0x00000014
      SPDRP_BUSNUMBER = 21, // 0x00000015
      SPDRP_ENUMERATOR_NAME = 22, // 0x00000016
      SPDRP_SECURITY = 23, // 0x00000017
      SPDRP_SECURITY_SDS = 24, // 0x00000018
      SPDRP_DEVTYPE = 25, // 0x00000019
      SPDRP_EXCLUSIVE = 26, // 0x0000001A
      SPDRP_CHARACTERISTICS = 27, // 0x0000001B
      SPDRP_ADDRESS = 28, // 0x0000001C
      SPDRP_UI_NUMBER_DESC_FORMAT = 29, // 0x0000001D
      SPDRP_DEVICE_POWER_DATA = 30, // 0x0000001E
      SPDRP_REMOVAL_POLICY = 31, // 0x0000001F
      SPDRP_REMOVAL_POLICY_HW_DEFAULT = 32, // 0x00000020
      SPDRP_REMOVAL_POLICY_OVERRIDE = 33, // 0x00000021
      SPDRP_INSTALL_STATE = 34, // 0x00000022
      SPDRP_LOCATION_PATHS = 35, // 0x00000023
    }

    /// <summary>
    /// Reported in SP_DEVICE_INTERFACE_DATA.Flags and combined bitwise.
    /// </summary>
    [Flags]
    public enum SPINT : uint
    {
      SPINT_ACTIVE = 1,
      SPINT_DEFAULT = 2,
      SPINT_REMOVED = 4,
    }

    /// <summary>
    /// cbSize must equal Marshal.SizeOf of this struct before the call. That is 4 + 16 + 4 +
    /// pointer: 28 in a 32-bit process, and 32 in a 64-bit one after padding the pointer to an
    /// 8-byte offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVICE_INTERFACE_DATA
    {
      public uint cbSize;
      public Guid InterfaceClassGuid;
      public SetupApi.SPINT Flags;
      private IntPtr Reserved;
    }

    /// <summary>
    /// Same layout arithmetic as SP_DEVICE_INTERFACE_DATA: cbSize is 28 in a 32-bit process and 32
    /// in a 64-bit one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SP_DEVINFO_DATA
    {
      public uint cbSize;
      public Guid ClassGuid;
      public uint DevInst;
      public IntPtr Reserved;
    }

    /// <summary>
    /// Mirrors the native variable-length detail struct. A 4-byte size field is followed directly
    /// by a fixed 2048-byte area where SetupAPI writes the device path.
    /// </summary>
    public struct SP_DEVICE_INTERFACE_DETAIL_DATA
    {
      private readonly uint _CbSize;
      /// <summary>
      /// 2048 bytes holds at most 1023 UTF-16 characters plus the terminating null.
      /// </summary>
      private SetupApi.SP_DEVICE_INTERFACE_DETAIL_DATA.PathCharBuffer _PathBuffer;

      /// <summary>
      /// cbSize is the size of the fixed part: 8 in a 64-bit process, and 6 (Unicode) or 5 (ANSI)
      /// in a 32-bit one.
      /// </summary>
      public SP_DEVICE_INTERFACE_DETAIL_DATA(bool unicode)
      {
        this._CbSize = IntPtr.Size == 8 ? 8u : (unicode ? 6u : 5u);
        this._PathBuffer = default (SetupApi.SP_DEVICE_INTERFACE_DETAIL_DATA.PathCharBuffer);
      }

      public uint CbSize => this._CbSize;

      public unsafe string DevicePath
      {
        get
        {
          // The field is pinned so its address stays stable while the UTF-16 text is read up to
          // the first null character.
          fixed (void* fixedElementField = &this._PathBuffer.FixedElementField)
            return Marshal.PtrToStringUni(new IntPtr(fixedElementField));
        }
      }

      /// <summary>
      /// Size = 2048 with a single byte field reserves the whole block inline. UnsafeValueType
      /// marks it as a fixed-size buffer.
      /// </summary>
      [StructLayout(LayoutKind.Sequential, Size = 2048)]
      [UnsafeValueType]
      public struct PathCharBuffer
      {
        public byte FixedElementField;
      }
    }
  }
}
