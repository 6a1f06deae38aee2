namespace Quarovel.Vehicle;

/// <summary>
/// An enumeration of all the valid transmission kinds.
/// </summary>
[Serializable]
public enum TransmissionKind {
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
}
