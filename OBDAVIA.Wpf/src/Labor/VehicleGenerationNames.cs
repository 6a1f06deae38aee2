namespace Labor;

/// <summary>
/// Generation names with a meaning of their own.
/// </summary>
public static class VehicleGenerationNames
{
    /// <summary>
    /// The generation name of a vehicle known by its model only, not by a particular generation.
    /// </summary>
    public const string BaseVehicle = "Base Vehicle";
}
