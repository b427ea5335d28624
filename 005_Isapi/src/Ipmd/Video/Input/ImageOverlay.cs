/*
 * Converts one image overlay on a video input channel between an ImageOverlay object and its
 * ImageOverlay XML element, and reads or replaces it over HTTP. The request path is built from an
 * integer channel id and a string image id. The two optional ratio fields use has-flags, and their
 * text is formatted and parsed through ValueString. ImageOverlays reuses Encode and Decode for its
 * list entries.
 */
using System;
using System.Text;
using Obnenex;

namespace Isapi.Ipmd.Video.Input
{
	public class ImageOverlay
	{
		#region XML Structure

		/// <summary>
		/// {0} takes the channel id and {1} the image id; for example, channel 1 and image "2" give
		/// /ISAPI/System/Video/inputs/channels/1/image/2.
		/// </summary>
		private const string Uri = "/ISAPI/System/Video/inputs/channels/{0}/image/{1}";
		public const string XmlTag = "ImageOverlay";
		private const string XmlTag_ID = "id";
		private const string XmlTag_Enabled = "enabled";
		private const string XmlTag_ImageName = "imageName";
		private const string XmlTag_PositionX = "positionX";
		private const string XmlTag_PositionY = "positionY";
		private const string XmlTag_TransparentColorEnabled = "transparentColorEnabled";
		private const string XmlTag_TransparentColor = "transparentColor";
		private const string XmlTag_ImageWidth = "imageWidth";
		private const string XmlTag_ImageHeight = "imageHeight";
		private const string XmlTag_WidthRatio = "widthRatio";
		private const string XmlTag_HeightRatio = "heightRatio";

		public string id;
		public bool enabled;
		public string imageName;
		public int positionX;
		public int positionY;
		/// <summary>
		/// Held as an int, so Encode writes it with WriteInt and Decode reads it with TryGetInt.
		/// </summary>
		public int transparentColorEnabled;
		public int imageWidth;
		public int imageHeight;
		/// <summary>
		/// Each ratio only counts when its flag is true; otherwise Encode leaves the element out.
		/// </summary>
		public bool hasWidthRatio = false;
		public double widthRatio = 0;
		public bool hasHeightRatio = false;
		public double heightRatio = 0;

		#endregion XML Structure

		#region XML Encoding

		public static MyXmlNode Encode(ImageOverlay imageOverlay, MyXmlNode node = null)
		{
			if (node == null)
				node = new MyXmlNode(XmlTag);
			else
				node.Name = XmlTag;

			if (imageOverlay == null)
				return node;

			node.WriteString(String.Format("/{0}", XmlTag_ID), imageOverlay.id);
			node.WriteString(String.Format("/{0}", XmlTag_Enabled), imageOverlay.enabled.ToString().ToLower());
			node.WriteString(String.Format("/{0}", XmlTag_ImageName), imageOverlay.imageName);
			node.WriteInt(String.Format("/{0}", XmlTag_PositionX), imageOverlay.positionX);
			node.WriteInt(String.Format("/{0}", XmlTag_PositionY), imageOverlay.positionY);
			node.WriteInt(String.Format("/{0}", XmlTag_TransparentColorEnabled), imageOverlay.transparentColorEnabled);
			node.WriteInt(String.Format("/{0}", XmlTag_ImageWidth), imageOverlay.imageWidth);
			node.WriteInt(String.Format("/{0}", XmlTag_ImageHeight), imageOverlay.imageHeight);
			// The doubles are written as text from ValueString.DoubleToString(value, 4, '.'), and
			// Decode parses them back with ValueString.TryToDouble.
			if (imageOverlay.hasWidthRatio) node.WriteString(String.Format("/{0}", XmlTag_WidthRatio), Obnenex.ValueString.DoubleToString(imageOverlay.widthRatio, 4, '.'));
			if (imageOverlay.hasHeightRatio) node.WriteString(String.Format("/{0}", XmlTag_HeightRatio), Obnenex.ValueString.DoubleToString(imageOverlay.heightRatio, 4, '.'));

			return node;
		}

		#endregion XML Encoding

		#region XML Decoding

