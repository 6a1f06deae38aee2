using MilliohmTester;

namespace MilliohmMeter
{
    /// <summary>
    /// Provides data for the <see cref="QuarovelUnidirectionalDataCollector.ChannelChanged"/> event.
    /// </summary>
    public class ChannelChangedEventArgs: EventArgs
    {
        /// <summary>
        /// Gets the phase that the channel was changed to.
        /// </summary>
        public MotorPhase Phase { get; init; }
    }
}
