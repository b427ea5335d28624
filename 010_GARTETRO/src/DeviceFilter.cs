namespace GARTETRO {
	/**
	 * @brief Base device filter; by default no device is included.
	 */
	public class DeviceFilter {
		/**
		 * @brief Checks whether the device matches the filter.
		 */
		virtual public bool IsDeviceIncluded(Device device) {
			// Returning false means a plain DeviceFilter yields an empty device list.
			return false;
		}
	}

	/**
	 * @brief A filter that lets through all devices.
	 */
	public class UnfilteredDeviceFilter : DeviceFilter {
		/// <summary>
		/// Includes every device, null included, since the argument is never read.
		/// </summary>
		override public bool IsDeviceIncluded(Device device) {
			return true;
		}
	}
}
