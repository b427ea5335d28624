using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using DeviceIO;
using Obnenex;

namespace GARTETRO
{
	/// <summary>
	/// The program's device: a camera, PTZ unit or switch in the device list. It owns its driver,
	/// which it picks by DriverName or, when none is set, by trying the drivers in the auto-detect
	/// order; it keeps the identity of the device (name, model, serial number, ...), its detection
	/// info and its connection state, and forwards each action to the driver as the DeviceIO
	/// command of that action (see Device.Actions.cs and Device.Ptz.cs).
	/// </summary>
	/// <remarks>
	/// The connection is kept by the periodic idle call of Obnenex.Device: a disconnected device
	/// runs its TestConnectionTask every DisconnectedTimeout milliseconds, a connected device
	/// tests its connection again after ConnectedIdleTimeout milliseconds without a successful
	/// command. A device that is not started is "forced offline": it never contacts the device.
	/// </remarks>
	public partial class Device : Obnenex.Device
	{
		#region Debug and settings

		/// <summary>
		/// Debug: log connection attempts and the commands sent to the driver.
		/// </summary>
		public static bool Debug = false;
		/// <summary>
		/// Debug: log every state change.
		/// </summary>
		public static bool DebugState = false;
		/// <summary>
		/// Debug: log every sub state change (what the connection logic is doing).
		/// </summary>
		public static bool DebugSubState = false;

		/// <summary>
		/// Show the name of the current driver in StateString.
		/// </summary>
		public static bool ShowDriverNameInStatus = false;
		/// <summary>
		/// Show in StateString when a connected device is having its connection checked.
		/// </summary>
		public static bool ShowCheckConnectionStatus = false;

		/// <summary>
		/// Smallest accepted timeout in milliseconds; a smaller value would have the device test its
		/// connection on nearly every idle call.
		/// </summary>
		public const int MinimumTimeout = 1000;
		public const int DefaultDisconnectedTimeout = 10000;
		public const int DefaultConnectedIdleTimeout = 60000;

		private static int _disconnectedTimeout = DefaultDisconnectedTimeout;
		private static int _connectedIdleTimeout = DefaultConnectedIdleTimeout;

		/// <summary>
		/// Time in milliseconds between two connection attempts of a disconnected device. It is
		/// also how long a device told to reconnect (see Reconnect) is left alone before it is
		/// tested again, e.g. while it reboots.
		/// </summary>
		public static int DisconnectedTimeout
		{
			get { return _disconnectedTimeout; }
			set { _disconnectedTimeout = Math.Max(MinimumTimeout, value); }
		}

		/// <summary>
		/// Time in milliseconds a connected device may go without a successful command before its
		/// connection is tested again.
		/// </summary>
		public static int ConnectedIdleTimeout
		{
			get { return _connectedIdleTimeout; }
			set { _connectedIdleTimeout = Math.Max(MinimumTimeout, value); }
		}

		#endregion

		#region Sub states

		/// <summary>
		/// What the connection logic is doing; only logged (DebugSubState).
		/// </summary>
		private enum SubStates
		{
			None,
			WaitingToConnect,
			TestingConnection,
			GettingInfo,
			Idle,
			CheckingConnection
		}

		#endregion

		#region Data

		private readonly object _lock = new object();

		// Identity
		private string _name;
		private string _modelName;
		private string _productType;
		private string _serialNumber;
		private string _macAddress;
		private string _firmwareVersion;
		private string _firmwareModel;
		private IPAddress _subnetMask;
		private IPAddress _defaultGateway;

		// Configuration
		private string _driverName;
		private Driver.Details _driverDetails;
		private DeviceDetector.DetectedDevice _detectedDevice;
		private List<Obnenex.Variable> _snapshotParameters;
		private string _creationDetails;

		// Connection
		private Driver _driver;
		private string _currentDriverName;
		private string _driverAccessStamp;
		private NetUtils.Network _network;
		private bool _unreachable;
		private Error _connectionError;
		private int _generation;
		private DateTime _nextCheckTime = DateTime.MinValue;
		private bool _taskBusy;
		private bool _checkingConnection;
		private SubStates _subState = SubStates.None;
		private int _videoInputCount = -1;
		private TestConnectionTask _testConnectionTask;
		private GetInfoTask _getInfoTask;

		// PTZ
		private ServerSideTours _serverSideTours = new ServerSideTours();
		private ServerSideTour _startedServerSideTour;
		private List<Action> _backgroundProcesses = new List<Action>();

		#endregion

		#region Constructors

		/// <summary>
		/// A device found by auto detection. A passive device is created forced offline: it is only
		/// listed until it is taken online, e.g. a device whose address is provisional because it
		/// was switched to DHCP.
		/// </summary>
		public Device(DeviceDetector.DetectedDevice detectedDevice, bool passive)
			: base(NewAccess(detectedDevice.IPAddress != null ? detectedDevice.IPAddress.ToString() : null,
				detectedDevice.HasHttpPort() ? detectedDevice.HttpPort : Driver_DefaultHttpPort,
				detectedDevice.Username, detectedDevice.Password))
		{
			_name = detectedDevice.Name;
			_modelName = detectedDevice.ModelName;
			_productType = detectedDevice.ProductType;
			_serialNumber = detectedDevice.SerialNumber;
			_macAddress = NormalizeMacAddress(detectedDevice.MacAddress);
			_firmwareVersion = detectedDevice.FirmwareVersion;
			_firmwareModel = detectedDevice.FirmwareModel;
			_subnetMask = detectedDevice.SubnetMask;
			_defaultGateway = detectedDevice.DefaultGateway;
			_detectedDevice = detectedDevice.Clone() as DeviceDetector.DetectedDevice;
			_creationDetails = string.Format("by auto detection ({0}){1}", detectedDevice.DetectionType, passive ? ", passive" : "");

			Initialize(!passive);
		}

		/// <summary>
		/// A device known only by its address, e.g. found by the manual scan. It has no
		/// credentials, so the cached and configured credentials are tried on it.
		/// </summary>
		public Device(string ipAddress)
			: base(NewAccess(ipAddress, Driver_DefaultHttpPort, null, null))
		{
			_creationDetails = "by address";

			Initialize(true);
		}

