namespace Velbebex.Development
{
    /// <summary>
    /// The GPIF clock rates SetGPIFFrequency accepts, in hertz.
    /// </summary>
    public enum Freq
    {
        SPEED_6MHZ = 6000000,
        SPEED_10MHZ = 10000000
    }
}
