/*
 * Derives one channel's calibration from raw positive and negative reading arrays. Each array is
 * averaged, truncated to int, masked through ClipValue and scaled to volts. The coefficient comes
 * from the gap between the two voltages, the gain coefficient scales it, and the explicit int
 * conversion turns that gain into a register code.
 */
namespace Velbebex.Development.Devices;
public struct CalibrationResult {

    const double cov = 0.16;
    const double FullScaleCount = 8388607.998;

    readonly int channel;
    readonly double avgPosVolt;
    readonly double avgNegVolt;
    readonly double coeff;
    readonly double gainCoeff;

    internal CalibrationResult(int channel, int[] positiveReadings, int[] negativeReadings) {
        if (channel < ConstantDecoder.byd(0)) {
            throw new ArgumentOutOfRangeException(StringResources.GetString(15778), StringResources.GetString(15804));
        }
        this.channel = channel;
        // Both voltage averages must be computed before the coefficients, because the coefficient
        // lines read them.
        avgPosVolt = ToDouble(CalculateClipped(positiveReadings));
        avgNegVolt = ToDouble(CalculateClipped(negativeReadings));
        // Equal averages make the denominator zero, which gives an infinite or NaN coefficient
        // rather than an exception.
        coeff = ConstantDecoder.eib(7) / (AveragePositiveVolts - AverageNegativeVolts);
        gainCoeff = ConstantDecoder.eib(8) * Coefficient;
    }

    public readonly int Channel => channel;
    public readonly double AveragePositiveVolts => avgPosVolt;
    public readonly double AverageNegativeVolts => avgNegVolt;
    public readonly double Coefficient => coeff;
    public readonly double GainCoefficient => gainCoeff;

    /// <summary>
    /// The gain as a 24-bit register code: the coefficient times the full-scale count, truncated.
    /// </summary>
    public static explicit operator int(CalibrationResult result) => (int)(result.gainCoeff * FullScaleCount);

    /// <summary>
    /// Average throws on an empty array, and the int cast truncates toward zero, so 2.7 becomes 2
    /// and -2.7 becomes -2.
    /// </summary>
    static int CalculateClipped(int[] readings) => ClipValue((int)readings.Average());

    static int ClipValue(int average) {
        // When every bit of the first mask is set, extra bits are combined into the masked value;
        // otherwise only the masked bits are kept.
        if ((average & ConstantDecoder.byd(257)) == ConstantDecoder.byd(257)) {
            return ConstantDecoder.byd(249) | (average & ConstantDecoder.byd(258));
        }
        return average & ConstantDecoder.byd(258);
    }

    static double ToDouble(int value) => ClipValue(value) * ConstantDecoder.eib(9);
}
