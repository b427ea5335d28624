using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GARTETRO;
using Xunit;
using Path = System.IO.Path;

namespace Tests
{
	/// <summary>
	/// The main window's device jobs, each run as the window runs it (its task through a TaskWorker,
	/// without the progress dialog), against stubs/camera.py: an SPI camera on 10.77.0.2:80 and,
	/// where a job needs two devices or another family, a second camera on 10.77.0.3:80 (port 80:
	/// the manual scan's HTTP probe).
	/// </summary>
	[Collection("Network stand-ins")]
	public class DeviceTaskTests : IDisposable
	{
		private readonly SpiMapiCameraStandIn _camera = new SpiMapiCameraStandIn("spi", 80, "SPI", "Task Cam", "SPI-100");
		private readonly List<IDisposable> _more = new List<IDisposable>();
		/// <summary>
		/// A folder unique to this instance, so tests never share files. It is deleted with
		/// everything in it in Dispose.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "tasks-" + Guid.NewGuid().ToString("N"));

		public DeviceTaskTests()
		{
			Directory.CreateDirectory(_folder);
		}

		public void Dispose()
		{
			// Only the tests that create a main window set this. Resetting it to null keeps a
			// later test from finding this window.
			if (Program.MainForm != null)
			{
				Program.MainForm.Document.Close();
				Program.MainForm.Dispose();
				Program.MainForm = null;
			}
			foreach (IDisposable item in _more)
				item.Dispose();
			_camera.Dispose();
			// Recursive, because backups leave subfolders here.
			Directory.Delete(_folder, true);
		}

		/// <summary>A second camera of the given family on 10.77.0.3:80, and its device.</summary>
		private Device SecondCamera(string proto, string driverName, string model)
		{
			_more.Add(new NetworkStandIn(string.Format("python3 {0}/stubs/camera.py --proto {1} --addr 10.77.0.3 --port 80 --name \"Second Cam\" --model {2} --firmware 2.4.1 --user admin --password secret",
				NetworkStandIn.Repo, proto, model), "listening on"));
			Device device = new Device("", "10.77.0.3", 80, "admin", "secret", false, driverName, null);
			_more.Insert(0, device);
			return NetworkStandIn.WaitForDevice(device, 30);
		}

		/// <summary>
		/// The task is disposed whether or not it succeeds. The result is true only when the
		/// worker's error is OK.
		/// </summary>
		private static bool Run(Obnenex.Task task)
		{
			using (task)
				return Obnenex.Error.IsOK(new Obnenex.TaskWorker(task).Execute(false));
		}

		/// <summary>Reads until the value is the expected one (a rebooting camera answers later).</summary>
		private static string Eventually(Func<string> read, string expected, int seconds = 60)
		{
			// The value is captured by the lambda, so the last value read is returned even on a
			// timeout. The caller's assertion then shows what was actually read.
			string value = null;
			NetworkStandIn.WaitUntil(() => (value = read()) == expected, seconds, 500);
			return value;
		}

		private string WriteFile(string name, byte[] data)
		{
			string file = Path.Combine(_folder, name);
			File.WriteAllBytes(file, data);
			return file;
		}

		[Fact]
		public void ASnapshotOfTwoCamerasOpensOfflineWithTheirParameters()
		{
			Document document = new Document();
			document.AddDevice(_camera.NewDevice("secret"));
			document.AddDevice(SecondCamera("spi", "SPI", "SPI-200"));
			string file = Path.Combine(_folder, "snapshot.xml");
			using (DownloadAllParametersTask task = new DownloadAllParametersTask(document.Devices))
			{
				// The log from the download is what SaveSnapshot is given.
				Assert.True(Obnenex.Error.IsOK(new Obnenex.TaskWorker(task).Execute(out Obnenex.Log log, false)));
				Assert.True(document.SaveSnapshot(file, log));
			}
			_more.OfType<NetworkStandIn>().Single().Dispose(); // the second camera is gone: its values can come only from the file
			Document snapshot = new Document();
			try
			{
				Assert.True(snapshot.OpenSnapshot(file));
				// The names come back in the order the devices were added. The second camera is
				// already stopped, so "Second Cam" can only come from the file.
				Assert.Equal(new[] { "Task Cam", "Second Cam" }, snapshot.Devices.Select(d => NetworkStandIn.WaitForDevice(d, 10).GetParameter("General.UnitName")?.ToString()));
				Assert.Equal("H264,MJPEG", snapshot.Devices[1].GetParameter("VideoInput.1.Capabilities.CodecList")?.ToString());
				Assert.All(snapshot.Devices, d => Assert.StartsWith("Snapshot", d.StateString));
			}
			finally
			{
				// In finally, so the snapshot is closed even when an assertion fails.
				snapshot.Close();
			}
		}

