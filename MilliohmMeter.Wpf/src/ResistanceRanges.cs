namespace MilliohmMeter.Wpf;

/// <summary>
/// The ranges the resistance selector offers: one per <see cref="RangeMode"/>.
/// </summary>
internal static class ResistanceRanges
{
    public static IReadOnlyList<string> All { get; } = Enum.GetValues<RangeMode>().Select(mode => mode.ToCeilingRange()).ToArray();
}
