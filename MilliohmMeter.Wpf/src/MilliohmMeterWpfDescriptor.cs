/*
 * Builds the WPF descriptor for the plugin by loading its icon from a resource dictionary in the
 * MilliohmMeter.Wpf assembly at construction, and hands out new plugin instances whose Descriptor
 * points back to this object.
 */
using System.Windows;
using Quarovel.Wpf.Plugins;

namespace MilliohmMeter.Wpf;

/// <summary>
/// Class representing the descriptor of the MilliohmMeter plugin (WPF version).
/// </summary>
public class MilliohmMeterWpfDescriptor : MilliohmMeterDescriptor, IQuarovelWpfPluginDescriptor
{
    /// <inheritdoc />
    public MilliohmMeterWpfDescriptor()
    {
        var dict = new ResourceDictionary();
        dict.Source = new System.Uri("/MilliohmMeter.Wpf;component/Resources/Icon.xaml",
            System.UriKind.Relative);
        var icon = dict["Icon"];

        // A missing or non-image Icon entry falls back to an empty DrawingImage, so Icon is never
        // null.
        _icon = icon is System.Windows.Media.ImageSource source ? source : new System.Windows.Media.DrawingImage();
    }

    private readonly System.Windows.Media.ImageSource _icon;
    /// <inheritdoc />
    public System.Windows.Media.ImageSource Icon => _icon;

    /// <inheritdoc />
    public override Quarovel.Plugins.IQuarovelPlugin GetPluginInstance()
        => new MilliohmMeterWpfPlugin { Descriptor = this };
}
