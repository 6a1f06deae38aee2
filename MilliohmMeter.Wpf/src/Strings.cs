using System.Resources;

namespace MilliohmMeter.Wpf;

/// <summary>
/// The plug-in's own texts, read from Strings.resx in the current UI culture.
/// </summary>
internal static class Strings
{
    public static ResourceManager ResourceManager { get; } = new("MilliohmMeter.Wpf.Strings", typeof(Strings).Assembly);

    /// <summary>The caption of the channel panel.</summary>
    public static string Channel => ResourceManager.GetString("CHANNel")!;
}
