using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Obnenex;

namespace GARTETRO
{
	public partial class Device
	{
		#region NetworkSettings

		/// <summary>
		/// Network settings of a device as addresses: DHCP, or a fixed address with mask and
		/// gateway. Two settings are equal when their values are.
		/// </summary>
		public class NetworkSettings : ICloneable
		{
			private Device _device;
			private bool _dhcp;
			private IPAddress _ipAddress;
			private IPAddress _subnetMask;
			private IPAddress _defaultGateway;

			public NetworkSettings(bool dhcp, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultGateway)
				: this(null, dhcp, ipAddress, subnetMask, defaultGateway)
			{
			}

			/// <summary>
			/// Settings of (or for) the device.
			/// </summary>
			public NetworkSettings(Device device, bool dhcp, IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultGateway)
			{
				_device = device;
				_dhcp = dhcp;
				_ipAddress = IPUtils.CloneIPAddress(ipAddress);
				_subnetMask = IPUtils.CloneIPAddress(subnetMask);
				_defaultGateway = IPUtils.CloneIPAddress(defaultGateway);
			}

			public NetworkSettings(NetworkSettings networkSettings)
				: this(networkSettings._device, networkSettings._dhcp, networkSettings._ipAddress, networkSettings._subnetMask, networkSettings._defaultGateway)
			{
			}

			public virtual object Clone()
			{
				return new NetworkSettings(this);
			}

			/// <summary>
			/// The device the settings belong to; null when not given.
			/// </summary>
			public Device Device
			{
				get { return _device; }
			}

			public bool Dhcp
			{
				get { return _dhcp; }
				set { _dhcp = value; }
			}

			public IPAddress IPAddress
			{
				get { return _ipAddress; }
				set { _ipAddress = IPUtils.CloneIPAddress(value); }
			}

			public bool HasIPAddress()
			{
				return IPUtils.IsValidIPAddress(_ipAddress);
			}

			public IPAddress SubnetMask
			{
				get { return _subnetMask; }
				set { _subnetMask = IPUtils.CloneIPAddress(value); }
			}

			public bool HasSubnetMask()
			{
				return IPUtils.IsValidIPAddress(_subnetMask);
			}

			public IPAddress DefaultGateway
			{
				get { return _defaultGateway; }
				set { _defaultGateway = IPUtils.CloneIPAddress(value); }
			}

			public bool HasDefaultGateway()
			{
				return IPUtils.IsValidIPAddress(_defaultGateway);
			}

			/// <summary>
			/// Equal values: the DHCP flag and each address, where a missing address equals a
			/// missing one. The device is not compared.
			/// </summary>
			public override bool Equals(object obj)
			{
				NetworkSettings other = obj as NetworkSettings;
				if (ReferenceEquals(other, null))
				{
					return false;
				}
				return _dhcp == other._dhcp &&
					SameAddress(_ipAddress, other._ipAddress) &&
					SameAddress(_subnetMask, other._subnetMask) &&
					SameAddress(_defaultGateway, other._defaultGateway);
			}

			private static bool SameAddress(IPAddress address1, IPAddress address2)
			{
				bool valid1 = IPUtils.IsValidIPAddress(address1);
				bool valid2 = IPUtils.IsValidIPAddress(address2);
				return (valid1 == valid2) && (!valid1 || IPUtils.CompareIPAddresses(address1, address2) == 0);
			}

			public override int GetHashCode()
			{
				return _dhcp.GetHashCode() ^
					(HasIPAddress() ? _ipAddress.GetHashCode() : 0);
			}

			/// <summary>
			/// "DHCP", or e.g. "IP address 10.77.0.2, subnet mask 255.255.255.0, default gateway
			/// 10.77.0.1" with the addresses that are set.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				if (_dhcp)
				{
					sb.Append("DHCP");
				}
				if (HasIPAddress())
				{
					sb.Append(sb.Length > 0 ? ", " : "").AppendFormat("IP address {0}", _ipAddress);
				}
				if (HasSubnetMask())
				{
					sb.Append(sb.Length > 0 ? ", " : "").AppendFormat("subnet mask {0}", _subnetMask);
				}
				if (HasDefaultGateway())
				{
					sb.Append(sb.Length > 0 ? ", " : "").AppendFormat("default gateway {0}", _defaultGateway);
				}
				if (sb.Length == 0)
				{
					sb.Append("No address");
				}
				return sb.ToString();
			}
		}

		#endregion

		#region Info

		/// <summary>
		/// A copy of what is known about a device at one moment.
		/// </summary>
		public class Info
		{
			public Info(Device device)
			{
				Name = device.Name;
				IPAddress = device.IPAddress;
				Port = device.Port;
				Username = device.Username;
				Password = device.Password;
				ModelName = device.ModelName;
				ProductType = device.ProductType;
				SerialNumber = device.SerialNumber;
				MacAddress = device.MacAddress;
				FirmwareVersion = device.FirmwareVersion;
				FirmwareModel = device.FirmwareModel;
				SubnetMask = device.SubnetMask;
				DefaultGateway = device.DefaultGateway;
				DriverName = device.DriverName;
				CurrentDriverName = device.CurrentDriverName;
				StateString = device.StateString;
			}

