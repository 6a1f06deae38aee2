/*
 * Defines a collector that raises events when capture starts, data is captured, capture stops and
 * the channel changes, and exposes capture state and motor phase.
 */
using MilliohmTester;

namespace MilliohmMeter;

public interface IQuarovelDataCollector {
    event EventHandler<DataCapturedEventArgs> DataCaptured;
    event EventHandler<DataCaptureStartedEventArgs> DataCaptureStarted;
    event EventHandler<DataCaptureStoppedEventArgs> DataCaptureStopped;
    event EventHandler<ChannelChangedEventArgs> ChannelChanged;

    bool IsCapturing { get; }
    MotorPhase Phase { get; }
}
