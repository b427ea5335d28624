using System;

namespace GARTETRO
{
	/**
	 * @brief A filter that lets through the devices in which a text is found: in one property, or
	 * in any of the properties shown in the device list.
	 */
	public class TextSearchDeviceFilter : DeviceFilter
	{
		/// <summary>
		/// The device properties a text is searched in; Any searches all of them.
		/// </summary>
		public enum Properties
		{
			Any,
			IPAddress,
			SubnetMask,
			DefaultGateway,
			Name,
			ModelName,
			ProductType,
			SerialNumber,
			MacAddress,
			FirmwareVersion,
			Status
		}

		private Properties _byProperty;
		private string _searchText;

		public TextSearchDeviceFilter(Properties byProperty, string searchText)
		{
			_byProperty = byProperty;
			_searchText = searchText;
		}

		/// <summary>
		/// The property by its name (e.g. "ModelName" or "Model name", in any case); an unknown
		/// name searches all properties.
		/// </summary>
		public TextSearchDeviceFilter(string byProperty, string searchText)
			: this(ParseProperty(byProperty), searchText)
		{
		}

		public Properties ByProperty
		{
			get { return _byProperty; }
		}

		public string SearchText
		{
			get { return _searchText ?? ""; }
		}

		override public bool IsDeviceIncluded(Device device)
		{
			return IsMatch(device, _byProperty, _searchText);
		}

		/// <summary>
		/// True when the text is found, ignoring case, in the property of the device. An empty
		/// text matches every device, no device (null) matches nothing.
		/// </summary>
		public static bool IsMatch(Device device, Properties byProperty, string searchText)
		{
			if (device == null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(searchText))
			{
				return true;
			}

			if (byProperty == Properties.Any)
			{
				foreach (Properties property in Enum.GetValues(typeof(Properties)))
				{
					if (property != Properties.Any && Contains(GetPropertyText(device, property), searchText))
					{
						return true;
					}
				}
				return false;
			}
			return Contains(GetPropertyText(device, byProperty), searchText);
		}

		public static bool IsMatch(Device device, string byProperty, string searchText)
		{
			return IsMatch(device, ParseProperty(byProperty), searchText);
		}

		/// <summary>
		/// The property named (spaces and case do not matter); Any for an unknown name.
		/// </summary>
		public static Properties ParseProperty(string byProperty)
		{
			if (!string.IsNullOrEmpty(byProperty))
			{
				string name = byProperty.Replace(" ", "");
				foreach (Properties property in Enum.GetValues(typeof(Properties)))
				{
					if (string.Equals(property.ToString(), name, StringComparison.OrdinalIgnoreCase))
					{
						return property;
					}
				}
			}
			return Properties.Any;
		}

		private static string GetPropertyText(Device device, Properties property)
		{
			switch (property)
			{
				case Properties.IPAddress: return device.IPAddress.ToString();
				case Properties.SubnetMask: return device.SubnetMask.ToString();
				case Properties.DefaultGateway: return device.DefaultGateway.ToString();
				case Properties.Name: return device.Name;
				case Properties.ModelName: return device.ModelName;
				case Properties.ProductType: return device.ProductType;
				case Properties.SerialNumber: return device.SerialNumber;
				case Properties.MacAddress: return device.MacAddress;
				case Properties.FirmwareVersion: return device.FirmwareVersion;
				case Properties.Status: return device.StateString;
				default: return "";
			}
		}

		private static bool Contains(string text, string searchText)
		{
			return !string.IsNullOrEmpty(text) && text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}
}
