using CommunityToolkit.Mvvm.ComponentModel;
using MilliohmTester.ViewModel;

namespace ElectricMotorTest.ViewModel
{
    [ObservableObject]
    public partial class TestViewModel
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Upper temperature limit taken from the maxSpec argument.
        /// </summary>
        private readonly double MaxTemp;

        private MeasurementItemViewModel uvMeasurement = new();

        private MeasurementItemViewModel vwMeasurement = new();

        private MeasurementItemViewModel wuMeasurement = new();

        private MeasurementItemViewModel? tempMeasurement;

        private TestResult? lastTestResults;

        public TestViewModel(ITestProvider provider, double maxSpec)
        {
            ArgumentNullException.ThrowIfNull(provider, nameof(provider));

            MaxTemp = maxSpec;

            provider.TestStarting += Provider_TestStarting;
            provider.TestCompleted += Provider_TestCompleted;

            // The settings singleton holds a reference to this view model through this handler for
            // as long as the handler stays attached.
            MilliohmSettings.SettingsInstance.PropertyChanged += Settings_PropertyChanged;

            Reset();
        }

        public MeasurementItemViewModel UVMeasurement
        {
            get => uvMeasurement;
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

        private void Provider_TestStarting(object? sender, TestStartingEventArgs e)
        {
            // The cast assumes the provider always hands over a Progress<TestProgress>; any other
            // IProgress implementation throws InvalidCastException here.
            Progress<TestProgress> progress = (Progress<TestProgress>)e.Progress;
            // A handler is added on every test start and never removed, so each test's progress
            // object keeps this view model subscribed.
            progress.ProgressChanged += Provider_TestProgressChanged;
            Reset();
        }

        private void Provider_TestCompleted(object? sender, TestCompleteEventArgs e)
        {
            // LastTestResults keeps only the latest completed test and is not cleared by Reset.
            LastTestResults = new(e);
        }

        private void Provider_TestProgressChanged(object? sender, TestProgress e)
        {
            // Progress can report before both values are present; a half-filled reading is dropped
            // rather than written over the last value.
            if (e.PrimaryValue == null || e.SecondaryValue == null)
            {
                return;
            }

            // Each winding is reported in either direction (UV or VU, and so on), and both map to
            // the same item, so a reversed channel overwrites the same display.
            switch (e.TestType)
            {
                case TestType.ChannelUV:
                case TestType.ChannelVU:
                    UVMeasurement.Value = e.PrimaryValue.Value;
                    UVMeasurement.SecondaryValue = e.SecondaryValue.Value;
                    logger.Debug($"Measurement Item Created for UV\nType: {UVMeasurement.Phase}\nError State: {UVMeasurement.Error}\nValue: {UVMeasurement.Value}\nSecondary Value: {UVMeasurement.SecondaryValue}");
                    break;
                case TestType.ChannelVW:
                case TestType.ChannelWV:
                    VWMeasurement.Value = e.PrimaryValue.Value;
                    VWMeasurement.SecondaryValue = e.SecondaryValue.Value;
                    logger.Debug($"Measurement Item Created for VW\nType: {VWMeasurement.Phase}\nError State: {VWMeasurement.Error}\nValue: {VWMeasurement.Value}\nSecondary Value: {VWMeasurement.SecondaryValue}");
                    break;
                case TestType.ChannelUW:
                case TestType.ChannelWU:
                    WUMeasurement.Value = e.PrimaryValue.Value;
                    WUMeasurement.SecondaryValue = e.SecondaryValue.Value;
                    logger.Debug($"Measurement Item Created for WU\nType: {WUMeasurement.Phase}\nError State: {WUMeasurement.Error}\nValue: {WUMeasurement.Value}\nSecondary Value: {WUMeasurement.SecondaryValue}");
                    break;
                case TestType.Temperature:
                    // TempMeasurement is null while temperature measuring is off, so a temperature
                    // report arriving then is logged and ignored.
                    if (TempMeasurement != null)
                    {
                        TempMeasurement.Value = e.PrimaryValue.Value;
                        TempMeasurement.SecondaryValue = e.SecondaryValue.Value;
                        logger.Debug($"Measurement Item Created for Temperature\nType: {TempMeasurement.Phase}\nError State: {TempMeasurement.Error}\nValue: {TempMeasurement.Value}\nSecondary Value: {TempMeasurement.SecondaryValue}");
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
            if (e.PropertyName == nameof(MilliohmSettings.MeasureTemperature))
            {
                // Readings are cleared on a temperature switch only when all three windings are
                // Valid; if any winding is in another state, the readings stay shown.
                if (UVMeasurement.Error == LimitError.Valid && VWMeasurement.Error == LimitError.Valid && WUMeasurement.Error == LimitError.Valid)
                {
                    Reset();
                }
            }
        }
    }
}
