namespace MilliohmMeter.Wpf;

/// <summary>
/// What the range selectors show for a <see cref="RangeMode"/>.
/// </summary>
internal static class RangeModeExtensions
{
    /// <summary>
    /// The range a selector shows in this mode: the mode's name from Strings.resx (Off, Manual, Auto).
    /// </summary>
    public static string ToCeilingRange(this RangeMode mode) => Strings.ResourceManager.GetString(mode.ToString())!;
}
