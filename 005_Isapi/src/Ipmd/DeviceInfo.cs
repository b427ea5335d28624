/*
 * Maps the device information document at /ISAPI/System/deviceInfo to and from a DeviceInfo
 * object, and runs the HTTP calls that read and replace it. Decode looks up every field it
 * declares among the child elements of a DeviceInfo root. Encode writes only the device name and
 * the optional fields whose has-flags are set. Get builds a GetRequest, whose GetResponse parses
 * the reply body through the private Decode into a nested Response. Write builds a WriteRequest,
 * which encodes the object into a PUT body at construction time and turns the reply into a status
 * response.
 */
using System;
using System.Text;
using Obnenex;

namespace Isapi.Ipmd
{
	public class DeviceInfo
	{
		#region Constants

		/// <summary>
		/// Known deviceType values; Decode stores deviceType as received without checking it
		/// against this list.
		/// </summary>
		public static readonly System.Collections.Generic.List<String> DeviceType_EnumList = new System.Collections.Generic.List<String>{ "IPCamera", "IPDome", "DVR", "HybirdNVR", "NVR", "DVS", "IPZoom" };
		#endregion Constants

		#region XML Structure

		/// <summary>
		/// Relative path shared by GetRequest and WriteRequest, so reading and writing address the
		/// same resource.
		/// </summary>
		private const string Uri = "/ISAPI/System/deviceInfo";
		public const string XmlTag = "DeviceInfo";
		private const string DeviceName_XmlTag = "deviceName";
		private const string DeviceID_XmlTag = "deviceID";
		private const string DeviceDescription_XmlTag = "deviceDescription";
		private const string DeviceLocation_XmlTag = "deviceLocation";
		private const string SystemContact_XmlTag = "systemContact";
		private const string Model_XmlTag = "model";
		private const string SerialNumber_XmlTag = "serialNumber";
		private const string MacAddress_XmlTag = "macAddress";
		private const string FirmwareVersion_XmlTag = "firmwareVersion";
		private const string FirmwareReleasedDate_XmlTag = "firmwareReleasedDate";
		private const string BootVersion_XmlTag = "bootVersion";
		private const string BootReleasedDate_XmlTag = "bootReleasedDate";
		private const string HardwareVersion_XmlTag = "hardwareVersion";
		private const string EncoderVersion_XmlTag = "encoderVersion";
		private const string EncoderReleasedDate_XmlTag = "encoderReleasedDate";
		private const string DecoderVersion_XmlTag = "decoderVersion";
		private const string DecoderReleasedDate_XmlTag = "decoderReleasedDate";
		private const string DeviceType_XmlTag = "deviceType";
		private const string TelecontrolID_XmlTag = "telecontrolID";
		private const string SupportBeep_XmlTag = "supportBeep";

		public string deviceName = null;
		public string deviceID = null;
		/// <summary>
		/// Each has-flag pairs with the field after it. Decode sets the flag to whether the element
		/// was found, and Encode writes the field only when the flag is true, so an unset flag
		/// leaves the element out of a PUT body.
		/// </summary>
		public bool hasDeviceDescription = false;
		public string deviceDescription = null;
		public bool hasDeviceLocation = false;
		public string deviceLocation = null;
		public bool hasSystemContact = false;
		public string systemContact = null;
		public string model = null;
		public string serialNumber = null;
		public string macAddress = null;
		public string firmwareVersion = null;
		public string firmwareReleasedDate = null;
		public string bootVersion = null;
		public string bootReleasedDate = null;
		public string hardwareVersion = null;
		public string encoderVersion = null;
		public string encoderReleasedDate = null;
		public string decoderVersion = null;
		public string decoderReleasedDate = null;
		public string deviceType = null;
		public bool hasTelecontrolID = false;
		public int telecontrolID = 0;
		public bool hasSupportBeep = false;
		public bool supportBeep = false;

		#endregion XML Structure

		#region XML Encoding

