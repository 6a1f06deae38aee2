namespace OBDAVIA;

/// <summary>
/// Names of the program's own strings in Properties/Resources.resx; <see cref="StringResources.GetString"/> reads them.
/// </summary>
internal static class Strings
{
    public const string SETTINGS = "Settings";
    public const string EXIT_WARNING = "ExitWarning";
    public const string EXIT_WARNING_TITLE = "ExitWarningTitle";
}

/// <summary>
/// Reads the program's own strings in the current UI culture.
/// </summary>
internal static class StringResources
{
    public static string GetString(string name) => Wpf.Properties.Resources.ResourceManager.GetString(name, Wpf.Properties.Resources.Culture)!;
}
