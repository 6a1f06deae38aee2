using Quarovel.Properties;

namespace Quarovel.Vehicle;

/// <summary>
/// An enumeration of all the valid transmission kinds.
/// </summary>
[Serializable]
public enum TransmissionKind
{
  /// <summary>
  /// Manual transmission.
  /// </summary>
  Manual = 0,

  /// <summary>
  /// Automatic transmission.
  /// </summary>
  Automatic = 1,

  /// <summary>
  /// Continuously variable transmission.
  /// </summary>
  Cvt = 2,

  /// <summary>
  /// An unspecified transmission kind.
  /// </summary>
  Other = 3,

  /// <summary>
  /// Dual-clutch transmission.
  /// </summary>
  Dct = 4,
}

public static class TransmissionKindExtensions
{
  /// <summary>
  /// Unknown or out-of-range values fall back to the Other string, so this never throws for a bad
  /// enum value.
  /// </summary>
  public static string GetLocalizedString(this TransmissionKind transmission) => transmission switch
  {
    TransmissionKind.Manual => Resources.VehicleTransmissionManual,
    TransmissionKind.Automatic => Resources.VehicleTransmissionAutomatic,
    TransmissionKind.Cvt => Resources.VehicleTransmissionCVT,
    TransmissionKind.Dct => Resources.VehicleTransmissionDCT,
    _ => Resources.VehicleTransmissionOther
  };
}
