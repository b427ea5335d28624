using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GARTETRO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Jobs of the program beside the drivers: a server side tour played on a PTZ stand-in, the
	/// syslog server, the SQRFW rules removal and the MX relay between two MX socket adapters
	/// (uses NetworkStandIn of NetworkDriverTests.cs and SpiMapiCameraStandIn of SpiMapiDriverTests.cs).
	/// </summary>
	[Collection("Network stand-ins")]
	public class ServiceJobTests
	{
		[Fact]
		public void AServerSideTourMovesThePtzCameraToEachOfItsPositions()
		{
			using (SpiMapiCameraStandIn camera = new SpiMapiCameraStandIn("spi", 18101, "SPI", "Ptz Cam", "SPI-PTZ"))
			{
				Device device = camera.NewDevice("secret");
				Assert.True(device.IsConnected());
				double[] pans = { 30, 90 };
				ServerSideTours tours = new ServerSideTours();
				tours.Add(new ServerSideTour(new Obnenex.PtzTour(1), pans.Select(pan => (ServerSideTour.Item)new ServerSideTour.AbsoluteMoveItem(
					new Obnenex.PtzVector(true, pan, 0, false, 0), null, 500)).ToList()));
				device.ServerSideTours = tours;
				Assert.True(device.PtzStartServerSideTour(new Obnenex.PtzTour(1)));

				// the camera's position, read back while the tour plays, passes both positions
				HashSet<double> seen = new HashSet<double>();
				NetworkStandIn.WaitUntil(() =>
				{
					Obnenex.PtzVector position;
					if (device.PtzGetStatus(true, out position))
						seen.Add(Math.Round(Obnenex.PtzVector.ConvertFromGenericToGuiPosition(position, true).PanTilt.X));
					return pans.All(seen.Contains);
				}, 20);
				device.PtzStopServerSideTours();
				// The result of WaitUntil is not checked; this assertion fails when a pan of the
				// tour was never read back.
				Assert.Subset(seen, new HashSet<double>(pans));
			}
		}

		[Fact]
		public void TheSyslogServerPutsADatagramFromTheDevicesIntoTheSystemLog()
		{
			// Priority 14 is facility 1 times 8 plus severity 6. The GUID makes each run's line
			// unique, and its hex digits cannot close the Python byte literal.
			string text = "<14>stand-in " + Guid.NewGuid().ToString("N");
			Obnenex.SyslogServer server = new Obnenex.SyslogServer(IPAddress.Any, Options.Default_SyslogServerPort);
			Assert.Null(server.Start());
			try
			{
				using (new NetworkStandIn(string.Format("python3 -c \"import socket; s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM); s.bind(('10.77.0.3', 0)); s.sendto(b'{0}', ('10.77.0.1', {1})); print('sent')\"",
					text, Options.Default_SyslogServerPort), "sent"))
				{
					// Exactly one line is expected, so a datagram logged twice fails too.
					Assert.True(NetworkStandIn.WaitUntil(() => NetworkStandIn.CountLogLines("Syslog: 10.77.0.3: " + text) == 1, 10));
				}
			}
			finally
			{
				// Stopped even when an assertion fails, so the port is free for the next test.
				server.Stop();
			}
		}

		private static string Run(string file, string arguments)
		{
			using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				// The output is read to its end before waiting, so a full pipe cannot block the
				// tool. A nonzero exit fails the test.
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
				return output;
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void RemovingTheSqrfwRulesKeepsEveryOtherMember(bool gzip)
		{
			string folder = Path.Combine(Path.GetTempPath(), "sqrfw-" + Guid.NewGuid().ToString("N"));
			try
			{
				string[] members = { "uImage", "rules", "conf/upgrade.rules", "conf/app.conf", "fw/rules/step1.sh" };
				foreach (string member in members)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, "in", member)));
					File.WriteAllText(Path.Combine(folder, "in", member), "content of " + member);
				}
				string input = Path.Combine(folder, "fw.sqrfw"), output = Path.Combine(folder, "fw-no-rules.sqrfw");
				string z = gzip ? "z" : "";
				Run("tar", string.Format("-c{0}f {1} -C {2} {3}", z, input, Path.Combine(folder, "in"), string.Join(" ", members)));

				Assert.True(SqrfwNoRules.Convert(input, output));
				// 0x1F is the first byte of the gzip header, so the output keeps the compression
				// of the input.
				Assert.Equal(gzip, File.ReadAllBytes(output)[0] == 0x1F);
				// The member named rules, the one ending in .rules and the one under a rules
				// folder are gone; the others keep their order.
				Assert.Equal(new[] { "uImage", "conf/app.conf" }, Run("tar", string.Format("-t{0}f {1}", z, output)).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
				Assert.Equal("content of conf/app.conf", Run("tar", string.Format("-x{0}Of {1} conf/app.conf", z, output)));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AnMxRequestOfARelayClientReachesTheModuleThroughTheRelayServer()
		{
			const string Address = "10.77.0.4";
			List<MxSocket.Pdu> replies = new List<MxSocket.Pdu>();
			using (new NetworkStandIn(string.Format("python3 {0}/stubs/mx_device.py --addr {1} --product-name MX-RELAY", NetworkStandIn.Repo, Address), "MX module mid"))
			using (MxSocket.Adapter server = new MxSocket.Adapter(NetUtils.Network.Adapters.FindNetworkByHostAddress(IPAddress.Parse(Address))))
			// the client is the adapter of another network of this host (its loopback), so that it
			// does not share the server's connection, as it would on the same network
			using (MxSocket.Adapter client = new MxSocket.Adapter(NetUtils.Network.Adapters.FindNetworkByInterfaceAddress(IPAddress.Loopback)))
			{
				server.ConnectionType = MxSocket.Adapter.ConnectionTypes.Server;
				server.RemoteServerConnectionsAllowed = true;
				Assert.True(server.Start());
				client.ConnectionType = MxSocket.Adapter.ConnectionTypes.Client;
				client.ClientConnectionServerAddress = server.Network.InterfaceAddress;
				Assert.True(client.Start());
				client.ReceivedPdu += (sender, e) => { lock (replies) replies.Add(e.Pdu); };

				MxSocket.Frames frames = new MxSocket.Frames { new MxSocket.Frame(MxSocket.Frame.Grp_Dalvofen, MxSocket.Frame.Var_ProductName, MxSocket.Frame.Actions.Get) };
				// 4711 is a request id chosen by this test; the reply is found by it.
				Assert.Null(client.SendPdu(new MxSocket.Pdu(MxSocket.Pdu.Types.Request, MxSocket.Pdu.AnyMid, 4711, 0, MxSocket.Pdu.AnyModAddr, frames), IPAddress.Parse(Address)));
				Assert.True(NetworkStandIn.WaitUntil(() => { lock (replies) return replies.Any(p => p.ReqId == 4711); }, 10));
				MxSocket.Frame value = replies.First(p => p.ReqId == 4711).Frames.Single();
				Assert.Equal(MxSocket.Frame.Actions.Value, value.Action);
				Assert.Equal("MX-RELAY", Encoding.ASCII.GetString(value.Data).TrimEnd('\0'));
			}
		}
	}
}
