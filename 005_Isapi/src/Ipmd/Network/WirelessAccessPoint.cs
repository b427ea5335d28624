using System;
using System.Collections.Generic;
using Obnenex;

namespace Isapi.Ipmd.Network
{
	/// <summary>
	/// One wireless access point that an interface sees, as listed by WirelessAccessPoints; it is
	/// only read from the device.
	/// </summary>
	public class WirelessAccessPoint
	{
		public const string XmlTag = "WirelessAccessPoint";
		const string XmlTag_id = "id";
		const string XmlTag_networkMode = "networkMode";
		const string XmlTag_channel = "channel";
		const string XmlTag_ssid = "ssid";
		const string XmlTag_speed = "speed";
		const string XmlTag_signalStrength = "signalStrength";
		const string XmlTag_securityMode = "securityMode";

		/// <summary>
		/// Values the device reports; nothing here checks against these lists.
		/// </summary>
		public static readonly List<string> NetworkMode_EnumList = Wireless.WirelessNetworkMode_EnumList;
		public static readonly List<string> Channel_EnumList = Wireless.Channel_EnumList;
		public static readonly List<string> SecurityMode_EnumList = Wireless.WirelessSecurity.SecurityMode_EnumList;

		public int id;
		public string networkMode = null;
		public string channel = null;
		public string ssid = null;
		/// <summary>
		/// Speed (Mbps) and signal strength (dBm) have no spare value meaning "absent", so their
		/// flags record whether they were received.
		/// </summary>
		public bool hasSpeed = false;
		public int speed = 0;
		public bool hasSignalStrength = false;
		public int signalStrength = 0;
		public string securityMode = null;

		public static WirelessAccessPoint Decode(MyXmlNode node)
		{
			WirelessAccessPoint data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new WirelessAccessPoint();

				node.TryGetInt("/" + XmlTag_id, out data.id);
				node.TryGetString("/" + XmlTag_networkMode, out data.networkMode);
				node.TryGetString("/" + XmlTag_channel, out data.channel);
				node.TryGetString("/" + XmlTag_ssid, out data.ssid);
				data.hasSpeed = node.TryGetInt("/" + XmlTag_speed, out data.speed);
				data.hasSignalStrength = node.TryGetInt("/" + XmlTag_signalStrength, out data.signalStrength);
				node.TryGetString("/" + XmlTag_securityMode, out data.securityMode);
			}

			return data;
		}
	}
}
