/*
 * Reads and writes the UPnP and Zeroconf discovery switches of one network interface. The
 * Discovery object holds the two booleans plus hasZeroconfEnabled, and Encode and Decode map them
 * to nested XML elements. GetRequest fetches and decodes the settings, while WriteRequest encodes
 * them and PUTs them to the same interface address. The static Get and Write methods wrap a single
 * request each.
 */
using System;

using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;

namespace Isapi.Ipmd.Network
{
	public class Discovery
	{
		/// <summary>
		/// The id is the interface identifier, for example "1" gives
		/// "/ISAPI/System/Network/interfaces/1/discovery".
		/// </summary>
		const string UriX = "/ISAPI/System/Network/interfaces/{0}/discovery";

		public const string XmlTag = "Discovery";
		const string XmlTag_UPnP = "UPnP";
		/// <summary>
		/// Both switches use the child tag "enabled", and they are told apart only by their parent
		/// element, UPnP or Zeroconf.
		/// </summary>
		const string XmlTag_UPnPEnabled = "enabled";
		const string XmlTag_Zeroconf = "Zeroconf";               // optional
		const string XmlTag_ZeroconfEnabled = "enabled";          // optional

		public bool upnpEnabled;
		/// <summary>
		/// Records whether the device reported a Zeroconf element, so that Encode can leave that
		/// element out for devices that lack it.
		/// </summary>
		public bool hasZeroconfEnabled = false;
		public bool zeroconfEnabled = false;

		public static MyXmlNode Encode(Discovery data, MyXmlNode node = null)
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
			MyXmlNode UPnP_Node = new MyXmlNode(XmlTag_UPnP);
			UPnP_Node.AddChild(new MyXmlNode(XmlTag_UPnPEnabled, data.upnpEnabled.ToString().ToLower()));
			node.AddChild(UPnP_Node);


			if (data.hasZeroconfEnabled == true)
			{
				MyXmlNode Zeroconf_Node = new MyXmlNode(XmlTag_Zeroconf);
				Zeroconf_Node.AddChild(new MyXmlNode(XmlTag_ZeroconfEnabled, data.zeroconfEnabled.ToString().ToLower()));
				node.AddChild(Zeroconf_Node);
			}

			return node;
		}

		public static Discovery Decode(MyXmlNode node)
		{
			Discovery data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new Discovery();

				// Any exception raised while finding the element or parsing it leaves upnpEnabled
				// false. Boolean.Parse accepts "true" or "false" in any letter case, so "TRUE"
				// also parses.
				try
				{
					data.upnpEnabled = Boolean.Parse(node.GetChild(XmlTag_UPnP).GetChild(XmlTag_UPnPEnabled).Value);
				}
				catch ( Exception e )
				{
					data.upnpEnabled = false;
				}
				
				try
				{
					// The flag is set only after the parse has succeeded. So an absent Zeroconf
					// element and an unparsable one both end up with hasZeroconfEnabled false.
					data.zeroconfEnabled = Boolean.Parse(node.GetChild(XmlTag_Zeroconf).GetChild(XmlTag_ZeroconfEnabled).Value);
					data.hasZeroconfEnabled = true;
				}
                catch (Exception e)
                {
					data.zeroconfEnabled = false;
					data.hasZeroconfEnabled = false;
				}

			}

			return data;
		}

		public class GetRequest : Request
		{
			public GetRequest(Client client, string id)
				: base(client, client.NewHttpRequest(Methods.GET, string.Format(UriX, id)))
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

					Discovery discovery = Decode((response as HttpResponse).Data.AsString());
					if (discovery == null)
					{
						return new Isapi.Response(new Error(Error.Codes.IsapiInvalidResponse, null));
					}
					return new Response(discovery);
				}
			}

			public class Response : Isapi.Response
			{
				private Discovery _data;
				public Response(Discovery data) : base(null)
				{
					_data = data;
				}
				public Discovery Data { get { return _data; } }
			}


			private static Discovery Decode(string text)
			{
				MyXml xml = new MyXml();

				if (!xml.ReadText(text))
				{
					return null;
				}

				return Discovery.Decode(xml.Root);
			}
		}

		public static Response Get(Client client, string id)
		{
			return new Discovery.GetRequest(client, id).GetResponse();
		}

		public class WriteRequest : Request
		{
			public WriteRequest(Client client, string id, Discovery discovery)
				: base(client, client.NewHttpRequest(Methods.PUT, string.Format(UriX, id), new TextContent(Encode(discovery))))
			{
			}

			/// <summary>
			/// Returns the status decoded from the PUT reply rather than reading the settings back.
			/// </summary>
			public override Response GetResponse(out Exception catchedException)
			{
				using (Response response = base.GetResponse(out catchedException))
				{
					return StatusResponse.DecodeResponseStatus(response);
				}
			}

			private static string Encode(Discovery discovery)
			{
				MyXml xml = new MyXml();

				Discovery.Encode(discovery, xml.Root);

				return xml.WriteText();
			}
		}

		public static Response Write(Client client, string id, Discovery discovery)
		{
			return new Discovery.WriteRequest(client, id, discovery).GetResponse();
		}
	}
}
