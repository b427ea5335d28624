using System;
using System.Collections.Generic;

namespace GARTETRO
{
	public class FactoryDefaultsTask : DevicesActionTask
	{
		/// <summary>
		/// True to keep the network settings of the devices.
		/// </summary>
		/// <remarks>
		/// This argument has the same value for all devices.
		/// </remarks>
		private bool _keepNetworkSettings;

		/// <summary>
		/// Initializes a new factory defaults task for the given devices.
		/// </summary>
		/// <param name="devices">The devices to reset to factory defaults.</param>
		/// <param name="keepNetworkSettings">True to keep the network settings of the devices.</param>
		public FactoryDefaultsTask(List<Device> devices, bool keepNetworkSettings)
			: base(devices, "Factory defaults", "Resetting the given devices to factory defaults")
		{
			_keepNetworkSettings = keepNetworkSettings;
		}

		protected override string ActionText
		{
			get { return "reset to factory defaults"; }
		}

		protected override string GetStartLine(Device device)
		{
			return String.Format ("{0} reset to factory defaults{1}.", device.GetNameAndIPAddress(), _keepNetworkSettings ? ", keeping the network settings" : "");
		}

		protected override bool Perform(Device device, Obnenex.Log log)
		{
			return device.FactoryDefaults (_keepNetworkSettings, log);
		}

		protected override void Succeeded(Device device, Obnenex.Log log)
		{
			// Without its network settings the device comes back at an unknown
			// address, so its entry is taken offline until it is detected again.
			if (!_keepNetworkSettings)
			{
				device.ForcedOffline = true;
				Obnenex.Log.WriteLine (log, String.Format ("{0} is marked as forced offline.", device.GetNameAndIPAddress()), false);
			}
		}
	}
}
