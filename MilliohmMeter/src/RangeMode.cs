/*
 * Lists range modes as int values; a zero-initialized value is Off.
 */
namespace MilliohmMeter;

public enum RangeMode : int
{
    Off,
    Manual,
    Auto
}
