using MilliohmTester;

namespace MilliohmMeter;

/// <summary>
/// Provides data for the <see cref="IQuarovelDataCollector.DataCaptured"/> event.
/// </summary>
public class DataCapturedEventArgs: EventArgs
{
    private readonly double _temperature;

    private readonly Conductor _conductor;

    /// <summary>
    /// This default of 1 is what subscribers read when an event is raised without DataPoint, as for
    /// low-frequency captures.
    /// </summary>
    private readonly double _dataPoint = 1;
    
    /// <summary>
    /// Gets the target temperature in degrees Celsius.
    /// </summary>
    public double ReferenceTemperature => Conductor.ReferenceTemperature;

    /// <summary>
    /// Gets the captured data point.
    /// </summary>
    public double DataPoint
    {
        get => _dataPoint;
        init => _dataPoint = value;
    }

    /// <summary>
    /// Gets the captured data point with temperature compensation.
    /// </summary>
    public double TempCompensatedData => Conductor.GetTemperatureAdjustedResistance(DataPoint, Temperature);

    /// <summary>
    /// Gets the current temperature in degrees Celsius from the type K thermocouple thermometer.
    /// </summary>
    public double Temperature
    {
        get => _temperature;
        init => _temperature = value;
    }

    /// <summary>
    /// Gets the current Conductor
    /// </summary>
    public Conductor Conductor
    {
        get => _conductor;
        init => _conductor = value;
    }
}
