/*
 * Carries the IEEE 802.1X authentication settings of one network interface and moves them between
 * objects, XML and the device. Public fields hold the values, and the paired has flags record
 * whether the optional booleans are present. Encode writes the required elements and then each
 * optional one only when it has a value, and Decode reads them all back. GetRequest parses the GET
 * reply into an object, and WriteRequest PUTs an encoded object, both using the interface address
 * that the network id fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;

namespace Isapi.Ipmd.Network
{
	public class Ieee802_1x
	{
		const string UriX = "/ISAPI/System/Network/interfaces/{0}/ieee802.1x";

		public const string XmlTag = "Ieee802_1x";
		const string XmlTag_enabled = "enabled";
		const string XmlTag_authenticationProtocolType = "authenticationProtocolType";
		const string XmlTag_innerTTLSAuthenticationMethod = "innerTTLSAuthenticationMethod";
		const string XmlTag_innerEAPProtocolType = "innerEAPProtocolType";
		const string XmlTag_validateServerEnabled = "validateServerEnabled";
		const string XmlTag_userName = "userName";
		const string XmlTag_password = "password";
		const string XmlTag_anonymousID = "anonymousID";
		const string XmlTag_autoPACProvisioningEnabled = "autoPACProvisioningEnabled";
		const string XmlTag_EAPOLVersion = "EAPOLVersion";

		// XmlValues from SDK
		public static readonly List<string> AuthenticationProtocolType_EnumList = new List<string>{
			"EAP-TLS",
			"EAP-TTLS", 
			"EAP-PEAP", 
			"EAP-LEAP", 
			"EAP-FAST", 
			"EAP-MD5",
		};
		/// <summary>
		/// Lists the allowed inner methods used with EAP-TTLS; Encode writes whatever string the
		/// field holds, without checking it against this list.
		/// </summary>
		public static readonly List<string> InnerTTLSAuthenticationMethod_EnumList = new List<string>{
			"MS-CHAP",
			"MS-CHAPv2", 
			"PAP", 
			"EAP-MD5", 
		};
		/// <summary>
		/// Lists the allowed inner protocol types, which are likewise not checked by Encode or
		/// Decode.
		/// </summary>
		public static readonly List<string> InnerEAPProtocolType_EnumList = new List<string>{
			"EAP-POTP", 
			"MS-CHAPv2", 
		};
		/// <summary>
		/// Lists EAPOLVersion values as strings, so the field is written and read as text rather
		/// than as a number.
		/// </summary>
		public static readonly List<string> EAPOLVersion_EnumList = new List<string>{
			"1",
			"2", 
		};

		public bool enabled;
		public string authenticationProtocolType;
		public string innerTTLSAuthenticationMethod;
		public string innerEAPProtocolType;
		/// <summary>
		/// Each has flag controls whether its boolean is encoded, and Decode sets it from the
		/// result of TryGetBool.
		/// </summary>
		public bool hasValidateServerEnabled;
		public bool validateServerEnabled;
		public string userName;
		public string password;
		public string anonymousID;
		public bool hasAutoPACProvisioningEnabled;
		public bool autoPACProvisioningEnabled;
		public string EAPOLVersion;  // one of EAPOLVersion_EnumList

		public static MyXmlNode Encode(Ieee802_1x data, MyXmlNode node = null)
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

			// Add subnodes.
			node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
			node.WriteString("/" + XmlTag_authenticationProtocolType, data.authenticationProtocolType);
			if (!String.IsNullOrEmpty(data.innerTTLSAuthenticationMethod)) node.WriteString("/" + XmlTag_innerTTLSAuthenticationMethod, data.innerTTLSAuthenticationMethod);
			if (!String.IsNullOrEmpty(data.innerEAPProtocolType)) node.WriteString("/" + XmlTag_innerEAPProtocolType, data.innerEAPProtocolType);
			// For example, with hasValidateServerEnabled true and validateServerEnabled false, the
			// element is written as "false"; with the flag false, it is omitted entirely.
			if (data.hasValidateServerEnabled) node.WriteString("/" + XmlTag_validateServerEnabled, data.validateServerEnabled.ToString().ToLower());
			if (!String.IsNullOrEmpty(data.userName)) node.WriteString("/" + XmlTag_userName, data.userName);
			if (!String.IsNullOrEmpty(data.password)) node.WriteString("/" + XmlTag_password, data.password);
			if (!String.IsNullOrEmpty(data.anonymousID)) node.WriteString("/" + XmlTag_anonymousID, data.anonymousID);
			if (data.hasAutoPACProvisioningEnabled) node.WriteString("/" + XmlTag_autoPACProvisioningEnabled, data.autoPACProvisioningEnabled.ToString().ToLower());
			if (!String.IsNullOrEmpty(data.EAPOLVersion)) node.WriteString("/" + XmlTag_EAPOLVersion, data.EAPOLVersion);
				

			return node;
		}

		/// <summary>
		/// Returns null for a null node or any other element name. String fields whose elements are
		/// missing are left as TryGetString leaves them.
		/// </summary>
		public static Ieee802_1x Decode(MyXmlNode node)
		{
			Ieee802_1x data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new Ieee802_1x();

				// Read data.
				node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
				node.TryGetString("/" + XmlTag_authenticationProtocolType, out data.authenticationProtocolType);
				node.TryGetString("/" + XmlTag_innerTTLSAuthenticationMethod, out data.innerTTLSAuthenticationMethod);
				node.TryGetString("/" + XmlTag_innerEAPProtocolType, out data.innerEAPProtocolType);
				// Capturing the return value tells a missing element apart from an explicit false,
				// so that re-encoding keeps the element absent.
				data.hasValidateServerEnabled = node.TryGetBool("/" + XmlTag_validateServerEnabled, out data.validateServerEnabled);
				node.TryGetString("/" + XmlTag_userName, out data.userName);
				node.TryGetString("/" + XmlTag_password, out data.password);
				node.TryGetString("/" + XmlTag_anonymousID, out data.anonymousID);
				data.hasAutoPACProvisioningEnabled = node.TryGetBool("/" + XmlTag_autoPACProvisioningEnabled, out data.autoPACProvisioningEnabled);
				node.TryGetString("/" + XmlTag_EAPOLVersion, out data.EAPOLVersion);

			}

			return data;
		}

		public class GetRequest : Request
		{
			/// <summary>
			/// The network id selects the interface, for example "1" gives
			/// "/ISAPI/System/Network/interfaces/1/ieee802.1x".
			/// </summary>
			public GetRequest(Client client, string networkId)
				: base(client, client.NewHttpRequest(Methods.GET, string.Format(UriX, networkId)))
			{
			}

			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (Isapi.Response response = base.GetResponse(out catchedException))
				{
					if (!response.IsOK())
					{
						return new Isapi.Response(response.Error);
					}

					// A null result from Decode covers both unreadable XML and a root that is not
					// Ieee802_1x.
					Ieee802_1x ieee802_1x = Decode((response as HttpResponse).Data.AsString());
					if (ieee802_1x == null)
					{
						return new Isapi.Response(new Error(Error.Codes.IsapiInvalidResponse, null));
					}
					return new Response(ieee802_1x);
				}
			}

			public class Response : Isapi.Response
			{
				private Ieee802_1x _data;
				public Response(Ieee802_1x data) : base(null)
				{
					_data = data;
				}
				public Ieee802_1x Data { get { return _data; } }
			}


			private static Ieee802_1x Decode(string text)
			{
				MyXml xml = new MyXml();

				if (!xml.ReadText(text))
				{
					return null;
				}

				return Ieee802_1x.Decode(xml.Root);
			}
		}

		public static Response Get(Client client, string networkId)
		{
			return new Ieee802_1x.GetRequest(client, networkId).GetResponse();
		}

		public class WriteRequest : Request
		{
			public WriteRequest(Client client, string networkId, Ieee802_1x ieee802_1x)
				: base(client, client.NewHttpRequest(Methods.PUT, string.Format(UriX, networkId), new TextContent(Encode(ieee802_1x))))
			{
			}

			/// <summary>
			/// Converts the PUT reply into a status result through
			/// StatusResponse.DecodeResponseStatus.
			/// </summary>
			public override Response GetResponse(out Exception catchedException)
			{
				using (Response response = base.GetResponse(out catchedException))
				{
					return StatusResponse.DecodeResponseStatus(response);
				}
			}

			/// <summary>
			/// The new document's root is renamed to Ieee802_1x by Encode, and the resulting text
			/// becomes the PUT body.
			/// </summary>
			private static string Encode(Ieee802_1x ieee802_1x)
			{
				MyXml xml = new MyXml();

				Ieee802_1x.Encode(ieee802_1x, xml.Root);

				return xml.WriteText();
			}
		}

		public static Response Write(Client client, string networkId, Ieee802_1x ieee802_1x)
		{
			return new Ieee802_1x.WriteRequest(client, networkId, ieee802_1x).GetResponse();
		}
	}
}
