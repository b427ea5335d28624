using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using GARTETRO;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
	/// <summary>
	/// Test classes in this collection share Options settings, Filter.Manager and the device
	/// manager. They run one at a time and apart from all other tests.
	/// </summary>
	[CollectionDefinition("Settings", DisableParallelization = true)]
	public class SettingsCollection { }

	[Collection("Settings")]
	public class DocumentTests
	{
		[Fact]
		public void ANameAndPasswordWithTheSeparatorOpenBackFromCsv()
		{
			// Documents need the device manager running. The finally block stops it again.
			Obnenex.Device.Manager.Start(4);
			string file = Path.Combine(Path.GetTempPath(), "doc-" + Guid.NewGuid().ToString("N") + ".csv");
			try
			{
				Document document = new Document();
				// Both the name and the password contain the CSV separator ';', so they must be
				// quoted or escaped on save.
				document.AddDevice(new Device("Cam; A", "10.77.0.2", 80, "admin", "p;w", true, "SPI", null));
				Assert.True(document.SaveAs(file));
				Document back = new Document();
				Assert.True(back.Open(file));
				Assert.Equal("Cam; A", back.Devices.Single().Name);
				Assert.Equal("p;w", back.Devices.Single().Password);
				back.Close();
				document.Close();
			}
			finally
			{
				File.Delete(file);
				Obnenex.Device.Manager.Stop();
			}
		}

		[Fact]
		public void ADocumentWithTwoDevicesSavesToXmlAndCsvAndOpensBack()
		{
			Obnenex.Device.Manager.Start(4);
			string folder = Path.Combine(Path.GetTempPath(), "doc-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				Document document = new Document();
				document.AddDevice(new Device("Cam A", "10.77.0.2", 80, "admin", "pw1", true,
					"M1", "Camera", "SN1", "00:11:22:33:44:55", IPAddress.Parse("255.255.255.0"), IPAddress.Parse("10.77.0.1"),
					"1.2.3", "SPI", null, null));
				document.AddDevice(new Device("Cam B", "10.77.0.3", 8080, "root", "pw2", true, "ISAPI",
					new Driver.Details(new List<Obnenex.Variable> { new Obnenex.Variable("HttpsPort", new Obnenex.IntValue(443)) })));
				// The same document goes through both formats, each opened into a fresh Document.
				foreach (string extension in new[] { ".xml", ".csv" })
				{
					string file = Path.Combine(folder, "devices" + extension);
					Assert.True(document.SaveAs(file));
					Document back = new Document();
					Assert.True(back.Open(file));
					Assert.Equal(2, back.Devices.Count);
					for (int i = 0; i < 2; i++)
					{
						Device saved = document.Devices[i], opened = back.Devices[i];
						Assert.Equal(saved.Name, opened.Name);
						Assert.Equal(saved.IPAddress, opened.IPAddress);
						Assert.Equal(saved.Port, opened.Port);
						Assert.Equal(saved.Password, opened.Password);
						Assert.Equal(saved.DriverName, opened.DriverName);
						// Every opened device is expected forced offline, whatever it was saved
						// with.
						Assert.True(opened.ForcedOffline);
						// Driver details are compared through their encoded strings.
						Assert.Equal(Driver.Details.EncodeToString(saved.DriverDetails), Driver.Details.EncodeToString(opened.DriverDetails));
					}
					// Only the first device was given a serial number.
					Assert.Equal("SN1", back.Devices[0].SerialNumber);
					back.Close();
				}
				document.Close();
			}
			finally
			{
				Directory.Delete(folder, true);
				Obnenex.Device.Manager.Stop();
			}
		}
	}

	[Collection("Settings")]
	public class OptionsAndFilterTests
	{
		[Fact]
		public void OptionsWriteASettingAndReadItBack()
		{
			Options options = new Options();
			// Options write to the program's persistent settings. The old value is restored and
			// flushed in finally.
			string previous = options.EulaFilename;
			try
			{
				options.EulaFilename = "licence-" + Guid.NewGuid().ToString("N") + ".txt";
				// Flushed so that a new Options instance reads the value from storage.
				options.Settings.Flush();
				Assert.Equal(options.EulaFilename, new Options().EulaFilename);
				// Null is read back as "".
				options.EulaFilename = null;
				Assert.Equal("", options.EulaFilename);
			}
			finally
			{
				options.EulaFilename = previous;
				options.Settings.Flush();
			}
		}

		[Fact]
		public void FilterManagerRefusesABlacklistedAddressAndKeepsItInTheSettings()
		{
			IPAddress address = IPAddress.Parse("10.77.0.3");
			try
			{
				// Assumes an empty blacklist on entry. The finally block clears both lists
				// whatever they held before.
				Assert.True(Filter.Manager.IsAllowed(address));
				Filter.Manager.Blacklist.Add(address);
				Assert.False(Filter.Manager.IsAllowed(address));
				Assert.True(Filter.Manager.IsAllowed(IPAddress.Parse("10.77.0.4")));
				// A settings tree of the test's own, not the program's.
				Obnenex.PersistentSettings settings = new Obnenex.PersistentSettings(new Obnenex.MyXml("Settings").Root);
				Filter.Manager.BackupToSettings(settings);
				// List items are numbered from 1 under Filter/Blacklist.
				Assert.Equal("10.77.0.3", settings.GetString("Filter/Blacklist/Item1"));
				Filter.Manager.Blacklist.Clear();
				Assert.True(Filter.Manager.IsAllowed(address));
				Filter.Manager.RestoreFromSettings(settings);
				Assert.False(Filter.Manager.IsAllowed(address));
			}
			finally
			{
				Filter.Manager.Blacklist.Clear();
				Filter.Manager.Whitelist.Clear();
			}
		}
	}

	public class DeviceModelTests
	{
		// A driver of the test's own: it serves System.TestConnection and System.Reboot only.
		private class RebootOnlyDriver : Driver
		{
			public RebootOnlyDriver(Device device, Details details) : base(device, details)
			{
				// Both functions answer OK without any I/O, so the address given to the device is
				// never contacted.
				SetServices(new Services { new Service("System", new List<Service.Function> {
					new Service.Function("TestConnection", c => NewOkResponse(c)),
					new Service.Function("Reboot", c => NewOkResponse(c)) }) });
			}
		}

		private class RebootOnlyFactory : Driver.Factory
		{
			public override Driver New(Device device, Driver.Details details) { return new RebootOnlyDriver(device, details); }
		}

		[Fact]
		public void TheDevicePicksItsDriverByNameAndCanChecksFollowItsServices()
		{
			Obnenex.Device.Manager.Start(4);
			Driver.Manager.RegisterDriver("REBOOTONLY", new RebootOnlyFactory());
			Device device = new Device("cam", "10.77.0.2", 80, "Admin", "1234", false, "REBOOTONLY", null);
			try
			{
				// Up to 100 × 50 ms = 5 s.
				for (int i = 0; i < 100 && !device.IsConnected(); i++)
					Thread.Sleep(50);
				Assert.True(device.IsConnected());
				Assert.Equal("REBOOTONLY", device.CurrentDriverName);
				Assert.True(device.CanReboot());
				Assert.False(device.CanIdentify());
				Assert.False(device.CanChangeNetworkSettings());
				using (RebootDevicesTask reboot = new RebootDevicesTask(new List<Device> { device }))
				{
					reboot.Log = new Obnenex.Log();
					reboot.Run();
					Assert.True(reboot.IsOK());
					Assert.Contains("reboot completed successfully", reboot.Log.ToString());
				}
				using (FactoryDefaultsTask reset = new FactoryDefaultsTask(new List<Device> { device }, true))
				{
					reset.Run();
					// The driver has no factory-default function, so the task is expected to fail.
					Assert.False(reset.IsOK());
				}
				// Forcing the device offline turns CanReboot off although the driver serves
				// Reboot.
				device.ForcedOffline = true;
				Assert.False(device.CanReboot());
			}
			finally
			{
				device.Dispose();
				// auto-detection tries every registered driver: the test's own would take other tests' devices
				Driver.Manager.UnregisterDriver("REBOOTONLY");
				Obnenex.Device.Manager.Stop();
			}
		}
	}
}
