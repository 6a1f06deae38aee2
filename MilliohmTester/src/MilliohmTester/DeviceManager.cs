using NLog;
using Velbebex.Development.Devices;
using System;
using System.Collections.Generic;

namespace MilliohmTester
{
	/// <summary>
	/// Finds and opens the MT03A boards on the USB bus for <see cref="MT03A.FindDevices"/>.
	/// </summary>
	public static class DeviceManager
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public static IEnumerable<IQuarovel> FindDevices()
		{
			try
			{
				return Quarovel.Enumerate();
			}
			catch (Exception ex)
			{
				// A USB layer that fails (no WinUSB on this machine) finds no device, so the search
				// loop retries instead of ending.
				_logger.Error(ex, "Failed to enumerate USB devices.");
				return Array.Empty<IQuarovel>();
			}
		}

		public static void OpenDevice(IQuarovel device)
		{
			device.Open();
		}
	}
}
