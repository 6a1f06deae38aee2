namespace Quarovel.Vehicle;

/// <summary>
/// An enumeration of all the valid engine fuel kinds.
/// </summary>
[Serializable]
public enum FuelKind {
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
}
