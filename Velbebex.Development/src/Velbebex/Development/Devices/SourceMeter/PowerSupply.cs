namespace Velbebex.Development.Devices.SourceMeter;
/// <summary>
/// The supply's measuring amplifier.
/// </summary>
public static class PowerSupply {

    /// <summary>
    /// The amplification, in volts per volt, of each gain code of the ADC: code n amplifies by 2^n
    /// (the GAIN_ALL2 register value sets code 1, a gain of 2, on every channel).
    /// </summary>
    public static readonly double[] GainVoltsPerVoltMultipliers = { 1, 2, 4, 8, 16, 32, 64, 128 };
}
