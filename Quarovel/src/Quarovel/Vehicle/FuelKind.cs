using Quarovel.Properties;

namespace Quarovel.Vehicle;

/// <summary>
/// An enumeration of all the valid engine fuel kinds.
/// </summary>
[Serializable]
public enum FuelKind
{
  /// <summary>
  /// Gasoline.
  /// </summary>
  Gasoline = 0,

  /// <summary>
  /// Diesel.
  /// </summary>
  Diesel = 1,

  /// <summary>
  /// Propane.
  /// </summary>
  Propane = 2,

  /// <summary>
  /// Electric.
  /// </summary>
  Electric = 3,

  /// <summary>
  /// Hydrogen.
  /// </summary>
  Hydrogen = 4,

  /// <summary>
  /// An unknown fuel kind.
  /// </summary>
  Other = 5,

  /// <summary>
  /// Hybrid (fuel and electric).
  /// </summary>
  Hybrid = 6,

  /// <summary>
  /// Flex fuel (gasoline and ethanol blends).
  /// </summary>
  FlexFuel = 7,

  /// <summary>
  /// Natural gas.
  /// </summary>
  NaturalGas = 8,
}

public static class FuelKindExtensions
{
  /// <summary>
  /// Anything not matched, including Other itself and undefined values, maps to the Other string.
  /// </summary>
  public static string GetLocalizedString(this FuelKind fuel) => fuel switch
  {
    FuelKind.Gasoline => Resources.VehicleFuelGasoline,
    FuelKind.Diesel => Resources.VehicleFuelDiesel,
    FuelKind.Electric => Resources.VehicleFuelElectric,
    FuelKind.Hydrogen => Resources.VehicleFuelHydrogen,
    FuelKind.Propane => Resources.VehicleFuelPropane,
    FuelKind.Hybrid => Resources.VehicleFuelHybrid,
    FuelKind.FlexFuel => Resources.VehicleFuelFlexFuel,
    FuelKind.NaturalGas => Resources.VehicleFuelNaturalGas,
    _ => Resources.VehicleFuelOther
  };
}
