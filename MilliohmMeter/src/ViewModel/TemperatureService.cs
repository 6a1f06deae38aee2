using MilliohmTester;
using MilliohmTester.ViewModel;

namespace MilliohmMeter.ViewModel
{
    /// <summary>
    /// Builds the measurement items that show a reading with its temperature.
    /// </summary>
    internal static class TemperatureService
    {
        /// <summary>
        /// A new, empty item with the given threshold as its limit.
        /// </summary>
        public static MeasurementItemViewModel GetTemperatureMeasurement(double threshold)
        {
            return new MeasurementItemViewModel(MotorPhase.None, threshold);
        }
    }
}
