using Quarovel.Properties;

namespace Quarovel.Vehicle;

/// <summary>
/// An enumeration of all the valid engine configuration kinds.
/// </summary>
[Serializable]
public enum ConfigurationKind
{
  /// <summary>
  /// Inline configuration.
  /// </summary>
  Inline = 0,

  /// <summary>
  /// Flat configuration (also called Boxer).
  /// </summary>
  Flat = 1,

  /// <summary>
  /// V configuration.
  /// </summary>
  V = 2,

  /// <summary>
  /// Rotary configuration.
  /// </summary>
  Rotary = 3,

  /// <summary>
  /// W configuration.
  /// </summary>
  W = 4,

  /// <summary>
  /// An unspecified configuration kind.
  /// </summary>
  Other = 5,
}

public static class ConfigurationKindExtensions
{
  /// <summary>
  /// Values outside the declared members, such as an unnamed cast integer, fall through to the
  /// Other string instead of throwing.
  /// </summary>
  public static string GetLocalizedString(this ConfigurationKind config) => config switch
  {
    ConfigurationKind.Flat => Resources.VehicleConfigurationFlat,
    ConfigurationKind.Inline => Resources.VehicleConfigurationInline,
    ConfigurationKind.V => Resources.VehicleConfigurationV,
    ConfigurationKind.Rotary => Resources.VehicleConfigurationRotary,
    ConfigurationKind.W => Resources.VehicleConfigurationW,
    _ => Resources.VehicleConfigurationOther
  };
}