		public static ImageOverlay Decode(MyXmlNode node)
		{
			ImageOverlay imageOverlay = null;
			if (node != null && node.Name == XmlTag)
			{
				imageOverlay = new ImageOverlay();
				node.TryGetString(String.Format("/{0}", XmlTag_ID), out imageOverlay.id);
				node.TryGetBool(String.Format("/{0}", XmlTag_Enabled), out imageOverlay.enabled);
				node.TryGetString(String.Format("/{0}", XmlTag_ImageName), out imageOverlay.imageName);
				node.TryGetInt(String.Format("/{0}", XmlTag_PositionX), out imageOverlay.positionX);
				node.TryGetInt(String.Format("/{0}", XmlTag_PositionY), out imageOverlay.positionY);
				node.TryGetInt(String.Format("/{0}", XmlTag_TransparentColorEnabled), out imageOverlay.transparentColorEnabled);
				node.TryGetInt(String.Format("/{0}", XmlTag_ImageWidth), out imageOverlay.imageWidth);
				node.TryGetInt(String.Format("/{0}", XmlTag_ImageHeight), out imageOverlay.imageHeight);
				// s is reused for both ratios. Because && short-circuits, TryToDouble runs only
				// when the element exists, and the flag is true only if both steps succeed; a
				// widthRatio of "abc" gives hasWidthRatio false.
				String s;
				imageOverlay.hasWidthRatio = node.TryGetString(String.Format("/{0}", XmlTag_WidthRatio), out s) && new ValueString(s).TryToDouble(out imageOverlay.widthRatio);
				imageOverlay.hasHeightRatio = node.TryGetString(String.Format("/{0}", XmlTag_HeightRatio), out s) && new ValueString(s).TryToDouble(out imageOverlay.heightRatio);
			}
			return imageOverlay;
		}

		#endregion XML Decoding

		#region Get/Set request

		public static Response Get(Client client, int channelId, string imageId)
		{
			return (new GetRequest(client, channelId, imageId)).GetResponse();
		}

		public class GetRequest : Request
		{
			public GetRequest(Client client, int channelId, string imageId)
				: base(client, client.NewHttpRequest(Http.Methods.Get, String.Format( Uri, channelId, imageId)))
			{
			}

			/// <summary>
			/// A non-OK reply gives the HTTP error, and unreadable or wrongly rooted XML gives
			/// InvalidResponse.
			/// </summary>
			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					if (!httpResponse.IsOK())
						return new Isapi.Response(httpResponse.Error);

					var imageOverlay = Decode(((HttpResponse)httpResponse).Data.AsString());
					if (imageOverlay == null)
						return new Isapi.Response(new Error(Error.Codes.InvalidResponse));
					return new Response(imageOverlay);
				}
			}

			private static ImageOverlay Decode(string text)
			{
				var xml = new MyXml();
				if (!xml.ReadText(text))
					return null;

				var imageOverlay = ImageOverlay.Decode(xml.Root);
				if (imageOverlay == null)
					return null;

				return imageOverlay;
			}

			#region Response

			public class Response : Isapi.Response
			{
				private ImageOverlay _data;

				public Response(ImageOverlay data)
					: base(null)
				{
					_data = data;
				}

				public ImageOverlay Data { get { return _data; } }
			}

			#endregion Response
		}

		public static Response Write(Client client, int channelId, string imageId, ImageOverlay imageOverlay)
		{
			return (new WriteRequest(client, channelId, imageId, imageOverlay)).GetResponse();
		}

		public class WriteRequest : Request
		{
			public WriteRequest(Client client, int channelId, string imageId, ImageOverlay imageOverlay)
				: base(client, client.NewHttpRequest(Http.Methods.Put, String.Format(Uri, channelId, imageId), new Http.Client.TextContent(Encode(imageOverlay))))
			{
			}

			/// <summary>
			/// Unlike the other WriteRequest classes, this one turns a non-OK reply into an error
			/// response itself. Only an OK body is parsed with ResponseStatus.Decode and wrapped in
			/// a StatusResponse.
			/// </summary>
			public override Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					if (!httpResponse.IsOK())
						return new Response(httpResponse.Error);
					return new Isapi.StatusResponse(Isapi.ResponseStatus.Decode(((HttpResponse)httpResponse).Data.AsString()));
				}
			}

			/// <summary>
			/// Encodes into a fresh document root, which Encode renames to ImageOverlay, to form
			/// the PUT body.
			/// </summary>
			private static string Encode(ImageOverlay imageOverlay)
			{
				var xml = new MyXml();
				ImageOverlay.Encode(imageOverlay, xml.Root);
				return xml.WriteText(false);
			}
		}
		#endregion Get/Set request
	}
}
