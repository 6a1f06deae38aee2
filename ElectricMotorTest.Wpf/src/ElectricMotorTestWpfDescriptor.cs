using System.Windows;
using System.Windows.Media;
using Quarovel.Plugins;
using Quarovel.Wpf.Plugins;

namespace ElectricMotorTest.Wpf;

/// <summary>
/// Contains information about the Electric Motor Test plugin for WPF
/// applications.
/// </summary>
public class ElectricMotorTestWpfDescriptor : ElectricMotorTestDescriptor, IQuarovelWpfPluginDescriptor
{
    private readonly ImageSource image;

    /// <summary>
    /// Initializes a new instance of the <see cref="ElectricMotorTestWpfDescriptor"/>
    /// object.
    /// </summary>
    public ElectricMotorTestWpfDescriptor()
    {
        // The icon is loaded from a XAML resource dictionary in this assembly, so a renamed file
        // or key only shows up at run time.
        var dictionary = new ResourceDictionary();
        dictionary.Source = new Uri("/ElectricMotorTest.Wpf;component/Resources/Icon.xaml", UriKind.RelativeOrAbsolute);
        ImageSource? found = dictionary["Icon"] as ImageSource;

        // A missing or non-image "Icon" entry falls back to an empty DrawingImage, so Icon is
        // never null and the constructor does not fail.
        this.image = found != null ? found! : new DrawingImage();
    }

    /// <summary>
    /// Gets the icon used to represent the plugin to the end user.
    /// </summary>
    public ImageSource Icon => this.image;

    /// <inheritdoc/>
    public override IQuarovelPlugin GetPluginInstance()
    {
        return new ElectricMotorTestWpfPlugin
        {
            // The plugin keeps a link back to the descriptor that created it, so each call hands out a
            // fresh instance tied to this descriptor.
            Descriptor = this
        };
    }
}
