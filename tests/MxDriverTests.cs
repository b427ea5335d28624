using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using GARTETRO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The MX detector and the MX driver against stubs/mx_device.py on 10.77.0.4, UDP 8655 (the MX
	/// port, fixed); 10.77.0.5:8655 is the silent address. The detector runs in every test, as it
	/// does in the program by default, so its MX socket adapter is open on the network while the
	/// driver's channel opens its own: both share the one MX port.
	/// </summary>
	[Collection("Network stand-ins")]
	public class MxDriverTests : IDisposable
	{
		private const string Address = "10.77.0.4";
		private const string SilentAddress = "10.77.0.5";
		private readonly NetworkStandIn _module;
		/// <summary>
		/// Kept so Dispose can put the program's options back.
		/// </summary>
		private readonly Options _options;
		private readonly bool _registeredDetector;
		private readonly List<IDisposable> _disposables = new List<IDisposable>();

		public MxDriverTests()
		{
			_module = new NetworkStandIn(string.Format("python3 {0}/stubs/mx_device.py --addr {1} --article-code A1 --product-name MX-1000 --serial 123 --version 1.2.3 --label1 Cam --label2 North --set 2.1=42",
				NetworkStandIn.Repo, Address), "MX module mid");
			// the MX socket adapters read their settings from the program's options
			_options = Program.Options;
			NetworkStandIn.StartProgramParts();
			MxChannel.Manager.Start();
			MxVarDefDb.Start();
			// True only when this class did the registering. Dispose unregisters only in that
			// case, so a registration made elsewhere stays.
			_registeredDetector = DeviceDetector.Manager.RegisterDetector("MX");
			DeviceDetector.Start();
			Assert.True(Mx.Manager.IsStarted());
		}

		public void Dispose()
		{
			// Drivers and devices go first. The rest stops in the reverse order of starting.
			foreach (IDisposable disposable in _disposables)
				disposable.Dispose();
			DeviceDetector.Stop();
			if (_registeredDetector)
				DeviceDetector.Manager.UnregisterDetector("MX");
			MxVarDefDb.Stop();
			MxChannel.Manager.Stop();
			Obnenex.Device.Manager.Stop();
			Program.Options = _options;
			_module.Dispose();
		}

		private Driver StartDriver(string address)
		{
			// 8655 is the MX port, the same for every module.
			Device device = new Device("mx", address, 8655, "", "", true, "MX", null);
			Driver driver = Driver.Manager.NewDriver("MX", device, null);
			// The driver is added before its device, so it is disposed first.
			_disposables.Add(driver);
			_disposables.Add(device);
			Assert.True(driver.Start(NetUtils.Network.Adapters.FindNetworkByHostAddress(IPAddress.Parse(address))));
			return driver;
		}

		private static string Value(Obnenex.Response response, string name)
		{
			Assert.Equal(0, response.ErrorCode);
			List<Obnenex.Variable> parameters = response is DeviceIO.SystemSetParametersResponse
				? ((DeviceIO.SystemSetParametersResponse)response).Parameters
				: ((DeviceIO.SystemGetParametersResponse)response).Parameters;
			return parameters.Single(v => v.Name == name).Value.CastToString().Value;
		}

		[Fact]
		public void TheDetectorFindsTheModuleByItsBroadcast()
		{
			List<DeviceDetector.DetectedDevice> found = new List<DeviceDetector.DetectedDevice>();
			DateTime end = DateTime.UtcNow.AddSeconds(10);
			// Collects for up to 10 seconds. Single then requires exactly one entry for the
			// module's address.
			while (!found.Any(d => d.IPAddress.Equals(IPAddress.Parse(Address))) && DateTime.UtcNow < end)
			{
				found.AddRange(DeviceDetector.GetDetectedDevices());
				Thread.Sleep(100);
			}
			DeviceDetector.DetectedDevice module = found.Single(d => d.IPAddress.Equals(IPAddress.Parse(Address)));
			Assert.Equal("MX", module.DetectionType);
			// "CamNorth" is --label1 "Cam" followed by --label2 "North".
			Assert.Equal("CamNorth", module.Name);
			Assert.Equal("MX-1000", module.ModelName);
			Assert.Equal("123", module.SerialNumber);
			Assert.Equal(8655, module.Port);
		}

		[Fact]
		public void TheDriverReadsInfoAndAParameterAndWritesOneBackWhileTheDetectorRuns()
		{
			Driver driver = StartDriver(Address);
			Assert.Equal(0, driver.ExecuteCommand(new DeviceIO.SystemTestConnectionCommand()).ErrorCode);
			Driver.DeviceInfo info = driver.GetDeviceInfo();
			Assert.Equal("CamNorth", info.FriendlyName);
			Assert.Equal("MX-1000", info.ModelName);
			Assert.Equal("123", info.SerialNumber);
			Assert.Equal("1.2.3", info.FirmwareVersion);

			Assert.Equal("42", Value(driver.ExecuteCommand(new DeviceIO.SystemGetParametersCommand(new List<string> { "0.1000.2.1" }, true, false)), "0.1000.2.1"));
			// The set response already carries the written 77, and the read that follows confirms
			// it.
			Assert.Equal("77", Value(driver.ExecuteCommand(new DeviceIO.SystemSetParametersCommand(new List<Obnenex.Variable> {
				new Obnenex.Variable("0.1000.2.1", new Obnenex.IntValue(77)) }, true)), "0.1000.2.1"));
			Assert.Equal("77", Value(driver.ExecuteCommand(new DeviceIO.SystemGetParametersCommand(new List<string> { "0.1000.2.1" }, true, false)), "0.1000.2.1"));
		}

		[Fact]
		public void ADeviceConnectsThroughTheMxDriver()
		{
			Device device = new Device("", Address, 8655, "", "", false, "MX", null);
			_disposables.Add(device);
			NetworkStandIn.WaitForDevice(device, 30);
			Assert.True(device.IsConnected());
			Assert.Equal("MX", device.CurrentDriverName);
			Assert.Equal("CamNorth", device.Name);
			Assert.Equal("MX-1000", device.ModelName);
			Assert.Equal("1.2.3", device.FirmwareVersion);
			// the MX identification (group 1) holds no MAC address
			Assert.True(string.IsNullOrEmpty(device.MacAddress));
		}

		[Fact]
		public void ASilentAddressGivesNoResponseNotAHang()
		{
			Driver driver = StartDriver(SilentAddress);
			Stopwatch watch = Stopwatch.StartNew();
			Obnenex.Response response = driver.ExecuteCommand(new DeviceIO.SystemGetParametersCommand(new List<string> { "0.1000.2.1" }, true, false));
			// Nothing answers on the silent address. The driver must report NoResponse within 15
			// seconds instead of waiting forever.
			Assert.Equal((int)Obnenex.Error.Codes.NoResponse, response.ErrorCode);
			Assert.True(watch.Elapsed < TimeSpan.FromSeconds(15));
		}
	}
}
