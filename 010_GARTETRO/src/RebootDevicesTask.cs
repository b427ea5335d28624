using System;
using System.Collections.Generic;

namespace GARTETRO
{
	public class RebootDevicesTask : DevicesActionTask
	{
		/// <summary>
		/// Initializes a new reboot task for the given devices.
		/// </summary>
		/// <param name="devices">The devices to reboot.</param>
		public RebootDevicesTask(List<Device> devices)
			: base(devices, "Reboot", "Rebooting the given devices")
		{
		}

		protected override string ActionText
		{
			get { return "reboot"; }
		}

		protected override string GetStartLine(Device device)
		{
			return String.Format ("{0} reboot.", device.GetNameAndIPAddress());
		}

		protected override bool Perform(Device device, Obnenex.Log log)
		{
			return device.Reboot (log);
		}
	}
}
