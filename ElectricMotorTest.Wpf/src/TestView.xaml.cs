/*
 * Shows the latest test result: when the shared motor test view model reports a change to
 * LastTestResults, the view reads the result and readings from its DataContext and slides a new
 * TestResultView down into the result area.
 */
using ElectricMotorTest.ViewModel;
using Quarovel;
using System.Windows.Controls;

namespace ElectricMotorTest.Wpf
{
    /// <summary>
    /// Interaction logic for TestView.xaml
    /// </summary>
    internal partial class TestView : UserControl
    {
        public TestView()
        {
            InitializeComponent();
            ViewModelProvider.GetElectricMotorTestViewModel().PropertyChanged += (sender, e) =>
            {
                // Dispatcher.Invoke runs the handler on the control's thread, which ResultArea
                // needs.
                Dispatcher.Invoke(() =>
                {
                    TestViewModel viewModel = (TestViewModel)DataContext;
                    if (e.PropertyName == nameof(TestViewModel.LastTestResults))
                    {
                        TestResult? results = viewModel.LastTestResults;
                        // A null result leaves whatever the result area already shows.
                        if (results != null)
                        {
                            ResultArea.IsContentHidden = false;
                            ResultArea.SlideDirection = Direction.Down;
                            ResultArea.AnimationsEnabled = true;
                            // Each new result gets a fresh view.
                            ResultArea.Content = new TestResultView(
                                viewModel.LastTestResults,
                                viewModel.UVMeasurement,
                                viewModel.VWMeasurement,
                                viewModel.WUMeasurement,
                                viewModel.TempMeasurement);
                        }
                    }
                });
            };
        }
    }
}
