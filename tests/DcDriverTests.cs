using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GARTETRO;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
	/// <summary>The DC camera stand-in at 10.77.0.3:18201 (user admin, password admin).</summary>
	public sealed class DcCameraFixture : CameraFixture
	{
		public const string Address = "10.77.0.3";
		public const int Port = 18201;

		public DcCameraFixture() : base(Address, Port, "--proto dc --name \"Dc Test Cam\" --model DC-1000 --firmware 2.4.1 --mac 02:00:11:22:33:44 --ptz")
		{
		}
	}

	/// <summary>
	/// The DC driver end to end, as Program.Begin joins it (Options, message services, device
	/// manager, driver "DC"), against stubs/camera.py --proto dc.
	/// </summary>
	[Collection("Settings")]
	public class DcDriverTests : CameraDriverTests, IClassFixture<DcCameraFixture>
	{
		public DcDriverTests(DcCameraFixture camera) : base(DcCameraFixture.Address, DcCameraFixture.Port, "DC")
		{
		}

		[Fact]
		public void ADcDeviceConnectsAndShowsNameModelMacAndFirmware()
		{
			Device device = Connect("admin");
			Assert.True(device.IsConnected(), $"not connected: {device.ConnectionError}");
			Device.Info info = device.GetInfo();
			Assert.Equal("DC", info.CurrentDriverName);
			Assert.Equal("Dc Test Cam", info.Name);
			Assert.Equal("DC-1000", info.ModelName);
			Assert.Equal("02:00:11:22:33:44", info.MacAddress);
			Assert.Equal("2.4.1", info.FirmwareVersion);
		}

		[Fact]
		public void TheParametersWindowListsTheDevicesParameters()
		{
			Device device = Connect("admin");
			Assert.True(device.IsConnected(), $"not connected: {device.ConnectionError}");
			Assert.True(device.CanEditParameters());
			// what FormDeviceParameters.UpdateAllParametersTask reads
			List<Obnenex.Variable> parameters = device.UpdateAllParameters(true);
			Assert.NotNull(parameters);
			Dictionary<string, string> values = parameters.ToDictionary(p => p.GetPath('.'), p => p.Value.CastToString().Value);
			Assert.Equal("DC-1000", values["Brand.ProdShortName"]);
			Assert.Equal("Dc Test Cam", values["Network.HostName"]);
			Assert.Equal(DcCameraFixture.Address, values["Network.IPAddress"]);
			Assert.Equal("2.4.1", values["Properties.Firmware.Version"]);
			Assert.Contains("Image.I0.Appearance.Brightness", values.Keys);
			Assert.All(parameters, p => Assert.NotNull(p.GetDefinition()));
		}

		[Fact]
		public void AParameterWriteIsReportedBackByTheDevice()
		{
			Device device = Connect("admin");
			Assert.True(device.IsConnected(), $"not connected: {device.ConnectionError}");
			string brightness = (20 + DateTime.Now.Second).ToString();
			List<Obnenex.Variable> written = device.WriteParameters(new List<Obnenex.Variable>
				{ new Obnenex.Variable("Image.I0.Appearance.Brightness", new Obnenex.StringValue(brightness)) });
			Assert.NotNull(written);
			// what FormDeviceParameters.UpdateParametersTask reads back
			List<Obnenex.Variable> readBack = device.UpdateParameters(new List<string> { "Image.*" }, true);
			Assert.NotNull(readBack);
			Assert.Equal(brightness, readBack.Single(p => p.GetPath('.') == "Image.I0.Appearance.Brightness").Value.CastToString().Value);
			try
			{
				device.WriteParameters(new List<Obnenex.Variable> { new Obnenex.Variable("Network.HostName", new Obnenex.StringValue("Dc&Test=Cam")) });
				Assert.Equal("Dc&Test=Cam", device.UpdateParameters(new List<string> { "Network.HostName" }, true).Single().Value.CastToString().Value);
			}
			finally
			{
				device.WriteParameters(new List<Obnenex.Variable> { new Obnenex.Variable("Network.HostName", new Obnenex.StringValue("Dc Test Cam")) });
			}
		}

		[Fact]
		public void PtzMovesAndPresetsReachTheDeviceUnderACommaDecimalCulture()
		{
			Device device = Connect("admin");
			Assert.True(device.IsConnected(), $"not connected: {device.ConnectionError}");
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.True(device.PtzAbsoluteMove(new Obnenex.PtzVector(true, 0.5, 0.25, false, 0.0), null));
				Assert.True(device.PtzRelativeMove(new Obnenex.PtzVector(true, 0.125, -0.125, false, 0.0), null));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
			Assert.True(device.PtzSetPreset(3));
			Assert.True(device.PtzClearPreset(3));
		}
	}

	/// <summary>
	/// The DcLegacy detector (UDP broadcast to 6666, replies on 6667) against
	/// stubs/discovery.py --protocols dclegacy at 10.77.0.3. It broadcasts, so it must not run
	/// beside other broadcasting tests.
	/// </summary>
	[Collection("Broadcast")]
	public class DcLegacyDetectorTests
	{
		[Fact]
		public void TheDcLegacyDetectorFindsTheStandIn()
		{
			using (new NetworkStandIn("python3 " + Path.Combine(NetworkStandIn.Repo, "stubs", "discovery.py") +
				" --addr 10.77.0.3 --protocols dclegacy --name \"Legacy Cam\" --model DC-200 --project ptz --http-port 18201 --mac 02:00:55:66:77:88",
				"discovery for"))
			{
				DeviceDetector.DetectedDevice found = NetworkStandIn.Detect("DcLegacy", "10.77.0.3", 80);
				Assert.NotNull(found);
				Assert.Equal("Legacy Cam", found.Name);
				Assert.Equal("DC-200", found.ModelName);
				Assert.Equal("ptz", found.ProductType);
				Assert.Equal("02:00:55:66:77:88", found.MacAddress);
				Assert.Equal("020055667788", found.SerialNumber);
				Assert.Equal(18201, found.Port);
				Assert.Equal("255.255.255.0", found.SubnetMask.ToString());
				Assert.Equal("10.77.0.1", found.DefaultGateway.ToString());
				Assert.NotNull(found.Network);
			}
		}
	}
}
