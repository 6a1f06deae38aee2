/*
 * Starts the WPF application. The constructor chooses a culture and applies it to the thread and
 * to WPF's language metadata, then builds a generic host that registers settings, the plug-in
 * manager, views and view models as singletons. OnStartup starts the host, locates plug-ins,
 * applies the theme and startup values, subscribes to settings events and shows PluginHostView. A
 * culture change needs two handlers in turn: the changing handler records the user's close
 * confirmation in _restartConfirmed, and the changed handler reads it to restart the process.
 * OnExit stops the host and then shuts logging down.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Quarovel;
using Quarovel.Wpf;
using OBDAVIA.Wpf.View;
using OBDAVIA.Wpf.Preferences;
using OBDAVIA.Wpf.Settings;
using OBDAVIA.Wpf.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using Quarovel.Wpf.Plugins;
using Quarovel.Plugins.Generic;
using NLog;
using System.Linq;

#nullable enable

namespace OBDAVIA.Wpf;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    #region Private Fields

    private readonly Logger? _logger;
    private readonly CultureInfo? _culture;
    private readonly IEnumerable<CultureInfo> _cultures;
    /// <summary>
    /// Written by OnUserSettingChanging and read by OnUserSettingChanged. It stays false until the
    /// user confirms, so a culture change without confirmation does not restart the application.
    /// </summary>
    private bool _restartConfirmed;
    
    #endregion

    #region Constructor

    public App()
    {
        CultureInfo? culture;
        string? format;

        // Every culture with a non-empty name, plus the assembly's neutral resources culture.
        // Union drops duplicates. Indexing [0] requires the assembly to declare
        // NeutralResourcesLanguageAttribute.
        _cultures = CultureInfo.GetCultures(CultureTypes.AllCultures)
            .Where(m => !m.Name.Equals(string.Empty))
            .Union(new[]
            {
                new CultureInfo(((NeutralResourcesLanguageAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(NeutralResourcesLanguageAttribute), false)[0]).CultureName)
            });

        _logger = LogManager.GetCurrentClassLogger();
        culture = OBDAVIA.Wpf.Properties.Settings.Instance.ApplicationCulture;
        // Order of choice: the saved culture if it is not invariant and is in the list, else the
        // current culture if listed, else the first culture in the list. For example, a saved
        // invariant culture with a listed current culture of fr-FR selects fr-FR.
        if (culture != CultureInfo.InvariantCulture &&
            _cultures.Contains(culture))
        {
            format = "Using user selected culture: {0}.";
        }
        else
        {
            if (_cultures.Contains(CultureInfo.CurrentCulture))
            {
                culture = CultureInfo.CurrentCulture;
                format = "Using default culture: {0}.";
            }
            else
            {
                culture = _cultures.First();
                format = "Using first available culture: {0}.";
            }
        }
        // The message is formatted with the invariant culture so the log text does not depend on
        // the culture being chosen.
        var logEvent = new LogEventInfo(NLog.LogLevel.Info, null, string.Format(CultureInfo.InvariantCulture, format, culture));
        logEvent.Properties["category"] = "ApplicationInfo";
        _logger.Log(logEvent);
        Thread.CurrentThread.CurrentCulture = culture;
        Thread.CurrentThread.CurrentUICulture = culture;
        _culture = culture;
        // This reads CurrentCulture, so it must follow the assignment above. It sets the default
        // Language of framework elements and Run text, which WPF uses for culture-aware
        // formatting.
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        FrameworkContentElement.LanguageProperty.OverrideMetadata(typeof(Run),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        // The host is built here but is only started in OnStartup. AppHost is static so that other
        // code can resolve services from it.
        AppHost = Host.CreateDefaultBuilder()
            .ConfigureServices(ConfigureAppServices)
            .Build();
    }

    #endregion

    public static IHost? AppHost
    {
        get; private set;
    }

    private void ConfigureAppServices(IServiceCollection services)
    {
        services.AddSingleton<IUserApplicationSettings, UserApplicationSettings>();
        // A single prebuilt instance that shares the application's logger. OnStartup casts it back
        // to the concrete PluginManager type.
        services.AddSingleton<IPluginManager<IQuarovelWpfPluginDescriptor>>(new PluginManager<IQuarovelWpfPluginDescriptor> { Logger = _logger });
        // HomeView is the singleton that serves IPluginSelector.
        services.AddSingleton<IPluginSelector, HomeView>();
        services.AddSingleton<PluginHostView>();
        services.AddSingleton<MainViewModel>();
        services.AddSingleton<SettingsView>();
        services.AddSingleton<LanguageSettingsView>();
        services.AddSingleton<LanguageSettingsViewModel>();
        services.AddSingleton<PreferencesView>();
        services.AddSingleton<PreferencesViewModel>();
        services.AddSingleton<StartupSettingsView>();
        services.AddSingleton<PluginSelectionViewModel>();
        // The culture list built in the constructor is registered as IEnumerable<CultureInfo>.
        services.AddSingleton(_cultures);
    }

    /// <summary>
    /// The units handed to the plug-ins: the user's choice, or for System the units of the current region.
    /// </summary>
    private static MeasurementUnits ResolveMeasurementUnits(MeasurementUnitsOption option) => option switch
    {
        MeasurementUnitsOption.Metric => MeasurementUnits.Metric,
        MeasurementUnitsOption.Imperial => MeasurementUnits.Imperial,
        _ => RegionInfo.CurrentRegion.IsMetric ? MeasurementUnits.Metric : MeasurementUnits.Imperial,
    };

    #region Event Handlers

    private void OnUserSettingChanging(object? sender, UserSettingChangingEventArgs e)
    {
        if (e.SettingName == "ApplicationCulture")
        {
            // A dialog appears only when the new culture's IETF tag differs from the culture in
            // use. For example, choosing en-US while running en-US asks nothing.
            if (e.NewValue is not null &&
                _culture?.IetfLanguageTag != ((CultureInfo)e.NewValue).IetfLanguageTag)
            {
                // This assumes the main window is PluginHostView. A null answer cancels the
                // setting change, while true or false is recorded for the changed handler.
                bool? confirmed = ((PluginHostView)MainWindow).ConfirmClose();
                if (confirmed.HasValue)
                {
                    _restartConfirmed = confirmed.Value;
                }
                else
                    e.Cancel = true;
            }
        }
    }

    private void OnUserSettingChanged(object? sender, UserSettingChangedEventArgs e)
    {
        // New values are read from the settings service, not from the event arguments.
        IUserApplicationSettings settings = AppHost!.Services.GetRequiredService<IUserApplicationSettings>();
        // The theme's integer value becomes the Transform of the one merged dictionary with the
        // identifier "Skin". Single throws if there is none or more than one.
        if (e.SettingName == "Theme")
        {
            ((ChangeableResourceDictionary)Resources.MergedDictionaries.Single(m => (m is ChangeableResourceDictionary res && res.Identifier == "Skin"))).Transform
                = (int)settings.Theme;
            // The plug-ins' views restyle themselves on this message.
            WeakReferenceMessenger.Default.Send(new SettingChangedMessage(settings.Theme, e.SettingName));
        }
        else if (e.SettingName == "ApplicationCulture")
        {
            _logger?.Info(CultureInfo.InvariantCulture, "Changed user selected culture: {0}.", settings.ApplicationCulture);
            // The window closes and the application restarts in the new culture only when the user
            // agreed to close while the culture setting was changing.
            if (_restartConfirmed &&
                Current.MainWindow is not null)
            {
                Current.MainWindow.Close();
                // A new instance of the same executable is started before this one shuts down.
                Process.Start(Environment.ProcessPath!);
                Current.Shutdown();
            }

        }
        else if (e.SettingName == "MeasurementUnitsSelection")
        {
            // The units are resolved again so that the System option follows the current region.
            Current.Properties["MeasurementUnits"] = ResolveMeasurementUnits(settings.MeasurementUnitsSelection);
        }
    }

    /// <summary>
    /// The handler is attached in OnStartup, so exceptions raised before then are not logged here.
    /// </summary>
    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        _logger?.Fatal(CultureInfo.InvariantCulture, e.ExceptionObject);
    }

    #endregion

    #region Override Methods

    /// <summary>
    /// async void: exceptions after the await are not returned to any caller; the await
    /// continues on the UI thread.
    /// </summary>
    protected override async void OnStartup(StartupEventArgs e)
    {
        await AppHost!.StartAsync();
        var userSettings = AppHost!.Services.GetRequiredService<IUserApplicationSettings>();
        var pluginManager = AppHost!.Services.GetRequiredService<IPluginManager<IQuarovelWpfPluginDescriptor>>();

        // The comparer makes descriptors with the same PluginTypeId count as equal.
        pluginManager.Locate(new PluginDescriptorComparer());

        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        ((ChangeableResourceDictionary)Resources.MergedDictionaries.Single(m => (m is ChangeableResourceDictionary res && res.Identifier == "Skin"))).Transform = (int)userSettings.Theme;
        // These flags are stored once at startup. OnUserSettingChanged does not update them.
        Current.Properties["SafeModeStartUp"] = userSettings.SafeMode;
        Current.Properties["DemoModeStartUp"] = userSettings.DemoMode;
        Current.Properties["MeasurementUnits"] = ResolveMeasurementUnits(userSettings.MeasurementUnitsSelection);

        // The handlers are subscribed after the initial values are applied, so applying those
        // values raises nothing.
        userSettings.UserSettingChanging += new EventHandler<UserSettingChangingEventArgs>(OnUserSettingChanging);
        userSettings.UserSettingChanged += new EventHandler<UserSettingChangedEventArgs>(OnUserSettingChanged);

        (pluginManager as PluginManager<IQuarovelWpfPluginDescriptor>)!.PluginMetaData
            = PluginManager<IQuarovelWpfPluginDescriptor>.CreatePluginMetaData();

        // Resolving PluginHostView creates the singleton window. As the first window shown, WPF
        // makes it MainWindow, which OnUserSettingChanging casts.
        AppHost.Services.GetRequiredService<PluginHostView>().Show();
        base.OnStartup(e);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // The call blocks until the host stops, so anything logged while stopping is written
        // before logging shuts down.
        AppHost!.StopAsync().GetAwaiter().GetResult();
        _logger?.Trace("Trace Closing");
        // Buffered log events are flushed before the shutdown.
        LogManager.Flush();
        LogManager.Shutdown();
        base.OnExit(e);
    }

    #endregion
}
