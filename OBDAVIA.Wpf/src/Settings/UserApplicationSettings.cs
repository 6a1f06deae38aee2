using System.Configuration;
using System.Globalization;
using System.Runtime.CompilerServices;
using OBDAVIA.Wpf.Preferences;
using Quarovel;

namespace OBDAVIA.Wpf.Settings;

/// <summary>
/// The user's settings over <see cref="Properties.Settings"/>, each change announced before and after it is saved. Demo mode
/// is the application's appSettings key "DemoMode", the one the plug-ins read.
/// </summary>
internal sealed class UserApplicationSettings : IUserApplicationSettings
{
    private readonly Properties.Settings settings = Properties.Settings.Instance;

    public event EventHandler<UserSettingChangingEventArgs>? UserSettingChanging;
    public event EventHandler<UserSettingChangedEventArgs>? UserSettingChanged;

    public bool SafeMode
    {
        get => settings.SafeMode;
        set => Set(value, v => settings.SafeMode = v);
    }

    public bool DemoMode
    {
        get => bool.TryParse(ConfigurationManager.AppSettings["DemoMode"], out bool demo) && demo;
        set => Set(value, SaveDemoMode);
    }

    public MeasurementUnitsOption MeasurementUnitsSelection
    {
        get => settings.MeasurementUnits;
        set => Set(value, v => settings.MeasurementUnits = v);
    }

    public Guid StartupPlugin
    {
        get => settings.StartupPlugin;
        set => Set(value, v => settings.StartupPlugin = v);
    }

    public ApplicationTheme Theme
    {
        get => settings.Skin;
        set => Set(value, v => settings.Skin = v);
    }

    public SidePanelPosition SidePanelPosition
    {
        get => settings.SidePanelPosition;
        set => Set(value, v => settings.SidePanelPosition = v);
    }

    public CultureInfo ApplicationCulture
    {
        get => settings.ApplicationCulture;
        set => Set(value, v => settings.ApplicationCulture = v);
    }

    private void Set<T>(T value, Action<T> store, [CallerMemberName] string settingName = "")
    {
        var changing = new UserSettingChangingEventArgs(settingName, value);
        UserSettingChanging?.Invoke(this, changing);
        if (changing.Cancel)
        {
            return;
        }

        store(value);
        settings.Save();
        UserSettingChanged?.Invoke(this, new UserSettingChangedEventArgs(settingName));
    }

    /// <summary>
    /// Writes the key into the application's configuration file and reloads the section, so the next read sees it.
    /// </summary>
    private static void SaveDemoMode(bool value)
    {
        var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        config.AppSettings.Settings.Remove("DemoMode");
        config.AppSettings.Settings.Add("DemoMode", value.ToString());
        config.Save(ConfigurationSaveMode.Modified);
        ConfigurationManager.RefreshSection("appSettings");
    }
}
