using System;
using System.Collections.Generic;

using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;

namespace Isapi.Ipmd.Network
{
	/// <summary>
	/// SNMP agent settings of the device, read and replaced as one document: the v1c and v2c
	/// community blocks with their trap receivers, the advanced (v3) block with its users, and the
	/// listen port. A block left null is not sent.
	/// </summary>
	public class Snmp
	{
		const string Uri = "/ISAPI/System/Network/SNMP";

		public const string XmlTag = "SNMP";
		const string XmlTag_listenPort = "listenPort";

		/// <summary>
		/// One receiver of traps; its address is an IP address or a host name.
		/// </summary>
		public class TrapReceiver
		{
			public const string XmlTag = "SNMPTrapReceiver";
			const string XmlTag_id = "id";
			const string XmlTag_ReceiverAddress = "ReceiverAddress";
			const string XmlTag_addressingFormatType = "addressingFormatType";
			const string XmlTag_hostName = "hostName";
			const string XmlTag_ipAddress = "ipAddress";
			const string XmlTag_ipv6Address = "ipv6Address";
			const string XmlTag_notificationType = "notificationType";
			const string XmlTag_communityString = "communityString";

			public string id = null;
			public string ReceiverAddress = null;
			public string notificationType = null;
			public string communityString = null;

			/// <summary>
			/// The address goes out in the element that fits it: ipAddress, ipv6Address or
			/// hostName, with its addressingFormatType.
			/// </summary>
			public static MyXmlNode Encode(Snmp.TrapReceiver data, MyXmlNode node = null)
			{
				// A node passed in is renamed to this tag and filled in place, without being
				// cleared first. Every Encode in this file follows the same pattern.
				if (node == null)
				{
					node = new MyXmlNode(XmlTag);
				}
				else
				{
					node.Name = XmlTag;
				}

				// A null receiver still yields an empty SNMPTrapReceiver element, so null entries
				// in a list go out as empty elements.
				if (data == null)
				{
					return node;
				}

				if (!String.IsNullOrEmpty(data.id)) node.WriteString("/" + XmlTag_id, data.id);
				// Unlike id, an empty address is still sent: it fails IPAddress.TryParse and goes
				// out as an empty hostName.
				if (data.ReceiverAddress != null)
				{
					System.Net.IPAddress address;
					if (System.Net.IPAddress.TryParse(data.ReceiverAddress, out address))
					{
						node.WriteString(string.Format("/{0}/{1}", XmlTag_ReceiverAddress, XmlTag_addressingFormatType), "ipaddress");
						// The original text is written, not address.ToString(), so the value goes
						// out exactly as given.
						node.WriteString(string.Format("/{0}/{1}", XmlTag_ReceiverAddress, address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? XmlTag_ipv6Address : XmlTag_ipAddress), data.ReceiverAddress);
					}
					else
					{
						node.WriteString(string.Format("/{0}/{1}", XmlTag_ReceiverAddress, XmlTag_addressingFormatType), "hostname");
						node.WriteString(string.Format("/{0}/{1}", XmlTag_ReceiverAddress, XmlTag_hostName), data.ReceiverAddress);
					}
				}
				if (!String.IsNullOrEmpty(data.notificationType)) node.WriteString("/" + XmlTag_notificationType, data.notificationType);
				if (!String.IsNullOrEmpty(data.communityString)) node.WriteString("/" + XmlTag_communityString, data.communityString);

				return node;
			}

			/// <summary>
			/// The address is read from ipAddress, ipv6Address or hostName, whichever is filled;
			/// an address given as plain text is taken as it is.
			/// </summary>
			public static Snmp.TrapReceiver Decode(MyXmlNode node)
			{
				Snmp.TrapReceiver data = null;

				if (node != null && node.Name == XmlTag)
				{
					data = new Snmp.TrapReceiver();

					node.TryGetString("/" + XmlTag_id, out data.id);
					MyXmlNode address = node.GetChild(XmlTag_ReceiverAddress);
					if (address != null)
					{
						string text;
						// The first non-empty value among ipAddress, ipv6Address and hostName
						// wins, in that order; addressingFormatType is not read.
						if (address.TryGetString("/" + XmlTag_ipAddress, out text) && !String.IsNullOrEmpty(text)
							|| address.TryGetString("/" + XmlTag_ipv6Address, out text) && !String.IsNullOrEmpty(text)
							|| address.TryGetString("/" + XmlTag_hostName, out text) && !String.IsNullOrEmpty(text))
						{
							data.ReceiverAddress = text;
						}
						else
						{
							data.ReceiverAddress = address.Value;
						}
					}
					node.TryGetString("/" + XmlTag_notificationType, out data.notificationType);
					node.TryGetString("/" + XmlTag_communityString, out data.communityString);
				}

				return data;
			}
		}

