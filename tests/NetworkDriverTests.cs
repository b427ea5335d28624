using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GARTETRO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The device manager, the drivers and the services are the program's global state: these tests
	/// start and stop them, so they run alone (after the parallel collections).
	/// </summary>
	[CollectionDefinition("Network stand-ins", DisableParallelization = true)]
	public class NetworkStandInsCollection { }

	/// <summary>
	/// Starts a stand-in device in the devices' namespace (gartetro-dev) and stops it again; joins
	/// the program's classes as Program.Begin does for the SNMP and XSNet drivers.
	/// </summary>
	internal sealed class NetworkStandIn : IDisposable
	{
		public static readonly string Repo = FindRepo();
		private readonly Process _process;
		private readonly List<string> _output = new List<string>();

		public NetworkStandIn(string command, string readyText)
		{
			_process = new Process
			{
				StartInfo = new ProcessStartInfo("ip", "netns exec gartetro-dev " + command)
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
				}
			};
			DataReceivedEventHandler collect = (s, e) => { if (e.Data != null) lock (_output) { _output.Add(e.Data); Monitor.PulseAll(_output); } };
			_process.OutputDataReceived += collect;
			_process.ErrorDataReceived += collect;
			_process.Start();
			_process.BeginOutputReadLine();
			_process.BeginErrorReadLine();
			DateTime end = DateTime.UtcNow.AddSeconds(10);
			lock (_output)
			{
				while (!_output.Any(l => l.Contains(readyText)))
				{
					int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
					if (left <= 0 || _process.HasExited)
					{
						string text = string.Join("\n", _output);
						Dispose();
						throw new Exception("stand-in did not start: " + command + "\n" + text);
					}
					Monitor.Wait(_output, Math.Min(left, 200));
				}
			}
		}

		public void Dispose()
		{
			try { if (!_process.HasExited) { _process.Kill(); _process.WaitForExit(5000); } }
			catch (Exception) { }
			_process.Dispose();
		}

		private static string FindRepo()
		{
			DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			while (dir != null && !File.Exists(Path.Combine(dir.FullName, "GARTETRO.sln")))
				dir = dir.Parent;
			return dir != null ? dir.FullName : throw new Exception("GARTETRO.sln not found above the test assembly");
		}

		/// <summary>
		/// What Program.Begin sets up for the drivers: Options, the message services, the device
		/// manager and the drivers.
		/// </summary>
		public static void StartProgramParts()
		{
			// the drivers' device info strips the program's brands from model names (Options.OurBrands)
			if (Program.Options == null)
				Program.Options = new Options();
			DeviceIO.SystemMessage.RegisterService();
			DeviceIO.PtzMessage.RegisterService();
			DeviceIO.ImagingMessage.RegisterService();
			Obnenex.Device.Manager.Start(4);
			Dictionary<string, Driver.Factory> drivers = new Dictionary<string, Driver.Factory> {
				{ "SPI", new SpiDriverFactory() }, { "ISAPI", new IsapiDriverFactory() }, { "DC", new DcDriverFactory() },
				{ "MX", new MxDriverFactory() }, { "SNMP", new SnmpDriverFactory() }, { "MAPI", new MapiDriverFactory() },
				{ "XSNet", new XSNetDriverFactory() } };
			foreach (KeyValuePair<string, Driver.Factory> driver in drivers)
				if (!Driver.Manager.HasDriver(driver.Key))
					Driver.Manager.RegisterDriver(driver.Key, driver.Value);
		}

		/// <summary>
		/// Polls the condition every pause until it holds or the seconds have passed; its last answer.
		/// </summary>
		public static bool WaitUntil(Func<bool> condition, int seconds, int pauseMilliseconds = 100)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (!condition() && DateTime.UtcNow < end)
				Thread.Sleep(pauseMilliseconds);
			return condition();
		}

		/// <summary>
		/// Waits until the device connected or its connection test failed.
		/// </summary>
		public static Device WaitForDevice(Device device, int seconds)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (!device.IsConnected() && device.ConnectionError == null && DateTime.UtcNow < end)
				Thread.Sleep(50);
			return device;
		}

		/// <summary>
		/// Runs the one detector (the others broadcast too) until it found the address, for at most
		/// the given tries of 100 ms; what it found, or null. The detectors' settings are restored.
		/// </summary>
		public static DeviceDetector.DetectedDevice Detect(string detector, string address, int tries)
		{
			if (!DeviceDetector.Manager.HasDetector(detector))
				DeviceDetector.Manager.RegisterDetector(detector);
			Dictionary<string, bool> enabled = DeviceDetector.Manager.DetectorNames.ToDictionary(n => n, n => DeviceDetector.Manager.IsDetectorEnabled(n));
			foreach (string name in enabled.Keys)
				DeviceDetector.Manager.EnableDetector(name, name == detector);
			if (DeviceDetector.IsStarted())
				DeviceDetector.Stop();
			DeviceDetector.Start();
			try
			{
				DeviceDetector.DetectedDevice found = null;
				for (int i = 0; i < tries && found == null; i++)
				{
					Thread.Sleep(100);
					found = DeviceDetector.GetDetectedDevices().FirstOrDefault(d => d.DetectionType == detector && d.IPAddress.ToString() == address);
				}
				return found;
			}
			finally
			{
				DeviceDetector.Stop();
				foreach (KeyValuePair<string, bool> pair in enabled)
					DeviceDetector.Manager.EnableDetector(pair.Key, pair.Value);
			}
		}

		/// <summary>
		/// How many lines of the program's system log contain the text.
		/// </summary>
		public static int CountLogLines(string text)
		{
			string file = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid().ToString("N") + ".txt");
			try
			{
				Obnenex.SystemLog.Save(file);
				return File.ReadAllLines(file).Count(l => l.Contains(text));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}

	/// <summary>One stand-in camera (stubs/camera.py) for all the tests of a class.</summary>
	public abstract class CameraFixture : IDisposable
	{
		private readonly NetworkStandIn _camera;

		protected CameraFixture(string address, int port, string arguments)
		{
			_camera = new NetworkStandIn("python3 " + Path.Combine(NetworkStandIn.Repo, "stubs", "camera.py") +
				$" {arguments} --addr {address} --port {port}", $"listening on {address}:{port}");
		}

		public void Dispose()
		{
			_camera.Dispose();
		}
	}

	/// <summary>
	/// A camera driver end to end, as Program.Begin joins it (Options, message services, device
	/// manager, the drivers), with devices added by hand for the class's camera (user admin).
	/// </summary>
	public abstract class CameraDriverTests : IDisposable
	{
		private readonly List<Device> _devices = new List<Device>();
		private readonly string _address;
		private readonly int _port;
		private readonly string _driverName;

		protected CameraDriverTests(string address, int port, string driverName)
		{
			_address = address;
			_port = port;
			_driverName = driverName;
			NetworkStandIn.StartProgramParts();
		}

		public void Dispose()
		{
			foreach (Device device in _devices)
				device.Dispose();
			Obnenex.Device.Manager.Stop();
		}

		protected Device Connect(string password)
		{
			Device device = new Device("", _address, _port, "admin", password, false, _driverName, null);
			_devices.Add(device);
			return NetworkStandIn.WaitForDevice(device, 15);
		}

		[Fact]
		public void AWrongPasswordGivesTheLoginError()
		{
			Device device = Connect("wrong");
			Assert.False(device.IsConnected());
			Assert.NotNull(device.ConnectionError);
			Assert.Contains("401", device.ConnectionError.ToString());
		}
	}

	/// <summary>
	/// The XSNet driver (Telnet switch CLI) against stubs/switch.py on 10.77.0.5:18401.
	/// </summary>
	[Collection("Network stand-ins")]
	public class XSNetDriverTests : IDisposable
	{
		private const string Address = "10.77.0.5";
		private const int Port = 18401;
		private readonly NetworkStandIn _switch;
		private readonly List<Device> _devices = new List<Device>();

		public XSNetDriverTests()
		{
			_switch = new NetworkStandIn(string.Format("python3 {0}/stubs/switch.py --addr {1} --port {2} --hostname SW1 --user admin --password secret --brand Stand-in --firmware 2.1.0 --mac 02:01:0a:4d:00:05",
				NetworkStandIn.Repo, Address, Port), "listening on");
			NetworkStandIn.StartProgramParts();
		}

		public void Dispose()
		{
			foreach (Device device in _devices)
				device.Dispose();
			Obnenex.Device.Manager.Stop();
			_switch.Dispose();
		}

		private Device NewDevice(string password, int port = Port)
		{
			Driver.Details details = new Driver.Details(XSNetDriver.DefaultDetails);
			details.WriteVariable(XSNetDriver.DriverDetail_TerminalPort, new Obnenex.IntValue(port));
			Device device = new Device("", Address, 80, "admin", password, false, "XSNet", details);
			_devices.Add(device);
			return NetworkStandIn.WaitForDevice(device, 30);
		}

		[Fact]
		public void ConnectsAndReadsNameMacAndFirmware()
		{
			Device device = NewDevice("secret");
			Assert.True(device.IsConnected());
			Assert.Equal("XSNet", device.CurrentDriverName);
			Assert.Equal("SW1", device.Name);
			Assert.Equal("02:01:0a:4d:00:05", device.MacAddress, StringComparer.OrdinalIgnoreCase);
			Assert.Equal("2.1.0", device.FirmwareVersion);
		}

		[Fact]
		public void ReadsTheParametersFromTheRunningConfig()
		{
			Device device = NewDevice("secret");
			Assert.True(device.IsConnected());
			Dictionary<string, string> values = device.UpdateAllParameters(true).ToDictionary(v => v.GetPath('.'), v => v.Value.ToString());
			Assert.Equal("SW1", values["General.UnitName"]);
			Assert.Equal("Stand-in", values["General.Brand.CompanyName"]);
			Assert.Equal("10.77.0.5", values["Network.1.StaticIpAddress"]);
			Assert.Equal("255.255.255.0", values["Network.1.StaticSubnetMask"]);
			Assert.Equal("10.77.0.1", values["Network.1.StaticDefaultGateway"]);
			Assert.Equal("1518", values["Interfaces.ge1.Mtu"]);
			Assert.Equal("low", values["Interfaces.ge8.Poe.PowerPriority"]);
		}

		[Fact]
		public void WritesTheHostnameThatTheSwitchThenReportsBack()
		{
			Device device = NewDevice("secret");
			Assert.True(device.IsConnected());
			List<Obnenex.Variable> written = device.WriteParameters(new List<Obnenex.Variable> {
				new Obnenex.Variable("General.UnitName", new Obnenex.StringValue("SW-TEST")) });
			Assert.NotNull(written);
			Assert.Equal("SW-TEST", device.Name);

			// a new session reads the name from the switch's prompt and running-config
			Device again = NewDevice("secret");
			Assert.True(again.IsConnected());
			Assert.Equal("SW-TEST", again.Name);
			Assert.Equal("SW-TEST", again.GetParameter("General.UnitName", true).ToString());
		}

		[Fact]
		public void AWrongPasswordGivesTheLoginError()
		{
			int before = NetworkStandIn.CountLogLines("Connect: login error");
			Device device = NewDevice("wrong");
			Assert.False(device.IsConnected());
			Assert.Equal(Obnenex.Error.Codes.ConnectError, Obnenex.Error.GetCode(device.ConnectionError));
			Assert.True(NetworkStandIn.CountLogLines("Connect: login error") > before);
		}

		[Fact]
		public void AClosedPortGivesAConnectErrorAtOnce()
		{
			Stopwatch watch = Stopwatch.StartNew();
			Device device = NewDevice("secret", Port + 1);
			Assert.False(device.IsConnected());
			Assert.Equal(Obnenex.Error.Codes.ConnectError, Obnenex.Error.GetCode(device.ConnectionError));
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
		}
	}

	/// <summary>
	/// The SNMP driver against Debian's snmpd with stubs/snmpd.conf on 10.77.0.5, UDP 161 (the
	/// driver's UdpTarget takes no port).
	/// </summary>
	[Collection("Network stand-ins")]
	public class SnmpDriverTests : IDisposable
	{
		private const string Address = "10.77.0.5";
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "snmpd-" + Guid.NewGuid().ToString("N"));
		private readonly NetworkStandIn _snmpd;
		private readonly Dictionary<string, string> _conf = new Dictionary<string, string>();
		private readonly List<Device> _devices = new List<Device>();

		public SnmpDriverTests()
		{
			string conf = Path.Combine(NetworkStandIn.Repo, "stubs", "snmpd.conf");
			foreach (string line in File.ReadAllLines(conf).Where(l => l.StartsWith("sys")))
			{
				string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				_conf[parts[0]] = parts[1].Trim();
			}
			// a persistent folder of the test's own (the later file's persistentDir wins)
			Directory.CreateDirectory(_folder);
			string extra = Path.Combine(_folder, "extra.conf");
			File.WriteAllText(extra, "[snmp] persistentDir " + Path.Combine(_folder, "persist") + "\n");
			_snmpd = new NetworkStandIn(string.Format("snmpd -f -Lo -C -c {0},{1} udp:{2}:161", conf, extra, Address), "NET-SNMP version");
			NetworkStandIn.StartProgramParts();
		}

		public void Dispose()
		{
			foreach (Device device in _devices)
				device.Dispose();
			Obnenex.Device.Manager.Stop();
			_snmpd.Dispose();
			try { Directory.Delete(_folder, true); } catch (Exception) { }
		}

		private Device NewDevice(string version, string community = "public")
		{
			Driver.Details details = new Driver.Details(SnmpDriver.DefaultDetails);
			details.WriteVariable(SnmpDriver.DriverDetail_SnmpVersion, new Obnenex.StringValue(version));
			details.WriteVariable(SnmpDriver.DriverDetail_ReadCommunity, new Obnenex.StringValue(community));
			// a user name keeps the device from trying the configured credentials (SNMP ignores it)
			Device device = new Device("", Address, 161, "snmp", "", false, "SNMP", details);
			_devices.Add(device);
			return NetworkStandIn.WaitForDevice(device, 30);
		}

		[Fact]
		public void TestConnectionReadsTheSysDescr()
		{
			Device device = NewDevice(SnmpDriver.SnmpV2);
			Assert.True(device.IsConnected());
			Assert.Equal("SNMP", device.CurrentDriverName);
			Assert.Equal(_conf["sysDescr"], device.ProductType);
		}

		[Fact]
		public void AGetReturnsTheSysName()
		{
			Device device = NewDevice(SnmpDriver.SnmpV2);
			Assert.True(device.IsConnected());
			// the scalar without its instance ".0" (as TestConnection asks sysDescr) is found by the
			// GetNext fallback
			Assert.Equal(_conf["sysName"], device.GetParameter("1.3.6.1.2.1.1.5", true).ToString());
			Assert.Equal(_conf["sysName"], device.GetParameter("1.3.6.1.2.1.1.5.0", true).ToString());
		}

		[Theory]
		[InlineData(SnmpDriver.SnmpV1)]
		[InlineData(SnmpDriver.SnmpV2)]
		public void AWalkEndsAtTheEndOfTheMibView(string version)
		{
			Device device = NewDevice(version);
			Assert.True(device.IsConnected());
			List<Obnenex.Variable> walk = device.GetParameters(new List<string> { "*" }, true);
			Assert.NotNull(walk);
			List<string> oids = walk.Select(v => v.GetPath('.')).ToList();
			Dictionary<string, string> values = walk.ToDictionary(v => v.GetPath('.'), v => v.Value.ToString());
			Assert.Equal(_conf["sysDescr"], values["1.3.6.1.2.1.1.1.0"]);
			Assert.Equal(_conf["sysContact"], values["1.3.6.1.2.1.1.4.0"]);
			Assert.Equal(_conf["sysName"], values["1.3.6.1.2.1.1.5.0"]);
			Assert.Equal(_conf["sysLocation"], values["1.3.6.1.2.1.1.6.0"]);
			Assert.Equal(_conf["sysServices"], values["1.3.6.1.2.1.1.7.0"]);
			// GetNext / GetBulk go on in OID order to the end of snmpd's view (mib-2 1, 2, 11, 31),
			// which ends the walk and is not stored
			Assert.Equal("1.3.6.1.2.1.1.1.0", oids.First());
			Assert.StartsWith("1.3.6.1.2.1.31.", oids.Last());
			Func<string, int[]> arcs = oid => oid.Split('.').Select(int.Parse).ToArray();
			for (int i = 1; i < oids.Count; i++)
			{
				int[] a = arcs(oids[i - 1]), b = arcs(oids[i]);
				int k = 0;
				while (k < a.Length && k < b.Length && a[k] == b[k]) k++;
				Assert.True(k == a.Length && k < b.Length || k < a.Length && k < b.Length && a[k] < b[k], oids[i - 1] + " before " + oids[i]);
			}
			Assert.DoesNotContain(walk, v => v.Value.ToString().Contains("End-of-MIB-View"));
		}

		[Theory]
		[InlineData(SnmpDriver.SnmpV1)]
		[InlineData(SnmpDriver.SnmpV2)]
		public void AWalkOfASubtreeStaysInIt(string version)
		{
			Device device = NewDevice(version);
			Assert.True(device.IsConnected());
			List<Obnenex.Variable> walk = device.GetParameters(new List<string> { "1.3.6.1.2.1.1.*" }, true);
			Assert.NotNull(walk);
			Assert.Contains(walk, v => v.GetPath('.') == "1.3.6.1.2.1.1.5.0");
			Assert.All(walk, v => Assert.StartsWith("1.3.6.1.2.1.1.", v.GetPath('.')));
		}

		[Fact]
		public void AWrongCommunityGivesAnErrorNotAHang()
		{
			Stopwatch watch = Stopwatch.StartNew();
			Device device = NewDevice(SnmpDriver.SnmpV2, "wrong");
			Assert.False(device.IsConnected());
			Assert.Equal(Obnenex.Error.Codes.IOError, Obnenex.Error.GetCode(device.ConnectionError));
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20));
		}
	}
}
