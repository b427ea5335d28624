using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using DeviceIO;
using MxSocket;
using Obnenex;
using Xunit;

namespace Tests
{
	public class DeviceIOMessageTests
	{
		public DeviceIOMessageTests()
		{
			// As Program.Begin registers them.
			SystemMessage.RegisterService();
			PtzMessage.RegisterService();
			ImagingMessage.RegisterService();
		}

		private static Message RoundTrip(Message message)
		{
			message.Encode();
			MyXml xml = new MyXml();
			Assert.True(xml.ReadText(message.Xml.WriteText(false)));
			return Message.Decode(xml);
		}

		[Fact]
		public void SystemPtzAndImagingCommandsDecodeBack()
		{
			var network = Assert.IsType<SystemChangeNetworkSettingsCommand>(RoundTrip(new SystemChangeNetworkSettingsCommand(false, IPAddress.Parse("10.77.0.9"), IPAddress.Parse("255.255.255.0"), IPAddress.Parse("10.77.0.254"), true)));
			Assert.False(network.Dhcp);
			Assert.Equal(IPAddress.Parse("10.77.0.9"), network.IPAddress);
			Assert.Equal(IPAddress.Parse("10.77.0.254"), network.DefaultGateway);
			Assert.True(network.Reboot);
			Assert.True(Assert.IsType<SystemFactoryDefaultsCommand>(RoundTrip(new SystemFactoryDefaultsCommand(true))).KeepNetworkSettings);

			var move = Assert.IsType<PtzAbsoluteMoveCommand>(RoundTrip(new PtzAbsoluteMoveCommand(new PtzVector(true, 10.5, -5, true, 2), new PtzSpeed(true, 0.5, 0.25, true, 1))));
			Assert.Equal(10.5, move.Position.PanTilt.X);
			Assert.Equal(-5, move.Position.PanTilt.Y);
			Assert.Equal(2, move.Position.Zoom.X);
			Assert.Equal(0.25, move.Speed.PanTilt.Y);
			Assert.IsType<PtzGotoHomePositionCommand>(RoundTrip(new PtzGotoHomePositionCommand()));

			var uris = Assert.IsType<ImagingGetRtspUrisCommand>(RoundTrip(new ImagingGetRtspUrisCommand(2, new List<string> { "H264", "MJPEG" })));
			Assert.Equal(2, uris.VideoInput);
			Assert.Equal(new[] { "H264", "MJPEG" }, uris.Codecs);
		}

		[Fact]
		public void AResponseWithAnErrorCodeDecodesBack()
		{
			var response = Assert.IsType<SystemResponse>(RoundTrip(new SystemResponse(SystemRebootCommand.Function, (int)SystemRebootResponse.Type.Refused, "Device is Offline")));
			Assert.Equal((int)Error.Codes.Refused, response.ErrorCode);
			Assert.Equal("Device is Offline", response.ErrorMessage);
			Assert.True(response.IsError());
			Assert.False(response.IsOK());
		}

		[Fact]
		public void AGetAllParametersErrorReplyKeepsItsCodeAndMessage()
		{
			var response = Assert.IsType<SystemGetAllParametersResponse>(RoundTrip(new SystemResponse(SystemGetAllParametersCommand.Function, (int)Error.Codes.Refused, "Device is Offline")));
			Assert.Equal((int)Error.Codes.Refused, response.ErrorCode);
			Assert.Equal("Device is Offline", response.ErrorMessage);
			Assert.False(response.IsOK());
		}
	}

	public class MxPduTests
	{
		private static Pdu NewPdu()
		{
			Frames frames = new Frames();
			frames.Add(new Frame(1, 0x0B, Frame.Actions.Set, Frame.GetStringAsData("65535")));
			frames.Add(new Frame(1, 3, Frame.Actions.Get, null));
			return new Pdu(Pdu.Types.Request, 0x1234, 77, 5, 0xFFFF, frames);
		}

		[Fact]
		public void APduWithFramesEncodesAndDecodesBackAndACorruptChecksumIsRefused()
		{
			byte[] bytes = NewPdu().EncodeToBuffer();
			Pdu back = Pdu.DecodeFromBuffer(bytes);
			Assert.Equal(0x1234, back.Mid);
			Assert.Equal(77, back.ReqId);
			Assert.Equal(2, back.Frames.Count);
			Assert.Equal(0x0B, back.Frames[0].Var);
			Assert.Equal(Frame.Actions.Set, back.Frames[0].Action);
			Assert.Equal("65535", back.Frames[0].GetDataAsString());
			Assert.Equal(Frame.Actions.Get, back.Frames[1].Action);
			Assert.Equal(77, PduString.Decode(new PduString(NewPdu()).Encode()).Pdu.ReqId);

			bytes[11] ^= 1;
			Assert.Null(Pdu.DecodeFromBuffer(bytes));
		}