		/// <summary>
		/// Encode writes one SNMPTrapReceiver per entry, in list order; Decode reads only children
		/// with that name.
		/// </summary>
		public class TrapReceivers : List<Snmp.TrapReceiver>
		{
			public const string XmlTag = "SNMPTrapReceiverList";

			public static MyXmlNode Encode(Snmp.TrapReceivers data, MyXmlNode node = null)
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

				foreach (Snmp.TrapReceiver x in data)
				{
					node.AddChild(Snmp.TrapReceiver.Encode(x));
				}

				return node;
			}

			public static Snmp.TrapReceivers Decode(MyXmlNode node)
			{
				Snmp.TrapReceivers data = null;

				if (node != null && node.Name == XmlTag)
				{
					data = new Snmp.TrapReceivers();

					foreach (MyXmlNode child in node.GetChildren(Snmp.TrapReceiver.XmlTag))
					{
						Snmp.TrapReceiver x = Snmp.TrapReceiver.Decode(child);
						if (x != null)
						{
							data.Add(x);
						}
					}
				}

				return data;
			}
		}

		/// <summary>
		/// Settings shared by the v1c and v2c blocks, which differ only in their element name.
		/// </summary>
		public class Community
		{
			const string XmlTag_notificationEnabled = "notificationEnabled";
			const string XmlTag_enabled = "enabled";
			const string XmlTag_writeCommunity = "writeCommunity";
			const string XmlTag_readCommunity = "readCommunity";

			public bool notificationEnabled = false;
			public Snmp.TrapReceivers SNMPTrapReceiverList = null;
			public bool enabled = false;
			public string writeCommunity = null;
			public string readCommunity = null;

			protected static MyXmlNode Encode(Community data, string xmlTag, MyXmlNode node)
			{
				if (node == null)
				{
					node = new MyXmlNode(xmlTag);
				}
				else
				{
					node.Name = xmlTag;
				}

				if (data == null)
				{
					return node;
				}

				// Both booleans are always written, lower-cased as "true" or "false". They have no
				// has flags, so a value the device left out goes back as whatever the field holds.
				node.WriteString("/" + XmlTag_notificationEnabled, data.notificationEnabled.ToString().ToLower());
				// A null list is left out; an empty list still writes an empty
				// SNMPTrapReceiverList element.
				if (data.SNMPTrapReceiverList != null) node.AddChild(Snmp.TrapReceivers.Encode(data.SNMPTrapReceiverList));
				node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
				// The community strings are left out only when null; an empty string is still
				// sent, unlike the ids of receivers and users.
				if (data.writeCommunity != null) node.WriteString("/" + XmlTag_writeCommunity, data.writeCommunity);
				if (data.readCommunity != null) node.WriteString("/" + XmlTag_readCommunity, data.readCommunity);

				return node;
			}

			/// <summary>
			/// The new() constraint lets V1C and V2C share this decoder and still get back their
			/// own type.
			/// </summary>
			protected static T Decode<T>(MyXmlNode node, string xmlTag) where T : Community, new()
			{
				T data = null;

				if (node != null && node.Name == xmlTag)
				{
					data = new T();

					node.TryGetBool("/" + XmlTag_notificationEnabled, out data.notificationEnabled);
					// A missing list gives null, which Encode then leaves out.
					data.SNMPTrapReceiverList = Snmp.TrapReceivers.Decode(node.GetChild(Snmp.TrapReceivers.XmlTag));
					node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
					node.TryGetString("/" + XmlTag_writeCommunity, out data.writeCommunity);
					node.TryGetString("/" + XmlTag_readCommunity, out data.readCommunity);
				}

				return data;
			}
		}

		public class V1C : Community
		{
			public const string XmlTag = "SNMPv1c";

			public static MyXmlNode Encode(Snmp.V1C data, MyXmlNode node = null) { return Encode(data, XmlTag, node); }
			public static Snmp.V1C Decode(MyXmlNode node) { return Decode<Snmp.V1C>(node, XmlTag); }
		}

