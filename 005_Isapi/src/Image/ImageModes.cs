using System;
using System.Collections.Generic;

using Obnenex;
using static Obnenex.Http;

namespace Isapi.Image
{
	/// <summary>
	/// The image modes of the device's first video input.
	/// </summary>
	public class ImageModes : List<ImageMode>
	{
		const string Uri = "/ISAPI/Image/channels/1/imageModes";

		public const string XmlTag = "ImageModeList";

		/// <summary>
		/// Children that fail to decode are dropped, so the result can be shorter than the
		/// device's list.
		/// </summary>
		public static ImageModes Decode(MyXmlNode node)
		{
			ImageModes data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new ImageModes();

				foreach (MyXmlNode child in node.GetChildren(ImageMode.XmlTag))
				{
					ImageMode x = ImageMode.Decode(child);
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

					// An empty list is valid; only unreadable XML or a wrong root gives
					// IsapiInvalidResponse.
					ImageModes imageModes = Decode((response as HttpResponse).Data.AsString());
					if (imageModes == null)
					{
						return new Isapi.Response(new Error(Error.Codes.IsapiInvalidResponse, null));
					}
					return new Response(imageModes);
				}
			}

			public class Response : Isapi.Response
			{
				private ImageModes _data;
				public Response(ImageModes data) : base(null)
				{
					_data = data;
				}
				public ImageModes Data { get { return _data; } }
			}

			private static ImageModes Decode(string text)
			{
				MyXml xml = new MyXml();

				if (!xml.ReadText(text))
				{
					return null;
				}

				return ImageModes.Decode(xml.Root);
			}
		}
	}
}
