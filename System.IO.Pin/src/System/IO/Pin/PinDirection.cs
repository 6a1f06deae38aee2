namespace System.IO.Pin
{
    /// <summary>
    /// The I/O direction of a pin; a new pin starts as <see cref="Input"/>.
    /// </summary>
    public enum PinDirection
    {
        Input,
        Output,
        HiZ
    }
}
