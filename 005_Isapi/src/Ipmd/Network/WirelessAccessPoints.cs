using System;
using System.Collections.Generic;

using Obnenex;
using static Obnenex.Http;

namespace Isapi.Ipmd.Network
{
	/// <summary>
	/// The wireless access points that one interface of the device sees.
	/// </summary>
	public class WirelessAccessPoints : List<WirelessAccessPoint>
	{
		/// <summary>
		/// The {0} slot takes the interface id.
		/// </summary>
		const string UriX = "/ISAPI/System/Network/interfaces/{0}/wireless/accessPointList";

		public const string XmlTag = "WirelessAccessPointList";

		/// <summary>
		/// Children that fail to decode are dropped, so the result can be shorter than the
		/// device's list.
		/// </summary>
		public static WirelessAccessPoints Decode(MyXmlNode node)
		{
			WirelessAccessPoints data = null;

			if (node != null && node.Name == XmlTag)
			{
				data = new WirelessAccessPoints();

				foreach (MyXmlNode child in node.GetChildren(WirelessAccessPoint.XmlTag))
				{
					WirelessAccessPoint x = WirelessAccessPoint.Decode(child);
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

					// An empty list is valid; only unreadable XML or a wrong root gives
					// IsapiInvalidResponse.
					WirelessAccessPoints wirelessAccessPoints = Decode((response as HttpResponse).Data.AsString());
					if (wirelessAccessPoints == null)
					{
						return new Isapi.Response(new Error(Error.Codes.IsapiInvalidResponse, null));
					}
					return new Response(wirelessAccessPoints);
				}
			}

			public class Response : Isapi.Response
			{
				private WirelessAccessPoints _data;
				public Response(WirelessAccessPoints data) : base(null)
				{
					_data = data;
				}
				public WirelessAccessPoints Data { get { return _data; } }
			}

			private static WirelessAccessPoints Decode(string text)
			{
				MyXml xml = new MyXml();

				if (!xml.ReadText(text))
				{
					return null;
				}

				return WirelessAccessPoints.Decode(xml.Root);
			}
		}
	}
}
