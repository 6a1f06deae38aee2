/*
 * Averages raw ADC counts and turns them into amps, using a gain multiplier and a calibration
 * result, or into ohms, as a ratio against a reference reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velbebex.Development.Devices;
using Velbebex.Development.Devices.SourceMeter;

namespace MilliohmTester;

public static class AdcHelper
{
    public static double ToAmps(IEnumerable<int> adcReading, IEnumerable<CalibrationResult> calibrationResults)
    {
        ArgumentNullException.ThrowIfNull(adcReading, nameof(adcReading));
        ArgumentNullException.ThrowIfNull(calibrationResults, nameof(calibrationResults));

        double averageCounts = adcReading.Average();

        try
        {
            // First() throws InvalidOperationException when there is no calibration result, which
            // sends control to the uncalibrated fallback below; an empty adcReading throws from
            // Average() above, outside this catch.
            return (PowerSupply.GainVoltsPerVoltMultipliers[0] * averageCounts) / calibrationResults.First().GainCoefficient;
        }
        catch (InvalidOperationException)
        {
            return averageCounts * PowerSupply.GainVoltsPerVoltMultipliers[2];
        }
    }

    public static double ToOhms(IEnumerable<int> adcReading, IEnumerable<int> referenceReading)
    {
        ArgumentNullException.ThrowIfNull(adcReading, nameof(adcReading));
        ArgumentNullException.ThrowIfNull(referenceReading, nameof(referenceReading));

        return adcReading.Average() / referenceReading.Average();
    }
}
