using Quarovel.Properties;

namespace Quarovel.Vehicle;

/// <summary>
/// Transmission kind.
/// </summary>
public enum TransmissionKind
{
  /// <summary>
  /// Manual transmission.
  /// </summary>
  Manual,
  /// <summary>
  /// Automatic transmission.
  /// </summary>
  Automatic,
  /// <summary>
  /// Continuously variable transmission.
  /// </summary>
  Cvt,
  /// <summary>
  /// Other type of transmission.
  /// </summary>
  Other
}

public static class TransmissionKindExtensions
{
  /// <summary>
  /// Unknown or out-of-range values fall back to the Other string, so this never throws for a bad
  /// enum value.
  /// </summary>
  public static string GetLocalizedString(this TransmissionKind config) => config switch
  {
    TransmissionKind.Manual => Resources.VehicleTransmissionManual,
    TransmissionKind.Automatic => Resources.VehicleTransmissionAutomatic,
    TransmissionKind.Cvt => Resources.VehicleTransmissionCVT,
    _ => Resources.VehicleTransmissionOther
  };
}
