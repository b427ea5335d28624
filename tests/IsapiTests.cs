using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A small HTTP peer on 127.0.0.1 for the tests: it checks Basic credentials and answers the ISAPI
	/// resources from its own state.
	/// </summary>
	public sealed class IsapiPeer : IDisposable
	{
		public readonly int Port;
		public string DeviceName = "Cam1";
		/// <summary>
		/// Port 0 lets the system choose a free port, which is read back in the constructor.
		/// </summary>
		private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
		private readonly Thread _thread;

		public IsapiPeer()
		{
			_listener.Start();
			Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			// A background thread, so a thread blocked in Accept does not keep the test process
			// alive.
			_thread = new Thread(Serve) { IsBackground = true };
			_thread.Start();
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				// Accept throws once Dispose stops the listener, and that ends the thread.
				try { client = _listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				// One request per connection. The reply says Connection: close.
				using (client)
				using (NetworkStream stream = client.GetStream())
				{
					// ASCII decoding maps one byte to one char, so Content-Length, counted in
					// bytes, equals the number of chars to read.
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string[] request = (reader.ReadLine() ?? "").Split(' ');
					string authorization = null, line;
					int length = 0;
					// The headers end at the first empty line, or at the end of the stream.
					while (!string.IsNullOrEmpty(line = reader.ReadLine()))
					{
						if (line.StartsWith("Authorization: Basic "))
							authorization = Encoding.ASCII.GetString(Convert.FromBase64String(line.Substring(21)));
						if (line.StartsWith("Content-Length: "))
							length = int.Parse(line.Substring(16));
					}
					char[] sent = new char[length];
					// Read may return fewer chars than asked for, so it loops until the whole body
					// is in.
					for (int read = 0; read < length; )
						read += reader.Read(sent, read, length - read);
					// Only method and path are matched. A short request line gives "", which ends
					// as 401 or 404.
					string status, body = Answer(request.Length > 1 ? request[0] + " " + request[1] : "", authorization, new string(sent), out status);
					// The body is UTF-8, so Content-Length counts its bytes, not its chars.
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					string head = "HTTP/1.1 " + status + "\r\nContent-Type: application/xml\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n" +
						(status.StartsWith("401") ? "WWW-Authenticate: Basic realm=\"peer\"\r\n" : "") + "\r\n";
					byte[] headBytes = Encoding.ASCII.GetBytes(head);
					stream.Write(headBytes, 0, headBytes.Length);
					stream.Write(bytes, 0, bytes.Length);
				}
			}
		}

		private string Answer(string request, string authorization, string sent, out string status)
		{
			status = "200 OK";
			// Credentials are checked before the path, so a wrong password gets 401 even on an
			// unknown path.
			if (authorization != "admin:secret")
				status = "401 Unauthorized";
			else if (request == "GET /ISAPI/System/deviceInfo")
				return "<?xml version=\"1.0\"?><DeviceInfo><deviceName>" + DeviceName + "</deviceName><model>CAM-1000</model><serialNumber>SN0001</serialNumber><macAddress>00:11:22:33:44:55</macAddress><firmwareVersion>V1.2</firmwareVersion></DeviceInfo>";
			else if (request == "GET /ISAPI/Streaming/channels")
				return "<?xml version=\"1.0\"?><StreamingChannelList><StreamingChannel><id>101</id><channelName>" + DeviceName + "</channelName></StreamingChannel><StreamingChannel><id>102</id><channelName>sub</channelName></StreamingChannel></StreamingChannelList>";
			else if (request == "PUT /ISAPI/System/deviceInfo")
			{
				// 12 is the length of "<deviceName>".
				int start = sent.IndexOf("<deviceName>"), end = sent.IndexOf("</deviceName>");
				string name = start < 0 || end < 0 ? "" : sent.Substring(start + 12, end - start - 12);
				// A name that is missing, empty or longer than 32 chars is refused with status
				// code 6. Code 1 means accepted.
				int code = name.Length == 0 || name.Length > 32 ? 6 : 1;
				// A refused name leaves DeviceName as it was.
				if (code == 1)
					DeviceName = name;
				return "<?xml version=\"1.0\"?><ResponseStatus><requestURL>/ISAPI/System/deviceInfo</requestURL><statusCode>" + code + "</statusCode><statusString>" + (code == 1 ? "OK" : "Bad XML Content") + "</statusString><subStatusCode>" + (code == 1 ? "ok" : "badXmlContent") + "</subStatusCode></ResponseStatus>";
			}
			else
				status = "404 Not Found";
			// 401 and 404 replies have an empty body.
			return "";
		}

		public void Dispose()
		{
			_listener.Stop();
		}
	}

	public class IsapiTests
	{
		[Fact]
		public void ClientReadsDeviceInfoAndAListResource()
		{
			using (IsapiPeer peer = new IsapiPeer())
			using (Isapi.Client client = new Isapi.Client(IPAddress.Loopback, peer.Port, "admin", "secret"))
			{
				var info = Isapi.Ipmd.DeviceInfo.Get(client);
				Assert.True(info.IsOK(), info.ToString());
				var data = ((Isapi.Ipmd.DeviceInfo.GetRequest.Response)info).Data;
				Assert.Equal("Cam1", data.deviceName);
				Assert.Equal("CAM-1000", data.model);
				Assert.Equal("SN0001", data.serialNumber);

				var channels = Isapi.Ipmd.Streaming.Channels.Get(client);
				Assert.True(channels.IsOK(), channels.ToString());
				var list = ((Isapi.Ipmd.Streaming.Channels.GetRequest.Response)channels).Data;
				// The peer lists two channels, 101 and 102.
				Assert.Equal(2, list.Count);
				Assert.Equal("102", list[1].id.ToString());
			}
		}

		[Fact]
		public void WriteSendsTheXmlAndReadsTheResponseStatus()
		{
			using (IsapiPeer peer = new IsapiPeer())
			using (Isapi.Client client = new Isapi.Client(IPAddress.Loopback, peer.Port, "admin", "secret"))
			{
				var data = ((Isapi.Ipmd.DeviceInfo.GetRequest.Response)Isapi.Ipmd.DeviceInfo.Get(client)).Data;
				data.deviceName = "Renamed";
				var written = Isapi.Ipmd.DeviceInfo.Write(client, data);
				Assert.True(written.IsOK(), written.ToString());
				Assert.Equal(1, ((Isapi.StatusResponse)written).Data.statusCode);
				Assert.Equal("Renamed", peer.DeviceName);

				// 40 chars is over the peer's limit of 32.
				data.deviceName = new string('x', 40);
				var refused = Isapi.Ipmd.DeviceInfo.Write(client, data);
				Assert.False(refused.IsOK());
				Assert.Equal(6, ((Isapi.StatusResponse)refused).Data.statusCode);
				// The refused write left the earlier name in place.
				Assert.Equal("Renamed", peer.DeviceName);
			}
		}

		[Fact]
		public void HttpClientSendsCredentialsAndReportsARefusedConnection()
		{
			using (IsapiPeer peer = new IsapiPeer())
			{
				Exception error;
				var ok = new Obnenex.Http.Client("127.0.0.1", peer.Port, "admin", "secret").Get("/ISAPI/System/deviceInfo", out error);
				Assert.NotNull(ok);
				Assert.Contains("<model>CAM-1000</model>", ok.AsString());
				var denied = new Obnenex.Http.Client("127.0.0.1", peer.Port, "admin", "wrong").Get("/ISAPI/System/deviceInfo", out error);
				Assert.Null(denied);
				// A failed Get returns null and reports the 401 through the WebException's
				// response.
				Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)((WebException)error).Response).StatusCode);
			}
			// A free port is taken and released at once, so nothing listens there and the
			// connection is refused.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Exception refused;
			Assert.Null(new Obnenex.Http.Client("127.0.0.1", closedPort, "a", "b").Get("/x", out refused));
			Assert.Equal(WebExceptionStatus.ConnectFailure, ((WebException)refused).Status);
		}
	}
}
