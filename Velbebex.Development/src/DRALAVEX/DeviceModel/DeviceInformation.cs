namespace DRALAVEX.DeviceModel;

/// <summary>
/// What a device tells about itself; a test result keeps it, so it is serializable. Manufacturer
/// and model are taken but read by no caller. The calibration date is not in the constructor and
/// keeps its default.
/// </summary>
[Serializable]
public class DeviceInformation
{
    public DeviceInformation(string manufacturer, string name, string model, string serialNumber, Version version)
    {
        Name = name;
        SerialNumber = serialNumber;
        Version = version;
    }

    public string Name { get; }

    public string SerialNumber { get; }

    public Version Version { get; }

    public DateTime CalibrationDate { get; }
}
