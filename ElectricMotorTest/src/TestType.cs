namespace ElectricMotorTest
{
    /// <summary>
    /// The steps of a test in the order they run: connection checks, temperature, both directions
    /// of each phase pair.
    /// </summary>
    public enum TestType
    {
        None,
        UV_ConnectionCheck,
        VW_ConnectionCheck,
        WU_ConnectionCheck,
        Temperature,
        UV,
        VU,
        VW,
        WV,
        WU,
        UW,
        Complete
    }
}
