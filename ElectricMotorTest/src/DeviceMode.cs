namespace ElectricMotorTest
{
    /// <summary>
    /// What a conductor is asked for: the test about to run.
    /// </summary>
    public enum DeviceMode
    {
        CurrentTest
    }
}
