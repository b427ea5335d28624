/*
 * Holds the overlays of one video input channel as a List<ImageOverlay> and reads or replaces the
 * whole list over HTTP. Decode collects the ImageOverlay children of an ImageOverlayList root
 * through ImageOverlay.Decode, and Encode writes each entry with ImageOverlay.Encode. Get parses
 * the reply into a nested Response, and Write sends the encoded list with PUT and decodes a status
 * reply.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Obnenex;


namespace Isapi.Ipmd.Video.Input
{
	public class ImageOverlays : List<ImageOverlay>
	{
		#region XML Structure

		private const string Uri = "/ISAPI/System/Video/inputs/channels/{0}/image";
		private const string XmlTag = "ImageOverlayList";

		#endregion XML Structure

		#region XML Encoding

		/// <summary>
		/// Each overlay becomes a new child element in list order. A null list yields an empty
		/// ImageOverlayList element, which Write then sends as the body.
		/// </summary>
		public static MyXmlNode Encode(ImageOverlays imageOverlays, MyXmlNode node = null)
		{
			if (node == null)
				node = new MyXmlNode(XmlTag);
			else
				node.Name = XmlTag;

			if (imageOverlays != null)
			{
				foreach (var imageOverlay in imageOverlays)
					node.AddChild(ImageOverlay.Encode(imageOverlay));
			}
			return node;
		}

		#endregion XML Encoding

		#region XML Decoding

		/// <summary>
		/// Returns null for a missing or wrongly named root. Entries that ImageOverlay.Decode
		/// rejects are left out, so the list can be shorter than the number of children.
		/// </summary>
		public static ImageOverlays Decode(MyXmlNode node)
		{
			ImageOverlays imageOverlays = null;
			if (node != null && node.Name == XmlTag)
			{
				imageOverlays = new ImageOverlays();
				var children = node.GetChildren(ImageOverlay.XmlTag);
				foreach (var child in children)
				{
					var imageOverlay = ImageOverlay.Decode(child);
					if (imageOverlay != null)
					{
						imageOverlays.Add(imageOverlay);
					}
				}
			}
			return imageOverlays;
		}

		#endregion XML Decoding

		#region Get/Set request

		public static Response Get(Client client, int channelId)
		{
			return (new GetRequest(client, channelId)).GetResponse();
		}

		public class GetRequest : Request
		{
			/// <summary>
			/// channelId fills the {0} slot; for example, 3 gives
			/// /ISAPI/System/Video/inputs/channels/3/image.
			/// </summary>
			public GetRequest(Client client, int channelId)
				: base(client, client.NewHttpRequest(Http.Methods.Get, String.Format(Uri, channelId)))
			{
			}

			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					if (!httpResponse.IsOK())
						return new Isapi.Response(httpResponse.Error);

					var imageOverlays = Decode(((HttpResponse)httpResponse).Data.AsString());
					if (imageOverlays == null)
						return new Isapi.Response(new Error(Error.Codes.InvalidResponse));
					return new Response(imageOverlays);
				}
			}

			private static ImageOverlays Decode(string text)
			{
				var xml = new MyXml();
				if (!xml.ReadText(text))
					return null;

				var imageOverlays = ImageOverlays.Decode(xml.Root);
				if (imageOverlays == null)
					return null;

				return imageOverlays;
			}

			#region Response

			public class Response : Isapi.Response
			{
				private ImageOverlays _data;

				public Response(ImageOverlays data)
					: base(null)
				{
					_data = data;
				}

				public ImageOverlays Data { get { return _data; } }
			}

			#endregion Response
		}

		public static Response Write(Client client, int channelId, ImageOverlays imageOverlays)
		{
			return (new WriteRequest(client, channelId, imageOverlays)).GetResponse();
		}

		public class WriteRequest : Request
		{
			/// <summary>
			/// The list is encoded into the PUT body at construction, so the body reflects the list
			/// as it was when the request was built.
			/// </summary>
			public WriteRequest(Client client, int channelId, ImageOverlays imageOverlays)
				: base(client, client.NewHttpRequest(Http.Methods.Put, String.Format(Uri, channelId), new Http.Client.TextContent(Encode(imageOverlays))))
			{
			}

			public override Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					return Isapi.StatusResponse.DecodeResponseStatus(httpResponse);
				}
			}

			private static string Encode(ImageOverlays imageOverlays)
			{
				var xml = new MyXml();
				ImageOverlays.Encode(imageOverlays, xml.Root);
				return xml.WriteText(false);
			}
		}
		#endregion Get/Set request
	}
}