		public class V2C : Community
		{
			public const string XmlTag = "SNMPv2c";

			public static MyXmlNode Encode(Snmp.V2C data, MyXmlNode node = null) { return Encode(data, XmlTag, node); }
			public static Snmp.V2C Decode(MyXmlNode node) { return Decode<Snmp.V2C>(node, XmlTag); }
		}

		/// <summary>
		/// SNMP v3 settings: engine id, notifications and users.
		/// </summary>
		public class Advanced
		{
			public const string XmlTag = "SNMPAdvanced";
			const string XmlTag_localEngineID = "localEngineID";
			const string XmlTag_authenticationNotificationEnabled = "authenticationNotificationEnabled";
			const string XmlTag_notificationEnabled = "notificationEnabled";
			const string XmlTag_enabled = "enabled";

			public class User
			{
				public const string XmlTag = "SNMPUser";
				const string XmlTag_id = "id";
				const string XmlTag_userName = "userName";
				const string XmlTag_remoteEngineID = "remoteEngineID";
				const string XmlTag_snmpAuthenticationMethod = "snmpAuthenticationMethod";
				const string XmlTag_snmpAuthenticationKey = "snmpAuthenticationKey";
				const string XmlTag_snmpAuthenticationPassword = "snmpAuthenticationPassword";
				const string XmlTag_snmpPrivacyMethod = "snmpPrivacyMethod";
				const string XmlTag_snmpPrivacyKey = "snmpPrivacyKey";
				const string XmlTag_snmpPrivacyPassword = "snmpPrivacyPassword";

				public string id = null;
				public string userName = null;
				/// <summary>
				/// Starts as an empty HexBinary rather than null, and Decode replaces a failed
				/// parse with an empty one. Encode therefore writes remoteEngineID for every user
				/// unless the field is set to null.
				/// </summary>
				public Isapi.Types.HexBinary remoteEngineID = new Isapi.Types.HexBinary();
				public string snmpAuthenticationMethod = null;
				public string snmpAuthenticationKey = null;
				public string snmpAuthenticationPassword = null;
				public string snmpPrivacyMethod = null;
				public string snmpPrivacyKey = null;
				public string snmpPrivacyPassword = null;

				/// <summary>
				/// Keys and passwords are written only when set, so a user read back (the device
				/// does not report them) does not clear them.
				/// </summary>
				public static MyXmlNode Encode(Snmp.Advanced.User data, MyXmlNode node = null)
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

					// A user without an id goes out with no id element; an empty userName is still
					// sent.
					if (!String.IsNullOrEmpty(data.id)) node.WriteString("/" + XmlTag_id, data.id);
					if (data.userName != null) node.WriteString("/" + XmlTag_userName, data.userName);
					if (data.remoteEngineID != null) node.WriteString("/" + XmlTag_remoteEngineID, data.remoteEngineID.ToString());
					if (!String.IsNullOrEmpty(data.snmpAuthenticationMethod)) node.WriteString("/" + XmlTag_snmpAuthenticationMethod, data.snmpAuthenticationMethod);
					if (!String.IsNullOrEmpty(data.snmpAuthenticationKey)) node.WriteString("/" + XmlTag_snmpAuthenticationKey, data.snmpAuthenticationKey);
					if (!String.IsNullOrEmpty(data.snmpAuthenticationPassword)) node.WriteString("/" + XmlTag_snmpAuthenticationPassword, data.snmpAuthenticationPassword);
					if (!String.IsNullOrEmpty(data.snmpPrivacyMethod)) node.WriteString("/" + XmlTag_snmpPrivacyMethod, data.snmpPrivacyMethod);
					if (!String.IsNullOrEmpty(data.snmpPrivacyKey)) node.WriteString("/" + XmlTag_snmpPrivacyKey, data.snmpPrivacyKey);
					if (!String.IsNullOrEmpty(data.snmpPrivacyPassword)) node.WriteString("/" + XmlTag_snmpPrivacyPassword, data.snmpPrivacyPassword);

					return node;
				}

