namespace MilliohmMeter;

/// <summary>
/// Provides data for the <see cref="QuarovelUnidirectionalDataCollector.DataCaptureStopped" /> event.
/// </summary>
public class DataCaptureStoppedEventArgs : EventArgs
{
    /// <summary>
    /// Gets the reason data capture was stopped.
    /// </summary>
    public StopReason Reason { get; init; }
}
