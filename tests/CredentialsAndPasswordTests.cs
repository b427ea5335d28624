using System;
using System.Collections.Generic;
using System.IO;
using GARTETRO;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The password change and the credentials cache against stubs/camera.py --proto spi on
	/// 10.77.0.2:18101 (uses SpiMapiCameraStandIn of SpiMapiDriverTests.cs).
	/// </summary>
	[Collection("Network stand-ins")]
	public class CredentialsAndPasswordTests : IDisposable
	{
		private const int Port = 18101;
		private readonly SpiMapiCameraStandIn _camera = new SpiMapiCameraStandIn("spi", Port, "SPI", "Spi Cam", "SPI-100");
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			// The credentials cache is static. Clearing it keeps a password learned here from
			// connecting devices in other tests.
			Device.CredentialsManager.ClearAllCredentials();
			_camera.Dispose();
			try { Directory.Delete(_folder, true); } catch (Exception) { }
		}

		[Fact]
		public void AfterTheChangePasswordTaskTheCameraTakesOnlyTheNewOneAndTheBackupUsesIt()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			using (ChangePasswordTask task = new ChangePasswordTask(new List<Device> { device }, "n3w"))
			{
				task.Run();
				Assert.True(task.IsOK());
			}
			// The old password must no longer connect once the change has run.
			Assert.False(_camera.NewDevice("secret").IsConnected());
			using (BackupDevicesTask backup = new BackupDevicesTask(new List<Device> { device }, _folder))
			{
				// With a log set, a failed backup shows that log in the assertion message.
				backup.Log = new Obnenex.Log();
				backup.Run();
				Assert.True(backup.IsOK(), backup.Log.ToString());
			}
		}

		[Fact]
		public void APasswordWithAnAmpersandIsSetAsTyped()
		{
			Device device = _camera.NewDevice("secret");
			Assert.True(device.IsConnected());
			// The "&" checks that the password reaches the camera neither cut nor escaped; only
			// "n3w&x" must connect afterwards.
			using (ChangePasswordTask task = new ChangePasswordTask(new List<Device> { device }, "n3w&x"))
			{
				task.Run();
				Assert.True(task.IsOK());
			}
			Assert.True(_camera.NewDevice("n3w&x").IsConnected());
		}

		[Fact]
		public void ADeviceAddedByAddressFindsTheCredentialsItsAddressConnectedWithUntilCleared()
		{
			// Cleared first, so the cache holds only what this test connects with.
			Device.CredentialsManager.ClearAllCredentials();
			// a device whose MAC address is known (detected, or from the saved list) connects
			using (Device first = NetworkStandIn.WaitForDevice(new Device("", SpiMapiCameraStandIn.Address, Port, "admin", "secret", false,
				null, null, null, "02:02:0a:4d:00:02", null, null, null, "SPI", null), 30))
				Assert.True(first.IsConnected());
			// added by hand without credentials: Options' list (Admin/1234) does not fit the camera
			using (Device again = NetworkStandIn.WaitForDevice(new Device("", SpiMapiCameraStandIn.Address, Port, null, null, false, "SPI", null), 30))
			{
				Assert.True(again.IsConnected());
				Assert.Equal("secret", again.Password);
			}
			Device.CredentialsManager.ClearAllCredentials();
			// With the cache cleared, no password fits the camera, so this connection must fail.
			using (Device cleared = NetworkStandIn.WaitForDevice(new Device("", SpiMapiCameraStandIn.Address, Port, null, null, false, "SPI", null), 30))
				Assert.False(cleared.IsConnected());
		}
	}
}
