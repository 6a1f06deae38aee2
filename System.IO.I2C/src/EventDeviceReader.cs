/// <summary>
/// Holds one shared instance; null until it is assigned.
/// </summary>
internal sealed class EventDeviceReader
{
    internal static EventDeviceReader Current;
}
