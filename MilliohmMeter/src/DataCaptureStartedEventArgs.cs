using MilliohmTester;

namespace MilliohmMeter
{
    /// <summary>
    /// Provides data for the <see cref="QuarovelUnidirectionalDataCollector.DataCaptureStarted" /> event.
    /// </summary>
    public class DataCaptureStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the phase that data is being captured on.
        /// </summary>
        public MotorPhase Phase { get; init; }
    }
}
