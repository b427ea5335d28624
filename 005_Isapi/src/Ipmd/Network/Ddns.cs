/*
 * Maps one DDNS configuration to and from XML and reads or writes it on the device over HTTP. A
 * Ddns object carries the settings, with an optional nested ServerAddress, and the static Encode
 * and Decode methods turn it into a MyXmlNode tree or back. GetRequest sends a GET, parses the
 * reply text into a MyXml document and decodes the root into a Ddns. WriteRequest encodes a Ddns
 * into a new document and sends it as the body of a PUT to the same address. The static Get and
 * Write methods build one request and return its response, which the caller must check for type or
 * error.
 */
using System;
using System.Collections.Generic;

using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;

namespace Isapi.Ipmd.Network
{
	public class Ddns
	{
		/// <summary>
		/// The id fills {0}, so id "1" gives "/ISAPI/System/Network/DDNS/1"; both GetRequest and
		/// WriteRequest use this same address.
		/// </summary>
		const string UriX = "/ISAPI/System/Network/DDNS/{0}";

		public const string XmlTag = "DDNS";
		const string XmlTag_id = "id";
		const string XmlTag_enabled = "enabled";
		const string XmlTag_provider = "provider";
		const string XmlTag_portNo = "portNo";
		const string XmlTag_deviceDomainName = "deviceDomainName";
		const string XmlTag_userName = "userName";
		const string XmlTag_password = "password";

		/// <summary>
		/// The nested server address element, which the parent encodes and decodes as a child node
		/// named serverAddress.
		/// </summary>
		public class ServerAddress
		{
			public const string XmlTag = "serverAddress";
			const string XmlTag_addressingFormatType = "addressingFormatType";
			const string XmlTag_hostName = "hostName";
			const string XmlTag_ipAddress = "ipAddress";
			const string XmlTag_ipv6Address = "ipv6Address";

			/// <summary>
			/// Lists the values allowed for addressingFormatType; neither Encode nor Decode checks
			/// the field against it.
			/// </summary>
			public static readonly List<string> AddressingFormatType_EnumList = new List<string>{
				"ipaddress",
				"hostname", 
			};
			public string addressingFormatType;
			public string hostName;
			public string ipAddress;
			public string ipv6Address;

			/// <summary>
			/// Reuses a given node by renaming it, or creates a new one, so a null data still
			/// yields an empty serverAddress element; addressingFormatType is written
			/// unconditionally, and the three address fields only when they are non-empty.
			/// </summary>
			public static MyXmlNode Encode(Ddns.ServerAddress data, MyXmlNode node = null)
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
				node.WriteString("/" + XmlTag_addressingFormatType, data.addressingFormatType);
				if (!String.IsNullOrEmpty(data.hostName)) node.WriteString("/" + XmlTag_hostName, data.hostName);
				if (!String.IsNullOrEmpty(data.ipAddress)) node.WriteString("/" + XmlTag_ipAddress, data.ipAddress);
				if (!String.IsNullOrEmpty(data.ipv6Address)) node.WriteString("/" + XmlTag_ipv6Address, data.ipv6Address);


				return node;
			}

			/// <summary>
			/// Returns null when the node is null or has a different name, which lets the parent
			/// pass the result of GetChild without checking it first.
			/// </summary>
			public static Ddns.ServerAddress Decode(MyXmlNode node)
			{
				Ddns.ServerAddress data = null;

				if (node != null && node.Name == XmlTag)
				{
					data = new Ddns.ServerAddress();

					// Read data.
					node.TryGetString("/" + XmlTag_addressingFormatType, out data.addressingFormatType);
					node.TryGetString("/" + XmlTag_hostName, out data.hostName);
					node.TryGetString("/" + XmlTag_ipAddress, out data.ipAddress);
					node.TryGetString("/" + XmlTag_ipv6Address, out data.ipv6Address);

				}

				return data;
			}

			public ServerAddress()
			{
			}
		}

		public string id;
		public bool enabled;
		public string provider;
		public Ddns.ServerAddress serverAddress = null;
		/// <summary>
		/// Marks whether portNo carries a value. Encode writes portNo only when this is set, and
		/// Decode sets it from the result of TryGetInt, so a port of 0 is still sent when hasPortNo
		/// is true.
		/// </summary>
		public bool hasPortNo = false;
		public int portNo = 0;
		public string deviceDomainName = null;
		public string userName = null;
		public string password = null;

