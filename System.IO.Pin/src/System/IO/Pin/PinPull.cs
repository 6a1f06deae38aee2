namespace System.IO.Pin
{
    /// <summary>
    /// The pull resistor of an input pin, sent to the firmware as a byte.
    /// </summary>
    public enum PinPull
    {
        None = 0,
        Up = 1
    }
}
