/*
 * Holds an immutable record of one test. It stores the three pair resistances and the temperature,
 * derives temperature-compensated values through the conductor, and computes the pairwise
 * percentage deviances and the largest absolute and percentage spreads.
 */
using System;
using DRALAVEX.DeviceModel;
using MilliohmTester;

namespace ElectricMotorTest
{
    [System.Serializable]
    public partial class TestResult
    {
        /// <summary>
        /// Resistances are in milliohm. Compensated values are corrected from the temperature to the
        /// conductor's reference; deviances are percentages of the pair's mean, the maximum
        /// deviances the largest difference between two windings.
        /// </summary>
        public TestResult(Conductor conductor, DeviceInformation testDevice, double temperature, double uv, double vw, double wu)
        {
            TestDevice = testDevice;
            // This is the local time at construction, not at measurement.
            TestDate = DateTime.Now;
            MeasuredTemperature = temperature;
            ReferenceTemperature = conductor.ReferenceTemperature;
            MeasuredUV = uv;
            MeasuredVW = vw;
            MeasuredWU = wu;
            // The compensation is computed here from the raw values, so callers pass uncompensated
            // averages.
            CompensatedUV = conductor.GetTemperatureAdjustedResistance(uv, temperature);
            CompensatedVW = conductor.GetTemperatureAdjustedResistance(vw, temperature);
            CompensatedWU = conductor.GetTemperatureAdjustedResistance(wu, temperature);
            // For example, uv 10 and vw 11 give |−1 / 10.5| × 100, about 9.52.
            DeviancePercentageUVVW = RelativeDeviance(uv, vw) * 100.0;
            DeviancePercentageUVWU = RelativeDeviance(uv, wu) * 100.0;
            DeviancePercentageVWWU = RelativeDeviance(vw, wu) * 100.0;
            // Computed in milliohms from the uncompensated values, so 10, 11 and 10.5 give 1.
            MaxDeviance = Math.Max(Math.Abs(uv - vw), Math.Max(Math.Abs(uv - wu), Math.Abs(vw - wu)));
            CompensatedMaxDeviance = Math.Max(Math.Abs(CompensatedUV - CompensatedVW), Math.Max(Math.Abs(CompensatedUV - CompensatedWU), Math.Abs(CompensatedVW - CompensatedWU)));
            MaxPercentDeviance = Math.Max(DeviancePercentageUVVW, Math.Max(DeviancePercentageUVWU, DeviancePercentageVWWU));
        }

        public DeviceInformation TestDevice { get; }
        public DateTime TestDate { get; }
        public double MeasuredTemperature { get; }
        public double ReferenceTemperature { get; }
        public double DeviancePercentageUVVW { get; }
        public double DeviancePercentageUVWU { get; }
        public double DeviancePercentageVWWU { get; }
        public double CompensatedVW { get; }
        public double CompensatedWU { get; }
        public double CompensatedUV { get; }
        public double MeasuredUV { get; }
        public double MeasuredVW { get; }
        public double MeasuredWU { get; }
        public double MaxDeviance { get; }
        public double CompensatedMaxDeviance { get; }
        public double MaxPercentDeviance { get; }

        /// <summary>
        /// Divides the difference by the pair's mean. When both values are 0, as in the result
        /// after failed connection checks, it gives NaN, and MaxPercentDeviance then becomes NaN as
        /// well because Math.Max returns NaN when either argument is NaN.
        /// </summary>
        private static double RelativeDeviance(double first, double second) { return System.Math.Abs(((first - second) / ((first + second) / 2.0))); }
    }
}