				/// <summary>
				/// A missing or malformed remoteEngineID reads as an empty one.
				/// </summary>
				public static Snmp.Advanced.User Decode(MyXmlNode node)
				{
					Snmp.Advanced.User data = null;

					if (node != null && node.Name == XmlTag)
					{
						data = new Snmp.Advanced.User();

						string text;
						node.TryGetString("/" + XmlTag_id, out data.id);
						node.TryGetString("/" + XmlTag_userName, out data.userName);
						if (!node.TryGetString("/" + XmlTag_remoteEngineID, out text) || !Isapi.Types.HexBinary.TryParse(text, out data.remoteEngineID))
						{
							data.remoteEngineID = new Isapi.Types.HexBinary();
						}
						node.TryGetString("/" + XmlTag_snmpAuthenticationMethod, out data.snmpAuthenticationMethod);
						node.TryGetString("/" + XmlTag_snmpAuthenticationKey, out data.snmpAuthenticationKey);
						node.TryGetString("/" + XmlTag_snmpAuthenticationPassword, out data.snmpAuthenticationPassword);
						node.TryGetString("/" + XmlTag_snmpPrivacyMethod, out data.snmpPrivacyMethod);
						node.TryGetString("/" + XmlTag_snmpPrivacyKey, out data.snmpPrivacyKey);
						node.TryGetString("/" + XmlTag_snmpPrivacyPassword, out data.snmpPrivacyPassword);
					}

					return data;
				}
			}

			public class Users : List<Snmp.Advanced.User>
			{
				public const string XmlTag = "SNMPUserList";

				public static MyXmlNode Encode(Snmp.Advanced.Users data, MyXmlNode node = null)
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

					foreach (Snmp.Advanced.User x in data)
					{
						node.AddChild(Snmp.Advanced.User.Encode(x));
					}

					return node;
				}

