using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quarovel.Wpf.Controls;

/// <summary>
/// A <see cref="Button"/> that draws a <see cref="System.Windows.Media.Geometry"/>, filled with its foreground, beside its content.
/// </summary>
public class GeometryButton : Button
{
    /// <summary>
    /// Backing field for the Geometry property.
    /// </summary>
    public static readonly DependencyProperty GeometryProperty =
            DependencyProperty.Register(nameof(Geometry), typeof(Geometry), typeof(GeometryButton));

    static GeometryButton()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(GeometryButton), new FrameworkPropertyMetadata(typeof(GeometryButton)));
    }

    /// <summary>
    /// Gets or sets the drawn <see cref="System.Windows.Media.Geometry"/>.
    /// </summary>
    public Geometry Geometry { get => (Geometry)GetValue(GeometryProperty); set => SetValue(GeometryProperty, value); }
}
