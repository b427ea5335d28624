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
		private readonly HttpListener _listener = new HttpListener();
		private readonly Thread _thread;

		public IsapiPeer()
		{
			// Mono's web requests and HttpListener run on the thread pool, which earlier tests' device
			// threads may keep busy; give it room so that the peer and the client are not starved.
			ThreadPool.SetMinThreads(32, 32);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			_listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
			_listener.Start();
			_thread = new Thread(Serve) { IsBackground = true };
			_thread.Start();
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = _listener.GetContext(); }
				catch (Exception) { return; }
				HttpListenerBasicIdentity identity = context.User?.Identity as HttpListenerBasicIdentity;
				string body = "";
				int status = 200;
				if (identity == null || identity.Name != "admin" || identity.Password != "secret")
					status = 401;
				else if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/ISAPI/System/deviceInfo")
					body = "<?xml version=\"1.0\"?><DeviceInfo><deviceName>" + DeviceName + "</deviceName><model>CAM-1000</model><serialNumber>SN0001</serialNumber><macAddress>00:11:22:33:44:55</macAddress><firmwareVersion>V1.2</firmwareVersion></DeviceInfo>";
				else if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/ISAPI/Streaming/channels")
					body = "<?xml version=\"1.0\"?><StreamingChannelList><StreamingChannel><id>101</id><channelName>" + DeviceName + "</channelName></StreamingChannel><StreamingChannel><id>102</id><channelName>sub</channelName></StreamingChannel></StreamingChannelList>";
				else if (context.Request.HttpMethod == "PUT" && context.Request.Url.AbsolutePath == "/ISAPI/System/deviceInfo")
				{
					string sent = new StreamReader(context.Request.InputStream).ReadToEnd();
					int start = sent.IndexOf("<deviceName>"), end = sent.IndexOf("</deviceName>");
					string name = start < 0 || end < 0 ? "" : sent.Substring(start + 12, end - start - 12);
					int code = name.Length == 0 || name.Length > 32 ? 6 : 1;
					if (code == 1)
						DeviceName = name;
					body = "<?xml version=\"1.0\"?><ResponseStatus><requestURL>/ISAPI/System/deviceInfo</requestURL><statusCode>" + code + "</statusCode><statusString>" + (code == 1 ? "OK" : "Bad XML Content") + "</statusString><subStatusCode>" + (code == 1 ? "ok" : "badXmlContent") + "</subStatusCode></ResponseStatus>";
				}
				else
					status = 404;
				context.Response.StatusCode = status;
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				context.Response.ContentType = "application/xml";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		public void Dispose()
		{
			_listener.Close();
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

				data.deviceName = new string('x', 40);
				var refused = Isapi.Ipmd.DeviceInfo.Write(client, data);
				Assert.False(refused.IsOK());
				Assert.Equal(6, ((Isapi.StatusResponse)refused).Data.statusCode);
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
				Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)((WebException)error).Response).StatusCode);
			}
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
