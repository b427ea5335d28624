using System;
using System.Collections.Generic;

namespace GARTETRO
{
	public class UpgradeFirmwareFromFolderTask : DevicesActionTask
	{
		/// <summary>
		/// The folder that contains the firmware file(s) or folders.
		/// </summary>
		/// <remarks>
		/// This argument has the same value for all devices.
		/// </remarks>
		private string _folder;

		/// <summary>
		/// Initializes a new offline firmware upgrade task by a specific device type and firmware file.
		/// </summary>
		/// <param name="devices">The devices of which the firmware needs to be upgraded.</param>
		/// <param name="folder">The file or folder that contains the firmware file(s) or folders.</param>
		public UpgradeFirmwareFromFolderTask(List<Device> devices, string folder)
			: base(devices, "Firmware upgrade", "Upgrading the firmware of the given devices")
		{
			_folder = folder;
		}

		protected override string ActionText
		{
			get { return "firmware upgrade"; }
		}

		protected override string GetStartLine(Device device)
		{
			return String.Format ("{0} model {1} firmware upgrade using folder {2}.", device.GetNameAndIPAddress(), device.ModelName, _folder);
		}

		protected override bool Perform(Device device, Obnenex.Log log)
		{
			return device.UpgradeFirmwareFromFolder (_folder, log);
		}

		protected override bool ReportsDeviceProgress
		{
			get { return true; }
		}
	}
}