		public static MyXmlNode Encode(Ddns data, MyXmlNode node = null)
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
			node.WriteString("/" + XmlTag_id, data.id);
			// bool.ToString gives "True" or "False", and lowering it gives the "true" or "false"
			// form written to the XML.
			node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
			node.WriteString("/" + XmlTag_provider, data.provider);
			// The address is encoded into a new node, since null is passed, and then attached as a
			// child; it is left out when serverAddress is null.
			if (data.serverAddress != null) node.AddChild(Ddns.ServerAddress.Encode(data.serverAddress, null));
			if(data.hasPortNo) node.WriteInt("/" + XmlTag_portNo, data.portNo);
			if(!String.IsNullOrEmpty(data.deviceDomainName)) node.WriteString("/" + XmlTag_deviceDomainName, data.deviceDomainName);
			if(!String.IsNullOrEmpty(data.userName)) node.WriteString("/" + XmlTag_userName, data.userName);
			if(!String.IsNullOrEmpty(data.password)) node.WriteString("/" + XmlTag_password, data.password);
			

			return node;
		}

		public static Ddns Decode(MyXmlNode node)
		{
			Ddns data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new Ddns();

				// Read data.
				node.TryGetString("/" + XmlTag_id, out data.id);
				node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
				node.TryGetString("/" + XmlTag_provider, out data.provider);
				// If the child is absent or named otherwise, ServerAddress.Decode yields null, so
				// serverAddress stays null, and a later Encode omits the element.
				data.serverAddress = Ddns.ServerAddress.Decode(node.GetChild(Ddns.ServerAddress.XmlTag));
				data.hasPortNo = node.TryGetInt("/" + XmlTag_portNo, out data.portNo);
				node.TryGetString("/" + XmlTag_deviceDomainName, out data.deviceDomainName);
				node.TryGetString("/" + XmlTag_userName, out data.userName);
				node.TryGetString("/" + XmlTag_password, out data.password);
			}

			return data;
		}

		public class GetRequest : Request
		{
			public GetRequest(Client client, string id)
				: base(client, client.NewHttpRequest(Methods.GET, string.Format(UriX, id)))
			{
			}

			/// <summary>
			/// Gives one of three results: the base error when the HTTP call is not OK,
			/// IsapiInvalidResponse when the body cannot be read or its root is not DDNS, or a
			/// typed Response holding the decoded Ddns.
			/// </summary>
			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (Isapi.Response response = base.GetResponse(out catchedException))
				{
					if (!response.IsOK())
					{
						return new Isapi.Response(response.Error);
					}

					Ddns ddns = Decode((response as HttpResponse).Data.AsString());
					if (ddns == null)
					{
						return new Isapi.Response(new Error(Error.Codes.IsapiInvalidResponse, null));
					}
					return new Response(ddns);
				}
			}

			public class Response : Isapi.Response
			{
				private Ddns _data;
				/// <summary>
				/// Passes null to the base, the same argument that carries an Error on the failure
				/// paths.
				/// </summary>
				public Response(Ddns data) : base(null)
				{
					_data = data;
				}
				public Ddns Data { get { return _data; } }
			}


			/// <summary>
			/// Returns null either when the text cannot be read as XML or when Ddns.Decode rejects
			/// the root.
			/// </summary>
			private static Ddns Decode(string text)
			{
				MyXml xml = new MyXml();

				if (!xml.ReadText(text))
				{
					return null;
				}

				return Ddns.Decode(xml.Root);
			}
		}

		public static Response Get(Client client, string id)
		{
			return new Ddns.GetRequest(client, id).GetResponse();
		}

		public class WriteRequest : Request
		{
			public WriteRequest(Client client, string id, Ddns ddns)
				: base(client, client.NewHttpRequest(Methods.PUT, string.Format(UriX, id), new TextContent(Encode(ddns))))
			{
			}

			/// <summary>
			/// Turns the PUT reply into a status result through
			/// StatusResponse.DecodeResponseStatus; no Ddns is read back.
			/// </summary>
			public override Response GetResponse(out Exception catchedException)
			{
				using (Response response = base.GetResponse(out catchedException))
				{
					return StatusResponse.DecodeResponseStatus(response);
				}
			}

			/// <summary>
			/// The empty root of the new document is renamed to DDNS by Ddns.Encode before the text
			/// is written.
			/// </summary>
			private static string Encode(Ddns ddns)
			{
				MyXml xml = new MyXml();

				Ddns.Encode(ddns, xml.Root);

				return xml.WriteText();
			}
		}

		public static Response Write(Client client, string id, Ddns ddns)
		{
			return new Ddns.WriteRequest(client, id, ddns).GetResponse();
		}
	}
}
