/// <summary>
/// Static slot for a shared instance; starts out null.
/// </summary>
internal sealed class BusDeviceAccess
{
    internal static BusDeviceAccess Current;
}