			public string Name { get; private set; }
			public IPAddress IPAddress { get; private set; }
			public int Port { get; private set; }
			public string Username { get; private set; }
			public string Password { get; private set; }
			public string ModelName { get; private set; }
			public string ProductType { get; private set; }
			public string SerialNumber { get; private set; }
			public string MacAddress { get; private set; }
			public string FirmwareVersion { get; private set; }
			public string FirmwareModel { get; private set; }
			public IPAddress SubnetMask { get; private set; }
			public IPAddress DefaultGateway { get; private set; }
			public string DriverName { get; private set; }
			public string CurrentDriverName { get; private set; }
			public string StateString { get; private set; }

			/// <summary>
			/// The identity of the device: name, address, model, serial number and MAC address.
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0} ({1}:{2}) {3} {4} {5}", Name, IPAddress, Port, ModelName, SerialNumber, MacAddress);
			}
		}

		#endregion

		#region Credentials manager

		/// <summary>
		/// The credentials cache: the credentials each device last connected with, keyed by its
		/// MAC address and by its address, kept in the settings from Open to
		/// Close. A device without credentials tries the ones cached for it first.
		/// </summary>
		public static class CredentialsManager
		{
			private const string SettingsPath = "Credentials/Cache";
			private const string SettingsPath_Count = SettingsPath + "/Count";
			private const string SettingsPath_ItemXKey = SettingsPath + "/Item{0}/Key";
			private const string SettingsPath_ItemXUsername = SettingsPath + "/Item{0}/Username";
			private const string SettingsPath_ItemXPassword = SettingsPath + "/Item{0}/Password";

			private static readonly object _lock = new object();
			private static PersistentSettings _settings = null;
			private static Dictionary<string, Credentials> _credentials = new Dictionary<string, Credentials>(StringComparer.OrdinalIgnoreCase);

			/// <summary>
			/// Loads the cache from the settings, which it is written back to on Close.
			/// </summary>
			public static void Open(PersistentSettings settings)
			{
				lock (_lock)
				{
					_settings = settings;
					_credentials.Clear();
					if (_settings == null)
					{
						return;
					}
					int count = _settings.GetInt(SettingsPath_Count, 0);
					for (int i = 1; i <= count; i++)
					{
						string key = _settings.GetString(string.Format(SettingsPath_ItemXKey, i), null);
						string username = _settings.GetString(string.Format(SettingsPath_ItemXUsername, i), null);
						string password = _settings.GetString(string.Format(SettingsPath_ItemXPassword, i), null);
						if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(username))
						{
							_credentials[key] = new Credentials(username, password);
						}
					}
				}
			}

			/// <summary>
			/// Writes the cache to the settings and forgets it.
			/// </summary>
			public static void Close()
			{
				lock (_lock)
				{
					if (_settings != null)
					{
						WriteToSettings();
					}
					_settings = null;
					_credentials.Clear();
				}
			}

			public static bool IsOpen()
			{
				lock (_lock)
				{
					return _settings != null;
				}
			}

			/// <summary>
			/// Forgets all cached credentials, in the settings too.
			/// </summary>
			public static void ClearAllCredentials()
			{
				lock (_lock)
				{
					_credentials.Clear();
					if (_settings != null)
					{
						WriteToSettings();
					}
				}
			}

			/// <summary>
			/// The credentials cached for the key, null when none are.
			/// </summary>
			public static Credentials GetCredentials(string key)
			{
				if (string.IsNullOrEmpty(key))
				{
					return null;
				}
				lock (_lock)
				{
					Credentials credentials;
					return _credentials.TryGetValue(key, out credentials) ? credentials.Clone() as Credentials : null;
				}
			}

			/// <summary>
			/// Caches the credentials for the key.
			/// </summary>
			public static void SetCredentials(string key, Credentials credentials)
			{
				if (string.IsNullOrEmpty(key) || credentials == null || !credentials.HasUsername())
				{
					return;
				}
				lock (_lock)
				{
					_credentials[key] = credentials.Clone() as Credentials;
				}
			}

			private static void WriteToSettings()
			{
				_settings.RemoveNode(SettingsPath);
				_settings.WriteInt(SettingsPath_Count, _credentials.Count);
				int i = 0;
				foreach (KeyValuePair<string, Credentials> item in _credentials)
				{
					i++;
					_settings.WriteString(string.Format(SettingsPath_ItemXKey, i), item.Key);
					_settings.WriteString(string.Format(SettingsPath_ItemXUsername, i), item.Value.Username);
					_settings.WriteString(string.Format(SettingsPath_ItemXPassword, i), item.Value.Password);
				}
			}
		}

		#endregion
	}
}
