using System.ComponentModel;

namespace OBDAVIA.Wpf;

/// <summary>
/// Raised before a user setting changes; setting <see cref="CancelEventArgs.Cancel"/> keeps the old value.
/// </summary>
public class UserSettingChangingEventArgs(string settingName, object? newValue) : CancelEventArgs
{
    public string SettingName { get; } = settingName;

    public object? NewValue { get; } = newValue;
}

/// <summary>
/// Raised after a user setting has changed and been saved.
/// </summary>
public class UserSettingChangedEventArgs(string settingName) : EventArgs
{
    public string SettingName { get; } = settingName;
}

/// <summary>
/// Asks the host to open the plug-in with the given id.
/// </summary>
public class LoadPluginRequestedEventArgs(Guid pluginId) : EventArgs
{
    public Guid PluginId { get; } = pluginId;
}

/// <summary>
/// Asks the window to show the view of the given type.
/// </summary>
public class NavigationRequestedEventArgs(Type destinationType) : EventArgs
{
    public Type DestinationType { get; } = destinationType;
}
