using ElectricMotorTest.ViewModel;
using MilliohmTester.ViewModel;
using Quarovel.Wpf.Controls;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElectricMotorTest.Wpf
{
    /// <summary>
    /// Interaction logic for TestResultView.xaml
    /// </summary>
    internal partial class TestResultView : Grid
    {
        /// <summary>
        /// Shows the balance of the three windings of a finished test: the compensated
        /// resistances as bars (a winding over its limit in red) and the deviances.
        /// </summary>
        /// <param name="result">The finished test.</param>
        /// <param name="uv">The U-V reading, with its limit check.</param>
        /// <param name="vw">The V-W reading, with its limit check.</param>
        /// <param name="wu">The W-U reading, with its limit check.</param>
        /// <param name="temperature">The temperature reading; <see langword="null"/> when temperature measurement is off.</param>
        public TestResultView(TestResult result, MeasurementItemViewModel uv, MeasurementItemViewModel vw, MeasurementItemViewModel wu, MeasurementItemViewModel? temperature)
        {
            InitializeComponent();
            DataContext = result;
            AddBar(MilliohmTester.Properties.Resources.PhaseNameUV, result.CompensatedUV, uv);
            AddBar(MilliohmTester.Properties.Resources.PhaseNameVW, result.CompensatedVW, vw);
            AddBar(MilliohmTester.Properties.Resources.PhaseNameWU, result.CompensatedWU, wu);
            TemperatureText.Text = temperature is null
                ? ElectricMotorTest.Properties.Resources.ReportDisabled
                : string.Format("{0:F1} {1}", result.MeasuredTemperature, MilliohmTester.Properties.Resources.SymbolCelsius);
        }

        private void AddBar(string label, double value, MeasurementItemViewModel reading)
        {
            BalanceChart.Bars.Add(new Bar { Label = label, Value = value, Background = reading.OutOfLimits ? Brushes.Red : Brushes.SteelBlue });
        }
    }
}