				public static Snmp.Advanced.Users Decode(MyXmlNode node)
				{
					Snmp.Advanced.Users data = null;

					if (node != null && node.Name == XmlTag)
					{
						data = new Snmp.Advanced.Users();

						foreach (MyXmlNode child in node.GetChildren(Snmp.Advanced.User.XmlTag))
						{
							Snmp.Advanced.User x = Snmp.Advanced.User.Decode(child);
							if (x != null)
							{
								data.Add(x);
							}
						}
					}

					return data;
				}
			}

			/// <summary>
			/// Starts as an empty HexBinary rather than null, so Encode writes localEngineID even
			/// when it was never set.
			/// </summary>
			public Isapi.Types.HexBinary localEngineID = new Isapi.Types.HexBinary();
			/// <summary>
			/// The two notification flags have no spare value meaning "absent", so their has
			/// flags record whether they were received and decide whether they are sent.
			/// </summary>
			public bool hasAuthenticationNotificationEnabled = false;
			public bool authenticationNotificationEnabled = false;
			public Snmp.Advanced.Users SNMPUserList = null;
			public bool hasNotificationEnabled = false;
			public bool notificationEnabled = false;
			public bool enabled = false;

			public static MyXmlNode Encode(Snmp.Advanced data, MyXmlNode node = null)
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

				if (data.localEngineID != null) node.WriteString("/" + XmlTag_localEngineID, data.localEngineID.ToString());
				if (data.hasAuthenticationNotificationEnabled) node.WriteString("/" + XmlTag_authenticationNotificationEnabled, data.authenticationNotificationEnabled.ToString().ToLower());
				if (data.SNMPUserList != null) node.AddChild(Snmp.Advanced.Users.Encode(data.SNMPUserList));
				if (data.hasNotificationEnabled) node.WriteString("/" + XmlTag_notificationEnabled, data.notificationEnabled.ToString().ToLower());
				// enabled has no has flag and is always sent, so every Advanced block carries a
				// value for it.
				node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());

				return node;
			}

			/// <summary>
			/// A missing or malformed localEngineID reads as an empty one.
			/// </summary>
			public static Snmp.Advanced Decode(MyXmlNode node)
			{
				Snmp.Advanced data = null;

				if (node != null && node.Name == XmlTag)
				{
					data = new Snmp.Advanced();

					string text;
					if (!node.TryGetString("/" + XmlTag_localEngineID, out text) || !Isapi.Types.HexBinary.TryParse(text, out data.localEngineID))
					{
						data.localEngineID = new Isapi.Types.HexBinary();
					}
					data.hasAuthenticationNotificationEnabled = node.TryGetBool("/" + XmlTag_authenticationNotificationEnabled, out data.authenticationNotificationEnabled);
					// A missing SNMPUserList gives null, so a later write leaves the user list
					// out.
					data.SNMPUserList = Snmp.Advanced.Users.Decode(node.GetChild(Snmp.Advanced.Users.XmlTag));
					data.hasNotificationEnabled = node.TryGetBool("/" + XmlTag_notificationEnabled, out data.notificationEnabled);
					node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
				}

				return data;
			}
		}

		public Snmp.V1C SNMPv1c = null;
		public Snmp.V2C SNMPv2c = null;
		public Snmp.Advanced SNMPAdvanced = null;
		/// <summary>
		/// listenPort has no spare value meaning "absent", so this flag records whether it was
		/// received and decides whether it is sent.
		/// </summary>
		public bool hasListenPort = false;
		public int listenPort = 0;

		public static MyXmlNode Encode(Snmp data, MyXmlNode node = null)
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

			if (data.SNMPv1c != null) node.AddChild(Snmp.V1C.Encode(data.SNMPv1c));
			if (data.SNMPv2c != null) node.AddChild(Snmp.V2C.Encode(data.SNMPv2c));
			if (data.SNMPAdvanced != null) node.AddChild(Snmp.Advanced.Encode(data.SNMPAdvanced));
			// Setting listenPort alone is not enough: hasListenPort must also be true or the port
			// is not sent.
			if (data.hasListenPort) node.WriteInt("/" + XmlTag_listenPort, data.listenPort);

			return node;
		}

		public static Snmp Decode(MyXmlNode node)
		{
			Snmp data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new Snmp();

				// Each block is null when its element is missing, and then stays out of a later
				// write.
				data.SNMPv1c = Snmp.V1C.Decode(node.GetChild(Snmp.V1C.XmlTag));
				data.SNMPv2c = Snmp.V2C.Decode(node.GetChild(Snmp.V2C.XmlTag));
				data.SNMPAdvanced = Snmp.Advanced.Decode(node.GetChild(Snmp.Advanced.XmlTag));
				// A missing or non-integer port clears hasListenPort, so writing back an Snmp that
				// was read leaves the port out.
				data.hasListenPort = node.TryGetInt("/" + XmlTag_listenPort, out data.listenPort);
			}

			return data;
		}

		/// <summary>
		/// The answer's Data is the whole SNMP document, in the same form that WriteRequest takes.
		/// </summary>
		public class GetRequest : Request
		{
			public GetRequest(Client client)
				: base(client, client.NewHttpRequest(Methods.GET, Uri))
			{
			}

			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (Isapi.Response response = base.GetResponse(out catchedException))
				{
					// A failed request keeps only the device's error and skips decoding the body.
					if (!response.IsOK())
					{
						return new Isapi.Response(response.Error);
					}

					// Unreadable XML or a wrong root gives IsapiInvalidResponse.
					Snmp snmp = Decode((response as HttpResponse).Data.AsString());
					if (snmp == null)
					{
						return new Isapi.Response(new Error(Error.Codes.IsapiInvalidResponse, null));
					}
					return new Response(snmp);
				}
			}

			public class Response : Isapi.Response
			{
				private Snmp _data;
				/// <summary>
				/// No error is passed to the base; GetResponse builds this only with a non-null
				/// Snmp.
				/// </summary>
				public Response(Snmp data) : base(null)
				{
					_data = data;
				}
				public Snmp Data { get { return _data; } }
			}

			private static Snmp Decode(string text)
			{
				MyXml xml = new MyXml();

				if (!xml.ReadText(text))
				{
					return null;
				}

				return Snmp.Decode(xml.Root);
			}
		}

		/// <summary>
		/// Sends every field as it is held: a field left null, or with its has flag false, is not
		/// part of the PUT body.
		/// </summary>
		public class WriteRequest : Request
		{
			/// <summary>
			/// The body is encoded once, here, when the request is built; changes made to snmp
			/// afterwards are not sent.
			/// </summary>
			public WriteRequest(Client client, Snmp snmp)
				: base(client, client.NewHttpRequest(Methods.PUT, Uri, new TextContent(Encode(snmp))))
			{
			}

			/// <summary>
			/// Only the device status document is returned; the written settings are not read back.
			/// </summary>
			public override Response GetResponse(out Exception catchedException)
			{
				using (Response response = base.GetResponse(out catchedException))
				{
					return StatusResponse.DecodeResponseStatus(response);
				}
			}

			private static string Encode(Snmp snmp)
			{
				MyXml xml = new MyXml();

				// Encode renames xml.Root to SNMP and fills it in place, so SNMP is the root of
				// the sent document.
				Snmp.Encode(snmp, xml.Root);

				return xml.WriteText();
			}
		}
	}
}
