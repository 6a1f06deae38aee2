/*
 * Runs a three-phase motor winding test on a device in three stages: optional connection checks by
 * inductance detection, an optional temperature reading, then forward and reverse resistance
 * readings for the UV, VW and WU pairs. StartAsync marks the provider as running, creates the
 * progress sink and raises TestStarting, then hands off to TestAsync, which does all the measuring
 * on a thread-pool task. Each step sends a TestProgress, and the three pair averages go into a
 * TestResult that is returned and raised through TestCompleted. The finally block clears IsRunning
 * and raises TestEnded whether the run succeeds, stops after failed checks, or throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MilliohmTester;
using Velbebex.Development.Devices;

namespace ElectricMotorTest
{
    public partial class AsyncTestProvider : ITestProvider
    {
        /// <summary>
        /// Raised only after a full successful run, and from inside the worker task rather than
        /// through the progress context, so its handlers run on a thread-pool thread.
        /// </summary>
        public event EventHandler<TestCompleteEventArgs> TestCompleted;
        /// <summary>
        /// Raised from the finally block, so it follows a success, an early return after failed
        /// connection checks, or any exception.
        /// </summary>
        public event EventHandler TestEnded;
        /// <summary>
        /// Raised synchronously on the caller's thread before the worker task starts, and carries
        /// the Progress that receives every report.
        /// </summary>
        public event EventHandler<TestStartingEventArgs> TestStarting;
        /// <summary>
        /// Only StartAsync sets this to true, while TestAsync only clears it, so calling TestAsync
        /// directly never marks the provider as running.
        /// </summary>
        public bool IsRunning { get; private set; }
        public IQuarovel Device { get; init; }
        public int InductancePassCount { get; set; } = 20;
        public double InductanceTolerance { get; set; } = 0.2;
        /// <summary>
        /// This value is in seconds, because it fills the seconds field of new TimeSpan(0, 0, 0,
        /// value), so the default 10 gives a ten-second wait.
        /// </summary>
        public int InductanceWaitTimeout { get; set; } = 10;
        public bool MeasureTemperature { get; set; } = true;
        public bool PerformPreTestChecks { get; set; } = true;
        /// <summary>
        /// Passed to GetAdcReadings for each of the six resistance measurements.
        /// </summary>
        public int NumberOfReadings { get; set; } = 10;
        /// <summary>
        /// Supplies the reference temperature and the compensation for every pair average and for
        /// the TestResult, and GetConductor neither reads nor changes it.
        /// </summary>
        public Conductor Conductor { get; set; } = Conductor.Aluminum;

        /// <summary>
        /// Checks for cancellation before measuring, and turns a TimeoutException into a logged
        /// error and an empty array, which HasInductance reads as no inductance instead of failing
        /// the run.
        /// </summary>
        private int[][] DetectInductance(int channel, CancellationToken cancellationToken) { try { cancellationToken.ThrowIfCancellationRequested(); return MilliohmTester.InductanceMatcher.Measure(this.Device, channel, this.InductancePassCount, this.InductanceTolerance, new TimeSpan(0, 0, 0, this.InductanceWaitTimeout), cancellationToken); } 
            catch (TimeoutException ex) { ElectricMotorTest.AsyncTestProvider.log.Error(ex); return Array.Empty<int[]>(); } } 
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public Task<TestResult> StartAsync(CancellationToken cancellationToken)
        {
            IsRunning = true;
            // Made on the calling thread, so reports reach its context; TestViewModel casts the
            // event's Progress back to Progress<TestProgress>.
            var progress = new Progress<TestProgress>();
            TestStarting?.Invoke(this, new TestStartingEventArgs { Progress = progress });
            return TestAsync(progress, cancellationToken);
        }

        /// <summary>
        /// The conductor chosen in the settings; one that no longer exists gives the default.
        /// </summary>
        public Conductor GetConductor(DeviceMode mode)
        {
            // Reads the saved setting again on each call.
            return ConductorManager.Current.GetOrDefault(Properties.Settings.Default.WindingConductor);
        }

        /// <summary>
        /// With one phase disconnected the other two are read in the ADC row of their pair.
        /// </summary>
        private bool HasInductance(RelaySetting relay, CancellationToken cancellationToken)
        {
            Device.SetRelays(relay);
            // Disconnecting U reads VW and disconnecting V reads UW, while any other setting falls
            // through to UV.
            var pair = relay == RelaySetting.DisconnectPhaseU ? MotorPhase.PhaseVW : relay == RelaySetting.DisconnectPhaseV ? MotorPhase.PhaseUW : MotorPhase.PhaseUV;
            // A non-empty match array counts as inductance present.
            return DetectInductance(pair.PhaseAdcIndex(), cancellationToken).Length > 0;
        }

        /// <summary>
        /// Resistance of the phase pair in ohms: its ADC row against the reference row 0.
        /// </summary>
        private double MeasureResistance(MotorPhase phase, CancellationToken cancellationToken)
        {
            Device.SetRelays(phase.AsRelaySetting());
            // Uses the same pass count, tolerance and timeout as inductance detection, along with
            // NumberOfReadings.
            var rows = Device.GetAdcReadings(NumberOfReadings, InductancePassCount, InductanceTolerance, new TimeSpan(0, 0, 0, InductanceWaitTimeout), cancellationToken);
            return AdcHelper.ToOhms(rows[phase.PhaseAdcIndex()], rows[0]);
        }

        public async Task<TestResult> TestAsync(IProgress<TestProgress> progress, CancellationToken cancellationToken)
        {
            // The whole procedure runs on the thread pool, and when called from StartAsync its
            // reports still reach the caller's context through the Progress created there.
            return await Task.Run(async delegate
            {
                try
                {
                    var logEvent = NLog.LogEventInfo.CreateNullEvent();
                    logEvent.Level = NLog.LogLevel.Info;
                    // Each of the three checks disconnects one phase and looks for inductance on
                    // the remaining pair, and the check about to run is reported before it starts.
                    if (PerformPreTestChecks)
                    {
                        logEvent.Message = "Beginning connection check procedure.";
                        log.Log(logEvent);
                        var connectionChecks = new[] {
                            new TestProgress(1f, TestType.None, null, null, TestType.UV_ConnectionCheck),
                            new TestProgress(1f, TestType.None, null, null, TestType.VW_ConnectionCheck),
                            new TestProgress(1f, TestType.None, null, null, TestType.WU_ConnectionCheck)
                        };
                        var error = ElectricMotorTest.TestProvider.ErrorChannel.None;
                        progress.Report(connectionChecks[0]);
                        var inductanceV = HasInductance(RelaySetting.DisconnectPhaseV, cancellationToken);
                        progress.Report(connectionChecks[1]);
                        var inductanceW = HasInductance(RelaySetting.DisconnectPhaseW, cancellationToken);
                        progress.Report(connectionChecks[2]);
                        var inductanceU = HasInductance(RelaySetting.DisconnectPhaseU, cancellationToken);
                        string connectorHints = string.Empty;
                        // A connector is flagged only when both checks that involve it found
                        // nothing, so inductanceV and inductanceU both being false sets
                        // UV_Connector. If all three are false, all three flags are set and three
                        // hints are appended, each with a leading space.
                        if (!inductanceV && !inductanceU)
                        {
                            error |= ElectricMotorTest.TestProvider.ErrorChannel.UV_Connector;
                            connectorHints += " " + "Please ensure both UV connectors are firmly plugged into the device.";
                        }
                        if (!inductanceV && !inductanceW)
                        {
                            error |= ElectricMotorTest.TestProvider.ErrorChannel.VW_Connector;
                            connectorHints += " " + "Please ensure both VW connectors are firmly plugged into the device.";
                        }
                        if (!inductanceW && !inductanceU)
                        {
                            error |= ElectricMotorTest.TestProvider.ErrorChannel.WU_Connector;
                            connectorHints += " " + "Please ensure both WU connectors are firmly plugged into the device.";
                        }

                        // If any connector is flagged, the run stops with an all-zero TestResult
                        // and TestCompleted is not raised, but the finally block still clears
                        // IsRunning and raises TestEnded.
                        if (error != ElectricMotorTest.TestProvider.ErrorChannel.None)
                        {
                            var errorMessage = "Error detecting inductance on one or more channels. " +
                                                "Please check motor connections and try again." +
                                                connectorHints;
                            progress.Report(new TestProgress(errorMessage, error));
                            return new TestResult(Conductor, Device.DeviceInformation, 0, 0, 0, 0);
                        }
                    }

                    // There is one step per resistance reading plus one for temperature, and
                    // progress is step/steps. With temperature the UV forward reading reports 2/7,
                    // about 0.29, and without it the same reading reports 1/6.
                    var steps = MeasureTemperature ? 7 : 6;
                    var step = 0.0;
                    // When temperature is not measured the conductor's reference temperature is
                    // passed to the compensation and TestResult, so the averages stay as measured.
                    var temperature = Conductor.ReferenceTemperature;
                    logEvent.Message = "Starting electric motor test procedure.";
                    log.Log(logEvent);
                    if (MeasureTemperature)
                    {
                        // The value of the first reading is discarded, and only the reading taken
                        // after the 50 ms delay is kept.
                        progress.Report(new TestProgress(0, TestType.None, null, null, TestType.Temperature));
                        Device.GetTemperatureReading();
                        await Task.Delay(50, cancellationToken).ConfigureAwait(false);
                        cancellationToken.ThrowIfCancellationRequested();
                        temperature = Device.GetTemperatureReading();
                        step++;
                        progress.Report(new TestProgress(step / steps, TestType.Temperature, temperature, Conductor.ReferenceTemperature, TestType.UV));
                        log.Debug("Temperature Reading: " + temperature);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    else
                    {
                        // Reports 0 progress with UV as the next test, in place of the temperature
                        // step.
                        progress.Report(new TestProgress(0, TestType.None, null, null, TestType.UV));
                    }

                    var forward = MeasureResistance(MotorPhase.PhaseUV, cancellationToken);
                    step++;
                    progress.Report(new TestProgress(step / steps, TestType.UV, null, null, TestType.VU));
                    cancellationToken.ThrowIfCancellationRequested();
                    var reverse = MeasureResistance(MotorPhase.PhaseVU, cancellationToken);
                    // The absolute values of both directions are averaged and scaled from ohms to
                    // milliohms, so 0.0123 and -0.0125 give (0.0123 + 0.0125) / 2 × 1000 = 12.4.
                    var averageUV = (Math.Abs(forward) + Math.Abs(reverse)) / 2.0 * 1000.0;
                    // The compensated value only feeds the progress report, because TestResult
                    // recomputes the compensation from the uncompensated average.
                    var compensatedUV = Conductor.GetTemperatureAdjustedResistance(averageUV, temperature);
                    step++;
                    progress.Report(new TestProgress(step / steps, TestType.VU, averageUV, compensatedUV, TestType.VW));
                    log.Debug("UV/VU Average: " + averageUV);
                    cancellationToken.ThrowIfCancellationRequested();

                    forward = MeasureResistance(MotorPhase.PhaseVW, cancellationToken);
                    step++;
                    progress.Report(new TestProgress(step / steps, TestType.VW, null, null, TestType.WV));
                    cancellationToken.ThrowIfCancellationRequested();
                    reverse = MeasureResistance(MotorPhase.PhaseWV, cancellationToken);
                    var averageVW = (Math.Abs(forward) + Math.Abs(reverse)) / 2.0 * 1000.0;
                    var compensatedVW = Conductor.GetTemperatureAdjustedResistance(averageVW, temperature);
                    step++;
                    progress.Report(new TestProgress(step / steps, TestType.WV, averageVW, compensatedVW, TestType.WU));
                    log.Debug("VW/WV Average: " + averageVW);
                    cancellationToken.ThrowIfCancellationRequested();

                    forward = MeasureResistance(MotorPhase.PhaseWU, cancellationToken);
                    step++;
                    progress.Report(new TestProgress(step / steps, TestType.WU, null, null, TestType.UW));
                    cancellationToken.ThrowIfCancellationRequested();
                    reverse = MeasureResistance(MotorPhase.PhaseUW, cancellationToken);
                    var averageWU = (Math.Abs(forward) + Math.Abs(reverse)) / 2.0 * 1000.0;
                    var compensatedWU = Conductor.GetTemperatureAdjustedResistance(averageWU, temperature);
                    step++;
                    progress.Report(new TestProgress(step / steps, TestType.UW, averageWU, compensatedWU, TestType.Complete));
                    log.Debug("UW/WU Average: " + averageWU);

                    // A cancellation during this final delay still throws, and the finished
                    // measurements are discarded.
                    await Task.Delay(50, cancellationToken).ConfigureAwait(false);

                    logEvent.Message = "Electric motor test procedure complete.";
                    log.Log(logEvent);
                    var result = new TestResult(Conductor, Device.DeviceInformation, temperature, averageUV, averageVW, averageWU);
                    var handler = TestCompleted;
                    if (handler != null)
                    {
                        handler(this, new TestCompleteEventArgs { Result = result });
                    }
                    return result;
                }
                catch (Exception err)
                {
                    var failureEvent = NLog.LogEventInfo.CreateNullEvent();
                    switch (err)
                    {
                        // Either device exception is reported as a lost connection with no error
                        // channels, logged as a warning and rethrown to the awaiting caller.
                        case DRALAVEX.DeviceModel.DeviceInvalidOperationException _:
                        case DRALAVEX.DeviceModel.DeviceDisconnectedException _:
                            {
                                progress.Report(new TestProgress("Lost Device Connection.", ElectricMotorTest.TestProvider.ErrorChannel.None));
                                failureEvent.Level = NLog.LogLevel.Warn;
                                failureEvent.Message = "Lost device connection during test.";
                                log.Log(failureEvent);

                                throw;
                            }


                        // Catches the cancellations from ThrowIfCancellationRequested and from the
                        // delays, reports them, logs them at Info level and rethrows them.
                        case OperationCanceledException _:
                            {
                                progress.Report(new TestProgress("Test Canceled", ElectricMotorTest.TestProvider.ErrorChannel.None));
                                failureEvent.Level = NLog.LogLevel.Info;
                                failureEvent.Message = "Electric motor test procedure was canceled by request.";
                                log.Log(failureEvent);

                                throw;
                            }


                        // Any other exception is rethrown without a progress report, so a progress
                        // listener sees no error entry for it.
                        default:
                            throw;
                    }
                }
                finally
                {
                    // Runs on every exit path of the delegate, including the early return.
                    IsRunning = false;
                    var handler = TestEnded;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }, cancellationToken);
        }
    }
}
