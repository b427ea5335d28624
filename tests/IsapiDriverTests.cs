using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARTETRO;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
	/// <summary>The ISAPI camera stand-in at 10.77.0.4:18301 (user admin, password admin, Digest).</summary>
	public sealed class IsapiCameraFixture : CameraFixture
	{
		public const string Address = "10.77.0.4";
		public const int Port = 18301;
		public const string Name = "Isapi Test Cam";

		public IsapiCameraFixture() : base(Address, Port, $"--proto isapi --name \"{Name}\" --model DS-2000 --firmware V5.5.0 --mac 02:00:44:55:66:77")
		{
		}
	}

	/// <summary>
	/// The ISAPI driver end to end, as Program.Begin joins it (Options, message services, device
	/// manager, driver "ISAPI"), against stubs/camera.py --proto isapi.
	/// </summary>
	[Collection("Settings")]
	public class IsapiDriverTests : CameraDriverTests, IClassFixture<IsapiCameraFixture>
	{
		public IsapiDriverTests(IsapiCameraFixture camera) : base(IsapiCameraFixture.Address, IsapiCameraFixture.Port, "ISAPI")
		{
		}

		[Fact]
		public void AnIsapiDeviceConnectsAndShowsNameModelMacAndFirmware()
		{
			Device device = Connect("admin");
			Assert.True(device.IsConnected(), $"not connected: {device.ConnectionError}");
			Device.Info info = device.GetInfo();
			Assert.Equal("ISAPI", info.CurrentDriverName);
			Assert.Equal(IsapiCameraFixture.Name, info.Name);
			Assert.Equal("DS-2000", info.ModelName);
			Assert.Equal("02:00:44:55:66:77", info.MacAddress);
			// the driver shows firmwareVersion and firmwareReleasedDate as one text
			Assert.StartsWith("V5.5.0 ", info.FirmwareVersion);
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
			Assert.Equal(IsapiCameraFixture.Name, values["General.UnitName"]);
			Assert.Equal("DS-2000", values["General.Brand.ModelName"]);
			Assert.Equal("02:00:44:55:66:77", values["Network.1.MacAddress"]);
			Assert.Equal(IsapiCameraFixture.Address, values["Network.1.CurrentIpAddress"]);
			Assert.Equal("1920", values["Streaming.Channels.101.Video.VideoResolutionWidth"]);
			Assert.Contains("Network.SNMP.Advanced.Enabled", values.Keys);
			Assert.All(parameters, p => Assert.NotNull(p.GetDefinition()));
		}

		[Fact]
		public void ANameWrittenToTheDeviceIsReportedBackByIt()
		{
			Device device = Connect("admin");
			Assert.True(device.IsConnected(), $"not connected: {device.ConnectionError}");
			string name = "Lobby " + DateTime.Now.Second;
			try
			{
				List<Obnenex.Variable> written = device.WriteParameters(new List<Obnenex.Variable>
					{ new Obnenex.Variable("General.UnitName", new Obnenex.StringValue(name)) });
				Assert.NotNull(written);
				// a second connection reads the device's own deviceInfo afresh
				Device again = Connect("admin");
				Assert.True(again.IsConnected(), $"not connected: {again.ConnectionError}");
				Assert.Equal(name, again.GetInfo().Name);
				List<Obnenex.Variable> readBack = again.UpdateParameters(new List<string> { "General.UnitName" }, true);
				Assert.Equal(name, readBack.Single().Value.CastToString().Value);
			}
			finally
			{
				device.WriteParameters(new List<Obnenex.Variable>
					{ new Obnenex.Variable("General.UnitName", new Obnenex.StringValue(IsapiCameraFixture.Name)) });
			}
		}
	}

	/// <summary>
	/// The ISAPI (SADP, UDP 37020) and UPnP (SSDP M-SEARCH on 239.255.255.250:1900, then the
	/// description over HTTP on 18302) detectors against stubs/discovery.py at 10.77.0.4. They
	/// multicast, so they must not run beside other broadcasting tests.
	/// </summary>
	[Collection("Broadcast")]
	public class IsapiAndUpnpDetectorTests : IDisposable
	{
		private readonly NetworkStandIn _responder = new NetworkStandIn("python3 " + Path.Combine(NetworkStandIn.Repo, "stubs", "discovery.py") +
			" --addr 10.77.0.4 --protocols sadp,ssdp --name \"Found Cam\" --model DS-2000 --serial SN4242 --brand Maker" +
			" --description \"Dome camera\" --firmware V5.5.0 --http-port 18301 --desc-port 18302 --mac 02:00:44:55:66:77",
			"discovery for");

		public void Dispose()
		{
			_responder.Dispose();
		}

		[Fact]
		public void TheIsapiDetectorFindsTheStandInBySadp()
		{
			DeviceDetector.DetectedDevice found = NetworkStandIn.Detect("ISAPI", "10.77.0.4", 100);
			Assert.NotNull(found);
			Assert.Equal("DS-2000", found.ProductType);
			Assert.Equal("SN4242", found.SerialNumber);
			Assert.Equal("02-00-44-55-66-77", found.MacAddress);
			Assert.Equal("V5.5.0", found.FirmwareVersion);
			Assert.Equal(18301, found.Port);
			Assert.Equal("255.255.255.0", found.SubnetMask.ToString());
			Assert.Equal("10.77.0.1", found.DefaultGateway.ToString());
			Assert.NotNull(found.Network);
		}

		[Fact]
		public void TheUpnpDetectorFindsTheStandInBySsdpAndItsDescription()
		{
			DeviceDetector.DetectedDevice found = NetworkStandIn.Detect("UPnP", "10.77.0.4", 100);
			Assert.NotNull(found);
			Assert.Equal("Found Cam", found.Name);
			Assert.Equal("Maker", found.ManufacturerName);
			Assert.Equal("DS-2000", found.ModelName);
			Assert.Equal("Dome camera", found.ProductType);
			Assert.Equal("SN4242", found.SerialNumber);
			Assert.NotNull(found.Network);
		}
	}
}
