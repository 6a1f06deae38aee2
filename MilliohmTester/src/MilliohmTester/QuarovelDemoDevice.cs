using Velbebex.Development.Devices;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DRALAVEX.DeviceModel;

namespace MilliohmTester
{

	public partial class QuarovelDemoDevice : IQuarovel
	{
		// Made-up resistances in ohms read by ADC rows 1 to 3 (windings UV, UW, VW) against the
		// reference resistor of row 0. They lie above the reference, so the meter's working less
		// holding pulse (row 0) stays positive too.
		private static readonly double[] _rowOhms = { 1.0, 1.512, 1.498, 1.505 };
		private const double ReferenceCounts = 1_000_000;

		private DeviceStates _state;
		private RelaySetting _currentRelay;

		public DeviceStates State { get => _state; private set => _state = value; }

		public DeviceInformation DeviceInformation => new DeviceInformation("Velbebex Technology", "MT03A Demo Device", "MT03A-Demo", "XXXXX/XXXX", new Version());

		public DriverInformation DriverInformation => new DriverInformation("Velbebex Technology", "MT03A Demo Device", new Version(0, 0, 0, 0), new Version());

		public RelaySetting CurrentRelay { get => _currentRelay; private set => _currentRelay = value; }

		public IEnumerable<CalibrationResult> ADCCalibration()
		{
			return Array.Empty<CalibrationResult>();
		}

		public void Close()
		{
			// Only an open device moves to Closed; closing again leaves the state unchanged.
			if (State == DeviceStates.Open)
				State = DeviceStates.Closed;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public int[][] GetAdcReadings(int numberOfReadings)
		{
			return GetAdcReadings(numberOfReadings, CancellationToken.None);
		}

		public int[][] GetAdcReadings(int numberOfReadings, CancellationToken token)
		{
			// Waits 110 ms per reading, so 20 readings block for 2.2 s; the token is never checked
			// here, so this overload cannot be cancelled.
			Thread.Sleep(numberOfReadings * 110);

			return GenerateAdcReadings(numberOfReadings);
		}

		public int[][] GetAdcReadings(int numberOfReadings, int inductancePassCount, double inductanceTolerance, TimeSpan inductanceTimeout)
		{
			return GetAdcReadings(numberOfReadings, inductancePassCount, inductanceTolerance, inductanceTimeout, CancellationToken.None);
		}

		public int[][] GetAdcReadings(int numberOfReadings, int inductancePassCount, double inductanceTolerance, TimeSpan inductanceTimeout, CancellationToken token)
		{
			// Sleeps 110 ms per reading and checks the token after each one, so cancellation takes
			// effect within one reading's delay.
			for (int i = 0; i < numberOfReadings; i++)
			{
				Thread.Sleep(110);
				token.ThrowIfCancellationRequested();
			}

			return GenerateAdcReadings(numberOfReadings);
		}

		public double GetTemperatureReading()
		{
			// Fixed reading, so every temperature-based result stays the same from run to run.
			return 275.5;
		}

		public void InitialiseConfigRegisters()
		{
		}

		public void UserConfigRegisters(ADCWriteContents osrSet, ADCWriteContents gcDelay)
		{
			// The demo has no ADC registers to configure.
		}

		public Task PollAdcReadings(int readingsPerPoll, int delay, DataReady callback, int inductancePassCount, double inductanceTolerance, TimeSpan inductanceTimeout, CancellationToken ct)
		{
			// Hands readings and temperature to the callback every delay ms until ct is cancelled,
			// which ends the task as cancelled.
			return Task.Run(async () =>
			{
				while (true)
				{
					int[][] readings = GetAdcReadings(readingsPerPoll, inductancePassCount, inductanceTolerance, inductanceTimeout, ct);
					callback(readings, GetTemperatureReading());
					await Task.Delay(delay, ct).ConfigureAwait(false);
				}
			}, ct);
		}

		private int[][] GenerateAdcReadings(int numberOfReadings)
		{
			// Row 0 always reads the reference resistor; the row of the winding the relays connect
			// (with one phase disconnected, the other two) reads it against that; other rows read noise.
			int row = CurrentRelay switch
			{
				RelaySetting.DisconnectPhaseU => 3,
				RelaySetting.DisconnectPhaseV => 2,
				RelaySetting.DisconnectPhaseW => 1,
				_ => CurrentRelay.AsMotorPhase().PhaseAdcIndex()
			};
			var readings = new int[5][];
			for (int i = 0; i < readings.Length; i++)
			{
				readings[i] = new int[numberOfReadings];
				for (int j = 0; j < numberOfReadings; j++)
				{
					readings[i][j] = (int)((i == 0 || i == row) ? ReferenceCounts * _rowOhms[i] : 0) + Random.Shared.Next(-100, 101);
				}
			}
			return readings;
		}

		public bool InstallTempProbeFirmwareIfNeeded()
		{
			// Reports that no firmware was installed, so callers skip the firmware-update message.
			return false;
		}

		public void Open()
		{
			// Only a closed device opens, so a repeated Open call has no effect.
			if (State == DeviceStates.Closed)
				State = DeviceStates.Open;
		}

		public void SetRelays(RelaySetting channel)
		{
			// Only records the setting so that CurrentRelay reports it back.
			CurrentRelay = channel;
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
