/*
 * Holds the channel list from /ISAPI/System/Video/inputs/channels as a List<Channel> and reads it
 * over HTTP. Decode walks the VideoInputChannel children of a VideoInputChannelList root and calls
 * Channel.Decode on each, while Encode does the reverse with Channel.Encode. GetRequest parses the
 * reply through Decode and wraps the list in a nested Response.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Obnenex;


namespace Isapi.Ipmd.Video.Input
{
	public class Channels : List<Channel>
	{
		#region XML Structure

		private const string Uri = "/ISAPI/System/Video/inputs/channels";
		private const string XmlTag = "VideoInputChannelList";

		#endregion XML Structure

		#region XML Encoding

		/// <summary>
		/// Each channel gets its own new child element; a null list yields an empty
		/// VideoInputChannelList element.
		/// </summary>
		public static MyXmlNode Encode(Channels channels, MyXmlNode node = null)
		{
			if (node == null)
				node = new MyXmlNode(XmlTag);
			else
				node.Name = XmlTag;

			if (channels != null)
			{
				foreach (var channel in channels)
					node.AddChild(Channel.Encode(channel));
			}
			return node;
		}

		#endregion XML Encoding

		#region XML Decoding

		/// <summary>
		/// Returns null only for a missing or wrongly named root. A matching root with no channel
		/// children gives an empty list; for example, &lt;VideoInputChannelList/&gt; yields Count 0
		/// and a successful Get rather than InvalidResponse. Children that Channel.Decode rejects
		/// are dropped.
		/// </summary>
		public static Channels Decode(MyXmlNode node)
		{
			Channels channels = null;
			if (node != null && node.Name == XmlTag)
			{
				channels = new Channels();
				var children = node.GetChildren(Channel.XmlTag);
				if (children != null)
				{
					foreach (var child in children)
					{
						var channel = Channel.Decode(child);
						if (channel != null)
						{
							channels.Add(channel);
						}
					}
				}
			}
			return channels;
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

			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					if (!httpResponse.IsOK())
						return new Isapi.Response(httpResponse.Error);

					var channels = Decode(((HttpResponse)httpResponse).Data.AsString());
					if (channels == null)
						return new Isapi.Response(new Error(Error.Codes.InvalidResponse));
					return new Response(channels);
				}
			}

			private static Channels Decode(string text)
			{
				var xml = new MyXml();
				if (!xml.ReadText(text))
					return null;

				var channels = Channels.Decode(xml.Root);
				if (channels == null)
					return null;

				return channels;
			}

			#region Response

			public class Response : Isapi.Response
			{
				private Channels _data;

				public Response(Channels data)
					: base(null)
				{
					_data = data;
				}

				public Channels Data { get { return _data; } }
			}

			#endregion Response
		}
		#endregion Get/Set request
	}
}
