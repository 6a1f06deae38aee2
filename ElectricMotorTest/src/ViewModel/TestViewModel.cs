/*
 * Keeps the on-screen readings for the three winding pairs of a motor, plus an optional
 * temperature reading, in step with a test provider and the application settings. The constructor
 * subscribes to the provider's start and finish events and to settings changes, then builds fresh
 * items. Each test start hooks that test's progress reports, which route each reading to the item
 * for its winding pair, and the finished result is stored separately. Turning temperature
 * measurement on or off rebuilds the items, but only while all three windings are within limits.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using MilliohmTester;
using MilliohmTester.ViewModel;

namespace ElectricMotorTest.ViewModel
{
    [ObservableObject]
    public partial class TestViewModel
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Upper limit of a winding's resistance in milliohm, taken from the maxSpec argument.
        /// </summary>
        private readonly double MaxSpec;

        /// <summary>
        /// Placeholder until the constructor's Reset replaces it with an item bound to its phase
        /// and MaxSpec, so the non-nullable fields are never null.
        /// </summary>
        private MeasurementItemViewModel uvMeasurement = new();

        private MeasurementItemViewModel vwMeasurement = new();

        private MeasurementItemViewModel wuMeasurement = new();

        private MeasurementItemViewModel? tempMeasurement;

        private TestResult? lastTestResults;

        public TestViewModel(ITestProvider provider, double maxSpec)
        {
            // Throws before any handler is attached, so a failed construction leaves no
            // subscriptions behind.
            ArgumentNullException.ThrowIfNull(provider, nameof(provider));

            // Must be assigned before Reset below, because Reset passes MaxSpec into each winding
            // item.
            MaxSpec = maxSpec;

            provider.TestStarting += Provider_TestStarting;
            provider.TestCompleted += Provider_TestCompleted;

            // Settings changes can arrive at any time, not only during a test; see
            // Settings_PropertyChanged.
            Properties.Settings.Default.PropertyChanged += Settings_PropertyChanged;

            Reset();
        }

        public MeasurementItemViewModel UVMeasurement
        {
            get => uvMeasurement;
            // SetProperty raises PropertyChanged only when the reference changes, and Reset always
            // assigns new instances, so bindings pick up the new items.
            private set => SetProperty(ref uvMeasurement, value);
        }

        public MeasurementItemViewModel VWMeasurement
        {
            get => vwMeasurement;
            private set => SetProperty(ref vwMeasurement, value);
        }

        public MeasurementItemViewModel WUMeasurement
        {
            get => wuMeasurement;
            private set => SetProperty(ref wuMeasurement, value);
        }

        public MeasurementItemViewModel? TempMeasurement
        {
            get => tempMeasurement;
            private set => SetProperty(ref tempMeasurement, value);
        }

        public TestResult? LastTestResults
        {
            get => lastTestResults;
            private set => SetProperty(ref lastTestResults, value);
        }

        /// <summary>
        /// Empty items for a new test; the temperature item (phase None, never checked against the
        /// limit) only while temperature is measured.
        /// </summary>
        public void Reset()
        {
            UVMeasurement = new(MotorPhase.PhaseUV, MaxSpec);
            VWMeasurement = new(MotorPhase.PhaseVW, MaxSpec);
            WUMeasurement = new(MotorPhase.PhaseWU, MaxSpec);
            TempMeasurement = Properties.Settings.Default.MeasureTemperature ? new() : null;
        }

        /// <summary>
        /// The conductor chosen in the settings; null when it no longer exists.
        /// </summary>
        public Conductor? SelectedConductor() => ConductorManager.Current.Get(Properties.Settings.Default.WindingConductor);

        /// <summary>
        /// Stores the conductor chosen in the settings panel; none (a removed custom conductor)
        /// stores the default.
        /// </summary>
        public void UpdateSelectedConductor(Conductor? conductor)
        {
            Properties.Settings.Default.WindingConductor = (conductor ?? ConductorManager.Current.Default).Id;
        }

        /// <summary>
        /// Saves the settings, so the next test and the next start use the stored choice.
        /// </summary>
        public void SaveSettings() => Properties.Settings.Default.Save();

        private void Provider_TestStarting(object? sender, TestStartingEventArgs e)
        {
            // The report stream is a different object for each test, so the handler is attached
            // again at every start. The cast requires the provider to pass a
            // Progress<TestProgress>.
            Progress<TestProgress> progress = (Progress<TestProgress>)e.Progress;
            progress.ProgressChanged += Provider_TestProgressChanged;
            // Clears the previous test's readings before this test's reports arrive.
            Reset();
        }

        private void Provider_TestCompleted(object? sender, TestCompleteEventArgs e)
        {
            // Kept apart from the per-winding items, so Reset does not clear the last result.
            LastTestResults = e.Result;
        }

        private void Provider_TestProgressChanged(object? sender, TestProgress e)
        {
            // A report is applied only when it carries both readings. For example, Value 12.3 with
            // no ReferenceValue changes nothing.
            if (e.Value == null || e.ReferenceValue == null)
            {
                return;
            }

            // Both measuring directions of a pair fill the same item, so a VU report lands in the
            // UV item, and a later report for that pair overwrites the earlier one. Test types not
            // listed here are ignored.
            switch (e.TestCompleted)
            {
                case TestType.UV:
                case TestType.VU:
                    UVMeasurement.Value = e.Value.Value;
                    UVMeasurement.SecondaryValue = e.ReferenceValue.Value;
                    // The log reads OutOfLimitsError only after both values are set, so it shows
                    // the state for the new reading.
                    logger.Debug($"Measurement Item Created for UV\nType: {UVMeasurement.Phase}\nError State: {UVMeasurement.OutOfLimitsError}\nValue: {UVMeasurement.Value}\nSecondary Value: {UVMeasurement.SecondaryValue}");
                    break;
                case TestType.VW:
                case TestType.WV:
                    VWMeasurement.Value = e.Value.Value;
                    VWMeasurement.SecondaryValue = e.ReferenceValue.Value;
                    logger.Debug($"Measurement Item Created for VW\nType: {VWMeasurement.Phase}\nError State: {VWMeasurement.OutOfLimitsError}\nValue: {VWMeasurement.Value}\nSecondary Value: {VWMeasurement.SecondaryValue}");
                    break;
                case TestType.UW:
                case TestType.WU:
                    WUMeasurement.Value = e.Value.Value;
                    WUMeasurement.SecondaryValue = e.ReferenceValue.Value;
                    logger.Debug($"Measurement Item Created for WU\nType: {WUMeasurement.Phase}\nError State: {WUMeasurement.OutOfLimitsError}\nValue: {WUMeasurement.Value}\nSecondary Value: {WUMeasurement.SecondaryValue}");
                    break;
                case TestType.Temperature:
                    // TempMeasurement is null when Reset ran with temperature measurement off, so
                    // a late temperature report has no item to fill.
                    if (TempMeasurement != null)
                    {
                        TempMeasurement.Value = e.Value.Value;
                        TempMeasurement.SecondaryValue = e.ReferenceValue.Value;
                        logger.Debug($"Measurement Item Created for Temperature\nType: {TempMeasurement.Phase}\nError State: {TempMeasurement.OutOfLimitsError}\nValue: {TempMeasurement.Value}\nSecondary Value: {TempMeasurement.SecondaryValue}");
                    }
                    else
                    {
                        logger.Debug("Received a temperature progress while temperature was disabled. Report ignored.");
                    }
                    break;
                default:
                    break;
            }
        }

        private void Settings_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // nameof gives "MeasureTemperature", the name the settings object reports, so no other
            // setting, such as WindingConductor, triggers a reset.
            if (e.PropertyName == nameof(Properties.Settings.MeasureTemperature))
            {
                // Readings are cleared on a temperature switch only when all three windings are
                // within limits (None); if any winding is in another state, the readings stay shown.
                if (UVMeasurement.OutOfLimitsError == LimitError.None && VWMeasurement.OutOfLimitsError == LimitError.None && WUMeasurement.OutOfLimitsError == LimitError.None)
                {
                    Reset();
                }
            }
        }
    }
}
