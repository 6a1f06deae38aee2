/*
 * Abstract base for plugin metadata whose values are set only through init accessors during
 * construction, with subclasses supplying the plugin itself through GetPluginInstance.
 * PluginTypeId comes from GetType(), so it reports the GUID of the concrete descriptor subclass,
 * not of this base type.
 */
namespace Quarovel.Plugins;

public abstract class QuarovelPluginDescriptor : IQuarovelPluginDescriptor
{
  private readonly Guid _id;
  private readonly string _name;
  private readonly Version _version;
  private readonly int _displayPriority;
  private readonly string _displayVersionNumber;

  public abstract IQuarovelPlugin GetPluginInstance();

  /// <inheritdoc/>
  public Guid Id
  {
    get => _id;
    init => _id = value;
  }

  /// <inheritdoc/>
  public string Name
  {
    get => _name;
    init => _name = value;
  }

  /// <inheritdoc/>
  public Version Version
  {
    get => _version;
    init => _version = value;
  }

  /// <inheritdoc/>
  public int DisplayPriority
  {
    get => _displayPriority;
    init => _displayPriority = value;
  }

  /// <inheritdoc/>
  public Guid PluginTypeId => GetType().GUID;

  /// <summary>
  /// The plugin version as shown to the user.
  /// </summary>
  public string DisplayVersionNumber
  {
    get => _displayVersionNumber;
    init => _displayVersionNumber = value;
  }
}