		[Fact]
		public void AManualScanFindsTheCamerasOfTheRangeAndNothingElse()
		{
			// The range .2 to .5 also covers .4 and .5, where nothing answers on port 80. The
			// assertion demands exactly the two cameras.
			SecondCamera("spi", "SPI", "SPI-200");
			// The scan puts what it finds into Program.MainForm.Document, so the window must exist
			// first.
			Program.MainForm = new MainForm();
			using (ManualScanTask task = new ManualScanTask("10.77.0.2", "10.77.0.5", "255.255.255.0", "HTTP"))
			{
				task.Run();
				Assert.True(task.IsOK());
			}
			// Sorted, so the order in which the scan adds devices does not matter.
			Assert.Equal(new[] { "10.77.0.2", "10.77.0.3" }, Program.MainForm.Document.Devices.Select(d => d.IPAddress.ToString()).OrderBy(a => a));
		}

		[Fact]
		public void AParameterCopiedFromOneCameraIsPastedIntoAnother()
		{
			Device source = _camera.NewDevice("secret");
			Device target = SecondCamera("spi", "SPI", "SPI-200");
			// as the parameters window copies a selected row
			List<KeyValuePair<string, string>> copied = new List<KeyValuePair<string, string>>();
			source.UpdateAllParameters(true).Single(v => v.GetPath('.') == "General.UnitName").AddToList(copied, true, '.');
			GARTETRO.Clipboard.SetData(new GARTETRO.Clipboard.ParametersData(copied));
			// The task pastes what the clipboard holds, so the clipboard must be set first.
			Assert.True(Run(new PasteParametersTask(new List<Device> { target })));
			// The target was "Second Cam" before, so "Task Cam" shows the paste took effect.
			Assert.Equal("Task Cam", target.GetParameter("General.UnitName", true)?.ToString());
		}

		[Fact]
		public void IdentifyMakesTheCameraShowItself()
		{
			Device device = _camera.NewDevice("secret");
			// It is off at the start, so "true" afterwards can only come from Identify.
			Assert.Equal("false", device.GetParameter("General.Identify.Active", true)?.ToString());
			Assert.True(device.Identify());
			Assert.Equal("true", device.GetParameter("General.Identify.Active", true)?.ToString());
		}

		[Fact]
		public void ChangedNetworkSettingsPutTheCameraOnItsNewAddress()
		{
			Program.MainForm = new MainForm();
			Device device = _camera.NewDevice("secret");
			Program.MainForm.Document.AddDevice(device);
			List<Device.NetworkSettings> current;
			using (GetNetworkSettingsTask read = new GetNetworkSettingsTask(new List<Device> { device }))
			{
				// The result is not checked. Single() below requires exactly one settings entry.
				new Obnenex.TaskWorker(read).Execute(false);
				current = read.GetNetworkSettingsList();
			}
			// A new address on the same /24, with gateway 10.77.0.1.
			Device.NetworkSettings wanted = new Device.NetworkSettings(false, IPAddress.Parse("10.77.0.5"), IPAddress.Parse("255.255.255.0"), IPAddress.Parse("10.77.0.1"));
			Assert.True(Run(new ChangeNetworkSettingsTask(new List<ChangeNetworkSettingsDetails> { new ChangeNetworkSettingsDetails(device, current.Single(), wanted) })));
			// Single: the task must leave one device in the document, now on the new address.
			Device moved = Program.MainForm.Document.Devices.Single();
			Assert.Equal("10.77.0.5", moved.IPAddress.ToString());
			// Polled, because the camera reports the new address only once it has taken it.
			Assert.Equal("10.77.0.5", Eventually(() => moved.GetParameter("Network.1.CurrentIpAddress", true)?.ToString(), "10.77.0.5"));
		}

