using Quarovel.Vehicle;

namespace Quarovel.Plugins;

/// <summary>
/// Contains methods to implement to build a plugin for Quarovel.
/// </summary>
public interface IQuarovelPlugin
{
  /// <summary>
  /// Contains descriptive information about the module.
  /// </summary>
  IQuarovelPluginDescriptor Descriptor { get; init; }

  /// <summary>
  /// The content of the module.
  /// </summary>
  object? Content { get; }

  /// <summary>
  /// Buttons to display in the vehicle menu context section.
  /// </summary>
  IEnumerable<object>? ContextButtons { get; }

  /// <summary>
  /// Registers a callback that is invoked at a time where variant selection has completed and the application caches the variant data onto the disk.
  /// </summary>
  /// <param name="callback">Vehicle information callback.</param>
  void RegisterVehicleInformationCallback(Func<VehicleInformation> callback);

  /// <summary>
  /// Registers a callback that is invoked to request displaying a <see cref="ISidePanel"/>.
  /// </summary>
  /// <param name="callback">Callback to invoke.</param>
  void RegisterSidePanelRequestCallback(Action<ISidePanel> callback);

  /// <summary>
  /// Gets information about the device the application is connected to, if there's any.
  /// </summary>
  /// <returns>An instance of <see cref="ConnectedDevice"/> or <c>null</c>.</returns>
  ConnectedDevice? GetDeviceInformation() => null;
}
