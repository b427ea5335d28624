/*
 * Handles the whole DDNS list as a collection of Ddns entries under a DDNSList element. Encode and
 * Decode loop over the entries and delegate each one to Ddns.Encode or Ddns.Decode. GetRequest and
 * WriteRequest follow the same GET and PUT pattern as the single-entry class, but they use the
 * collection address without an id.
 */
using System;
using System.Collections.Generic;

using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;

namespace Isapi.Ipmd.Network
{
	public class Ddnss : List<Ddns>
	{
		const string Uri = "/ISAPI/System/Network/DDNS";

		public const string XmlTag = "DDNSList";

		/// <summary>
		/// Each entry is encoded into a fresh child node, so an empty list gives a bare DDNSList
		/// element.
		/// </summary>
		public static MyXmlNode Encode(Ddnss data, MyXmlNode node = null)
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

			// Add nodes.
			foreach (Ddns x in data)
			{
				node.AddChild(Ddns.Encode(x));
			}


			return node;
		}

		public static Ddnss Decode(MyXmlNode node)
		{
			Ddnss data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new Ddnss();

				// Read nodes.
				foreach (MyXmlNode child in node.GetChildren("DDNS"))
				{
					Ddns x = Ddns.Decode(child);
					if (x != null)
					{
						data.Add(x);
					}
				}


			}

			return data;
		}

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
					if (!response.IsOK())
					{
						return new Isapi.Response(response.Error);
					}

					// Because an empty list is still a valid result, IsapiInvalidResponse arises
					// only from unreadable text or a root that is not DDNSList.
					Ddnss ddnss = Decode((response as HttpResponse).Data.AsString());
					if (ddnss == null)
					{
						return new Isapi.Response(new Error(Error.Codes.IsapiInvalidResponse, null));
					}
					return new Response(ddnss);
				}
			}

			public class Response : Isapi.Response
			{
				private Ddnss _data;
				public Response(Ddnss data) : base(null)
				{
					_data = data;
				}
				public Ddnss Data { get { return _data; } }
			}


			private static Ddnss Decode(string text)
			{
				MyXml xml = new MyXml();

				if (!xml.ReadText(text))
				{
					return null;
				}

				return Ddnss.Decode(xml.Root);
			}
		}

		public static Response Get(Client client)
		{
			return new Ddnss.GetRequest(client).GetResponse();
		}

		public class WriteRequest : Request
		{
			/// <summary>
			/// Sends the entire list in one PUT to the collection address.
			/// </summary>
			public WriteRequest(Client client, Ddnss ddnss)
				: base(client, client.NewHttpRequest(Methods.PUT, Uri, new TextContent(Encode(ddnss))))
			{
			}

			public override Response GetResponse(out Exception catchedException)
			{
				using (Response response = base.GetResponse(out catchedException))
				{
					return StatusResponse.DecodeResponseStatus(response);
				}
			}

			private static string Encode(Ddnss ddnss)
			{
				MyXml xml = new MyXml();

				Ddnss.Encode(ddnss, xml.Root);

				return xml.WriteText();
			}
		}

		public static Response Write(Client client, Ddnss ddnss)
		{
			return new Ddnss.WriteRequest(client, ddnss).GetResponse();
		}
	}
}
