namespace Quarovel;

/// <summary>
/// Represents the available measurement units.
/// </summary>
public enum MeasurementUnits {
    /// <summary>
    /// The metric system.<br/>
    /// i.e. Millimeters, Kilograms, Meters Per Second, Watts, etc.
    /// </summary>
    Metric = 0,

    /// <summary>
    /// The imperial system.<br/>
    /// i.e. Inches, Feet, Miles Per Hour, Horsepower, etc.
    /// </summary>
    Imperial = 1,
}
