using Velbebex.Development.Devices;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace MilliohmTester
{
	/// <summary>
	/// Tells whether a winding carries current: with the relays already set by the caller, the
	/// readings of the pair's ADC row must settle within the tolerance before the timeout.
	/// </summary>
	public static class InductanceMatcher
	{
		/// <summary>
		/// Reads batches of <paramref name="passCount"/> samples until every sample of row
		/// <paramref name="channel"/> lies within <paramref name="tolerance"/> (a fraction of their
		/// mean) of that mean, and returns that batch. A row that does not settle, such as an open
		/// connection reading zero, throws <see cref="TimeoutException"/> once the timeout has passed;
		/// at least one batch is always read.
		/// </summary>
		public static int[][] Measure(IQuarovel device, int channel, int passCount, double tolerance, TimeSpan timeout, CancellationToken token)
		{
			Stopwatch stopwatch = Stopwatch.StartNew();
			do
			{
				token.ThrowIfCancellationRequested();
				int[][] readings = device.GetAdcReadings(passCount, token);
				double mean = readings[channel].Average();
				if (readings[channel].All(reading => Math.Abs(reading - mean) < tolerance * Math.Abs(mean)))
				{
					return readings;
				}
			}
			while (stopwatch.Elapsed < timeout);
			throw new TimeoutException($"ADC channel {channel} did not settle within {timeout}.");
		}
	}
}
