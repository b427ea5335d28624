using System;
using System.Collections.Generic;
using System.Net;
using Obnenex;

namespace GARTETRO
{
	public partial class Device : Obnenex.Device
	{
		public Device(DeviceDetector.DetectedDevice detectedDevice, bool passive) : base(null) { }
		public Device(string ipAddress) : base(null) { }
		public Device(string name, string ipAddress, int port, string username, string password, bool forcedOffline, string driverName, Driver.Details driverDetails) : base(null) { }
		public Device(string name, string ipAddress, int port, string username, string password, bool forcedOffline,
			string modelName, string productType, string serialNumber, string macAddress, IPAddress subnetMask, IPAddress defaultGateway,
			string firmwareVersion, string driverName, Driver.Details driverDetails, List<Obnenex.Variable> parameters = null) : base(null) { }
		public class NetworkSettings { }
		public class Info { }
		public class TestConnectionTask : Task { }
		public class GetInfoTask : Task { }
		public static class CredentialsManager { }
	}
}
