/*
 * Collects thirteen string constants, each naming a trace message category with a value equal to
 * its own field name.
 */
namespace Velbebex.Common.Types.Tracer;

/// <summary>
/// The categories available to trace messages.
/// </summary>
public static class TracerCategories {
    /// <summary>
    /// Being const, each value is compiled into the code that uses it, so a changed string takes
    /// effect there only after that code is rebuilt.
    /// </summary>
    public const string ID = "ID";
    public const string UI = "UI";
    public const string Disk = "Disk";
    public const string Device = "Device";
    public const string Printer = "Printer";
    public const string Message = "Message";
    public const string ThirdPartyComponents = "ThirdPartyComponents";
    public const string Exception = "Exception";
    public const string Security = "Security";
    public const string Environment = "Environment";
    public const string PowerManagement = "PowerManagement";
    public const string ApplicationInfo = "ApplicationInfo";
    public const string Interaction = "Interaction";
}
