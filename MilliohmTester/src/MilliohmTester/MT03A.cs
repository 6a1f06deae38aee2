/*
 * Keeps scanning for an MT03A device until one opens, retrying once a second. Each device found is
 * opened; those that do not reach Open, or that throw an invalid-operation or disconnected device
 * exception, are disposed. On success the code updates the temperature probe firmware if needed,
 * logs the device details, initialises its registers and hands it to deviceAction.
 */
using NLog;
using Velbebex.Development.Devices;
using System;
using System.Threading;
using System.Threading.Tasks;
using DRALAVEX.DeviceModel;

namespace MilliohmTester
{
	public static class MT03A
	{
		private static readonly Logger _monitoringLogger = LogManager.GetCurrentClassLogger();

		public static async Task FindDevices(Action<IQuarovel> deviceAction, CancellationToken token = default(CancellationToken))
		{
			bool deviceConnected = false;
			while (!deviceConnected)
			{
				LogEventInfo logEvent = new LogEventInfo(LogLevel.Info, null, "Attempting to connect to Milliohm and Motor Tester Device.");
				_monitoringLogger.Log(logEvent);
				// This second event carries the "Device" category for the messages logged below,
				// and is reused for each of them.
				logEvent = new LogEventInfo { Level = LogLevel.Info };
				logEvent.Properties["category"] = "Device";
				foreach (IQuarovel device in DeviceManager.FindDevices())
				{
					try
					{
						// Once one device is connected, the rest of this scan's devices are
						// disposed rather than opened.
						if (deviceConnected)
						{
							device?.Dispose();
							continue;
						}
						DeviceManager.OpenDevice(device);
						if (device.State != DeviceStates.Open)
						{
							device?.Dispose();
							continue;
						}
						if (device.InstallTempProbeFirmwareIfNeeded())
						{
							logEvent.Message = "MT03A temperature sensor firmware updated.";
							_monitoringLogger.Log(logEvent);
						}
						logEvent.Message = $"Connected to {device.DeviceInformation.Name} {device.DeviceInformation.SerialNumber} calibrated {device.DeviceInformation.CalibrationDate:d}.";
						_monitoringLogger.Log(logEvent);
						device.InitialiseConfigRegisters();
						deviceAction?.Invoke(device);
						// Set only after deviceAction returns, so an exception it throws that is
						// not caught below ends the search without a connection.
						deviceConnected = true;
					}
					catch (DeviceInvalidOperationException)
					{
						device?.Dispose();
					}
					catch (DeviceDisconnectedException)
					{
						device?.Dispose();
					}
				}
				if (deviceConnected)
				{
					continue;
				}
				_monitoringLogger.Warn("Failed to detect device. Retry in 1 seconds.");
				// The token is observed only here; cancelling it ends the search with an
				// OperationCanceledException.
				await Task.Delay(TimeSpan.FromSeconds(1.0), token).ConfigureAwait(false);
			}
		}
	}
}
