using System.Windows;
using System.Windows.Controls;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// Shows that the device is being searched for and how to connect it (the texts come from Quarovel's resources).
/// </summary>
public class DeviceConnectionControl : Control
{
    /// <summary>
    /// Backing field for the DeviceFullName property.
    /// </summary>
    public static readonly DependencyProperty DeviceFullNameProperty =
            DependencyProperty.Register(nameof(DeviceFullName), typeof(string), typeof(DeviceConnectionControl));

    /// <summary>
    /// Backing field for the DeviceType property.
    /// </summary>
    public static readonly DependencyProperty DeviceTypeProperty =
            DependencyProperty.Register(nameof(DeviceType), typeof(string), typeof(DeviceConnectionControl));

    static DeviceConnectionControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DeviceConnectionControl), new FrameworkPropertyMetadata(typeof(DeviceConnectionControl)));
    }

    /// <summary>
    /// Gets or sets the full name of the device searched for; null shows the default device name.
    /// </summary>
    public string DeviceFullName { get => (string)GetValue(DeviceFullNameProperty); set => SetValue(DeviceFullNameProperty, value); }

    /// <summary>
    /// Gets or sets the short type name of the device; null shows the default device name.
    /// </summary>
    public string DeviceType { get => (string)GetValue(DeviceTypeProperty); set => SetValue(DeviceTypeProperty, value); }
}
