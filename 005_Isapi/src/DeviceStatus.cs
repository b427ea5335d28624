/*
 * Decodes the device status XML into device time, uptime and six optional sensor and resource
 * lists, and fetches it with a GET. Get builds a GetRequest. Its GetResponse reads the body as
 * text, parses it into XML, hands the root to Decode and wraps the result in a typed Response.
 * Otherwise it returns an error Response that carries the HTTP error, or BadFormat when the text
 * or root element cannot be decoded.
 */
using System;
using System.Collections.Generic;

namespace Isapi
{
	namespace Ipmd
	{
		public class DeviceStatus
		{
			private const string Uri = "/ISAPI/System/status";
			public const string XmlTag = "DeviceStatus";
			private const string XmlTag_currentDeviceTime = "currentDeviceTime";
			private const string XmlTag_deviceUpTime = "deviceUpTime";
			private const string XmlTag_TemperatureList = "TemperatureList";
			private const string XmlTag_FanList = "FanList";
			private const string XmlTag_PressureList = "PressureList";
			private const string XmlTag_TamperList = "TamperList";
			private const string XmlTag_CpuList = "CPUList";
			private const string XmlTag_MemoryList = "MemoryList";

			/// <summary>
			/// Tells callers whether currentDeviceTime holds a real value or the DateTime.MinValue
			/// fallback.
			/// </summary>
			public bool hasCurrentDeviceTime = false;
			public DateTime currentDeviceTime;
			public int deviceUpTime;

			/// <summary>
			/// Each list stays null when its container element is absent, and becomes an empty list
			/// when the container exists but has no decodable items, so "not reported" can be told
			/// apart from "none".
			/// </summary>
			public List<Temperature> TemperatureList = null;
			public List<Fan> FanList = null;
			public List<Pressure> PressureList = null;
			public List<Tamper> TamperList = null;
			public List<Cpu> CpuList = null;
			public List<Memory> MemoryList = null;

			/// <summary>
			/// Returns null unless the node is named DeviceStatus. Missing child elements do not
			/// fail decoding; they leave the matching fields unset or null.
			/// </summary>
			public static DeviceStatus Decode(Obnenex.MyXmlNode node)
			{
				DeviceStatus data = null;

				if (node != null && node.Name == XmlTag) {
					data = new DeviceStatus();

					string text;
					Types.DateTime dateTime = null;
					// Because of short-circuiting, the date is parsed only if the element text was
					// found. hasCurrentDeviceTime is true only when both steps succeed, and
					// otherwise currentDeviceTime falls back to DateTime.MinValue.
					data.hasCurrentDeviceTime = node.TryGetString(string.Format("/{0}", XmlTag_currentDeviceTime), out text) && Types.DateTime.TryParse(text, out dateTime);
					data.currentDeviceTime = data.hasCurrentDeviceTime ? dateTime.Value : DateTime.MinValue;
					node.TryGetInt(string.Format("/{0}", XmlTag_deviceUpTime), out data.deviceUpTime);

					// TemperatureList

					data.TemperatureList = null;

					// Every list below follows the same pattern: find the container, decode each
					// child with the item tag, and drop items whose decoder returns null.
					var list_TemperatureList_node = node.GetChild(XmlTag_TemperatureList);

					if (list_TemperatureList_node != null) {
						data.TemperatureList = new List<Temperature>();

						foreach (var item_node in list_TemperatureList_node.GetChildren(Temperature.XmlTag)) {
							var item = Temperature.Decode(item_node);
							if (item != null) {
								data.TemperatureList.Add(item);
							}
						}
					}

					// FanList

					data.FanList = null;

					var list_FanList_node = node.GetChild(XmlTag_FanList);

					if (list_FanList_node != null) {
						data.FanList = new List<Fan>();

						foreach (var item_node in list_FanList_node.GetChildren(Fan.XmlTag)) {
							var item = Fan.Decode(item_node);
							if (item != null) {
								data.FanList.Add(item);
							}
						}
					}

					// PressureList

					data.PressureList = null;

					var list_PressureList_node = node.GetChild(XmlTag_PressureList);

					if (list_PressureList_node != null) {
						data.PressureList = new List<Pressure>();

						// Pressure, CPU and Memory items are matched by literal tag names here,
						// not by a constant on the item class.
						foreach (var item_node in list_PressureList_node.GetChildren("Pressure")) {
							var item = Pressure.Decode(item_node);
							if (item != null) {
								data.PressureList.Add(item);
							}
						}
					}

					// TamperList

					data.TamperList = null;

					var list_TamperList_node = node.GetChild(XmlTag_TamperList);

					if (list_TamperList_node != null) {
						data.TamperList = new List<Tamper>();

						foreach (var item_node in list_TamperList_node.GetChildren(Tamper.XmlTag)) {
							var item = Tamper.Decode(item_node);
							if (item != null) {
								data.TamperList.Add(item);
							}
						}
					}

					// CpuList

					data.CpuList = null;

					var list_CpuList_node = node.GetChild(XmlTag_CpuList);

					if (list_CpuList_node != null) {
						data.CpuList = new List<Cpu>();

						foreach (var item_node in list_CpuList_node.GetChildren("CPU")) {
							var item = Cpu.Decode(item_node);
							if (item != null) {
								data.CpuList.Add(item);
							}
						}
					}

					// MemoryList

					data.MemoryList = null;

					var list_MemoryList_node = node.GetChild(XmlTag_MemoryList);

					if (list_MemoryList_node != null) {
						data.MemoryList = new List<Memory>();

						foreach (var item_node in list_MemoryList_node.GetChildren("Memory")) {
							var item = Memory.Decode(item_node);
							if (item != null) {
								data.MemoryList.Add(item);
							}
						}
					}
				}

				return data;
			}

			/// <summary>
			/// Performs a blocking GET of the status and returns either a GetRequest.Response with
			/// Data or an error Response.
			/// </summary>
			public static Response Get(Client client)
			{
				var request = new GetRequest(client);
				var response = request.GetResponse();

				return response;
			}

			public class GetRequest : Request
			{
				public GetRequest(Client client) : base(client, client.NewHttpRequest(Obnenex.Http.Methods.Get, Uri, null))
				{
				}

				/// <summary>
				/// The base response is disposed when the using block ends, so the body text is
				/// extracted inside it.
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
				/// DeviceStatus.
				/// </summary>
				static private DeviceStatus Decode(string text)
				{
					var xml = new Obnenex.MyXml(null);

					if (!xml.ReadText(text)) {
						return null;
					}

					var data = DeviceStatus.Decode(xml.Root);
					return data;
				}

				/// <summary>
				/// Typed success response; it is built with a null error, so IsOK holds, and Data
				/// carries the decoded status.
				/// </summary>
				public new class Response : Isapi.Response
				{
					private DeviceStatus _data = null;

					public Response(DeviceStatus data) : base(null)
					{
						_data = data;
					}

					public DeviceStatus Data
					{
						get
						{
							return _data;
						}
					}
				}
			}
		}
	}
}
