using System.Collections.ObjectModel;
using NLog;

namespace Quarovel.Plugins;

/// <summary>
/// Represents an easy-to-use manager for the Quarovel plugin system.
/// </summary>
public interface IPluginManager {
    /// <summary>
    /// Occurs after the list of available plugins has been changed.
    /// </summary>
    event EventHandler? PluginsChanged;

    /// <summary>
    /// The read-only paths that were searched on the last load of plugins.
    /// </summary>
    ReadOnlyObservableCollection<DirectoryInfo> PluginSearchPaths { get; }

    /// <summary>
    /// The logger to store plugin-related messages.
    /// </summary>
    Logger? Logger { get; set; }

    /// <summary>
    /// The number of plugins currently loaded.
    /// </summary>
    int Count { get; }

    /// <summary>
    /// Loads the available plugins in the search path provided.
    /// </summary>
    /// <param name="path">The directory to search for plugins.</param>
    void LoadPlugins(DirectoryInfo path);

    /// <summary>
    /// Loads the available plugins in the search paths provided.
    /// </summary>
    /// <param name="paths">An enumeration representing the paths to search for plugins.</param>
    void LoadPlugins(IEnumerable<DirectoryInfo> paths);

    /// <summary>
    /// Determines if a plugin with the provided ID is available.
    /// </summary>
    /// <param name="id">The ID to search for.</param>
    /// <returns>A boolean result indicating whether or not a plugin was found.</returns>
    bool Has(Guid id);

    /// <summary>
    /// Retrieves a plugin with a specified ID.
    /// </summary>
    /// <param name="id">The ID of the plugin to retrieve.</param>
    IQuarovelPluginDescriptor? Get(Guid id);
    
    /// <summary>
    /// Reloads the available plugins in the search paths.
    /// </summary>
    void ReloadPlugins();

    /// <summary>
    /// Retrieves the first available plugin.
    /// </summary>
    /// <returns>The first available plugin.</returns>
    IQuarovelPluginDescriptor First();
}
