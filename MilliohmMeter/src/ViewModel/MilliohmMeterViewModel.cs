/*
 * Supplies a view with a temperature measurement item that follows the motor phase and a user
 * setting. The constructor creates the item and subscribes to settings changes, then sets the
 * phase, which builds the first current item. A change of the Phase property builds a fresh item,
 * and a change of TemperatureRangeMode toggles visibility on both the view model and the current
 * item.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using MilliohmTester;
using MilliohmTester.ViewModel;
using MilliohmMeter.Properties;
using Quarovel;

namespace MilliohmMeter.ViewModel
{
    [ObservableObject]
    public partial class MilliohmMeterViewModel
    {
        /// <summary>
        /// Passed to every TemperatureService.GetTemperatureMeasurement call in this class.
        /// </summary>
        private readonly double MinimumVoltageTemperature = 0.4;
        private readonly MeasurementItemViewModel _temperatureMeasurement;

        public MeasurementItemViewModel TemperatureMeasurement => _temperatureMeasurement;

        /// <summary>
        /// Starts on the collector's phase; the temperature shows unless its range mode is Off.
        /// </summary>
        public MilliohmMeterViewModel(IQuarovelDataCollector collector, double maxSpec)
        {
            ArgumentNullException.ThrowIfNull(collector, nameof(collector));
            _temperatureMeasurement = TemperatureService.GetTemperatureMeasurement(MinimumVoltageTemperature);
            _isTemperatureVisible = Settings.Default.TemperatureRangeMode != RangeMode.Off;
            Settings.Default.PropertyChanged += Settings_PropertyChanged;
            _phase = collector.Phase;
            // Writing the field directly skips the generated Phase setter and its hook, so the
            // hook is called by hand to build the first current item.
            OnPhaseChanged(_phase);
        }


        private MeasurementItemViewModel _currentMeasurementItem;
        public MeasurementItemViewModel CurrentMeasurementItem
        {
            get => _currentMeasurementItem;
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            private set => SetProperty(ref _currentMeasurementItem, value);
        }

        private bool _isTemperatureVisible;
        public bool IsTemperatureVisible
        {
            get => _isTemperatureVisible;
            private set => SetProperty(ref _isTemperatureVisible, value);
        }


        private void Settings_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Settings.TemperatureRangeMode))
            {
                // Any mode other than Off shows the temperature; the current item is updated
                // too so it matches the view model.
                IsTemperatureVisible = Settings.Default.TemperatureRangeMode != RangeMode.Off;
                CurrentMeasurementItem.IsSecondaryVisible = IsTemperatureVisible;
            }
        }

        /// <summary>
        /// The toolkit generates a Phase property whose setter, on a changed value, raises
        /// PropertyChanged and then calls OnPhaseChanged.
        /// </summary>
        [ObservableProperty]
        private MotorPhase _phase;
        /// <summary>
        /// The phase value is not read here: each change replaces the current item with a new one,
        /// whose visibility comes from the setting at that moment.
        /// </summary>
        partial void OnPhaseChanged(MotorPhase value)
        {
            var tempMeasurement = TemperatureService.GetTemperatureMeasurement(MinimumVoltageTemperature);
            tempMeasurement.IsSecondaryVisible = Settings.Default.TemperatureRangeMode != RangeMode.Off;
            CurrentMeasurementItem = tempMeasurement;
        }
    }
}