		[Fact]
		public void ARestoreBringsBackTheBackedUpValue()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(Run(new BackupDevicesTask(new List<Device> { device }, _folder)));
			// The backup holds 60. This write sets 120, and the restore must bring 60 back.
			device.WriteParameters(new List<Obnenex.Variable> { new Obnenex.Variable("Network.Services.Ntp.PollInterval", new Obnenex.StringValue("120")) });
			Assert.Equal("120", device.GetParameter("Network.Services.Ntp.PollInterval", true)?.ToString());
			// as the restore menu item finds the backup of the device in the chosen folder
			BackupDeviceIdentification backup = new BackupDeviceIdentification.Folder(Directory.GetDirectories(_folder).Single()).FindByMacAddress(device.MacAddress);
			Assert.True(Run(new RestoreDevicesTask(new List<KeyValuePair<Device, string>> { new KeyValuePair<Device, string>(device, backup.GetFolder()) }, true, false)));
			Assert.Equal("60", Eventually(() => device.GetParameter("Network.Services.Ntp.PollInterval", true)?.ToString(), "60"));
		}

		[Fact]
		public void AFirmwareFileUpgradesTheCamera()
		{
			Device device = _camera.NewDevice("secret");
			// The version line of the file (4.6.0) is what the camera must report afterwards. The
			// rest is 5000 filler bytes.
			string file = WriteFile("firmware.bin", Encoding.ASCII.GetBytes("IMAGE\nversion=4.6.0\n" + new string('x', 5000)));
			Assert.True(Run(new UpgradeFirmwareFromFileTask(new List<Device> { device }, file)));
			Assert.Equal("4.6.0", Eventually(() => device.GetParameter("General.FirmwareVersion", true)?.ToString(), "4.6.0"));
		}

		[Fact]
		public void AFirmwareFolderUpgradesTheCameraByItsRules()
		{
			Device device = SecondCamera("dc", "DC", "DC-1000");
			WriteFile("userland.bin", Encoding.ASCII.GetBytes("IMAGE\nversion=2.5.0\n"));
			// The rules file targets 2.5.0 for group DC-1000, the second camera's model, from
			// version 2.4, against the camera's 2.4.1. Its one step maps userland*2.5.0 to
			// userland.bin.
			WriteFile("UpgradeRules.ini", Encoding.ASCII.GetBytes("[Target]\n2.5.0\n[Group]\nDC-1000\n[Current Version]\n2.4\n[Steps]\nStep1\n[Step1]\nuserland*2.5.0=userland.bin\n"));
			Assert.True(Run(new UpgradeFirmwareFromFolderTask(new List<Device> { device }, _folder)));
			Assert.Equal("2.5.0", Eventually(() => device.GetParameter("Properties.Firmware.Version", true)?.ToString(), "2.5.0"));
		}

		[Fact]
		public void AnOverlayPictureIsKeptByTheCamera()
		{
			Device device = SecondCamera("isapi", "ISAPI", "DS-2000");
			string file = Path.Combine(_folder, "overlay.bmp");
			// 32 by 16 pixels. The width, 32, is what the camera must report afterwards.
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(32, 16))
				bitmap.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
			Assert.True(Run(new UploadPictureTask(new List<Device> { device }, 1, 1, file)));
			Assert.Equal("32", device.GetParameter("Video.Input.1.ImageOverlays.1.ImageWidth", true)?.ToString());
		}

		[Fact]
		public void ParameterLoggingSeesTheValueChange()
		{
			Device device = _camera.NewDevice("secret");
			string file = Path.Combine(_folder, "logging.csv");
			using (Logging logging = new Logging(file, 1))
			{
				logging.AddLogTask(new LogParameterTask(device, "General.DateTime.CurrentUTCDateTime"));
				logging.Started = true;
				// Polls for at most 100 × 100 ms = 10 s, and stops as soon as the file has two
				// lines.
				for (int i = 0; i < 100 && (!File.Exists(file) || File.ReadAllLines(file).Length < 2); i++)
					Thread.Sleep(100);
			}
			// The logged value is the last ';' field of each line.
			string[] values = File.ReadAllLines(file).Select(l => l.Split(';').Last()).ToArray();
			Assert.True(values.Length >= 2);
			// Two readings of the camera's current UTC time differ, so each line is a fresh read.
			Assert.NotEqual(values[0], values[1]);
		}

		[Fact]
		public void PingAnswersForTheCameraAndTimesOutForASilentAddress()
		{
			using (PingTask ping = new PingTask(SpiMapiCameraStandIn.Address, 1000))
			{
				ping.Run();
				Assert.True(ping.IsOK());
			}
			using (PingTask ping = new PingTask("10.77.0.9", 1000))
			{
				ping.Run();
				Assert.False(ping.IsOK());
				Assert.Equal(System.Net.NetworkInformation.IPStatus.TimedOut, ping.PingReply?.Status);
			}
		}
	}
}
