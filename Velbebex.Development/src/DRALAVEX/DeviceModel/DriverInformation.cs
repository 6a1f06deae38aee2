namespace DRALAVEX.DeviceModel;

/// <summary>
/// The driver a device runs on. Devices hand it on; no caller reads it.
/// </summary>
public class DriverInformation
{
    public DriverInformation(string manufacturer, string name, Version version, Version fileVersion)
    {
    }
}
