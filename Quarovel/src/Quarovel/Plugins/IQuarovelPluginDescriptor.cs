namespace Quarovel.Plugins;

/// <summary>
/// Represents a descriptor for a Quarovel plugin.
/// </summary>
public interface IQuarovelPluginDescriptor {
    /// <summary>
    /// The unique identifier of the plugin.
    /// </summary>
    Guid Id { get; init; }

    /// <summary>
    /// The friendly name of the plugin.
    /// </summary>
    string Name { get; init; }

    /// <summary>
    /// The plugin version.
    /// </summary>
    Version Version { get; init; }

    /// <summary>
    /// The priority of this plugin in a list for display in the UI.
    /// </summary>
    int DisplayPriority { get; init; }

    /// <summary>
    /// Identifies the kind of plugin, the same for every descriptor of one plugin class.
    /// </summary>
    Guid PluginTypeId { get; }

    /// <summary>
    /// Instantiates an instance of the plugin.
    /// </summary>
    /// <returns>An instance of the plugin.</returns>
    IQuarovelPlugin GetPluginInstance();
}
