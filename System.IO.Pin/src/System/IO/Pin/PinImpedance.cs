namespace System.IO.Pin
{
    /// <summary>
    /// Whether a pin's drive (or impedance) flag is set, sent to the firmware as a byte.
    /// </summary>
    public enum PinImpedance
    {
        Disable = 0,
        Enable = 1
    }
}