		/// <summary>
		/// A device added by hand. An empty driver name selects auto detection of the driver.
		/// </summary>
		public Device(string name, string ipAddress, int port, string username, string password, bool forcedOffline,
			string driverName, Driver.Details driverDetails)
			: base(NewAccess(ipAddress, port, username, password))
		{
			_name = name;
			_driverName = NormalizeDriverName(driverName);
			_driverDetails = CloneDetails(driverDetails);
			_creationDetails = string.Format("manually{0}", GetConfigurationDetails(forcedOffline));

			Initialize(!forcedOffline);
		}

		/// <summary>
		/// A device with all its stored details, e.g. read from a document or created again with a
		/// new address. The parameters, when given, are the device's parameter values of a
		/// snapshot: they are loaded into the driver and shown in place of the device's own.
		/// </summary>
		public Device(string name, string ipAddress, int port, string username, string password, bool forcedOffline,
			string modelName, string productType, string serialNumber, string macAddress,
			IPAddress subnetMask, IPAddress defaultGateway, string firmwareVersion,
			string driverName, Driver.Details driverDetails, List<Obnenex.Variable> parameters = null)
			: base(NewAccess(ipAddress, port, username, password))
		{
			_name = name;
			_modelName = modelName;
			_productType = productType;
			_serialNumber = serialNumber;
			_macAddress = NormalizeMacAddress(macAddress);
			_subnetMask = subnetMask;
			_defaultGateway = defaultGateway;
			_firmwareVersion = firmwareVersion;
			_driverName = NormalizeDriverName(driverName);
			_driverDetails = CloneDetails(driverDetails);
			if (parameters != null && parameters.Count > 0)
			{
				_snapshotParameters = new List<Obnenex.Variable>(parameters);
			}
			_creationDetails = string.Format("with stored details{0}{1}", GetConfigurationDetails(forcedOffline),
				_snapshotParameters != null ? string.Format(", {0} parameters", _snapshotParameters.Count) : "");

			Initialize(!forcedOffline);
		}

		/// <summary>
		/// Port used when none is known: the devices are reached over HTTP.
		/// </summary>
		private const int Driver_DefaultHttpPort = 80;

		private static IPAccess NewAccess(string ipAddress, int port, string username, string password)
		{
			return new IPAccess(ipAddress != null ? ipAddress.Trim() : "", port, username, password);
		}

		private static string NormalizeDriverName(string driverName)
		{
			return string.IsNullOrEmpty(driverName) ? null : driverName;
		}

		private static string NormalizeMacAddress(string macAddress)
		{
			return string.IsNullOrEmpty(macAddress) ? macAddress : NetUtils.MacAddress.Format(macAddress, ":");
		}

		private static Driver.Details CloneDetails(Driver.Details details)
		{
			return details != null ? details.Clone() as Driver.Details : null;
		}

		private string GetConfigurationDetails(bool forcedOffline)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(_driverName != null ? string.Format(", driver {0}", _driverName) : ", driver auto detected");
			if (forcedOffline)
			{
				sb.Append(", forced offline");
			}
			return sb.ToString();
		}

		private void Initialize(bool start)
		{
			_testConnectionTask = new TestConnectionTask(this);
			_getInfoTask = new GetInfoTask(this);
			if (_firmwareModel == null)
			{
				_firmwareModel = new GARTETRO.FirmwareModel(_modelName).ToString();
			}
			if (start)
			{
				Start();
			}
		}

		#endregion

		#region Dispose

		private bool _disposed = false;

