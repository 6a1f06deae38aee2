using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Microsoft.Win32
{
  /// <summary>
  /// The kernel32 file call used to open a WinUSB device path.
  /// </summary>
  internal static class Kernel32
  {
    [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, FileShare shareMode, IntPtr securityAttributes, FileMode creationDisposition, EFileAttributes flagsAndAttributes, IntPtr templateFile);

    /// <summary>
    /// FileShare and FileMode carry the Win32 values already; FileAccess.Read and Write become
    /// GENERIC_READ and GENERIC_WRITE.
    /// </summary>
    internal static SafeFileHandle CreateFile(string fileName, FileAccess access, FileShare shareMode, IntPtr securityAttributes, FileMode creationDisposition, EFileAttributes flagsAndAttributes, IntPtr templateFile)
    {
      uint desiredAccess = ((access & FileAccess.Read) != 0 ? 0x80000000u : 0u) | ((access & FileAccess.Write) != 0 ? 0x40000000u : 0u);
      return Kernel32.CreateFile(fileName, desiredAccess, shareMode, securityAttributes, creationDisposition, flagsAndAttributes, templateFile);
    }
  }

  [Flags]
  internal enum EFileAttributes : uint
  {
    Normal = 0x00000080,
    Overlapped = 0x40000000,
  }
}
