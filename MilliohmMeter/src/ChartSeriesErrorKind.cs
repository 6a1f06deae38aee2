/*
 * Enumerates chart series error kinds as ints; a zero-initialized value is None.
 */
namespace MilliohmMeter;

public enum ChartSeriesErrorKind : int
{
    None,
    OutOfBounds,
    OutOfRange,
}
