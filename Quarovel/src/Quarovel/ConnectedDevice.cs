namespace Quarovel
{
  /// <summary>
  /// Exposes model, serial and driver read-only; the backing fields are set only by the constructor.
  /// </summary>
  public class ConnectedDevice
  {
    private readonly string _model;
    private readonly string _serial;
    private readonly string _driver;

    public ConnectedDevice(string model, string serial, string driver)
    {
      _model = model;
      _serial = serial;
      _driver = driver;
    }

    /// <summary>
    /// Returns the friendlyName of the connected device.
    /// </summary>
    public string Model => _model;
    /// <summary>
    /// Serial number of the device.
    /// </summary>
    public string Serial => _serial;
    /// <summary>
    /// The driver that was used to communicate with the device.
    /// </summary>
    public string Driver => _driver;
  }
}
