using System;
using System.Collections.Generic;
using Obnenex;

namespace Isapi.Ipmd.Network
{
	/// <summary>
	/// Wireless settings of a network interface, carried inside its NetworkInterface element:
	/// mode, channel, SSID, WMM and the WEP or WPA security.
	/// </summary>
	public class Wireless
	{
		public const string XmlTag = "Wireless";
		const string XmlTag_enabled = "enabled";
		const string XmlTag_wirelessNetworkMode = "wirelessNetworkMode";
		const string XmlTag_channel = "channel";
		const string XmlTag_ssid = "ssid";
		const string XmlTag_wmmEnabled = "wmmEnabled";

		/// <summary>
		/// Values the device accepts; Encode does not check against these lists.
		/// </summary>
		public static readonly List<string> WirelessNetworkMode_EnumList = new List<string>{
			"infrastructure",
			"adhoc",
		};
		/// <summary>
		/// Channel is kept as a string, not an int, because it can also be "auto".
		/// </summary>
		public static readonly List<string> Channel_EnumList = new List<string>{
			"auto",
			"1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14",
		};

		/// <summary>
		/// WEP keys settings.
		/// </summary>
		public class Wep
		{
			public const string XmlTag = "WEP";
			const string XmlTag_authenticationType = "authenticationType";
			const string XmlTag_defaultTransmitKeyIndex = "defaultTransmitKeyIndex";
			const string XmlTag_wepKeyLength = "wepKeyLength";

			public static readonly List<string> AuthenticationType_EnumList = new List<string>{
				"open",
				"sharedkey",
				"auto",
			};
			public static readonly List<string> KeyLength_EnumList = new List<string>{
				"64",
				"128",
			};

			public string authenticationType = null;
			/// <summary>
			/// There is no presence flag, so Encode always writes defaultTransmitKeyIndex, and an
			/// unset value goes out as 0.
			/// </summary>
			public int defaultTransmitKeyIndex = 0;
			/// <summary>
			/// Decode sets this from whether wepKeyLength was present, and Encode writes
			/// wepKeyLength only when it is true, so an unset length is not sent as 0.
			/// </summary>
			public bool hasWepKeyLength = false;
			public int wepKeyLength = 0;

			/// <summary>
			/// As in the other Encode methods here, a given node is renamed rather than wrapped;
			/// null data gives an empty WEP element.
			/// </summary>
			public static MyXmlNode Encode(Wireless.Wep data, MyXmlNode node = null)
			{
				if (node == null)
				{
					node = new MyXmlNode(XmlTag);
				}
				else
				{
					node.Name = XmlTag;
				}

				if (data == null)
				{
					return node;
				}

				// An empty string is treated like null, and the element is left out.
				if (!String.IsNullOrEmpty(data.authenticationType)) node.WriteString("/" + XmlTag_authenticationType, data.authenticationType);
				node.WriteInt("/" + XmlTag_defaultTransmitKeyIndex, data.defaultTransmitKeyIndex);
				if (data.hasWepKeyLength) node.WriteInt("/" + XmlTag_wepKeyLength, data.wepKeyLength);

				return node;
			}

			public static Wireless.Wep Decode(MyXmlNode node)
			{
				Wireless.Wep data = null;

				if (node != null && node.Name == XmlTag)
				{
					data = new Wireless.Wep();

					node.TryGetString("/" + XmlTag_authenticationType, out data.authenticationType);
					node.TryGetInt("/" + XmlTag_defaultTransmitKeyIndex, out data.defaultTransmitKeyIndex);
					// The result of TryGetInt becomes hasWepKeyLength, so a received length is
					// sent back on the next Encode.
					data.hasWepKeyLength = node.TryGetInt("/" + XmlTag_wepKeyLength, out data.wepKeyLength);
				}

				return data;
			}
		}

		/// <summary>
		/// WPA settings: algorithm and pre-shared key.
		/// </summary>
		public class Wpa
		{
			public const string XmlTag = "WPA";
			const string XmlTag_algorithmType = "algorithmType";
			const string XmlTag_sharedKey = "sharedKey";
			const string XmlTag_wpaKeyLength = "wpaKeyLength";

			public static readonly List<string> AlgorithmType_EnumList = new List<string>{
				"TKIP",
				"AES",
				"TKIP/AES",
			};

			public string algorithmType = null;
			public string sharedKey = null;
			/// <summary>
			/// There is no presence flag, so Encode always writes wpaKeyLength, 0 when never set.
			/// </summary>
			public int wpaKeyLength = 0;

			public static MyXmlNode Encode(Wireless.Wpa data, MyXmlNode node = null)
			{
				if (node == null)
				{
					node = new MyXmlNode(XmlTag);
				}
				else
				{
					node.Name = XmlTag;
				}

				if (data == null)
				{
					return node;
				}

				// Empty algorithm or key strings are left out rather than sent empty.
				if (!String.IsNullOrEmpty(data.algorithmType)) node.WriteString("/" + XmlTag_algorithmType, data.algorithmType);
				if (!String.IsNullOrEmpty(data.sharedKey)) node.WriteString("/" + XmlTag_sharedKey, data.sharedKey);
				node.WriteInt("/" + XmlTag_wpaKeyLength, data.wpaKeyLength);

				return node;
			}

