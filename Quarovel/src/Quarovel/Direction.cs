namespace Quarovel;

/// <summary>
/// Represents an orthogonal direction to move in.
/// </summary>
public enum Direction {
    /// <summary>
    /// The left direction.
    /// </summary>
    Left = 0,

    /// <summary>
    /// The up direction.
    /// </summary>
    Up = 1,

    /// <summary>
    /// The right direction.
    /// </summary>
    Right = 2,

    /// <summary>
    /// The down direction.
    /// </summary>
    Down = 3,
}
