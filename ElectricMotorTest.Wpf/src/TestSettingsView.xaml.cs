using ElectricMotorTest.ViewModel;
using MilliohmTester;
using MilliohmTester.Wpf.Controls;
using MilliohmTester.ViewModel;
using Quarovel;
using Quarovel.Wpf.Controls;
using Velbebex.Development;
using System.Windows;
using System.Windows.Controls;

namespace ElectricMotorTest.Wpf
{
    /// <summary>
    /// Interaction logic for TestSettingsView.xaml
    /// </summary>
    public partial class TestSettingsView : Border, ISidePanel
    {
        private void ConductorEditControl_SelectedConductorChanged(object? sender, RoutedEventArgs e)
        {
            // The conductor is stored before SaveSettings runs, so the saved settings hold the new
            // choice rather than the old one.
            ViewModelProvider.GetElectricMotorTestViewModel().UpdateSelectedConductor(((ConductorEditor)sender!).SelectedConductor);
            ViewModelProvider.GetElectricMotorTestViewModel().SaveSettings();
        }

        public TestSettingsView(Action closeCallback)
        {
            m_closeCallback = closeCallback;
            InitializeComponent();
            DataContext = ViewModelProvider.GetTestSettingsViewModel();
            // SelectConductor returns false when the stored conductor cannot be selected; the
            // library default is then used so the editor never opens with nothing chosen.
            if (!ConductorEditControl.SelectConductor(ViewModelProvider.GetElectricMotorTestViewModel().SelectedConductor()))
            {
                ConductorEditControl.SelectConductor(ConductorManager.Current.Default);
            }
        }

        public string Caption
        {
            get => ElectricMotorTest.Properties.Resources.ButtonTestSetup;
        }

        public bool PopupVisible
        {
            get => ConductorEditControl.PopupVisible;
        }

        public bool ClosePopup()
        {
            // Reports whether the keypad was open, so the host's Escape closes it before the panel.
            bool wasVisible = ConductorEditControl.PopupVisible;
            ConductorEditControl.PopupVisible = false;
            return wasVisible;
        }

        public void Close()
        {
            // Null-conditional call, so closing does nothing when no callback was given.
            m_closeCallback?.Invoke();
        }

        private readonly Action m_closeCallback;
    }
}