		[Fact]
		public void TwoAdaptersOnTwoAddressesExchangeAPdu()
		{
			NetUtils.Network app = NetUtils.Network.Adapters.FindNetworkByInterfaceAddress(IPAddress.Parse("10.77.0.1"));
			NetUtils.Network loopback = NetUtils.Network.Adapters.FindNetworkByInterfaceAddress(IPAddress.Loopback);
			using (Adapter sender = new Adapter(app))
			using (Adapter receiver = new Adapter(loopback))
			{
				ReceivedPduEventArgs received = null;
				ManualResetEvent arrived = new ManualResetEvent(false);
				receiver.ReceivedPdu += (s, e) => { received = e; arrived.Set(); };
				Assert.True(sender.Start());
				Assert.True(receiver.Start());
				Assert.Null(sender.SendPdu(NewPdu(), IPAddress.Loopback));
				Assert.True(arrived.WaitOne(5000));
				Assert.Equal(IPAddress.Parse("10.77.0.1"), received.RemoteIPAddress);
				Assert.Equal(77, received.Pdu.ReqId);
				sender.Stop();
				receiver.Stop();
			}
		}
	}

	public class ChannelTests
	{
		private class Collector : ChannelUser
		{
			public readonly StringBuilder Text = new StringBuilder();
			public override void DataReceived(Channel channel, byte[] buffer, int bytesRead)
			{
				lock (Text) Text.Append(Encoding.ASCII.GetString(buffer, 0, bytesRead));
			}
			public bool WaitFor(string text)
			{
				for (int i = 0; i < 100; i++)
				{
					lock (Text) if (Text.ToString().Contains(text)) return true;
					Thread.Sleep(50);
				}
				return false;
			}
		}

		private class Echo : ChannelUser
		{
			public override void DataReceived(Channel channel, byte[] buffer, int bytesRead)
			{
				channel.Write(buffer, 0, bytesRead);
				channel.Flush();
			}
		}

		private class EchoProcess : CommunicationProcess
		{
			public EchoProcess(DeviceIO.Connection connection) : base("echo", connection) { }
			public override bool Start()
			{
				return base.Start() && ((TerminalConnection)Connection).Channel.AddUser(new Echo());
			}
		}

		private class HelloProcess : CommunicationProcess
		{
			public HelloProcess(DeviceIO.Connection connection) : base("hello", connection) { }
			public override bool Start()
			{
				if (!base.Start())
					return false;
				new Thread(() =>
				{
					HttpServerRequest request = ((HttpServerConnection)Connection).GetHttpRequest(5000);
					HttpServerResponse response = new HttpServerResponse(request.GetOutputStream());
					response.WriteContentLine("hello " + request.GetHttpUrl());
					response.SendSuccess();
					Finished();
				}) { IsBackground = true }.Start();
				return true;
			}
		}

		private class Factory : CommunicationProcessFactory
		{
			private readonly Func<DeviceIO.Connection, CommunicationProcess> _new;
			public Factory(Func<DeviceIO.Connection, CommunicationProcess> create) : base("test") { _new = create; }
			public override CommunicationProcess NewCommunicationProcess(DeviceIO.Connection connection) { return _new(connection); }
		}

		private class FailingFactory : ChannelFactory
		{
			public override Channel NewChannel(string id, ChannelSettings settings) { throw new InvalidOperationException("no channel"); }
		}

		[Fact]
		public void AFailedOpenLeavesTheChannelsFreeForOtherThreads()
		{
			ChannelManager.Start();
			try
			{
				Assert.Throws<InvalidOperationException>(() => ChannelManager.OpenChannel("c2", null, new FailingFactory()));
				Thread other = new Thread(() => ChannelManager.CloseChannel("c2")) { IsBackground = true };
				other.Start();
				Assert.True(other.Join(5000));
			}
			finally
			{
				ChannelManager.Stop();
			}
		}

		[Fact]
		public void TheTcpServerAndClientChannelCarryBytesBothWays()
		{
			ChannelManager.Start();
			TcpServer server = new TcpServer("echo", new Factory(c => new EchoProcess(c)), IPAddress.Loopback, 19011);
			try
			{
				Assert.True(server.Open());
				Channel channel = ChannelManager.OpenChannel("c1", new TcpClientChannelSettings("127.0.0.1", 19011), new TcpClientChannelFactory());
				Collector collector = new Collector();
				channel.AddUser(collector);
				Thread.Sleep(500);
				byte[] bytes = Encoding.ASCII.GetBytes("ping-123");
				channel.Write(bytes, 0, bytes.Length);
				channel.Flush();
				Assert.True(collector.WaitFor("ping-123"));
				ChannelManager.CloseChannel("c1");
			}
			finally
			{
				server.Close();
				server.Dispose();
				ChannelManager.Stop();
			}
		}

		private class IdleProcess : CommunicationProcess
		{
			public IdleProcess(DeviceIO.Connection connection) : base("idle", connection) { }
		}

		[Fact]
		public void HttpServerClosesWhileAClientSendsNothing()
		{
			HttpServer server = new HttpServer("http", new Factory(c => new IdleProcess(c)), IPAddress.Loopback, 19013);
			Assert.True(server.Open());
			using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient("127.0.0.1", 19013))
			{
				Thread.Sleep(500);
				Thread closing = new Thread(() => { server.Close(); server.Dispose(); }) { IsBackground = true };
				closing.Start();
				Assert.True(closing.Join(5000));
			}
		}

		[Fact]
		public void HttpServerAnswersARequest()
		{
			HttpServer server = new HttpServer("http", new Factory(c => new HelloProcess(c)), IPAddress.Loopback, 19012);
			try
			{
				Assert.True(server.Open());
				string answer = new WebClient().DownloadString("http://127.0.0.1:19012/status");
				Assert.Contains("hello /status", answer);
			}
			finally
			{
				server.Close();
				server.Dispose();
			}
		}
	}
}
