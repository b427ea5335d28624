using System;
using System.Collections.Generic;
using System.Linq;
using GARTETRO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// One stand-in camera (stubs/camera.py) in the devices' namespace and a device added by hand
	/// for its driver, joined as Program.Begin joins them (uses NetworkStandIn of
	/// NetworkDriverTests.cs).
	/// </summary>
	internal sealed class SpiMapiCameraStandIn : IDisposable
	{
		public const string Address = "10.77.0.2";
		private readonly NetworkStandIn _camera;
		private readonly Options _previousOptions = Program.Options;
		private readonly List<Device> _devices = new List<Device>();
		private readonly int _port;
		private readonly string _driverName;

		public SpiMapiCameraStandIn(string proto, int port, string driverName, string name, string model)
		{
			_port = port;
			_driverName = driverName;
			_camera = new NetworkStandIn(string.Format("python3 {0}/stubs/camera.py --proto {1} --addr {2} --port {3} --name \"{4}\" --model {5} --firmware 4.5.6 --mac 02:02:0a:4d:00:02 --user admin --password secret --ptz",
				NetworkStandIn.Repo, proto, Address, port, name, model), "listening on");
			NetworkStandIn.StartProgramParts();
		}

		public Device NewDevice(string password)
		{
			Device device = new Device("", Address, _port, "admin", password, false, _driverName, null);
			_devices.Add(device);
			return NetworkStandIn.WaitForDevice(device, 30);
		}

		public void Dispose()
		{
			foreach (Device device in _devices)
				device.Dispose();
			Obnenex.Device.Manager.Stop();
			_camera.Dispose();
			Program.Options = _previousOptions;
		}
	}

	/// <summary>
	/// The SPI driver against stubs/camera.py --proto spi on 10.77.0.2:18101.
	/// </summary>
	[Collection("Network stand-ins")]
	public class SpiDriverTests : IDisposable
	{
		private readonly SpiMapiCameraStandIn _camera = new SpiMapiCameraStandIn("spi", 18101, "SPI", "Spi Cam", "SPI-100");

		public void Dispose() => _camera.Dispose();

		[Fact]
		public void ConnectsAndShowsNameModelMacAndFirmware()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			Assert.Equal("SPI", device.CurrentDriverName);
			Assert.Equal("Spi Cam", device.Name);
			Assert.Equal("SPI-100", device.ModelName);
			Assert.Equal("02:02:0a:4d:00:02", device.MacAddress, StringComparer.OrdinalIgnoreCase);
			Assert.Equal("4.5.6", device.FirmwareVersion);
		}

		[Fact]
		public void ListsTheCamerasParameters()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			Dictionary<string, string> values = device.UpdateAllParameters(true).ToDictionary(v => v.GetPath('.'), v => v.Value.ToString());
			Assert.Equal("Spi Cam", values["General.UnitName"]);
			Assert.Equal("SPI-100", values["General.Brand.ModelName"]);
			Assert.Equal("4.5.6", values["General.FirmwareVersion"]);
			Assert.Equal("02:02:0a:4d:00:02", values["Network.1.MacAddress"]);
			Assert.Equal("10.77.0.2", values["Network.1.StaticIpAddress"]);
			Assert.Equal("H264,MJPEG", values["VideoInput.1.Capabilities.CodecList"]);
		}

		[Fact]
		public void AWriteIsReportedBackByTheCamera()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			List<Obnenex.Variable> written = device.WriteParameters(new List<Obnenex.Variable> {
				new Obnenex.Variable("Network.Services.Ntp.PollInterval", new Obnenex.StringValue("120")) });
			Assert.Equal("120", Assert.Single(written, v => v.GetPath('.') == "Network.Services.Ntp.PollInterval").Value.ToString());
			// a new session reads it from the camera
			Device again = _camera.NewDevice("secret");
			Assert.True(again.IsConnected());
			Assert.Equal("120", again.GetParameter("Network.Services.Ntp.PollInterval", true).ToString());
		}

		[Fact]
		public void AWrongPasswordGivesAnError()
		{
			Device device = _camera.NewDevice("wrong");
			Assert.False(device.IsConnected());
			Assert.Equal(Obnenex.Error.Codes.Failed, Obnenex.Error.GetCode(device.ConnectionError));
			Assert.Contains("401", device.ConnectionError.GetMessageEx());
		}
	}

	/// <summary>
	/// The MAPI driver against stubs/camera.py --proto mapi on 10.77.0.2:18102.
	/// </summary>
	[Collection("Network stand-ins")]
	public class MapiDriverTests : IDisposable
	{
		private readonly SpiMapiCameraStandIn _camera = new SpiMapiCameraStandIn("mapi", 18102, "MAPI", "Mapi Cam", "MAPI-200");

		public void Dispose() => _camera.Dispose();

		[Fact]
		public void ConnectsAndShowsNameModelMacAndFirmware()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			Assert.Equal("MAPI", device.CurrentDriverName);
			Assert.Equal("Mapi Cam", device.Name);
			Assert.Equal("MAPI-200", device.ModelName);
			Assert.Equal("02:02:0a:4d:00:02", device.MacAddress, StringComparer.OrdinalIgnoreCase);
			Assert.Equal("4.5.6", device.FirmwareVersion);
		}

		[Fact]
		public void ListsTheCamerasParametersWithTheirDefinitions()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			List<Obnenex.Variable> parameters = device.UpdateAllParameters(true);
			Dictionary<string, string> values = parameters.ToDictionary(v => v.GetPath('.'), v => v.Value.ToString());
			Assert.Equal("Mapi Cam", values["General.UnitName"]);
			Assert.Equal("MAPI-200", values["General.ProductName"]);
			Assert.Equal("4.5.6", values["General.ProductVersion"]);
			Assert.Equal("50", values["General.Brightness"]);
			// /params/list.cgi decides what the parameters window may edit
			Assert.True(parameters.Single(v => v.GetPath('.') == "General.Brightness").CanWrite());
			Assert.False(parameters.Single(v => v.GetPath('.') == "General.ProductName").CanWrite());
		}

		[Fact]
		public void AWriteIsReportedBackByTheCamera()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			List<Obnenex.Variable> written = device.WriteParameters(new List<Obnenex.Variable> {
				new Obnenex.Variable("General.Brightness", new Obnenex.StringValue("77")) });
			Assert.Equal("77", Assert.Single(written, v => v.GetPath('.') == "General.Brightness").Value.ToString());
			Device again = _camera.NewDevice("secret");
			Assert.True(again.IsConnected());
			Assert.Equal("77", again.GetParameter("General.Brightness", true).ToString());
		}

		[Fact]
		public void AValueWithAnAmpersandEqualsSignAndSpaceIsWrittenAsTyped()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			device.WriteParameters(new List<Obnenex.Variable> { new Obnenex.Variable("General.UserLabel1", new Obnenex.StringValue("Hall A&B=1 2")) });
			Assert.Equal("Hall A&B=1 2", device.GetParameter("General.UserLabel1", true).ToString());
		}

		[Fact]
		public void AWrongPasswordGivesAnError()
		{
			Device device = _camera.NewDevice("wrong");
			Assert.False(device.IsConnected());
			Assert.Equal(Obnenex.Error.Codes.Failed, Obnenex.Error.GetCode(device.ConnectionError));
		}
	}
}
