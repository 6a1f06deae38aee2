using Velbebex.Development.Devices;
using MilliohmTester;
using NLog;
using Velbebex.Development;
using MilliohmMeter.Properties;

namespace MilliohmMeter
{
    /// <summary>
    /// This is a port of <see cref="MilliohmTester.QuarovelDataCollector"/> class,
    /// adjusted for unidirectional meters.
    /// </summary>
    public partial class QuarovelUnidirectionalDataCollector : IQuarovelDataCollector, IDisposable
    {
        private readonly object _syncObject = new();
        private CancellationTokenSource? _cancellationTokenSource;
        private Task? _pollingTask;
        private Task? _monitorTask;
        private bool _restartPending;

        public QuarovelUnidirectionalDataCollector()
        {
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private bool _disposed;
        private IEnumerable<CalibrationResult>? _calibration;
        /// <summary>
        /// The defaults are 3 consecutive passes, a 1 percent tolerance and a 100 second wait.
        /// </summary>
        private int _inductancePassCount = 3;
        private double _inductanceTolerance = 1;
        private int _inductanceWaitTimeout = 100;
        
        /// <summary>
        /// This event occurs when a valid point is captured in a given current level for a given resistivity measurement or inductance wait cycle for a given inductance measurement.
        /// </summary>
        public event EventHandler<DataCapturedEventArgs>? DataCaptured;

        /// <summary>
        /// This event occurs when the data capture is started.
        /// </summary>
        public event EventHandler<DataCaptureStartedEventArgs>? DataCaptureStarted;

        /// <summary>
        /// This event occurs when the data capture is stopped.
        /// </summary>
        public event EventHandler<DataCaptureStoppedEventArgs>? DataCaptureStopped;

        /// <summary>
        /// This event occurs whenever a channel is changed.
        /// </summary>
        public event EventHandler<ChannelChangedEventArgs>? ChannelChanged;

        /// <summary>
        /// Gets whether or not this collector is currently capturing data.
        /// </summary>
        public bool IsCapturing => _cancellationTokenSource is not null;

        /// <summary>
        /// Gets the <see cref="IQuarovel"/> device that is being monitored.
        /// </summary>
        public IQuarovel Device { get; init; } = null!;

        /// <summary>
        /// Gets <see cref="MotorPhase"/> that is being monitored.
        /// </summary>
        public MotorPhase Phase { get; private set; }

        /// <summary>
        /// Gets or sets the inductance pass count. This is the number of consecutive inductance
        /// points that just have to be within the tolerance before the inductance is considered stable
        /// and the test is ended.
        /// </summary>
        public int InductancePassCount
        {
            get => _inductancePassCount;
            set => _inductancePassCount = value;
        }

        /// <summary>
        /// Gets or sets the percentage tolerance for successive inductance measurements.
        /// </summary>
        public double InductanceTolerance
        {
            get => _inductanceTolerance;
            set => _inductanceTolerance = value;
        }

        /// <summary>
        /// Gets or sets the inductance wait timeout value.  This is the number of seconds
        /// that the <see cref="QuarovelUnidirectionalDataCollector"/> should wait for an inductance point that is
        /// within the set tolerance.
        /// </summary>
        public int InductanceWaitTimeout
        {
            get => _inductanceWaitTimeout;
            set => _inductanceWaitTimeout = value;
        }
        
        public Conductor Conductor { get; set; } = ConductorManager.Current.GetOrDefault(Settings.Default.WindingConductor);

        /// <summary>
        /// The lowest level of the holding pulse, as <see cref="GetFrequency"/> gives it, at which a
        /// capture carries a resistance.
        /// </summary>
        private const double MinimumFrequency = 1D;

        /// <summary>
        /// Scales the averaged working-pulse counts to milliohms.
        /// </summary>
        private const double WorkingDataMultiplier = 0.001D;

        public void StartCapture(MotorPhase phase)
        {
            lock (_syncObject)
            {
                // A second start during a capture is ignored. The running phase and polling task
                // are kept.
                if (IsCapturing) return;

                // The token source does not exist yet, so the StopCapture inside SetChannel
                // returns at once. SetChannel still updates Phase and raises ChannelChanged before
                // polling begins.
                SetChannel(phase);

                Device.SetRelays(phase.AsRelaySetting());
                // Calibration is read before polling starts, so DataReady always has it.
                _calibration = Device.ADCCalibration();
                // The token source is made only once the device has taken both calls, so a start
                // that throws leaves IsCapturing false.
                _cancellationTokenSource = new CancellationTokenSource();

                // The wait timeout is whole seconds, so the default of 100 gives a 100 s wait.
                _pollingTask = Device.PollAdcReadings(1,
                                                (int) QuarovelHvm.BaseSamplingRateDivisor,
                                                DataReady,
                                                InductancePassCount,
                                                InductanceTolerance,
                                                new TimeSpan(0, 0, 0, InductanceWaitTimeout),
                                                _cancellationTokenSource.Token);

                // Raise the capture started event.
                DataCaptureStarted?.Invoke(this,
                                           new DataCaptureStartedEventArgs {Phase = phase});

                // The monitor waits for polling to end, ends the capture and then raises
                // DataCaptureStopped exactly once per polling task.
                _monitorTask = Task.Run(MonitorPollingTask);
            }
        }

        public void StopCapture()
        {
            if (!IsCapturing) return;

            // Cancel first, then block this thread with no timeout until the monitor has seen
            // polling end, ended the capture and raised DataCaptureStopped.
            _cancellationTokenSource?.Cancel();

            _monitorTask?.Wait();
        }

        public void SetChannel(MotorPhase phase)
        {
            // While this flag is set, the monitor reports StopReason.Configuration instead of
            // Cancelled, because the stop is part of a channel change; the capture then starts
            // again on the new phase, and StartCapture sets the phase and raises ChannelChanged.
            _restartPending = IsCapturing;
            StopCapture();
            if (_restartPending)
            {
                _restartPending = false;
                StartCapture(phase);
                return;
            }
            Phase = phase;
            
            ChannelChanged?.Invoke(this, new ChannelChangedEventArgs { Phase = phase });
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            _disposed = true;
            // Only an explicit Dispose stops capture. A second call does nothing.
            if (disposing) StopCapture();
        }

        private void DataReady(int[][] data, double temperature)
        {
            if (_calibration is null)
            {
                throw new InvalidOperationException("Received data before calibration.");
            }

            // Check to see if the data corresponds to a valid capture.
            if (data is null)
            {
                // Null data is dropped without raising any event.
                return;
            }

            // For a capture below MinimumFrequency, the event is raised without DataPoint, so
            // subscribers see its default value of 1.
            if (GetFrequency(data[0], _calibration) < MinimumFrequency)
            {
                DataCaptured?.Invoke(this, new DataCapturedEventArgs
                {
                    Temperature = temperature,
                    Conductor = Conductor,
                });
                return;
            }

            // Find the working pulse and record the average of the difference between the working pulse and holding pulse.
            var workingPulse = GetWorkingPulse(Phase);
            // Row 0 is the holding pulse. It is subtracted from the phase's working-pulse row,
            // then the result is averaged and scaled by WorkingDataMultiplier.
            var dataPoint = GetAverage(Subtract(data[workingPulse], data[0])) * WorkingDataMultiplier;

            DataCaptured?.Invoke(this, new DataCapturedEventArgs
            {
                DataPoint = dataPoint,
                Temperature = temperature,
                Conductor = Conductor,
            });
        }

        private void MonitorPollingTask()
        {
            SpinWait.SpinUntil(HasPollingEnded);

            // Both cancellation and normal completion end up here as Cancelled.
            var stopReason = StopReason.Cancelled;
            if (_restartPending)
            {
                stopReason = StopReason.Configuration;
            }
            else if (_pollingTask is not null && _pollingTask.IsFaulted)
            {
                // Log the reason for polling error.
                Logger.Warn(_pollingTask.Exception, "Polling stopped due to task fault.");
                stopReason = StopReason.Fault;
            }

            // The capture ends here whatever stopped polling, so IsCapturing is false when the
            // event is raised and a handler may start again.
            _pollingTask = null;
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            DataCaptureStopped?.Invoke(this,
                                       new DataCaptureStoppedEventArgs {Reason = stopReason});
        }

        private bool HasPollingEnded()
        {
            return _pollingTask is null || _pollingTask.IsCanceled || _pollingTask.IsFaulted || _pollingTask.IsCompleted;
        }

        /// <summary>
        /// The level of the holding pulse, scaled as <see cref="AdcHelper.ToAmps"/> does: by the
        /// first channel's gain when the device is calibrated, else by the uncalibrated gain.
        /// </summary>
        private static double GetFrequency(int[] holdingPulse, IEnumerable<CalibrationResult> calibration)
        {
            return AdcHelper.ToAmps(holdingPulse, calibration);
        }

        /// <summary>
        /// The ADC row that reads the phase's winding.
        /// </summary>
        private static int GetWorkingPulse(MotorPhase phase)
        {
            return phase.PhaseAdcIndex();
        }

        /// <summary>
        /// Each working-pulse reading less its holding-pulse reading.
        /// </summary>
        private static int[] Subtract(int[] workingPulse, int[] holdingPulse)
        {
            return workingPulse.Zip(holdingPulse, (working, holding) => working - holding).ToArray();
        }

        private static double GetAverage(int[] values)
        {
            return values.Average();
        }
    }
}
