using System.Windows.Controls;
using System.Windows.Input;

namespace ElectricMotorTest.Wpf;

/// <summary>
/// Interaction logic for TestInProgressView.xaml
/// </summary>
internal partial class TestInProgressView : Border
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TestInProgressView"/> object.
    /// </summary>
    public TestInProgressView()
    {
        this.InitializeComponent();
        // The wait cursor is shown while the pointer is over this view during a test.
        this.Cursor = Cursors.Wait;
    }
}
