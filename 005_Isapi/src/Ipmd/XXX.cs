/*
 * Maps an XXX element with one string field, addressed at /ISAPI/, using the same build, send and
 * decode steps as the other resource classes. Encode and Decode map stringField to the StringField
 * child, and Get parses the reply into a nested Response. Write, Add and Delete send PUT, POST and
 * DELETE to the same path without passing body content. Each of them turns the reply into a status
 * response through StatusResponse.DecodeResponseStatus.
 */
using System;
using System.Text;
using Obnenex;

namespace Isapi.Ipmd
{
	public class XXX
	{
		#region XML Structure

		private const string Uri = "/ISAPI/";
		public const string XmlTag = "XXX";
		private const string XmlTag_StringField = "StringField";

		public string stringField;		

		#endregion XML Structure

		#region XML Encoding

		/// <summary>
		/// A passed node is renamed to XXX; a null data yields the bare element.
		/// </summary>
		public static MyXmlNode Encode(XXX data, MyXmlNode node = null)
		{
			if (node == null)
				node = new MyXmlNode(XmlTag);
			else
				node.Name = XmlTag;

			if (data == null)
				return node;

			node.WriteString(String.Format("/{0}", XmlTag_StringField), data.stringField);

			return node;
		}

		#endregion XML Encoding

		#region XML Decoding

		/// <summary>
		/// Returns null unless node is named XXX, which GetRequest reports as InvalidResponse.
		/// </summary>
		public static XXX Decode(MyXmlNode node)
		{
			XXX data = null;
			if (node != null && node.Name == XmlTag)
			{
				data = new XXX();
				node.TryGetString(String.Format("/{0}", XmlTag_StringField), out data.stringField);
			}
			return data;
		}

		#endregion XML Decoding

		#region Get/Set request

		public static Response Get(Client client)
		{
			return (new GetRequest(client)).GetResponse();
		}

		public class GetRequest : Request
		{
			public GetRequest(Client client)
				: base(client, client.NewHttpRequest(Http.Methods.Get, Uri))
			{
			}

			/// <summary>
			/// A non-OK reply returns its HTTP error. An OK body is decoded, and InvalidResponse is
			/// returned when decoding yields null.
			/// </summary>
			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					if (!httpResponse.IsOK())
						return new Isapi.Response(httpResponse.Error);

					var data = Decode(((HttpResponse)httpResponse).Data.AsString());
					if (data == null)
						return new Isapi.Response(new Error(Error.Codes.InvalidResponse));
					return new Response(data);
				}
			}

			/// <summary>
			/// Returns null when the text is not readable XML; otherwise it passes on XXX.Decode's
			/// result, which is also null for a different root.
			/// </summary>
			private static XXX Decode(string text)
			{
				var xml = new MyXml();
				if (!xml.ReadText(text))
					return null;

				return XXX.Decode(xml.Root);
			}

			#region Response

			public class Response : Isapi.Response
			{
				private XXX _data;

				public Response(XXX data)
					: base(null)
				{
					_data = data;
				}

				public XXX Data { get { return _data; } }
			}

			#endregion Response
		}

		public static Response Write(Client client)
		{
			return (new WriteRequest(client)).GetResponse();
		}

		public class WriteRequest : Request
		{
			/// <summary>
			/// No content is passed to NewHttpRequest here.
			/// </summary>
			public WriteRequest(Client client)
				: base(client, client.NewHttpRequest(Http.Methods.Put, Uri))
			{
			}

			public override Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					return Isapi.StatusResponse.DecodeResponseStatus(httpResponse);
				}
			}

			private static string Encode(NtpServers ntpServers)
			{
				var xml = new MyXml();
				return xml.WriteText(false);
			}
		}

		public static Response Add(Client client)
		{
			return (new AddRequest(client)).GetResponse();
		}

		public class AddRequest : Request
		{
			/// <summary>
			/// Built like WriteRequest but with POST, again without body content.
			/// </summary>
			public AddRequest(Client client)
				: base(client, client.NewHttpRequest(Http.Methods.Post, Uri))
			{
			}

			public override Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					return Isapi.StatusResponse.DecodeResponseStatus(httpResponse);
				}
			}

			private static string Encode(NtpServer ntpServer)
			{
				var xml = new MyXml();
				return xml.WriteText(false);
			}
		}

		public static Response Delete(Client client)
		{
			return (new DeleteRequest(client)).GetResponse();
		}

		public class DeleteRequest : Request
		{
			/// <summary>
			/// Sends DELETE on the same Uri; the reply is decoded as a status response like the
			/// other requests.
			/// </summary>
			public DeleteRequest(Client client)
				: base(client, client.NewHttpRequest(Http.Methods.Delete, Uri))
			{
			}

			public override Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					return Isapi.StatusResponse.DecodeResponseStatus(httpResponse);
				}
			}

			private static string Encode(NtpServer ntpServer)
			{
				var xml = new MyXml();
				NtpServer.Encode(ntpServer, xml.Root);
				return xml.WriteText(false);
			}
		}

		#endregion Get/Set request
	}
}
