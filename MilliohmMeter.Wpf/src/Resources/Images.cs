using System.Windows.Media;

namespace MilliohmMeter.Resources;

/// <summary>
/// The toolbar's images, drawn as plain shapes: the start/stop button's two faces, and the icons of the
/// channel, resistance and temperature selectors (001: degrees Celsius, 003: degrees Fahrenheit).
/// </summary>
internal static class Images
{
    private const string Thermometer = "M6,2 A2,2 0 0 1 10,2 V10 A4,4 0 1 1 6,10 Z ";

    /// <summary>The running face: a stop square.</summary>
    public static ImageSource Start_Stop_000_small { get; } = Draw("M4,4 H12 V12 H4 Z");

    /// <summary>The idle face: a start triangle.</summary>
    public static ImageSource Start_Stop_100_small { get; } = Draw("M4,2 L13,8 L4,14 Z");

    public static ImageSource Channel_small { get; } = Draw("M2,3 H14 V5 H2 Z M2,7 H14 V9 H2 Z M2,11 H14 V13 H2 Z");

    public static ImageSource Resistance_small { get; } = Draw("M0,7 H3 L4,4 L6,12 L8,4 L10,12 L12,4 L13,7 H16 V9 H12 L10,16 L8,8 L6,16 L4,8 L3,9 H0 Z");

    public static ImageSource Temperature_001_small { get; } = Draw(Thermometer + "M16,4 A3,3 0 1 0 16,10 V8.5 A1.5,1.5 0 1 1 16,5.5 Z");

    public static ImageSource Temperature_003_small { get; } = Draw(Thermometer + "M12,4 H16 V5.5 H13.5 V6.5 H15.5 V8 H13.5 V10 H12 Z");

    private static ImageSource Draw(string geometry)
    {
        var image = new DrawingImage(new GeometryDrawing(Brushes.Gray, null, Geometry.Parse(geometry)));
        image.Freeze();
        return image;
    }
}
