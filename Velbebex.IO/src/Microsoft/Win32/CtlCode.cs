namespace Microsoft.Win32
{
  /// <summary>
  /// A device I/O control code, packed as the Windows CTL_CODE macro does: device type in bits
  /// 16-31, access in bits 14-15, function in bits 2-13 and method in bits 0-1.
  /// </summary>
  public struct CTL_CODE
  {
    public readonly uint Value;

    public CTL_CODE(uint deviceType, uint function, CTL_CODE_METHOD method, CTL_CODE_ACCESS access)
    {
      this.Value = deviceType << 16 | (uint) access << 14 | function << 2 | (uint) method;
    }
  }

  public enum CTL_CODE_METHOD : uint
  {
    METHOD_BUFFERED = 0,
    METHOD_IN_DIRECT = 1,
    METHOD_OUT_DIRECT = 2,
    METHOD_NEITHER = 3,
  }

  public enum CTL_CODE_ACCESS : uint
  {
    FILE_ANY_ACCESS = 0,
    FILE_READ_ACCESS = 1,
    FILE_WRITE_ACCESS = 2,
  }
}
