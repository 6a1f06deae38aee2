using System.Xml.Serialization;

namespace Quarovel.Vehicle;

/// <summary>
/// Contains information about a vehicle.
/// </summary>
[Serializable]
public class VehicleInformation : IEquatable<VehicleInformation>
{
  /// <summary>
  /// Make, Model and Generation are declared non-nullable strings but are never initialized here,
  /// so they start as null.
  /// </summary>
  public string Vin { get; set; }

  /// <summary>
  /// Vehicle's manufacturer name.
  /// </summary>
  public string Make { get; set; }
  /// <summary>
  /// Vehicle's model (e.g. Corvette, Escape, Explorer).
  /// </summary>
  public string Model { get; set; }
  /// <summary>
  /// Vehicle's generation (e.g. C7, second gen).
  /// </summary>
  public string Generation { get; set; }
  /// <summary>
  /// Year in which the vehicle was manufactured.
  /// </summary>
  public int Year { get; set; }
  /// <summary>
  /// Transmission kind.
  /// </summary>
  public TransmissionKind? Transmission { get; set; }
  /// <summary>
  /// Engine code.
  /// </summary>
  public string? EngineCode { get; set; }
  /// <summary>
  /// Primary fuel type.
  /// </summary>
  public FuelKind? PrimaryFuel { get; set; }
  /// <summary>
  /// May refer to a secondary fuel type, like diesel-powered vehicles with LNG engines.
  /// </summary>
  public FuelKind? SecondaryFuel { get; set; }
  /// <summary>
  /// Number of cylinders.
  /// </summary>
  public short? Cylinders { get; set; }
  /// <summary>
  /// Vehicle's engine configuration.
  /// </summary>
  public ConfigurationKind? Configuration { get; set; }
  /// <summary>
  /// Engine's capacity in Liters.
  /// </summary>
  public float CapacityLiters { get; set; }
  /// <summary>
  /// ECU's brand name (e.g. Continental, Keihin).
  /// </summary>
  public string? EcuMake { get; set; }
  /// <summary>
  /// ECU's model (e.g. i00042, M007610-2486).
  /// </summary>
  public string? EcuModel { get; set; }

  /// <summary>
  /// Copies every value of <paramref name="other"/> into this instance.
  /// </summary>
  public void CopyFrom(VehicleInformation other)
  {
    Vin = other.Vin;
    Make = other.Make;
    Model = other.Model;
    Generation = other.Generation;
    Year = other.Year;
    Transmission = other.Transmission;
    EngineCode = other.EngineCode;
    PrimaryFuel = other.PrimaryFuel;
    SecondaryFuel = other.SecondaryFuel;
    Cylinders = other.Cylinders;
    Configuration = other.Configuration;
    CapacityLiters = other.CapacityLiters;
    EcuMake = other.EcuMake;
    EcuModel = other.EcuModel;
  }

  /// <summary>
  /// Two vehicles are equal when all their values are equal.
  /// </summary>
  public bool Equals(VehicleInformation? other) => other is not null && Vin == other.Vin && Make == other.Make
    && Model == other.Model && Generation == other.Generation && Year == other.Year && Transmission == other.Transmission
    && EngineCode == other.EngineCode && PrimaryFuel == other.PrimaryFuel && SecondaryFuel == other.SecondaryFuel
    && Cylinders == other.Cylinders && Configuration == other.Configuration && CapacityLiters == other.CapacityLiters
    && EcuMake == other.EcuMake && EcuModel == other.EcuModel;

  public override bool Equals(object? obj) => Equals(obj as VehicleInformation);

  public override int GetHashCode() => HashCode.Combine(Vin, Make, Model, Generation, Year);
}
