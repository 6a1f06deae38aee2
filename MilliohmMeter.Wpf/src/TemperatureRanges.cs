namespace MilliohmMeter.Wpf;

/// <summary>
/// The ranges the temperature selector offers: one per <see cref="RangeMode"/> (Off hides the temperature).
/// </summary>
internal static class TemperatureRanges
{
    public static IReadOnlyList<string> All => ResistanceRanges.All;
}
