/*
 * Builds the start-up plugin picker. The list holds an empty placeholder followed by each plugin
 * the manager reports, and the entry whose Id matches the stored StartupPlugin becomes the
 * selection. Changing the selection writes its Id back to the settings, and the two mode flags
 * read and write the settings object directly.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Quarovel.Plugins.Generic;
using Quarovel.Wpf.Plugins;
using OBDAVIA.Wpf;
using OBDAVIA.Wpf.Settings;
using NLog;
using OBDAVIA.Wpf.Properties;


[ObservableObject]
internal partial class PluginSelectionViewModel
{
    private readonly IUserApplicationSettings _settings;

    public PluginSelectionViewModel(IUserApplicationSettings settings, IPluginManager<IQuarovelWpfPluginDescriptor> pluginManager)
    {
        // Field initializers run before the constructor body, so this seeds the list with the
        // empty placeholder item, whose Id is Guid.Empty.
        PluginList = new ObservableCollection<PluginItem> { SelectedPlugin! };

        var mruId = Guid.Empty;

        _settings = settings;
        mruId = settings.StartupPlugin;

        foreach (var plugin in pluginManager.Plugins)
        {
            var newPluginItem = new PluginItem
            {
                Name = plugin.Name,
                Id = plugin.Id,
            };

            PluginList.Add(newPluginItem);

            // Setting the selection here also fires OnSelectedPluginChanged, which stores the same
            // Id back into StartupPlugin.
            if(plugin.Id == mruId)
                SelectedPlugin = newPluginItem;
        }
    }

    public ObservableCollection<PluginItem> PluginList { get; }

    /// <summary>
    /// Start-up switches: the interface reads them, the settings class stores them.
    /// </summary>
    public bool SafeMode
    {
        get => _settings.SafeMode;
        // The setter needs the concrete UserApplicationSettings; any other
        // IUserApplicationSettings implementation throws InvalidCastException here.
        set => ((UserApplicationSettings)_settings).SafeMode = value;
    }

    public bool DemoMode
    {
        get => _settings.DemoMode;
        set => ((UserApplicationSettings)_settings).DemoMode = value;
    }


    [ObservableProperty]
    private PluginItem? _selectedPlugin = new PluginItem { Name = string.Empty, Id = Guid.Empty };
    partial void OnSelectedPluginChanged(PluginItem? value)
    {
        if(value is not null)
            _settings.StartupPlugin = value.Id;
    }


    internal class PluginItem {
        public required string Name { get; init; }
        public required Guid Id { get; init; }
    }


}
