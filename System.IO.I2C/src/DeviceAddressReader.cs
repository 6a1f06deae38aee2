/// <summary>
/// Static holder for one instance; readers must handle null.
/// </summary>
internal sealed class DeviceAddressReader
{
    internal static DeviceAddressReader Current;
}
