using ElectricMotorTest.ViewModel;
using Quarovel.Wpf.Controls;
using System.Windows.Controls;

namespace ElectricMotorTest.Wpf
{
    /// <summary>
    /// Interaction logic for TestResultView.xaml
    /// </summary>
    internal partial class TestResultView : Grid
    {
    }
}
