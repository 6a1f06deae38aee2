/*
 * Maps a SidePanelPosition to a WPF HorizontalAlignment for bindings, and back again. Only Right
 * maps to Right in either direction; every other value falls to Left.
 */
using System.Windows;
using System.Windows.Data;


namespace OBDAVIA.Wpf.Converters;

[ValueConversion(typeof(SidePanelPosition), typeof(HorizontalAlignment))]
class SidePanelPositionToHorizontalAlignmentConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
    {
        // Unboxing expects a SidePanelPosition, so a null or a value of another type throws
        // instead of returning a fallback.
        SidePanelPosition position = (SidePanelPosition)value!;
        return position == SidePanelPosition.Right ? HorizontalAlignment.Right : HorizontalAlignment.Left;
    }

	public object ConvertBack(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture)
	{
		HorizontalAlignment alignment = (HorizontalAlignment)value!;
		return alignment == HorizontalAlignment.Right ? SidePanelPosition.Right : SidePanelPosition.Left;
    }
}
