using System.Windows;
using System.Windows.Controls;
using Quarovel.Wpf;

namespace ElectricMotorTest.Wpf;

/// <summary>
/// Interaction logic for HazardousVoltageControl.xaml
/// </summary>
internal partial class HazardousVoltageControl : Border
{
    private readonly Action userAcceptCallback;

    /// <summary>
    /// Initializes a new instance of the <see cref="HazardousVoltageControl"/>
    /// object.
    /// </summary>
    /// <param name="userAcceptCallback">
    /// Method to call when user accepts a hazardous voltage warning.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="userAcceptCallback"/> is <see langword="null"/>.
    /// </exception>
    public HazardousVoltageControl(Action userAcceptCallback)
    {
        // The null check runs before InitializeComponent, so a control is never built without a
        // callback.
        Validator.ThrowIfNull(userAcceptCallback, nameof(userAcceptCallback));

        this.InitializeComponent();
        this.userAcceptCallback = userAcceptCallback;
    }

    /// <summary>
    /// Accepting the warning only hands control to the callback; the control does not remove
    /// itself.
    /// </summary>
    private void ContinueButton_Click(object? sender, RoutedEventArgs e)
    {
        this.userAcceptCallback();
    }
}
