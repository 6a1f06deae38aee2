using Quarovel.Properties;

namespace Quarovel.Vehicle;

/// <summary>
/// Vehicle's fuel type.
/// </summary>
public enum FuelKind
{
  /// <summary>
  /// The order sets the underlying integer values, so inserting or reordering members changes
  /// stored or serialized numbers.
  /// </summary>
  Gasoline,
  Diesel,
  Electric,
  Hydrogen,
  Propane,
  Other
}

public static class FuelKindExtensions
{
  /// <summary>
  /// Anything not matched, including Other itself and undefined values, maps to the Other string.
  /// </summary>
  public static string GetLocalizedString(this FuelKind config) => config switch
  {
    FuelKind.Gasoline => Resources.VehicleFuelGasoline,
    FuelKind.Diesel => Resources.VehicleFuelDiesel,
    FuelKind.Electric => Resources.VehicleFuelElectric,
    FuelKind.Hydrogen => Resources.VehicleFuelHydrogen,
    FuelKind.Propane => Resources.VehicleFuelPropane,
    _ => Resources.VehicleFuelOther
  };
}
