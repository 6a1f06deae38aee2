namespace System.IO.I2C
{
    public interface IDac
    {
        /// <summary>
        /// Exposes the converter's output channels as a single collection.
        /// </summary>
        DacChannelCollection Channels { get; }
    }
}
