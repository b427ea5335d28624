using System;
using System.Collections.Generic;

namespace GARTETRO
{
	public class UpgradeFirmwareFromFileTask : DevicesActionTask
	{
		/// <summary>
		/// The firmware file.
		/// </summary>
		/// <remarks>
		/// This argument has the same value for all devices.
		/// </remarks>
		private string _file;

		/// <summary>
		/// Initializes a new firmware upgrade task of the given devices from one firmware file.
		/// </summary>
		/// <param name="devices">The devices of which the firmware needs to be upgraded.</param>
		/// <param name="file">The firmware file.</param>
		public UpgradeFirmwareFromFileTask(List<Device> devices, string file)
			: base(devices, "Firmware upgrade", "Upgrading the firmware of the given devices")
		{
			_file = file;
		}

		protected override string ActionText
		{
			get { return "firmware upgrade"; }
		}

		protected override string GetStartLine(Device device)
		{
			return String.Format ("{0} model {1} firmware upgrade using file {2}.", device.GetNameAndIPAddress(), device.ModelName, _file);
		}

		protected override bool Perform(Device device, Obnenex.Log log)
		{
			return device.UpgradeFirmwareFromFile (_file, log);
		}

		protected override bool ReportsDeviceProgress
		{
			get { return true; }
		}
	}
}
