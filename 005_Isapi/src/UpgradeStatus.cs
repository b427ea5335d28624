/*
 * Models the device's firmware upgrade state, an upgrading flag and a percent, with XML encode and
 * decode and a GET request for the upgrade status endpoint. UpdateFirmwareRequest's polling thread
 * calls Get and uses the result only when it comes back as GetRequest.Response.
 */
using System;

namespace Isapi
{
	namespace Ipmd
	{
		public class UpgradeStatus
		{
			private const string Uri = "/ISAPI/System/upgradeStatus";
			/// <summary>
			/// The root tag starts with a lowercase letter, so Decode returns null for an element
			/// named "UpgradeStatus".
			/// </summary>
			public const string XmlTag = "upgradeStatus";
			private const string XmlTag_upgrading = "upgrading";
			private const string XmlTag_percent = "percent";

			public bool upgrading = false;
			public int percent = 0;

			public static Obnenex.MyXmlNode Encode(UpgradeStatus data, Obnenex.MyXmlNode node = null)
			{
				if (node == null) {
					node = new Obnenex.MyXmlNode(XmlTag);
				}
				else {
					node.Name = XmlTag;
				}

				if (data == null) {
					return node;
				}

				// upgrading is written as lowercase "true" or "false".
				node.WriteString(string.Format("/{0}", XmlTag_upgrading), data.upgrading.ToString().ToLower());
				node.WriteInt(string.Format("/{0}", XmlTag_percent), data.percent);

				return node;
			}

			public static UpgradeStatus Decode(Obnenex.MyXmlNode node)
			{
				UpgradeStatus data = null;

				// Any node with the upgradeStatus name decodes; missing fields do not cause a null
				// result.
				if (node != null && node.Name == XmlTag) {
					data = new UpgradeStatus();

					node.TryGetBool(string.Format("/{0}", XmlTag_upgrading), out data.upgrading);
					node.TryGetInt(string.Format("/{0}", XmlTag_percent), out data.percent);
				}

				return data;
			}

			public static Response Get(Client client)
			{
				var request = new GetRequest(client);
				var response = request.GetResponse();
				return response;
			}

			public class GetRequest : Request
			{
				public GetRequest(Client client) : base(client, client.NewHttpRequest(Obnenex.Http.Methods.Get, Uri))
				{
				}

				/// <summary>
				/// An error from the base request is passed through with its error. A body that is
				/// not valid XML, or whose root is not upgradeStatus, becomes BadFormat.
				/// </summary>
				public override Isapi.Response GetResponse(out Exception catchedException)
				{
					using (var baseResponse = base.GetResponse(out catchedException)) {
						if (!baseResponse.IsOK()) {
							var errorResponse = new Isapi.Response(baseResponse.Error);
							return errorResponse;
						}

						var text = (baseResponse as HttpResponse).Data.AsString();

						var data = Decode(text);

						if (data == null) {
							var errorResponse = new Isapi.Response(new Obnenex.Error(Obnenex.Error.Codes.BadFormat));
							return errorResponse;
						}

						var response = new Response(data);
						return response;
					}
				}

				static private UpgradeStatus Decode(string text)
				{
					var xml = new Obnenex.MyXml(null);

					if (!xml.ReadText(text)) {
						return null;
					}

					var dateTime = UpgradeStatus.Decode(xml.Root);
					return dateTime;
				}

				public new class Response : Isapi.Response
				{
					private UpgradeStatus _data = null;

					public Response(UpgradeStatus data) : base(null)
					{
						_data = data;
					}

					public UpgradeStatus Data
					{
						get
						{
							return _data;
						}
					}
				}
			}

			/// <summary>
			/// Produces text such as "Upgrading/42" while upgrading, and "Ready/0" otherwise.
			/// </summary>
			public override string ToString()
			{
				return string.Format("{0}/{1}", (upgrading ? "Upgrading" : "Ready"), percent);
			}

			/// <summary>
			/// Null-safe form for logging: a null status prints as "(null)".
			/// </summary>
			public static string ToString(UpgradeStatus upgradeStatus)
			{
				return upgradeStatus == null ? "(null)" : upgradeStatus.ToString();
			}
		}
	}
}
