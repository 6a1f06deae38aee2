/*
 * Lists stop reasons as int values; a zero-initialized value is Configuration.
 */
namespace MilliohmMeter;

public enum StopReason : int
{
    Configuration,
    Cancelled,
    Fault
}
