namespace System.IO.Pin
{
    /// <summary>
    /// The power state of a pin, cast from and to firmware bytes.
    /// </summary>
    public enum PinState
    {
        Low = 0,
        High = 1
    }
}