		/// <summary>
		/// Fills node with a DeviceInfo element, creating a new node when none is passed. A passed
		/// node is renamed to XmlTag, which lets WriteRequest.Encode reuse the document root. A
		/// null deviceInfo yields the bare element. Identity and version fields such as model or
		/// firmwareVersion are never written.
		/// </summary>
		public static MyXmlNode Encode(DeviceInfo deviceInfo, MyXmlNode node = null)
		{
			if (node == null)
				node = new MyXmlNode(XmlTag);
			else
				node.Name = XmlTag;

			if (deviceInfo == null)
				return node;

			node.WriteString(String.Format("/{0}", DeviceName_XmlTag), deviceInfo.deviceName);
			if (deviceInfo.hasDeviceDescription) node.WriteString(String.Format("/{0}", DeviceDescription_XmlTag), deviceInfo.deviceDescription);
			if (deviceInfo.hasDeviceLocation) node.WriteString(String.Format("/{0}", DeviceLocation_XmlTag), deviceInfo.deviceLocation);
			if (deviceInfo.hasSystemContact) node.WriteString(String.Format("/{0}", SystemContact_XmlTag), deviceInfo.systemContact);
			if (deviceInfo.hasTelecontrolID) node.WriteInt(String.Format("/{0}", TelecontrolID_XmlTag), deviceInfo.telecontrolID);
			// bool.ToString gives "True" or "False", and ToLower turns that into the "true" or
			// "false" written to the element.
			if (deviceInfo.hasSupportBeep) node.WriteString(String.Format("/{0}", SupportBeep_XmlTag), deviceInfo.supportBeep.ToString().ToLower());

			return node;
		}

		#endregion XML Encoding

		#region XML Decoding

		/// <summary>
		/// Returns null when node is null or not named DeviceInfo, which GetRequest reports as an
		/// invalid response. Otherwise each child is looked up by its "/tag" path, and only the
		/// optional fields record whether they were present; for example, a reply without
		/// supportBeep gives hasSupportBeep false.
		/// </summary>
		public static DeviceInfo Decode(MyXmlNode node)
		{
			DeviceInfo deviceInfo = null;
			if (node != null && node.Name == XmlTag)
			{
				deviceInfo = new DeviceInfo();
				node.TryGetString(String.Format("/{0}", DeviceName_XmlTag), out deviceInfo.deviceName);
				node.TryGetString(String.Format("/{0}", DeviceID_XmlTag), out deviceInfo.deviceID);
				deviceInfo.hasDeviceDescription = node.TryGetString(String.Format("/{0}", DeviceDescription_XmlTag), out deviceInfo.deviceDescription);
				deviceInfo.hasDeviceLocation = node.TryGetString(String.Format("/{0}", DeviceLocation_XmlTag), out deviceInfo.deviceLocation);
				deviceInfo.hasSystemContact = node.TryGetString(String.Format("/{0}", SystemContact_XmlTag), out deviceInfo.systemContact);
				node.TryGetString(String.Format("/{0}", Model_XmlTag), out deviceInfo.model);
				node.TryGetString(String.Format("/{0}", SerialNumber_XmlTag), out deviceInfo.serialNumber);
				node.TryGetString(String.Format("/{0}", MacAddress_XmlTag), out deviceInfo.macAddress);
				node.TryGetString(String.Format("/{0}", FirmwareVersion_XmlTag), out deviceInfo.firmwareVersion);
				node.TryGetString(String.Format("/{0}", FirmwareReleasedDate_XmlTag), out deviceInfo.firmwareReleasedDate);
				node.TryGetString(String.Format("/{0}", BootVersion_XmlTag), out deviceInfo.bootVersion);
				node.TryGetString(String.Format("/{0}", BootReleasedDate_XmlTag), out deviceInfo.bootReleasedDate);
				node.TryGetString(String.Format("/{0}", HardwareVersion_XmlTag), out deviceInfo.hardwareVersion);
				node.TryGetString(String.Format("/{0}", EncoderVersion_XmlTag), out deviceInfo.encoderVersion);
				node.TryGetString(String.Format("/{0}", EncoderReleasedDate_XmlTag), out deviceInfo.encoderReleasedDate);
				node.TryGetString(String.Format("/{0}", DecoderVersion_XmlTag), out deviceInfo.decoderVersion);
				node.TryGetString(String.Format("/{0}", DecoderReleasedDate_XmlTag), out deviceInfo.decoderReleasedDate);
				node.TryGetString(String.Format("/{0}", DeviceType_XmlTag), out deviceInfo.deviceType);
				deviceInfo.hasTelecontrolID = node.TryGetInt(String.Format("/{0}", TelecontrolID_XmlTag), out deviceInfo.telecontrolID);
				deviceInfo.hasSupportBeep = node.TryGetBool(String.Format("/{0}", SupportBeep_XmlTag), out deviceInfo.supportBeep);
			}
			return deviceInfo;
		}