			public static Wireless.Wpa Decode(MyXmlNode node)
			{
				Wireless.Wpa data = null;

				if (node != null && node.Name == XmlTag)
				{
					data = new Wireless.Wpa();

					node.TryGetString("/" + XmlTag_algorithmType, out data.algorithmType);
					node.TryGetString("/" + XmlTag_sharedKey, out data.sharedKey);
					node.TryGetInt("/" + XmlTag_wpaKeyLength, out data.wpaKeyLength);
				}

				return data;
			}
		}

		/// <summary>
		/// Security mode with the WEP or WPA block it uses.
		/// </summary>
		public class WirelessSecurity
		{
			public const string XmlTag = "WirelessSecurity";
			const string XmlTag_securityMode = "securityMode";

			public static readonly List<string> SecurityMode_EnumList = new List<string>{
				"disable",
				"WEP",
				"WPA-personal",
				"WPA2-personal",
				"WPA-RADIUS",
				"WPA-enterprise",
				"WPA2-enterprise",
			};

			public string securityMode = null;
			/// <summary>
			/// wep and wpa do not depend on securityMode or on each other: each is encoded when
			/// non-null, whatever the mode says.
			/// </summary>
			public Wireless.Wep wep = null;
			public Wireless.Wpa wpa = null;

			public static MyXmlNode Encode(Wireless.WirelessSecurity data, MyXmlNode node = null)
			{
				if (node == null)
				{
					node = new MyXmlNode(XmlTag);
				}
				else
				{
					node.Name = XmlTag;
				}

				if (data == null)
				{
					return node;
				}

				if (!String.IsNullOrEmpty(data.securityMode)) node.WriteString("/" + XmlTag_securityMode, data.securityMode);
				if (data.wep != null) node.AddChild(Wireless.Wep.Encode(data.wep));
				if (data.wpa != null) node.AddChild(Wireless.Wpa.Encode(data.wpa));

				return node;
			}

			public static Wireless.WirelessSecurity Decode(MyXmlNode node)
			{
				Wireless.WirelessSecurity data = null;

				if (node != null && node.Name == XmlTag)
				{
					data = new Wireless.WirelessSecurity();

					node.TryGetString("/" + XmlTag_securityMode, out data.securityMode);
					// Each Decode returns null unless it is handed a node with its own tag.
					data.wep = Wireless.Wep.Decode(node.GetChild(Wireless.Wep.XmlTag));
					data.wpa = Wireless.Wpa.Decode(node.GetChild(Wireless.Wpa.XmlTag));
				}

				return data;
			}
		}

		public bool enabled = false;
		public string wirelessNetworkMode = null;
		public string channel = null;
		public string ssid = null;
		/// <summary>
		/// wmmEnabled has no spare value meaning "absent", so this flag records whether it was
		/// received and decides whether it is sent.
		/// </summary>
		public bool hasWmmEnabled = false;
		public bool wmmEnabled = false;
		/// <summary>
		/// Null leaves out the whole WirelessSecurity element.
		/// </summary>
		public Wireless.WirelessSecurity wirelessSecurity = null;

		/// <summary>
		/// enabled is always written; the rest only when set.
		/// </summary>
		public static MyXmlNode Encode(Wireless data, MyXmlNode node = null)
		{
			if (node == null)
			{
				node = new MyXmlNode(XmlTag);
			}
			else
			{
				node.Name = XmlTag;
			}

			if (data == null)
			{
				return node;
			}

			// Always written, even when false, and lowercased like the other bools.
			node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
			if (!String.IsNullOrEmpty(data.wirelessNetworkMode)) node.WriteString("/" + XmlTag_wirelessNetworkMode, data.wirelessNetworkMode);
			if (!String.IsNullOrEmpty(data.channel)) node.WriteString("/" + XmlTag_channel, data.channel);
			// Only null is skipped, so an empty SSID is still sent, unlike an empty mode or
			// channel.
			if (data.ssid != null) node.WriteString("/" + XmlTag_ssid, data.ssid);
			// Without the flag, wmmEnabled is left out even when it is true.
			if (data.hasWmmEnabled) node.WriteString("/" + XmlTag_wmmEnabled, data.wmmEnabled.ToString().ToLower());
			if (data.wirelessSecurity != null) node.AddChild(Wireless.WirelessSecurity.Encode(data.wirelessSecurity));

			return node;
		}

		/// <summary>
		/// Returns null when the node is missing or has another name, so an interface without
		/// wireless keeps a null wireless.
		/// </summary>
		public static Wireless Decode(MyXmlNode node)
		{
			Wireless data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new Wireless();

				node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
				node.TryGetString("/" + XmlTag_wirelessNetworkMode, out data.wirelessNetworkMode);
				node.TryGetString("/" + XmlTag_channel, out data.channel);
				node.TryGetString("/" + XmlTag_ssid, out data.ssid);
				// The result of TryGetBool becomes the flag, so an element that reads false still
				// counts as received.
				data.hasWmmEnabled = node.TryGetBool("/" + XmlTag_wmmEnabled, out data.wmmEnabled);
				data.wirelessSecurity = Wireless.WirelessSecurity.Decode(node.GetChild(Wireless.WirelessSecurity.XmlTag));
			}

			return data;
		}
	}
}
