namespace OBDAVIA.Wpf.Settings;

/// <summary>
/// The most recently used plug-in, kept as the start-up plug-in of the user settings.
/// </summary>
internal static class AppSettings
{
    public static Guid GetMostRecentlyUsedPlugin(IUserApplicationSettings settings) => settings.StartupPlugin;

    public static void SaveMostRecentlyUsedPlugin(IUserApplicationSettings settings, Guid pluginId) => settings.StartupPlugin = pluginId;
}
