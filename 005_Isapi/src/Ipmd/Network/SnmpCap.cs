using System;
using Obnenex;

namespace Isapi.Ipmd.Network
{
	/// <summary>
	/// SNMP capability inside NetworkCap: whether the device has an SNMP agent.
	/// </summary>
	public class SnmpCap
	{
		public const string XmlTag = "SnmpCap";
		const string XmlTag_isSupport = "isSupport";

		public bool isSupport = false;

		public static MyXmlNode Encode(SnmpCap data, MyXmlNode node = null)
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

			node.WriteString("/" + XmlTag_isSupport, data.isSupport.ToString().ToLower());

			return node;
		}

		/// <summary>
		/// Returns null when the node is missing or has another name; a missing isSupport reads as
		/// false.
		/// </summary>
		public static SnmpCap Decode(MyXmlNode node)
		{
			SnmpCap data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new SnmpCap();

				node.TryGetBool("/" + XmlTag_isSupport, out data.isSupport);
			}

			return data;
		}
	}
}
