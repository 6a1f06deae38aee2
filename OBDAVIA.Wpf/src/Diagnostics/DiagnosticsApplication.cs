namespace Diagnostics;

/// <summary>
/// Application-wide diagnostic modes.
/// </summary>
public static class DiagnosticsApplication
{
    /// <summary>
    /// Whether the application runs in the internal (CEM) mode that the main window labels.
    /// </summary>
    public static bool CemMode { get; set; }
}