		#endregion XML Decoding

		#region Constants

		/// <summary>
		/// Bounds for telecontrolID, 1 to 255 inclusive; Encode and Decode pass the value through
		/// without comparing it to them.
		/// </summary>
		public const int TelecontrolID_MinValue = 1;
		public const int TelecontrolID_MaxValue = 255;

		#endregion Constants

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
			/// A non-OK reply becomes an error response carrying the HTTP error. An OK body that
			/// fails to parse, or whose root is not DeviceInfo, becomes
			/// Error.Codes.InvalidResponse. Otherwise the decoded object is wrapped in the nested
			/// Response, and the HTTP reply is disposed when the using block ends.
			/// </summary>
			public override Isapi.Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					if (!httpResponse.IsOK())
						return new Isapi.Response(httpResponse.Error);

					var deviceInfo = Decode(((HttpResponse)httpResponse).Data.AsString());
					if (deviceInfo == null)
						return new Isapi.Response(new Error(Error.Codes.InvalidResponse));
					return new Response(deviceInfo);
				}
			}

			/// <summary>
			/// Returns null when the text is not readable XML or the root is not DeviceInfo.
			/// </summary>
			private static DeviceInfo Decode(string text)
			{
				var xml = new MyXml();
				if (!xml.ReadText(text))
					return null;

				var deviceInfo = DeviceInfo.Decode(xml.Root);
				if (deviceInfo == null)
					return null;

				return deviceInfo;
			}

			#region Response

			/// <summary>
			/// Success result for a read: it passes null to the base where the failing paths pass
			/// an Error, and Data exposes the decoded DeviceInfo.
			/// </summary>
			public class Response : Isapi.Response
			{
				private DeviceInfo _data;

				public Response(DeviceInfo data)
					: base(null)
				{
					_data = data;
				}

				public DeviceInfo Data { get { return _data; } }
			}

			#endregion Response
		}

		public static Response Write(Client client, DeviceInfo deviceInfo)
		{
			return (new WriteRequest(client, deviceInfo)).GetResponse();
		}

		public class WriteRequest : Request
		{
			/// <summary>
			/// The body text is produced here, before sending, so later changes to deviceInfo do
			/// not alter this request.
			/// </summary>
			public WriteRequest(Client client, DeviceInfo deviceInfo)
				: base(client, client.NewHttpRequest(Http.Methods.Put, Uri, new Http.Client.TextContent(Encode(deviceInfo))))
			{
			}

			/// <summary>
			/// Unlike GetRequest, this makes no IsOK check. The whole HTTP reply goes to
			/// StatusResponse.DecodeResponseStatus and is disposed once that call returns.
			/// </summary>
			public override Response GetResponse(out Exception catchedException)
			{
				using (var httpResponse = base.GetResponse(out catchedException))
				{
					return Isapi.StatusResponse.DecodeResponseStatus(httpResponse);
				}
			}

			private static string Encode(DeviceInfo deviceInfo)
			{
				var xml = new MyXml();
				DeviceInfo.Encode(deviceInfo, xml.Root);
				return xml.WriteText(false);
			}
		}

		#endregion Get/Set request
	}
}