		/// <summary>
		/// Disposes the device: it is stopped (which disposes its driver) and its tours and tasks
		/// are disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				// The base stops the device (Stop is virtual) and takes it out of the manager.
				base.Dispose(disposing);
				if (disposing)
				{
					try { _serverSideTours.Dispose(); }
					catch (Exception) { }
					try { _testConnectionTask.Dispose(); }
					catch (Exception) { }
					try { _getInfoTask.Dispose(); }
					catch (Exception) { }
				}
				_disposed = true;
			}
		}

		#endregion

		#region Identity and configuration

		private IPAccess Access
		{
			get { return GetAccess() as IPAccess; }
		}

		/// <summary>
		/// Device name as shown in the list. A name the device reports is taken only while this one
		/// is empty, so a name the user gave is kept.
		/// </summary>
		public string Name
		{
			get { return _name ?? ""; }
			set { SetField(ref _name, value); }
		}

		/// <summary>
		/// The address the device is reached at (0.0.0.0 when the hostname is not an address).
		/// </summary>
		public IPAddress IPAddress
		{
			get { return Access.IPAddress; }
			set
			{
				if (value != null && Obnenex.IPUtils.CompareIPAddresses(value, Access.IPAddress) != 0)
				{
					Access.IPAddress = value;
					NotifyUpdated();
				}
			}
		}

		/// <summary>
		/// Host name or address text the drivers connect to.
		/// </summary>
		public string Hostname
		{
			get { return Access.Hostname ?? ""; }
			set
			{
				if (value != Access.Hostname)
				{
					Access.Hostname = value;
					NotifyUpdated();
				}
			}
		}

		/// <summary>
		/// HTTP port of the device.
		/// </summary>
		public int Port
		{
			get { return Access.Port; }
			set
			{
				if (value != Access.Port)
				{
					Access.Port = value;
					NotifyUpdated();
				}
			}
		}

		public string Username
		{
			get { return Access.Username ?? ""; }
			set
			{
				if (value != Access.Username)
				{
					Access.Username = value;
					NotifyUpdated();
				}
			}
		}

		public string Password
		{
			get { return Access.Password ?? ""; }
			set
			{
				if (value != Access.Password)
				{
					Access.Password = value;
					NotifyUpdated();
				}
			}
		}

		public string ModelName
		{
			get { return _modelName ?? ""; }
			set
			{
				if (SetField(ref _modelName, value))
				{
					_firmwareModel = new GARTETRO.FirmwareModel(_modelName).ToString();
				}
			}
		}

		public string ProductType
		{
			get { return _productType ?? ""; }
			set { SetField(ref _productType, value); }
		}

		public string SerialNumber
		{
			get { return _serialNumber ?? ""; }
			set { SetField(ref _serialNumber, value); }
		}

		/// <summary>
		/// MAC address, colon separated (00:25:90:00:9C:BA).
		/// </summary>
		public string MacAddress
		{
			get { return _macAddress ?? ""; }
			set { SetField(ref _macAddress, NormalizeMacAddress(value)); }
		}

		public bool HasMacAddress()
		{
			return !string.IsNullOrEmpty(_macAddress);
		}

		public string FirmwareVersion
		{
			get { return _firmwareVersion ?? ""; }
			set { SetField(ref _firmwareVersion, value); }
		}

		/// <summary>
		/// Firmware family of the device (see GARTETRO.FirmwareModel): devices of one family take
		/// the same firmware. Empty when unknown, i.e. the firmware cannot be upgraded.
		/// </summary>
		public string FirmwareModel
		{
			get { return _firmwareModel ?? ""; }
			set { SetField(ref _firmwareModel, value); }
		}

		/// <summary>
		/// Subnet mask of the device, 0.0.0.0 when unknown.
		/// </summary>
		public IPAddress SubnetMask
		{
			get { return _subnetMask ?? new IPAddress(0); }
			set { SetAddress(ref _subnetMask, value); }
		}

		/// <summary>
		/// Default gateway of the device, 0.0.0.0 when unknown.
		/// </summary>
		public IPAddress DefaultGateway
		{
			get { return _defaultGateway ?? new IPAddress(0); }
			set { SetAddress(ref _defaultGateway, value); }
		}

		/// <summary>
		/// A forced offline device is not started: it is listed but never contacted. Setting it
		/// stops the device, clearing it starts the device, which then connects with its current
		/// settings.
		/// </summary>
		public bool ForcedOffline
		{
			get { return !IsStarted(); }
			set
			{
				if (value && IsStarted())
				{
					Stop();
				}
				else if (!value && !IsStarted())
				{
					Start();
				}
			}
		}

		/// <summary>
		/// Name of the driver the device is configured with; empty for auto detection. It is used
		/// when the device next starts.
		/// </summary>
		public string DriverName
		{
			get { return _driverName ?? ""; }
			set { SetField(ref _driverName, NormalizeDriverName(value)); }
		}

		/// <summary>
		/// Name of the driver the device is connected with; empty without a driver.
		/// </summary>
		public string CurrentDriverName
		{
			get
			{
				lock (_lock)
				{
					return _currentDriverName ?? "";
				}
			}
		}

		/// <summary>
		/// Details given to the configured driver (a copy is kept and returned).
		/// </summary>
		public Driver.Details DriverDetails
		{
			get
			{
				lock (_lock)
				{
					return CloneDetails(_driverDetails);
				}
			}
			set
			{
				lock (_lock)
				{
					_driverDetails = CloneDetails(value);
				}
				NotifyUpdated();
			}
		}

		/// <summary>
		/// What the auto detection found about the device, if it was detected (a copy).
		/// </summary>
		public DeviceDetector.DetectedDevice DetectedDevice
		{
			get
			{
				lock (_lock)
				{
					return _detectedDevice != null ? _detectedDevice.Clone() as DeviceDetector.DetectedDevice : null;
				}
			}
		}

		public bool HasDetectedDevice()
		{
			lock (_lock)
			{
				return _detectedDevice != null;
			}
		}

		private bool SetField(ref string field, string value)
		{
			bool changed = false;
			lock (_lock)
			{
				if (field != value)
				{
					field = value;
					changed = true;
				}
			}
			if (changed)
			{
				NotifyUpdated();
			}
			return changed;
		}

		private void SetAddress(ref IPAddress field, IPAddress value)
		{
			bool changed = false;
			lock (_lock)
			{
				if (Obnenex.IPUtils.CompareIPAddresses(field, value) != 0)
				{
					field = Obnenex.IPUtils.CloneIPAddress(value);
					changed = true;
				}
			}
			if (changed)
			{
				NotifyUpdated();
			}
		}

		/// <summary>
		/// Adds what a new detection of the device found. The identity the device reports (model,
		/// serial number, MAC and firmware, network settings) is taken over; the name, port and
		/// credentials only when overwrite is set, or the name when none is set yet. With reconnect
		/// the device reconnects at once; otherwise a disconnected device tries to connect on its
		/// next idle call, since it was just seen on the network.
		/// </summary>
		public void AddDetectedDeviceInfo(DeviceDetector.DetectedDevice detectedDevice, bool overwrite, bool reconnect)
		{
			if (detectedDevice == null)
			{
				return;
			}

			lock (_lock)
			{
				_detectedDevice = detectedDevice.Clone() as DeviceDetector.DetectedDevice;
				if (detectedDevice.HasName() && (overwrite || string.IsNullOrEmpty(_name)))
				{
					_name = detectedDevice.Name;
				}
				if (detectedDevice.HasModelName())
				{
					_modelName = detectedDevice.ModelName;
					_firmwareModel = new GARTETRO.FirmwareModel(_modelName).ToString();
				}
				if (detectedDevice.HasProductType()) _productType = detectedDevice.ProductType;
				if (detectedDevice.HasSerialNumber()) _serialNumber = detectedDevice.SerialNumber;
				if (detectedDevice.HasMacAddress()) _macAddress = NormalizeMacAddress(detectedDevice.MacAddress);
				if (detectedDevice.HasFirmwareVersion()) _firmwareVersion = detectedDevice.FirmwareVersion;
				if (detectedDevice.HasFirmwareModel()) _firmwareModel = detectedDevice.FirmwareModel;
				if (detectedDevice.HasSubnetMask()) _subnetMask = detectedDevice.SubnetMask;
				if (detectedDevice.HasDefaultGateway()) _defaultGateway = detectedDevice.DefaultGateway;
				if (overwrite)
				{
					if (detectedDevice.HasHttpPort()) Access.Port = detectedDevice.HttpPort;
					if (detectedDevice.HasUsername())
					{
						Access.Username = detectedDevice.Username;
						Access.Password = detectedDevice.Password;
					}
				}
				if (!reconnect && State == States.Disconnected && !_taskBusy)
				{
					_nextCheckTime = DateTime.UtcNow;
				}
			}

			if (reconnect)
			{
				Reconnect();
			}
			NotifyUpdated();
		}

		#endregion

		#region Strings

		/// <summary>
		/// "name (address)", or the address alone for a device without a name.
		/// </summary>
		public string GetNameAndIPAddress()
		{
			string name = Name;
			return string.IsNullOrEmpty(name) ? Hostname : string.Format("{0} ({1})", name, Hostname);
		}

		public override string ToString()
		{
			return GetNameAndIPAddress();
		}

		/// <summary>
		/// How the device came into the list, for the log.
		/// </summary>
		public string GetCreationDetails()
		{
			return _creationDetails ?? "";
		}

		/// <summary>
		/// How the device was auto detected, e.g. "UPnP on eth0 (10.77.0.0 / 255.255.255.0)"; empty
		/// for a device that was not detected.
		/// </summary>
		public string GetAutoDetectionString()
		{
			DeviceDetector.DetectedDevice detectedDevice = DetectedDevice;
			if (detectedDevice == null)
			{
				return "";
			}
			if (detectedDevice.HasNetwork())
			{
				return string.Format("{0} on {1}", detectedDevice.DetectionType, detectedDevice.Network);
			}
			return detectedDevice.DetectionType ?? "";
		}

		/// <summary>
		/// The local network the device is on, or a note that no local network holds its address.
		/// </summary>
		public string GetNetworkString()
		{
			NetUtils.Network network = FindNetwork();
			if (network != null)
			{
				return string.Format("Network {0}", network);
			}
			return string.Format("No local network holds {0}", Hostname);
		}

		/// <summary>
		/// A file or folder name for the device: its address, followed by its MAC address when
		/// known, e.g. "10.77.0.2_00259000_9CBA" becomes "10.77.0.2_002590009CBA".
		/// </summary>
		public string GetFilename()
		{
			string filename = Hostname;
			if (HasMacAddress())
			{
				filename += "_" + MacAddress.Replace(":", "");
			}
			foreach (char c in System.IO.Path.GetInvalidFileNameChars())
			{
				filename = filename.Replace(c, '_');
			}
			return filename;
		}

		/// <summary>
		/// State as shown in the list: Offline (forced offline), Disconnected, Unreachable,
		/// Connecting, Connected, or Snapshot for a device shown from a snapshot.
		/// </summary>
		public string StateString
		{
			get
			{
				string text;
				bool checking;
				string driverName;
				lock (_lock)
				{
					checking = _checkingConnection && _taskBusy;
					driverName = _currentDriverName;
				}
				switch (State)
				{
					case States.Offline:
						text = "Offline";
						break;
					case States.Disconnected:
						text = IsUnreachable() ? "Unreachable" : "Disconnected";
						break;
					case States.Connecting:
						text = "Connecting";
						break;
					case States.Connected:
						text = (Program.Mode == Program.Modes.Offline) ? "Snapshot" : "Connected";
						if (ShowCheckConnectionStatus && checking)
						{
							text += " (checking)";
						}
						break;
					default:
						text = State.ToString();
						break;
				}
				if (ShowDriverNameInStatus && !string.IsNullOrEmpty(driverName))
				{
					text += string.Format(" [{0}]", driverName);
				}
				return text;
			}
		}

		#endregion

		#region State

		public bool IsConnected()
		{
			return State == States.Connected;
		}

		/// <summary>
		/// True when the device is forced offline (not started).
		/// </summary>
		public bool IsOffline()
		{
			return State == States.Offline;
		}

		/// <summary>
		/// True when the last connection attempt failed and no local network holds the device's
		/// address.
		/// </summary>
		public bool IsUnreachable()
		{
			lock (_lock)
			{
				return State == States.Disconnected && _unreachable;
			}
		}

		/// <summary>
		/// The error of the last failed connection attempt, null when none failed.
		/// </summary>
		public Error ConnectionError
		{
			get
			{
				lock (_lock)
				{
					return _connectionError;
				}
			}
		}

		/// <summary>
		/// Starts the device: it connects on its next idle call.
		/// </summary>
		public override bool Start()
		{
			if (IsStarted())
			{
				return true;
			}
			lock (_lock)
			{
				_generation++;
				_taskBusy = false;
				_checkingConnection = false;
				_connectionError = null;
				_unreachable = false;
				_nextCheckTime = DateTime.UtcNow;
			}
			bool result = base.Start();
			SetSubState(SubStates.WaitingToConnect);
			if (DebugState)
			{
				SystemLog.Debug(string.Format("Device( {0} ).Start: state {1}", this, State), false);
			}
			NotifyUpdated();
			return result;
		}

		/// <summary>
		/// Stops the device: it leaves the network alone (Offline), its driver is disposed and its
		/// server side tours are stopped. A connection test that is running ends without effect.
		/// </summary>
		public override void Stop()
		{
			Driver driver;
			lock (_lock)
			{
				_generation++;
				driver = _driver;
				_driver = null;
				_currentDriverName = null;
				_driverAccessStamp = null;
				_taskBusy = false;
				_checkingConnection = false;
				_videoInputCount = -1;
			}

			try { PtzStopServerSideTours(); }
			catch (Exception) { }

			if (Obnenex.Device.Manager.IsStarted())
			{
				try { Obnenex.Device.Manager.CancelRunRequest(_testConnectionTask); }
				catch (Exception) { }
				try { Obnenex.Device.Manager.CancelRunRequest(_getInfoTask); }
				catch (Exception) { }
			}

			bool wasStarted = IsStarted();
			base.Stop();

			if (driver != null)
			{
				try { driver.Dispose(); }
				catch (Exception) { }
			}

			if (wasStarted)
			{
				SetSubState(SubStates.None);
				if (DebugState)
				{
					SystemLog.Debug(string.Format("Device( {0} ).Stop: state {1}", this, State), false);
				}
				NotifyUpdated();
			}
		}

		/// <summary>
		/// Reconnects the device: it is stopped and started again, with a new driver.
		/// </summary>
		public bool Reconnect()
		{
			return Reconnect(true, 0, false, 0);
		}

		/// <summary>
		/// Reconnects the device.
		/// </summary>
		/// <param name="restartDevice">Stop and start the device, which disposes the driver. A
		/// driver that reconnects its own device (e.g. while it upgrades the firmware) passes false,
		/// so that it stays in use.</param>
		/// <param name="timeout">With forceDisconnect, milliseconds the device is left alone
		/// before it is tested again (e.g. DisconnectedTimeout while it reboots).</param>
		/// <param name="forceDisconnect">Take the device to Disconnected now, so it must prove its
		/// connection again.</param>
		/// <param name="reconnectTimeout">When above 0, wait at most this many milliseconds for the
		/// device to be connected again.</param>
		/// <returns>Without reconnectTimeout, whether the device is started; with it, whether the
		/// device is connected again within that time.</returns>
		public bool Reconnect(bool restartDevice, int timeout, bool forceDisconnect, int reconnectTimeout)
		{
			if (!IsStarted())
			{
				return false;
			}

			if (restartDevice)
			{
				Stop();
				Start();
			}
			else if (forceDisconnect)
			{
				lock (_lock)
				{
					if (State == States.Connected || State == States.Connecting)
					{
						// A test or info task that is running ends without effect.
						_generation++;
						_taskBusy = false;
						_checkingConnection = false;
						State = States.Disconnected;
					}
					_nextCheckTime = DateTime.UtcNow.AddMilliseconds(Math.Max(0, timeout));
				}
				SetSubState(SubStates.WaitingToConnect);
				NotifyUpdated();
			}
			else
			{
				lock (_lock)
				{
					if (!_taskBusy)
					{
						_nextCheckTime = DateTime.UtcNow;
					}
				}
			}

			if (reconnectTimeout <= 0)
			{
				return IsStarted();
			}

			DateTime end = DateTime.UtcNow.AddMilliseconds(reconnectTimeout);
			while (IsStarted() && !IsConnected() && DateTime.UtcNow < end)
			{
				System.Threading.Thread.Sleep(Obnenex.Device.Manager.IdleInterval);
			}
			return IsConnected();
		}

		private void SetState(States state)
		{
			bool changed = false;
			lock (_lock)
			{
				if (IsStarted() && State != state)
				{
					State = state;
					changed = true;
				}
			}
			if (changed)
			{
				if (DebugState)
				{
					SystemLog.Debug(string.Format("Device( {0} ): state {1}", this, state), false);
				}
				NotifyUpdated();
			}
		}

		private void SetSubState(SubStates subState)
		{
			bool changed = false;
			lock (_lock)
			{
				if (_subState != subState)
				{
					_subState = subState;
					changed = true;
				}
			}
			if (changed && DebugSubState)
			{
				SystemLog.Debug(string.Format("Device( {0} ): sub state {1}", this, subState), false);
			}
		}

		private void NotifyUpdated()
		{
			if (Obnenex.Device.Manager.IsStarted())
			{
				Obnenex.Device.Manager.DeviceUpdated(this);
			}
		}

		/// <summary>
		/// A successful command shows the connection works, so the next check moves away; a
		/// command without answer has the connection checked on the next idle call.
		/// </summary>
		private void NoteCommandResult(Response response)
		{
			lock (_lock)
			{
				if (State != States.Connected || _taskBusy)
				{
					return;
				}
				if (response != null && response.IsOK())
				{
					DateTime next = DateTime.UtcNow.AddMilliseconds(ConnectedIdleTimeout);
					if (next > _nextCheckTime)
					{
						_nextCheckTime = next;
					}
				}
				else if (response == null || IsConnectionError((Error.Codes)response.ErrorCode))
				{
					_nextCheckTime = DateTime.UtcNow;
				}
			}
		}

		/// <summary>
		/// Delays the next connection check of a connected device, e.g. after a reboot command,
		/// so the device is not found connected before it went down.
		/// </summary>
		private void DelayConnectionCheck(int milliseconds)
		{
			lock (_lock)
			{
				if (State == States.Connected && !_taskBusy)
				{
					_nextCheckTime = DateTime.UtcNow.AddMilliseconds(milliseconds);
				}
			}
		}

		private static bool IsConnectionError(Error.Codes code)
		{
			switch (code)
			{
				case Error.Codes.ConnectError:
				case Error.Codes.ConnectTimeout:
				case Error.Codes.Timeout:
				case Error.Codes.NoResponse:
				case Error.Codes.DeviceNotFound:
				case Error.Codes.PingTimeout:
				case Error.Codes.ServerUnavailable:
					return true;
				default:
					return false;
			}
		}

		#endregion

		#region Idle: the connection logic

		/// <summary>
		/// Called about every 100 ms while the device is started: starts a connection test when one
		/// is due and runs the background processes of a connected device.
		/// </summary>
		public override void Idle()
		{
			if (!IsStarted())
			{
				return;
			}

			Task task = null;
			bool checking = false;
			DateTime now = DateTime.UtcNow;
			lock (_lock)
			{
				if (!_taskBusy && now >= _nextCheckTime)
				{
					if (State == States.Disconnected)
					{
						State = States.Connecting;
						_checkingConnection = false;
						_taskBusy = true;
						task = _testConnectionTask;
					}
					else if (State == States.Connected && Program.Mode != Program.Modes.Offline)
					{
						_checkingConnection = true;
						checking = true;
						_taskBusy = true;
						task = _testConnectionTask;
					}
				}
			}

			if (task != null)
			{
				SetSubState(checking ? SubStates.CheckingConnection : SubStates.TestingConnection);
				if (!Obnenex.Device.Manager.RunRequest(task))
				{
					// Refused, e.g. the task of a previous start is still running: try again soon.
					lock (_lock)
					{
						_taskBusy = false;
						_checkingConnection = false;
						if (State == States.Connecting)
						{
							State = States.Disconnected;
						}
						_nextCheckTime = now.AddMilliseconds(MinimumTimeout);
					}
				}
				NotifyUpdated();
			}

			if (IsConnected())
			{
				RunBackgroundProcesses();
			}
		}

		/// <summary>
		/// The local network that holds the device's address, the detection's network first.
		/// </summary>
		private NetUtils.Network FindNetwork()
		{
			NetUtils.Network network = null;
			try
			{
				DeviceDetector.DetectedDevice detectedDevice = DetectedDevice;
				NetUtils.Network detectedNetwork = (detectedDevice != null && detectedDevice.HasNetwork()) ? detectedDevice.Network : null;
				network = NetUtils.Network.Adapters.FindNetworkByHostAddress(IPAddress, null);
				if (network == null && detectedNetwork != null && detectedNetwork.HasHostAddress(IPAddress))
				{
					network = detectedNetwork;
				}
			}
			catch (Exception)
			{
			}
			return network;
		}

		/// <summary>
		/// Identifies what the drivers were started with, so a changed address, port or password
		/// has the driver restarted before it is used again.
		/// </summary>
		private string GetAccessStamp()
		{
			return string.Format("{0}\n{1}\n{2}\n{3}", Hostname, Port, Username, Password);
		}

		/// <summary>
		/// Run by the TestConnectionTask: tests the connection (connecting a driver when the device
		/// has none) and moves the device to Connecting (then GetInfoTask) or Disconnected.
		/// </summary>
		private void RunTestConnection()
		{
			int generation;
			bool checking;
			lock (_lock)
			{
				generation = _generation;
				checking = _checkingConnection;
			}

			Error error = null;
			bool connected = false;
			try
			{
				connected = Connect(generation, checking, out error);
			}
			catch (Exception x)
			{
				error = new Error(Error.Codes.Exception, x.Message, x);
			}

			bool getInfo = false;
			lock (_lock)
			{
				if (generation != _generation || !IsStarted())
				{
					// Stopped, restarted or reconnected meanwhile: the result is of no use.
					return;
				}
				_checkingConnection = false;
				if (connected)
				{
					_connectionError = null;
					if (checking)
					{
						_taskBusy = false;
						_nextCheckTime = DateTime.UtcNow.AddMilliseconds(ConnectedIdleTimeout);
					}
					else
					{
						// The task stays busy until the info is read.
						getInfo = true;
					}
				}
				else
				{
					_taskBusy = false;
					_connectionError = error;
					_videoInputCount = -1;
					State = States.Disconnected;
					_nextCheckTime = DateTime.UtcNow.AddMilliseconds(DisconnectedTimeout);
				}
			}

			if (Debug || TestConnectionTask.Debug)
			{
				SystemLog.Debug(string.Format("Device( {0} ).TestConnection{1}: {2}", this, checking ? " (check)" : "",
					connected ? "connected with driver " + CurrentDriverName : "failed: " + (error != null ? error.GetMessageEx() : "")), false);
			}

			if (getInfo)
			{
				SetSubState(SubStates.GettingInfo);
				if (!Obnenex.Device.Manager.RunRequest(_getInfoTask))
				{
					RunGetInfo();
				}
			}
			else
			{
				SetSubState(connected ? SubStates.Idle : SubStates.WaitingToConnect);
			}
			NotifyUpdated();
		}

		/// <summary>
		/// Tests the connection with the current driver, or finds a driver that connects.
		/// </summary>
		private bool Connect(int generation, bool checking, out Error error)
		{
			error = null;

			if (Program.Mode == Program.Modes.Offline)
			{
				return ConnectOffline(generation, out error);
			}

			NetUtils.Network network = FindNetwork();
			lock (_lock)
			{
				_network = network;
				_unreachable = (network == null);
			}

			MyXmlNode detectedDeviceNode = null;
			DeviceDetector.DetectedDevice detectedDevice = DetectedDevice;
			if (detectedDevice != null)
			{
				detectedDeviceNode = detectedDevice.Encode();
			}

			Driver driver;
			lock (_lock)
			{
				driver = _driver;
			}

			if (driver != null)
			{
				// The device keeps the driver it connected with; it is restarted when the address
				// or credentials changed since it started.
				string stamp = GetAccessStamp();
				if (!driver.IsStarted() || stamp != _driverAccessStamp)
				{
					if (driver.IsStarted())
					{
						driver.Stop();
					}
					if (!driver.Start(network))
					{
						error = new Error(Error.Codes.DriverError, string.Format("driver {0} did not start", CurrentDriverName));
						return false;
					}
					lock (_lock)
					{
						_driverAccessStamp = stamp;
					}
					LoadSnapshotParameters(driver);
				}
				error = TestDriver(driver, detectedDeviceNode);
				if (Error.IsOK(error))
				{
					RememberCredentials();
				}
				return Error.IsOK(error);
			}

			List<string> driverNames = GetDriverCandidates();
			if (driverNames.Count == 0)
			{
				error = new Error(Error.Codes.DriverError, !string.IsNullOrEmpty(DriverName) ?
					string.Format("driver {0} is not available", DriverName) : "no driver is available for auto detection");
				return false;
			}

			foreach (string driverName in driverNames)
			{
				if (generation != _generation)
				{
					return false;
				}

				Driver.Details details = (driverName == DriverName) ? DriverDetails : null;
				Driver newDriver = Driver.Manager.NewDriver(driverName, this, details);
				if (newDriver == null)
				{
					error = new Error(Error.Codes.DriverError, string.Format("driver {0} could not be created", driverName));
					continue;
				}

				Error driverError = null;
				bool started = false;
				try
				{
					started = newDriver.Start(network);
					if (started)
					{
						driverError = TestDriverWithCredentials(newDriver, detectedDeviceNode);
					}
					else
					{
						driverError = new Error(Error.Codes.DriverError, string.Format("driver {0} did not start", driverName));
					}
				}
				catch (Exception x)
				{
					driverError = new Error(Error.Codes.Exception, x.Message, x);
				}

				if (Error.IsOK(driverError))
				{
					bool adopted = false;
					lock (_lock)
					{
						if (generation == _generation && IsStarted())
						{
							_driver = newDriver;
							_currentDriverName = driverName;
							_driverAccessStamp = GetAccessStamp();
							adopted = true;
						}
					}
					if (!adopted)
					{
						try { newDriver.Dispose(); }
						catch (Exception) { }
						return false;
					}
					LoadSnapshotParameters(newDriver);
					RememberCredentials();
					return true;
				}

				if (Debug || TestConnectionTask.Debug)
				{
					SystemLog.Debug(string.Format("Device( {0} ): driver {1}: {2}", this, driverName, driverError.GetMessageEx()), false);
				}
				error = driverError;
				try { newDriver.Dispose(); }
				catch (Exception) { }
			}

			return false;
		}

		/// <summary>
		/// In the program's offline mode (a snapshot is shown) the device is never contacted: its
		/// configured driver is started and given the snapshot's parameters.
		/// </summary>
		private bool ConnectOffline(int generation, out Error error)
		{
			error = null;

			lock (_lock)
			{
				if (_driver != null)
				{
					return true;
				}
			}

			string driverName = DriverName;
			if (string.IsNullOrEmpty(driverName) || !Driver.Manager.HasDriver(driverName))
			{
				error = new Error(Error.Codes.NotSupported, "offline mode: the device has no driver to show its snapshot");
				return false;
			}

			Driver driver = Driver.Manager.NewDriver(driverName, this, DriverDetails);
			if (driver == null || !driver.Start(FindNetwork()))
			{
				if (driver != null)
				{
					driver.Dispose();
				}
				error = new Error(Error.Codes.DriverError, string.Format("driver {0} did not start", driverName));
				return false;
			}

			lock (_lock)
			{
				if (generation != _generation || !IsStarted())
				{
					driver.Dispose();
					return false;
				}
				_driver = driver;
				_currentDriverName = driverName;
				_driverAccessStamp = GetAccessStamp();
			}
			LoadSnapshotParameters(driver);
			return true;
		}

		/// <summary>
		/// The drivers to try: the configured one, else the enabled drivers in the auto-detect
		/// order, the one named like the detection type first.
		/// </summary>
		private List<string> GetDriverCandidates()
		{
			List<string> names = new List<string>();

			string driverName = DriverName;
			if (!string.IsNullOrEmpty(driverName))
			{
				if (Driver.Manager.HasDriver(driverName))
				{
					names.Add(driverName);
				}
				return names;
			}

			List<string> order = (Program.Options != null) ? Program.Options.AutoDetectDriversOrder : null;
			if (order == null)
			{
				order = new List<string>(Options.Default_AutoDetectDriversOrder);
				foreach (string name in Driver.Manager.DriverNames)
				{
					if (!order.Contains(name) && !Options.Default_AutoDetectDriversExcludeList.Contains(name))
					{
						order.Add(name);
					}
				}
			}

			DeviceDetector.DetectedDevice detectedDevice = DetectedDevice;
			if (detectedDevice != null && !string.IsNullOrEmpty(detectedDevice.DetectionType) && order.Contains(detectedDevice.DetectionType))
			{
				names.Add(detectedDevice.DetectionType);
			}
			foreach (string name in order)
			{
				if (!names.Contains(name))
				{
					names.Add(name);
				}
			}

			names.RemoveAll(name => !Driver.Manager.HasDriver(name) || !Driver.Manager.IsDriverEnabled(name));
			return names;
		}

		/// <summary>
		/// Sends the TestConnection command; null when the device answers.
		/// </summary>
		private Error TestDriver(Driver driver, MyXmlNode detectedDeviceNode)
		{
			Response response = null;
			try
			{
				response = driver.ExecuteCommand(new SystemTestConnectionCommand(detectedDeviceNode));
			}
			catch (Exception x)
			{
				return new Error(Error.Codes.Exception, x.Message, x);
			}
			if (response == null)
			{
				return new Error(Error.Codes.NotSupported, string.Format("{0} cannot test a connection", driver.Name));
			}
			if (response.IsOK())
			{
				return null;
			}
			return new Error((Error.Codes)response.ErrorCode, response.ErrorMessage);
		}

		/// <summary>
		/// Tests a new driver. A device without credentials tries the credentials cached for it and
		/// then the configured ones (Options.CredentialsList), and keeps the first that connects.
		/// Once the device does not answer at all, no more credentials are tried.
		/// </summary>
		private Error TestDriverWithCredentials(Driver driver, MyXmlNode detectedDeviceNode)
		{
			if (!string.IsNullOrEmpty(Username))
			{
				return TestDriver(driver, detectedDeviceNode);
			}

			List<Credentials> candidates = new List<Credentials>();
			Credentials cached = CredentialsManager.GetCredentials(GetCredentialsKey());
			if (cached != null)
			{
				candidates.Add(cached);
			}
			if (Program.Options != null)
			{
				foreach (Credentials credentials in Program.Options.CredentialsList)
				{
					candidates.Add(credentials);
				}
			}
			else
			{
				candidates.Add(new Credentials(Options.DefaultUsername, Options.DefaultPassword));
			}

			Error error = null;
			foreach (Credentials credentials in candidates)
			{
				Access.Username = credentials.Username;
				Access.Password = credentials.Password;
				driver.Reset();
				error = TestDriver(driver, detectedDeviceNode);
				if (Error.IsOK(error))
				{
					NotifyUpdated();
					return null;
				}
				if (IsConnectionError(Error.GetCode(error)))
				{
					break;
				}
			}

			Access.Username = null;
			Access.Password = null;
			driver.Reset();
			return error != null ? error : TestDriver(driver, detectedDeviceNode);
		}

		/// <summary>
		/// Key of the device in the credentials cache: its MAC address when known, else its
		/// address (credentials are remembered under both).
		/// </summary>
		private string GetCredentialsKey()
		{
			return HasMacAddress() ? MacAddress : Hostname;
		}

		private void RememberCredentials()
		{
			if (!string.IsNullOrEmpty(Username))
			{
				CredentialsManager.SetCredentials(GetCredentialsKey(), new Credentials(Username, Password));
				CredentialsManager.SetCredentials(Hostname, new Credentials(Username, Password));
			}
		}

		/// <summary>
		/// Gives the snapshot's parameter values to the driver (stored, not written to the device).
		/// </summary>
		private void LoadSnapshotParameters(Driver driver)
		{
			List<Obnenex.Variable> parameters;
			lock (_lock)
			{
				parameters = _snapshotParameters;
			}
			if (parameters != null && parameters.Count > 0)
			{
				try
				{
					Response response = driver.ExecuteCommand(new SystemSetParametersCommand(parameters, false));
					if (response == null || !response.IsOK())
					{
						SystemLog.Warning(string.Format("Device( {0} ): snapshot parameters not loaded: {1}", this,
							response != null ? response.StatusString : "driver has no parameters"), false);
					}
				}
				catch (Exception x)
				{
					SystemLog.Warning(string.Format("Device( {0} ): snapshot parameters not loaded: {1}", this, x.Message), false);
				}
			}
		}

		/// <summary>
		/// Run by the GetInfoTask after a connection: the identity the driver reads from the device
		/// is taken over, and the device becomes Connected.
		/// </summary>
		private void RunGetInfo()
		{
			int generation;
			Driver driver;
			lock (_lock)
			{
				generation = _generation;
				driver = _driver;
			}

			int videoInputCount = -1;
			if (driver != null && Program.Mode != Program.Modes.Offline)
			{
				try
				{
					Driver.DeviceInfo info = driver.GetDeviceInfo(false);
					if (info != null)
					{
						TakeDeviceInfo(info);
					}
					else if (Debug || GetInfoTask.Debug)
					{
						SystemLog.Debug(string.Format("Device( {0} ).GetInfo: no info", this), false);
					}
				}
				catch (Exception x)
				{
					SystemLog.Warning(string.Format("Device( {0} ).GetInfo: Exception: {1}", this, x.Message), false);
				}

				if (driver.HasService(ImagingMessage.Service, ImagingGetVideoInputsCommand.Function))
				{
					try
					{
						ImagingGetVideoInputsResponse response = driver.ExecuteCommand(new ImagingGetVideoInputsCommand()) as ImagingGetVideoInputsResponse;
						if (response != null && response.IsOK() && response.VideoInputs != null)
						{
							videoInputCount = response.VideoInputs.Count;
						}
					}
					catch (Exception)
					{
					}
				}
			}

			lock (_lock)
			{
				if (generation != _generation || !IsStarted())
				{
					return;
				}
				_videoInputCount = videoInputCount;
				_taskBusy = false;
				State = States.Connected;
				_nextCheckTime = DateTime.UtcNow.AddMilliseconds(ConnectedIdleTimeout);
			}

			if (Debug || GetInfoTask.Debug)
			{
				SystemLog.Debug(string.Format("Device( {0} ).GetInfo: model {1}, serial number {2}, MAC {3}, firmware {4}", this,
					ModelName, SerialNumber, MacAddress, FirmwareVersion), false);
			}
			if (DebugState)
			{
				SystemLog.Debug(string.Format("Device( {0} ): state {1}", this, State), false);
			}
			SetSubState(SubStates.Idle);
			NotifyUpdated();
		}

		/// <summary>
		/// Takes over what the driver read: the device's name only while none is set, the identity
		/// and the actual network settings whenever the device reports them.
		/// </summary>
		private void TakeDeviceInfo(Driver.DeviceInfo info)
		{
			lock (_lock)
			{
				if (info.HasFriendlyName() && string.IsNullOrEmpty(_name))
				{
					_name = info.FriendlyName;
				}
				if (info.HasModelName())
				{
					_modelName = info.ModelName;
				}
				if (info.HasDescription())
				{
					_productType = info.Description;
				}
				if (info.HasSerialNumber())
				{
					_serialNumber = info.SerialNumber;
				}
				if (info.HasMacAddress())
				{
					_macAddress = NormalizeMacAddress(info.MacAddress);
				}
				if (info.HasFirmwareVersion())
				{
					_firmwareVersion = info.FirmwareVersion;
				}
				_firmwareModel = info.HasFirmwareModel() ? info.FirmwareModel : new GARTETRO.FirmwareModel(_modelName).ToString();
				if (info.HasSubnetMask())
				{
					_subnetMask = info.SubnetMask;
				}
				if (info.HasDefaultGateway())
				{
					_defaultGateway = info.DefaultGateway;
				}
			}
		}

		#endregion

		#region Device info

		/// <summary>
		/// A copy of what is known about the device.
		/// </summary>
		public Info GetInfo()
		{
			return new Info(this);
		}

		#endregion

		#region Configuration XML

		/// <summary>
		/// Writes the device's own settings into its document node: its detection and its server
		/// side tours.
		/// </summary>
		public void SaveConfigToXml(MyXmlNode deviceNode)
		{
			if (deviceNode == null)
			{
				return;
			}
			DeviceDetector.DetectedDevice detectedDevice = DetectedDevice;
			if (detectedDevice != null)
			{
				deviceNode.AddChild(detectedDevice.Encode());
			}
			lock (_lock)
			{
				if (_serverSideTours != null && _serverSideTours.GetEnumerator().MoveNext())
				{
					_serverSideTours.Encode(deviceNode);
				}
			}
		}

		/// <summary>
		/// Reads what SaveConfigToXml wrote. Missing parts leave the device as it is.
		/// </summary>
		public void LoadConfigFromXml(MyXmlNode deviceNode)
		{
			if (deviceNode == null)
			{
				return;
			}

			DeviceDetector.DetectedDevice detectedDevice = null;
			try
			{
				detectedDevice = DeviceDetector.DetectedDevice.Decode(deviceNode.GetChild(DeviceDetector.DetectedDevice.Tag));
			}
			catch (Exception x)
			{
				SystemLog.Warning(string.Format("Device( {0} ).LoadConfigFromXml: detected device: {1}", this, x.Message), false);
			}

			ServerSideTours serverSideTours = null;
			try
			{
				serverSideTours = ServerSideTours.Decode(deviceNode.GetChild(ServerSideTours.Tag));
			}
			catch (Exception x)
			{
				SystemLog.Warning(string.Format("Device( {0} ).LoadConfigFromXml: server side tours: {1}", this, x.Message), false);
			}

			lock (_lock)
			{
				if (detectedDevice != null)
				{
					_detectedDevice = detectedDevice;
				}
			}
			if (serverSideTours != null)
			{
				ServerSideTours = serverSideTours;
				serverSideTours.Dispose();
			}
			NotifyUpdated();
		}

		#endregion

		#region Tasks

		/// <summary>
		/// Tests the connection of the device (and connects a driver when it has none). The device
		/// runs it from its idle call.
		/// </summary>
		public class TestConnectionTask : Task
		{
			/// <summary>
			/// Debug: log every connection test.
			/// </summary>
			public static bool Debug = false;

			private Device _device;

			public TestConnectionTask(Device device)
			{
				_device = device;
			}

			public Device Device
			{
				get { return _device; }
			}

			public override void Run()
			{
				try
				{
					_device.RunTestConnection();
				}
				catch (Exception x)
				{
					SystemLog.Error(string.Format("{0}.Run: Exception: {1}", this, x.Message), false);
				}
				base.Run();
			}

			public override string ToString()
			{
				return string.Format("Device.TestConnectionTask( {0} )", _device);
			}
		}

		/// <summary>
		/// Reads the identity of a device that just connected; the device is Connected afterwards.
		/// </summary>
		public class GetInfoTask : Task
		{
			/// <summary>
			/// Debug: log what is read.
			/// </summary>
			public static bool Debug = false;

			private Device _device;

			public GetInfoTask(Device device)
			{
				_device = device;
			}

			public Device Device
			{
				get { return _device; }
			}

			public override void Run()
			{
				try
				{
					_device.RunGetInfo();
				}
				catch (Exception x)
				{
					SystemLog.Error(string.Format("{0}.Run: Exception: {1}", this, x.Message), false);
				}
				base.Run();
			}

			public override string ToString()
			{
				return string.Format("Device.GetInfoTask( {0} )", _device);
			}
		}

		#endregion
	}
}
