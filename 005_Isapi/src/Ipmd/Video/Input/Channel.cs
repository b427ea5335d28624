/*
 * Converts a single video input channel between a Channel object and its VideoInputChannel XML
 * element, and reads or replaces one channel over HTTP by its id. Encode and Decode handle all
 * seven fields unconditionally, and Channels reuses both for each list entry. Get and Write put
 * channelId into the shared Uri template. GET parses the reply body through Decode into a nested
 * Response, while PUT sends the encoded channel and decodes a status reply.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Obnenex;

namespace Isapi.Ipmd.Video.Input
{
	public class Channel
	{
		#region XML Structure

		/// <summary>
		/// {0} is replaced by the channel id; for example, "1" gives
		/// /ISAPI/System/Video/inputs/channels/1.
		/// </summary>
		private const string Uri = "/ISAPI/System/Video/inputs/channels/{0}";
		public const string XmlTag = "VideoInputChannel";
		public const string XmlTag_ID = "id";
		public const string XmlTag_InputPort = "inputPort";
		public const string XmlTag_VideoInputEnabled = "videoInputEnabled";
		public const string XmlTag_Name = "name";
		public const string XmlTag_VideoFormat = "videoFormat";
		public const string XmlTag_PortType = "portType";
		public const string XmlTag_ResDesc = "resDesc";

		public string id;
		public string inputPort;
		public bool videoInputEnabled;
		public string name;
		public string videoFormat;
		public string portType;
		public string resDesc;

		#endregion XML Structure

		#region XML Encoding

		/// <summary>
		/// Unlike DeviceInfo, this class has no presence flags, so every field is written, with
		/// string fields passed to WriteString as they are. videoInputEnabled is lowered from
		/// "True"/"False" to "true"/"false".
		/// </summary>
		public static MyXmlNode Encode(Channel channel, MyXmlNode node = null)
		{
			if (node == null)
				node = new MyXmlNode(XmlTag);
			else
				node.Name = XmlTag;

			if (channel == null)
				return node;

			node.WriteString(String.Format("/{0}", XmlTag_ID), channel.id);
			node.WriteString(String.Format("/{0}", XmlTag_InputPort), channel.inputPort);
			node.WriteString(String.Format("/{0}", XmlTag_VideoInputEnabled), channel.videoInputEnabled.ToString().ToLower());
			node.WriteString(String.Format("/{0}", XmlTag_Name), channel.name);
			node.WriteString(String.Format("/{0}", XmlTag_VideoFormat), channel.videoFormat);
			node.WriteString(String.Format("/{0}", XmlTag_PortType), channel.portType);
			node.WriteString(String.Format("/{0}", XmlTag_ResDesc), channel.resDesc);

			return node;
		}

		#endregion XML Encoding

		#region XML Decoding

		/// <summary>
		/// Returns null unless node is named VideoInputChannel. The TryGet results are ignored, so
		/// a decoded channel records nothing about which elements were absent.
		/// </summary>
		public static Channel Decode(MyXmlNode node)
		{
			Channel channel = null;
			if (node != null && node.Name == XmlTag)
			{
				channel = new Channel();
				node.TryGetString(String.Format("/{0}", XmlTag_ID), out channel.id);
				node.TryGetString(String.Format("/{0}", XmlTag_InputPort), out channel.inputPort);
				node.TryGetBool(String.Format("/{0}", XmlTag_VideoInputEnabled), out channel.videoInputEnabled);
				node.TryGetString(String.Format("/{0}", XmlTag_Name), out channel.name);
				node.TryGetString(String.Format("/{0}", XmlTag_VideoFormat), out channel.videoFormat);
				node.TryGetString(String.Format("/{0}", XmlTag_PortType), out channel.portType);
				node.TryGetString(String.Format("/{0}", XmlTag_ResDesc), out channel.resDesc);
			}
			return channel;
		}

		#endregion XML Decoding

		#region Constants

		/// <summary>
		/// Known videoFormat and portType values; neither Encode nor Decode checks fields against
		/// them.
		/// </summary>
		public static readonly List<String> VideoFormat_EnumList = new List<String>{ "PAL", "NTSC" };
		public static readonly List<String> PortType_EnumList = new List<String>{ "SDI", "OPT", "VGA", "HDMI", "YPbPr" };
		#endregion Constants

		#region Get/Set request

		public static Response Get(Client client, string channelId)
		{
			return (new GetRequest(client, channelId)).GetResponse();
		}

		public class GetRequest : Request
		{
			public GetRequest(Client client, string channelId)
				: base(client, client.NewHttpRequest(Http.Methods.Get, String.Format(Uri, channelId)))
			{
			}

			/// <summary>
			/// A non-OK reply returns the HTTP error. An OK body that is not XML, or that has a
			/// different root, becomes InvalidResponse. Otherwise the channel is wrapped in the
			/// nested Response, and the HTTP reply is disposed when the using block ends.
			/// </summary>
			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					if (!httpResponse.IsOK())
						return new Isapi.Response(httpResponse.Error);

					var channel = Decode(((HttpResponse)httpResponse).Data.AsString());
					if (channel == null)
						return new Isapi.Response(new Error(Error.Codes.InvalidResponse));
					return new Response(channel);
				}
			}

			private static Channel Decode(string text)
			{
				var xml = new MyXml();
				if (!xml.ReadText(text))
					return null;

				var channel = Channel.Decode(xml.Root);
				if (channel == null)
					return null;

				return channel;
			}

			#region Response

			public class Response : Isapi.Response
			{
				private Channel _data;

				public Response(Channel data)
					: base(null)
				{
					_data = data;
				}

				public Channel Data { get { return _data; } }
			}

			#endregion Response
		}

		public static Response Write(Client client, string channelId, Channel channel)
		{
			return (new WriteRequest(client, channelId, channel)).GetResponse();
		}

		public class WriteRequest : Request
		{
			/// <summary>
			/// channel is encoded into the PUT body when the request is built, and channelId
			/// selects the resource through the same template as GetRequest.
			/// </summary>
			public WriteRequest(Client client, string channelId, Channel channel)
				: base(client, client.NewHttpRequest(Http.Methods.Put, String.Format(Uri, channelId), new Http.Client.TextContent(Encode(channel))))
			{
			}

			/// <summary>
			/// The reply goes straight to StatusResponse.DecodeResponseStatus without an IsOK check
			/// here.
			/// </summary>
			public override Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					return Isapi.StatusResponse.DecodeResponseStatus(httpResponse);
				}
			}

			private static string Encode(Channel channel)
			{
				var xml = new MyXml();
				Channel.Encode(channel, xml.Root);
				return xml.WriteText(false);
			}
		}
		#endregion Get/Set request
	}
}
