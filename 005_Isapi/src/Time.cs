/*
 * Reads and writes the device clock settings (time mode, local time and time zone) at the time
 * endpoint as XML. Get sends a GET whose body is decoded into a Time, while Write encodes a Time
 * and sends it with PUT, returning only the device's status reply. Encode and Decode convert
 * localTime through Types.DateTime.
 */
using System;
using System.Collections.Generic;
using Types = Isapi.Types;

namespace Isapi
{
	namespace Ipmd
	{
		public class Time
		{
			private const string Uri = "/ISAPI/System/time";
			public const string XmlTag = "Time";
			public const string XmlTag_timeMode = "timeMode";
			public const string XmlTag_localTime = "localTime";
			public const string XmlTag_timeZone = "timeZone";

			public string timeMode;
			public DateTime localTime;
			public string timeZone;

			/// <summary>
			/// All three fields are written unconditionally, and localTime is formatted by
			/// Types.DateTime. A null data gives an empty Time element.
			/// </summary>
			public static Obnenex.MyXmlNode Encode(Time data, Obnenex.MyXmlNode node = null)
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

				node.WriteString(string.Format("/{0}", XmlTag_timeMode), data.timeMode);
				node.WriteString(string.Format("/{0}", XmlTag_localTime), new Types.DateTime(data.localTime).ToString());
				node.WriteString(string.Format("/{0}", XmlTag_timeZone), data.timeZone);

				return node;
			}

			public static Time Decode(Obnenex.MyXmlNode node)
			{
				Time data = null;

				if (node != null && node.Name == XmlTag) {
					data = new Time();

					node.TryGetString(string.Format("/{0}", XmlTag_timeMode), out data.timeMode);

					string text;
					Types.DateTime dateTime = null;
					bool parsed = node.TryGetString(string.Format("/{0}", XmlTag_localTime), out text) && Types.DateTime.TryParse(text, out dateTime);
					// localTime falls back to DateTime.MinValue when the element is missing or
					// cannot be parsed, and nothing else marks that case.
					data.localTime = parsed ? dateTime.Value : DateTime.MinValue;

					node.TryGetString(string.Format("/{0}", XmlTag_timeZone), out data.timeZone);
				}

				return data;
			}

			public static Response Get(Client client)
			{
				var request = new GetRequest(client);
				var response = request.GetResponse();
				return response;
			}

			public static Response Write(Client client, Time time)
			{
				var request = new WriteRequest(client, time);
				var response = request.GetResponse();
				return response;
			}

			#region Genarated code

			/// <summary>
			/// Values this list holds for timeMode: "NTP" and "manual".
			/// </summary>
			public static readonly List<string> TimeMode_EnumList = new List<string>() {
				"NTP",
				"manual",
			};

			#endregion

			public class GetRequest : Request
			{
				public GetRequest(Client client) : base(client, client.NewHttpRequest(Obnenex.Http.Methods.Get, Time.Uri))
				{
				}

				/// <summary>
				/// An error from the base request is passed through with its error; a body that
				/// does not decode is reported as BadFormat.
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

				/// <summary>
				/// Returns null when the text is not valid XML, or when the root element is not
				/// Time.
				/// </summary>
				static private Time Decode(string text)
				{
					var xml = new Obnenex.MyXml(null);

					if (!xml.ReadText(text)) {
						return null;
					}

					var date = Time.Decode(xml.Root);
					return date;
				}

				public new class Response : Isapi.Response
				{
					private Time _data;

					public Response(Time data) : base(null)
					{
						_data = data;
					}

					public Time Data
					{
						get
						{
							return _data;
						}
					}
				}
			}

			public class WriteRequest : Request
			{
				/// <summary>
				/// The Time is serialized to XML text once, in the constructor, and sent as the PUT
				/// body.
				/// </summary>
				public WriteRequest(Client client, Time time) : base(client, client.NewHttpRequest(Obnenex.Http.Methods.Put, Time.Uri, new Obnenex.Http.Client.TextContent(Encode(time))))
				{
				}

				public override Response GetResponse(out Exception catchedException)
				{
					using (var baseResponse = base.GetResponse(out catchedException)) {
						// A write returns only the device's status reply, decoded by
						// StatusResponse.
						return StatusResponse.DecodeResponseStatus(baseResponse);
					}
				}

				static private string Encode(Time time)
				{
					var xml = new Obnenex.MyXml(null);

					Time.Encode(time, xml.Root);

					var text = xml.WriteText(false);

					return text;
				}
			}
		}
	}
}
