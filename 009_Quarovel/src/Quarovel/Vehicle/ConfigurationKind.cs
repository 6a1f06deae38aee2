using Quarovel.Properties;

namespace Quarovel.Vehicle;

/// <summary>
/// Vehicle's engine configuration.
/// </summary>
public enum ConfigurationKind
{
  /// <summary>
  /// Flat.
  /// </summary>
  Flat,
  /// <summary>
  /// Inline.
  /// </summary>
  Inline,
  /// <summary>
  /// V-shaped.
  /// </summary>
  V,
  /// <summary>
  /// Rotary.
  /// </summary>
  Rotary,
  /// <summary>
  /// W-shaped.
  /// </summary>
  W,
  /// <summary>
  /// Unknown or other configuration.
  /// </summary>
  Other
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
