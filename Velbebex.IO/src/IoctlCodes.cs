/// <summary>
/// Holds the control codes the program sends as device I/O requests. Each code is built once, at
/// type initialization, by Create from integers looked up in Blobs. The integer constants in the
/// class sit beside the codes, but Create does not read them.
/// </summary>
internal class IoctlCodes
{
    public const uint DeviceType = 34;

    public const ushort MinFunction = 0;

    public const ushort MaxFunction = 255;

    /// <summary>
    /// Static readonly fields are initialized in declaration order when a static field is first
    /// touched. An exception thrown from Blobs therefore surfaces as a TypeInitializationException
    /// at that first access.
    /// </summary>
    public static readonly Microsoft.Win32.CTL_CODE IoctlInitialize = Create(1, 3);

    public static readonly Microsoft.Win32.CTL_CODE IoctlReset = Create(0, 3);

    public static readonly Microsoft.Win32.CTL_CODE IoctlQuery = Create(3, 3);

    public const uint MethodBuffered = 1;

    public const uint MethodNeither = 2;

    public static readonly Microsoft.Win32.CTL_CODE IoctlEnable = Create(4, 3);

    public static readonly Microsoft.Win32.CTL_CODE IoctlDisable = Create(5, 3);

    public static readonly Microsoft.Win32.CTL_CODE IoctlStart = Create(6, 3);

    public static readonly Microsoft.Win32.CTL_CODE IoctlStop = Create(7, 3);

    public static readonly Microsoft.Win32.CTL_CODE IoctlOpen = Create(8, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlClose = Create(9, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlRead = Create(10, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlWrite = Create(11, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlFlush = Create(11, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlSetConfig = Create(12, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlGetConfig = Create(13, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlGetStatus = Create(14, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlSetStatus = Create(15, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlPower = Create(16, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlSuspend = Create(17, 1);

    public static readonly Microsoft.Win32.CTL_CODE IoctlResume = Create(18, 1);

    /// <summary>
    /// Both arguments are keys handed to Blobs.GetInt, not the function number or transfer method
    /// themselves. Device type and access always come from keys 2 and 1, so every code here shares
    /// them and the codes differ only by function and method.
    /// </summary>
    private static Microsoft.Win32.CTL_CODE Create(int functionKey, int methodKey)
    {
        uint deviceType = (uint)Blobs.GetInt(2);
        uint function = (uint)Blobs.GetInt(functionKey);
        var method = (Microsoft.Win32.CTL_CODE_METHOD)Blobs.GetInt(methodKey);
        var access = (Microsoft.Win32.CTL_CODE_ACCESS)Blobs.GetInt(1);
        return new Microsoft.Win32.CTL_CODE(deviceType, function, method, access);
    }
}
