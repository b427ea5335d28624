/*
 * Collects devices reported by several detection back ends into one queue and hands them out in
 * batches, while tracking whether detection has gone quiet for too long. The outer singleton is
 * driven through static wrappers. Start creates the queue and starts each back end that the nested
 * Manager reports as enabled; back ends push results through DeviceDetected, and callers drain
 * them with GetDetectedDevices, which checks the timeout whenever a drain comes back empty. Stop
 * stops the back ends and disposes the queue. DetectedDevice holds one device's network and
 * identity data and converts to and from an XML node. Manager keeps a named enable flag per
 * detector that can be saved to and restored from persistent settings, and Start reads those
 * flags, so a flag changed later takes effect only at the next Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace GARTETRO {
  public class DeviceDetector {
    #region public static settings and defaults
    /// <summary>
    /// Passed as the minimum-elapsed argument when _StopDetectionTypes starts its profiler timer.
    /// </summary>
    public static int Profiler_MinElapsedTimeMilliseconds = 100;
    public const string ProfilerName_Stop = "DeviceDetector.Stop";
    public const int DefaultDetectionTimeoutMilliseconds = 30000;
    /// <summary>
    /// Read on every empty drain by HandleDetectionTimeout, so a new value applies from the next
    /// poll; the default of 30000 ms is 30 seconds.
    /// </summary>
    public static int DetectionTimeoutMilliseconds = DefaultDetectionTimeoutMilliseconds;
    #endregion

    #region singleton class
    /// <summary>
    /// Created at type initialization; every public static method forwards to it, and the private
    /// constructor keeps code outside this class from making another.
    /// </summary>
    private static DeviceDetector TheOne = new DeviceDetector();
    private bool _started = false;
    /// <summary>
    /// Created in Start and set to null in Stop; the methods that use it check _started first,
    /// because it is null while stopped.
    /// </summary>
    private Obnenex.ThreadSafeQueue<DetectedDevice> _detectedDevices;

    /// <summary>
    /// Raised by HandleDetectionTimeout once the window passes with no device; only
    /// _ResetDetectionTimeoutError clears it.
    /// </summary>
    private bool _isDetectionTimeoutError;
    /// <summary>
    /// Hides a raised error from IsDetectionTimeoutError without clearing it.
    /// </summary>
    private bool _isDetectionTimeoutErrorAcknowledged;
    /// <summary>
    /// Baseline for the timeout: the time of the last reset or of the last detected device.
    /// </summary>
    private DateTime _lastDetectedTime;
    /// <summary>
    /// Once true, HandleDetectionTimeout never raises the error until the next reset, so the
    /// timeout reports only a run in which nothing at all was detected since the reset.
    /// </summary>
    private bool _isDeviceDetected;

    private DeviceDetector() {
    }
    #endregion

    #region start/stop
    public static bool Start() {
      return TheOne._Start();
    }
    private bool _Start() {
      bool rc = false;
      // A second Start logs an error and leaves the running queue and back ends untouched.
      if (!IsStarted()) {
        Obnenex.SystemLog.Info(string.Format("{0}.Start", this), false);
        // Resets before the back ends start, so the timeout window counts from this start and not
        // from an earlier run.
        _ResetDetectionTimeoutError();
        _detectedDevices = new Obnenex.ThreadSafeQueue<DetectedDevice>();
        _StartDetectionTypes();
        _started = true;
        return rc;
      }
      Obnenex.SystemLog.Error(string.Format("{0}.Start: already started", this), false);
      return rc;
    }
    public static void Stop() {
      TheOne._Stop();
    }
    private void _Stop() {
      if (IsStarted()) {
        Obnenex.SystemLog.Info(string.Format("{0}.Stop", this), false);
        // Back ends are stopped while the queue still exists and _started is still true, so
        // reports that arrive during shutdown still find a live queue.
        _StopDetectionTypes();

        try {
          // Any exception from Dispose is swallowed, so the instance still reaches the stopped
          // state below.
          _detectedDevices.Dispose();
        } catch (Exception) {
        }
        // Clearing both the reference and the flag lets a later Start build a new queue.
        _detectedDevices = null;
        _started = false;
      }
    }
    public static bool IsStarted() {
      return TheOne._IsStarted();
    }
    private bool _IsStarted() {
      return _started;
    }
    /// <summary>
    /// A back end whose name is not registered counts as disabled, because _IsDetectorEnabled
    /// returns false for a missing key.
    /// </summary>
    private void _StartDetectionTypes() {
      if (DeviceDetector.Manager.IsDetectorEnabled("UPnP")) UPnP.Start();
      if (DeviceDetector.Manager.IsDetectorEnabled("MX")) Mx.Manager.Start();
      if (DeviceDetector.Manager.IsDetectorEnabled("ISAPI")) Sadp.Manager.Start();
      if (DeviceDetector.Manager.IsDetectorEnabled("Sunell")) Sunell.Manager.Start();
      if (DeviceDetector.Manager.IsDetectorEnabled("DcLegacy")) DcLegacy.Manager.Start();
    }
    /// <summary>
    /// Stops every back end whether or not its flag is set, in the reverse of the start order.
    /// After each stop the profiler timer is marked with the call that just returned.
    /// </summary>
    private void _StopDetectionTypes() {
      string profilerKey = "StopDetectionTypes";
      Obnenex.Profiler.Manager.StartTimer(ProfilerName_Stop, profilerKey, DeviceDetector.Profiler_MinElapsedTimeMilliseconds, null);
      DcLegacy.Manager.Stop();
      Obnenex.Profiler.Manager.MarkTimer(ProfilerName_Stop, profilerKey, "DcLegacy.Manager.Stop");
      Sunell.Manager.Stop();
      Obnenex.Profiler.Manager.MarkTimer(ProfilerName_Stop, profilerKey, "Sunell.Manager.Stop");
      Sadp.Manager.Stop();
      Obnenex.Profiler.Manager.MarkTimer(ProfilerName_Stop, profilerKey, "Sadp.Manager.Stop");
      Mx.Manager.Stop();
      Obnenex.Profiler.Manager.MarkTimer(ProfilerName_Stop, profilerKey, "Mx.Manager.Stop");
      UPnP.Stop();
      Obnenex.Profiler.Manager.MarkTimer(ProfilerName_Stop, profilerKey, "UPnP.Stop");
      Obnenex.Profiler.Manager.StopTimer(ProfilerName_Stop, profilerKey, null);
    }
    #endregion

    #region detect/return devices
    public static void DeviceDetected(DetectedDevice device) {
      TheOne._DeviceDetected(device);
    }
    /// <summary>
    /// Devices reported while stopped are dropped. Each accepted device marks detection as seen and
    /// restarts the timeout clock.
    /// </summary>
    private void _DeviceDetected(DetectedDevice device) {
      if (_IsStarted()) {
        _detectedDevices.Enqueue(device);
        ResetDetectionTimeout();
      }
    }
    public static List<DetectedDevice> GetDetectedDevices() {
      return TheOne._GetDetectedDevices();
    }
    /// <summary>
    /// Drains the queue until Dequeue returns null, which the loop treats as empty, and returns a
    /// new list each call; the list is empty when stopped.
    /// </summary>
    private List<DetectedDevice> _GetDetectedDevices() {
      List<DetectedDevice> rc = new List<DetectedDevice>();
      if (IsStarted()) {
        while (true) {
          DetectedDevice ddev = _detectedDevices.Dequeue();
          if (ddev == null) break;
          rc.Add(ddev);
        }
        // Only an empty drain checks the timeout, so the error is raised only if callers keep
        // polling. Example: started at t=0 with no devices; a poll at 10 s leaves it clear, and a
        // poll at 31 s raises it.
        if (rc.Count == 0) HandleDetectionTimeout();
      }
      return rc;
    }
    #endregion

    #region detection timeout
    public static bool IsDetectionTimeoutError() {
      return TheOne._IsDetectionTimeoutError();
    }
    /// <summary>
    /// True only while running, raised and not yet acknowledged. After Stop it reads false,
    /// although the flag stays set until the next Start resets it.
    /// </summary>
    public bool _IsDetectionTimeoutError() {
      return _started && _isDetectionTimeoutError && !_isDetectionTimeoutErrorAcknowledged;
    }

    public static void AcknowledgeDetectionTimeoutError() {
      TheOne._AcknowledgeDetectionTimeoutError();
    }
    /// <summary>
    /// Does not clear the error. While it stays raised, HandleDetectionTimeout skips its check, so
    /// no new timeout is detected until a reset.
    /// </summary>
    public void _AcknowledgeDetectionTimeoutError() {
      _isDetectionTimeoutErrorAcknowledged = true;
    }

    public static void ResetDetectionTimeoutError() {
      TheOne._ResetDetectionTimeoutError();
    }
    /// <summary>
    /// Clears the error and the acknowledgement and restarts the window from now with no device
    /// seen; Start also calls this.
    /// </summary>
    public void _ResetDetectionTimeoutError() {
      _isDetectionTimeoutError = false;
      _isDetectionTimeoutErrorAcknowledged = false;
      _lastDetectedTime = DateTime.Now;
      _isDeviceDetected = false;
    }

    /// <summary>
    /// Leaves the error flags unchanged, so a device that arrives after a timeout does not clear a
    /// raised error; only a reset does.
    /// </summary>
    private void ResetDetectionTimeout() {
      _isDeviceDetected = true;
      _lastDetectedTime = DateTime.Now;
    }
    private void HandleDetectionTimeout() {
      // handle detection timeout
      if (!_isDetectionTimeoutError && !_isDeviceDetected) {
        // Elapsed time is truncated to whole milliseconds, and the test is strictly greater.
        // Example: 30.5 s after the reset, elapsed is 30500 and exceeds 30000, so the error is
        // raised; at exactly 30000 it is not.
        int elapsed = (int)DateTime.Now.Subtract(_lastDetectedTime).TotalMilliseconds;
        if (elapsed > DeviceDetector.DetectionTimeoutMilliseconds) _isDetectionTimeoutError = true;
      }
    }
    #endregion
    #region  subclass DetectedDevice
    /// <summary>
    /// The Has* methods decide which values count as present, and Encode uses them to choose which
    /// elements to write.
    /// </summary>
    public class DetectedDevice : ICloneable {
      #region constructors
      public DetectedDevice(string detectionType, NetUtils.Network network, 
        IPAddress ipAddress, IPAddress subnetMask, IPAddress defaultGateway,
        bool hasDhcp, bool dhcp, int port, int httpPort,
        string username, string password,
        string name, string manufacturerName, string modelName, string productType,
        string serialNumber, string macAddress, string firmwareVersion, string firmwareModel
        ) {
        _detectionType = detectionType;
        // The network argument is not stored as given. It is passed with the IP address to
        // FindNetworkByHostAddress, and the lookup result is stored; that result can be null, and
        // HasNetwork checks for this.
        _network = NetUtils.Network.Adapters.FindNetworkByHostAddress(ipAddress, network);
        _ipAddress = ipAddress;
        _subnetMask = subnetMask;
        _defaultGateway = defaultGateway;
        _hasDhcp = hasDhcp;
        _dhcp = dhcp;
        _port = port;
        _httpPort = httpPort;
        _username = username;
        _password = password;
        _name = name;
        _manufacturerName = manufacturerName;
        _modelName = modelName;
        _productType = productType;
        _serialNumber = serialNumber;
        _macAddress = macAddress;
        _firmwareVersion = firmwareVersion;
        _firmwareModel = firmwareModel;
      }
      #endregion

      #region copy constructor and clone
      /// <summary>
      /// IP addresses are copied through CloneIPAddress, strings and the network reference are
      /// shared with the source, and no network lookup is run, unlike in the main constructor.
      /// </summary>
      public DetectedDevice(DetectedDevice detectedDevice) {
        _detectionType = detectedDevice._detectionType;
        _network = detectedDevice._network;
        _ipAddress = Obnenex.IPUtils.CloneIPAddress(detectedDevice._ipAddress);
        _subnetMask = Obnenex.IPUtils.CloneIPAddress(detectedDevice._subnetMask);
        _defaultGateway = Obnenex.IPUtils.CloneIPAddress(detectedDevice._defaultGateway);
        _hasDhcp = detectedDevice._hasDhcp;
        _dhcp = detectedDevice._dhcp;
        _port = detectedDevice._port;
        _httpPort = detectedDevice._httpPort;
        _username = detectedDevice._username;
        _password = detectedDevice._password;
        _name = detectedDevice._name;
        _manufacturerName = detectedDevice._manufacturerName;
        _modelName = detectedDevice._modelName; 
        _productType = detectedDevice._productType;
        _serialNumber = detectedDevice._serialNumber;
        _macAddress = detectedDevice._macAddress;
        _firmwareVersion = detectedDevice._firmwareVersion;
        _firmwareModel = detectedDevice._firmwareModel;
      }
      /// <summary>
      /// A subtype that does not override this gets back a plain DetectedDevice, not an instance of
      /// its own type.
      /// </summary>
      public virtual object Clone() {
        return new DetectedDevice(this);
      }
      #endregion

      #region ToString
      /// <summary>
      /// Used in the log messages below; it shows only the IP address, and an empty string when
      /// that is null.
      /// </summary>
      public override string ToString() {
        return string.Format("{0}", _ipAddress);
      }
      #endregion

      #region properties
      public string DetectionType {
        get { return _detectionType; }
      }
      private string _detectionType;

      public NetUtils.Network Network {
        get { return _network; }
      }
      public bool HasNetwork() {
        return _network != null;
      }
      private NetUtils.Network _network;

      public IPAddress IPAddress {
        get { return _ipAddress; }
        set { _ipAddress = value; }
      }
      public bool HasIPAddress() {
        // Presence is judged by IPUtils.IsValidIPAddress rather than by a null check, unlike the
        // subnet mask and gateway.
        return Obnenex.IPUtils.IsValidIPAddress(_ipAddress);
      }
      private IPAddress _ipAddress;

      public IPAddress SubnetMask {
        get { return _subnetMask; }
        set { _subnetMask = value; }
      }
      public bool HasSubnetMask() {
        return _subnetMask != null;
      }
      private IPAddress _subnetMask;

      public IPAddress DefaultGateway {
        get { return _defaultGateway; }
        set { _defaultGateway = value; }
      }
      public bool HasDefaultGateway() {
        return _defaultGateway != null;
      }
      private IPAddress _defaultGateway;

      public bool Dhcp {
        // Reads false until the DHCP state is known; setting it marks the state known. Example:
        // _hasDhcp false and _dhcp true gives false.
        get { return _hasDhcp && _dhcp; }
        set { _dhcp = value; _hasDhcp = true; }
      }
      public bool HasDhcp() {
        return _hasDhcp;
      }
      private bool _hasDhcp;
      private bool _dhcp;

      public int Port {
        get { return _port; }
        set { _port = value; }
      }
      public bool HasPort() {
        // Zero or a negative value counts as no port.
        return _port > 0;
      }
      /// <summary>
      /// Both constructors overwrite this initializer; the -1 "no port" value in practice comes
      /// from Decode.
      /// </summary>
      private int _port = -1;

      public int HttpPort {
        get { return _httpPort; }
        set { _httpPort = value; }
      }
      public bool HasHttpPort() {
        return _httpPort > 0;
      }
      /// <summary>
      /// Overwritten by both constructors as well; Decode supplies 80 when the element is missing.
      /// </summary>
      private int _httpPort = 80;

      public string Username {
        get { return _username; }
        set { _username = value; }
      }
      public bool HasUsername() {
        return !string.IsNullOrEmpty(_username);
      }
      private string _username;

      public string Password {
        get { return _password; }
        set { _password = value; }
      }
      public bool HasPassword() {
        return !string.IsNullOrEmpty(_password);
      }
      private string _password;

      public string Name {
        get { return _name; }
        set { _name = value; }
      }
      public bool HasName() {
        return !string.IsNullOrEmpty(_name);
      }
      private string _name;

      public string ManufacturerName {
        get { return _manufacturerName; }
        set { _manufacturerName = value; }
      }
      public bool HasManufacturerName() {
        return !string.IsNullOrEmpty(_manufacturerName);
      }
      private string _manufacturerName;

      public string ModelName {
        get { return _modelName; }
        set { _modelName = value; }
      }
      public bool HasModelName() {
        return !string.IsNullOrEmpty(_modelName);
      }
      private string _modelName;

      public string ProductType {
        get { return _productType; }
        set { _productType = value; }
      }
      public bool HasProductType() {
        return !string.IsNullOrEmpty(_productType);
      }
      private string _productType;

      public string SerialNumber {
        get { return _serialNumber; }
        set { _serialNumber = value; }
      }
      public bool HasSerialNumber() {
        return !string.IsNullOrEmpty(_serialNumber);
      }
      private string _serialNumber;

      public string MacAddress {
        get { return _macAddress; }
        set { _macAddress = value; }
      }
      public bool HasMacAddress() {
        return !string.IsNullOrEmpty(_macAddress);
      }
      private string _macAddress;

      public string FirmwareVersion {
        get { return _firmwareVersion; }
        set { _firmwareVersion = value; }
      }
      public bool HasFirmwareVersion() {
        return !string.IsNullOrEmpty(_firmwareVersion);
      }
      private string _firmwareVersion;

      public string FirmwareModel {
        get { return _firmwareModel; }
        set { _firmwareModel = value; }
      }
      public bool HasFirmwareModel() {
        return !string.IsNullOrEmpty(_firmwareModel);
      }
      private string _firmwareModel;
      #endregion

      #region CheckUnreachable
      /// <summary>
      /// Returns true when no local network holds the device's address. Without a valid IP it is
      /// true; without a network it asks all adapters; otherwise it refreshes _network from the
      /// adapters, using the current one as the hint, and asks that network.
      /// </summary>
      public bool CheckUnreachable() {
        bool rc = false;
        if (!HasIPAddress()) {
          rc = true;
          Obnenex.SystemLog.Debug(string.Format("{0}.CheckUnreachable: no IP address -> return {1}", this, rc), false);
        } else if (!HasNetwork()) {
          rc = NetUtils.Network.Adapters.FindNetworkByHostAddress(_ipAddress, null) == null;
          Obnenex.SystemLog.Debug(string.Format("{0}.CheckUnreachable: no network, ask network adapters -> return {1}", this, rc), false);
        } else {
          _network = NetUtils.Network.Adapters.FindNetworkByHostAddress(IPAddress, Network);
          rc = !Network.HasHostAddress(_ipAddress);
          Obnenex.SystemLog.Debug(string.Format("{0}.CheckUnreachable: ask network {1} -> return {2}", this, Network, rc), false);
        }
        return rc;
      }
      #endregion

      #region Encode/Decode
      /// <summary>
      /// DetectionType and HasDhcp are always written. Every other element is written only when its
      /// Has* check passes, so on decoding a missing element falls back to the same default that
      /// made it absent.
      /// </summary>
      public virtual Obnenex.MyXmlNode Encode() {
        Obnenex.MyXmlNode rc = new Obnenex.MyXmlNode(Tag, null);
        rc.AddChild(new Obnenex.MyXmlNode(TagDetectionType, _detectionType));
        // The network is stored by its interface address, which is the key Decode uses to find it
        // again through FindNetworkByInterfaceAddress.
        if (HasNetwork()) rc.AddChild(new Obnenex.MyXmlNode(TagNetwork, _network.InterfaceAddress.ToString()));
        if (HasIPAddress()) rc.AddChild(new Obnenex.MyXmlNode(TagIPAddress, _ipAddress.ToString()));
        if (HasSubnetMask()) rc.AddChild(new Obnenex.MyXmlNode(TagSubnetMask, _subnetMask.ToString()));
        if (HasDefaultGateway()) rc.AddChild(new Obnenex.MyXmlNode(TagDefaultGateway, _defaultGateway.ToString()));
        // Always written, so the decoder knows whether a Dhcp element carries meaning.
        rc.AddChild(new Obnenex.MyXmlNode(TagHasDhcp, _hasDhcp.ToString()));
        if (HasDhcp()) rc.AddChild(new Obnenex.MyXmlNode(TagDhcp, _dhcp.ToString()));
        if (HasPort()) rc.AddChild(new Obnenex.MyXmlNode(TagPort, _port.ToString()));
        if (HasHttpPort()) rc.AddChild(new Obnenex.MyXmlNode(TagHttpPort, _httpPort.ToString()));
        if (HasUsername()) rc.AddChild(new Obnenex.MyXmlNode(TagUsername, _username.ToString()));
        if (HasPassword()) rc.AddChild(new Obnenex.MyXmlNode(TagPassword, _password.ToString()));
        if (HasName()) rc.AddChild(new Obnenex.MyXmlNode(TagName, _name.ToString()));
        if (HasManufacturerName()) rc.AddChild(new Obnenex.MyXmlNode(TagManufacturerName, _manufacturerName.ToString()));
        if (HasModelName()) rc.AddChild(new Obnenex.MyXmlNode(TagModelName, _modelName.ToString()));
        if (HasProductType()) rc.AddChild(new Obnenex.MyXmlNode(TagProductType, _productType.ToString()));
        if (HasSerialNumber()) rc.AddChild(new Obnenex.MyXmlNode(TagSerialNumber, _serialNumber.ToString()));
        if (HasMacAddress()) rc.AddChild(new Obnenex.MyXmlNode(TagMacAddress, _macAddress.ToString()));
        if (HasFirmwareVersion()) rc.AddChild(new Obnenex.MyXmlNode(TagFirmwareVersion, _firmwareVersion.ToString()));
        if (HasFirmwareModel()) rc.AddChild(new Obnenex.MyXmlNode(TagFirmwareModel, _firmwareModel.ToString()));
        return rc;
      }

      #region XML tags
      public const string Tag = "DetectedDevice";
      private const string TagDetectionType = "DetectionType";
      private const string TagNetwork = "Network";
      private const string TagIPAddress = "IPAddress";
      private const string TagSubnetMask = "SubnetMask";
      private const string TagDefaultGateway = "DefaultGateway";
      private const string TagHasDhcp = "HasDhcp";
      private const string TagDhcp = "Dhcp";
      private const string TagPort = "Port";
      private const string TagHttpPort = "HttpPort";
      private const string TagUsername = "Username";
      private const string TagPassword = "Password";
      private const string TagName = "Name";
      private const string TagManufacturerName = "ManufacturerName";
      private const string TagModelName = "ModelName";
      private const string TagProductType = "ProductType";
      private const string TagSerialNumber = "SerialNumber";
      private const string TagMacAddress = "MacAddress";
      private const string TagFirmwareVersion = "FirmwareVersion";
      private const string TagFirmwareModel = "FirmwareModel";
      #endregion

      /// <summary>
      /// Returns null when the node is null, when DetectionType is missing, when IPAddress is
      /// missing or unparsable, or when a subnet mask or gateway is present but unparsable. Every
      /// other field is lenient: a missing or unparsable value takes its default.
      /// </summary>
      public static DetectedDevice Decode(Obnenex.MyXmlNode detectedDeviceNode) {
        if (detectedDeviceNode == null) return null;
        Obnenex.MyXmlNode node;

        string detectionType;
        if ((node = detectedDeviceNode.GetChild(TagDetectionType)) != null) detectionType = node.Value;
        else return null;

        NetUtils.Network network = null;
        if ((node = detectedDeviceNode.GetChild(TagNetwork)) != null) {
          IPAddress nodeAddress;
          // An unparsable address, or one that no adapter has, leaves network null instead of
          // rejecting the node.
          if (IPAddress.TryParse(node.Value, out nodeAddress)) {
            network = NetUtils.Network.Adapters.FindNetworkByInterfaceAddress(nodeAddress, null);
          }
        }

        IPAddress ipAddress;
        if ((node = detectedDeviceNode.GetChild(TagIPAddress)) != null) {
          IPAddress nodeAddress;
          if (IPAddress.TryParse(node.Value, out nodeAddress)) ipAddress = nodeAddress;
          else return null;
        } else return null;

        IPAddress subnetMask = null;
        if ((node = detectedDeviceNode.GetChild(TagSubnetMask)) != null) {
          IPAddress nodeAddress;
          if (IPAddress.TryParse(node.Value, out nodeAddress)) subnetMask = nodeAddress;
          else return null;
        }

        IPAddress defaultGateway = null;
        if ((node = detectedDeviceNode.GetChild(TagDefaultGateway)) != null) {
          IPAddress nodeAddress;
          if (IPAddress.TryParse(node.Value, out nodeAddress)) defaultGateway = nodeAddress;
          else return null;
        }

        bool hasDhcp = false;
        bool dhcp = false;
        if ((node = detectedDeviceNode.GetChild(TagHasDhcp)) != null) {
          bool nodeHasDhcp;
          if (bool.TryParse(node.Value, out nodeHasDhcp)) {
            hasDhcp = nodeHasDhcp;
            // Dhcp is read only when HasDhcp parsed as true. bool.TryParse accepts the
            // "True"/"False" text that bool.ToString writes in Encode.
            if (hasDhcp) {
              if ((node = detectedDeviceNode.GetChild(TagDhcp)) != null) {
                bool nodeDhcp;
                if (bool.TryParse(node.Value, out nodeDhcp)) dhcp = nodeDhcp;
              }
            }
          }
        }

        // -1 keeps HasPort false after a round trip when Encode omitted the port.
        int port = -1;
        if ((node = detectedDeviceNode.GetChild(TagPort)) != null) {
          int nodePort;
          if (int.TryParse(node.Value, out nodePort)) port = nodePort;
        }

        int httpPort = 80;
        if ((node = detectedDeviceNode.GetChild(TagHttpPort)) != null) {
          int nodePort;
          if (int.TryParse(node.Value, out nodePort)) httpPort = nodePort;
        }

        string username = null;
        if ((node = detectedDeviceNode.GetChild(TagUsername)) != null) username = node.Value;

        string password = null;
        if ((node = detectedDeviceNode.GetChild(TagPassword)) != null) password = node.Value;

        string name = null;
        if ((node = detectedDeviceNode.GetChild(TagName)) != null) name = node.Value;

        string manufacturerName = null;
        if ((node = detectedDeviceNode.GetChild(TagManufacturerName)) != null) manufacturerName = node.Value;

        string modelName = null;
        if ((node = detectedDeviceNode.GetChild(TagModelName)) != null) modelName = node.Value;

        string productType = null;
        if ((node = detectedDeviceNode.GetChild(TagProductType)) != null) productType = node.Value;

        string serialNumber = null;
        if ((node = detectedDeviceNode.GetChild(TagSerialNumber)) != null) serialNumber = node.Value;

        string macAddress = null;
        if ((node = detectedDeviceNode.GetChild(TagMacAddress)) != null) macAddress = node.Value;

        string firmwareVersion = null;
        if ((node = detectedDeviceNode.GetChild(TagFirmwareVersion)) != null) firmwareVersion = node.Value;

        string firmwareModel = null;
        if ((node = detectedDeviceNode.GetChild(TagFirmwareModel)) != null) firmwareModel = node.Value;

        // The network found by interface address is only a hint here, since the constructor looks
        // the network up again by host address.
        DetectedDevice rc = new DetectedDevice(detectionType, network,
          ipAddress, subnetMask, defaultGateway,
          hasDhcp, dhcp, port, httpPort, username, password,
          name, manufacturerName, modelName, productType,
          serialNumber, macAddress, firmwareVersion, firmwareModel);

        // Nodes with detection type "MX" are passed on, together with this base result, to
        // Mx.DetectedDevice.Decode, and its return value is what the caller receives.
        if (detectionType == "MX") return Mx.DetectedDevice.Decode(detectedDeviceNode, rc);

        return rc;
      }
      #endregion
    }
    #endregion
    #region subclass Manager
    /// <summary>
    /// Registry of detector names, each with an enable flag, held in a private singleton like the
    /// outer class. Keys use the default case-sensitive string comparison.
    /// </summary>
    public class Manager {
      #region singleton
      private static Manager TheOne = new Manager();
      private Dictionary<string, DetectorInfo> _detectors = new Dictionary<string, DetectorInfo>();
      private Manager() {
      }
      #endregion

      #region DetectorNames
      /// <summary>
      /// Returns the live key view of the dictionary, so registering or unregistering while a
      /// caller enumerates it throws; UnregisterAllDetectors copies it with ToList for this reason.
      /// </summary>
      public static Dictionary<string, DetectorInfo>.KeyCollection DetectorNames {
        get { return TheOne._DetectorNames; }
      }
      private Dictionary<string, DetectorInfo>.KeyCollection _DetectorNames {
        get { return _detectors.Keys; }
      }
      #endregion

      #region RegisterDetector
      public static bool RegisterDetector(string name) {
        return TheOne._RegisterDetector(name);
      }
      /// <summary>
      /// New detectors start enabled. A null, empty or duplicate name logs an error and returns
      /// false, and an existing entry keeps its flag.
      /// </summary>
      private bool _RegisterDetector(string name) {
        bool rc = false;
        if (!string.IsNullOrEmpty(name)) {
          if (!_detectors.ContainsKey(name)) {
            _detectors[name] = new DetectorInfo(name, true);
            rc = true;
          } else {
            Obnenex.SystemLog.Error(string.Format("DeviceDetector.Manager.RegisterDetector( {0} ): detector name alreay exists", name), false);
          }
        } else {
          Obnenex.SystemLog.Error(string.Format("DeviceDetector.Manager.RegisterDetector( {0} ): invalid parameters", name), false);
        }
        return rc;
      }
      #endregion

      #region UnregisterDetector
      public static bool UnregisterDetector(string name) {
        return TheOne._UnregisterDetector(name);
      }
      /// <summary>
      /// Null or empty names are rejected with a logged error before the dictionary is touched.
      /// </summary>
      private bool _UnregisterDetector(string name) {
        bool rc = false;
        if (!string.IsNullOrEmpty(name)) {
          try {
            _detectors.Remove(name);
            rc = true;
          } catch (Exception) {
            Obnenex.SystemLog.Error(string.Format("DeviceDetector.Manager.UnregisterDetector( {0} ): detector not found", name), false);
          }
        } else {
          Obnenex.SystemLog.Error(string.Format("DeviceDetector.Manager.UnregisterDetector( {0} ): invalid parameter", name), false);
        }
        return rc;
      }
      public static void UnregisterAllDetectors() {
        TheOne._UnregisterAlllDetectors();
      }
      private void _UnregisterAlllDetectors() {
        try {
          // The keys are copied first, because removing entries while enumerating the live key
          // collection would throw.
          foreach (string name in DetectorNames.ToList()) {
            try {
              _UnregisterDetector(name);
            } catch { }
          }
        } catch { }
      }
      #endregion

      #region BackupToSettings
      public static void BackupToSettings(Obnenex.PersistentSettings settings) {
        TheOne._BackupToSettings(settings);
      }
      private void _BackupToSettings(Obnenex.PersistentSettings settings) {
        // Each detector writes its own flag, and an exception from one is swallowed so the rest
        // are still written.
        foreach (KeyValuePair<string, DetectorInfo> pair in _detectors) {
          try {
            pair.Value.BackupToSettings(settings);
          } catch { }
        }
      }
      #endregion

      #region RestoreFromSettings
      public static void RestoreFromSettings(Obnenex.PersistentSettings settings) {
        TheOne._RestoreFromSettings(settings);
      }
      private void _RestoreFromSettings(Obnenex.PersistentSettings settings) {
        // Only registered detectors are restored, so detectors must be registered before this runs
        // or their saved flags are not applied.
        foreach (KeyValuePair<string, DetectorInfo> pair in _detectors) {
          try {
            pair.Value.RestoreFromSettings(settings);
          } catch { }
        }
      }
      #endregion

      #region EnableDetector
      public static bool EnableDetector(string name, bool enabled = true) {
        return TheOne._EnableDetector(name, enabled);
      }
      private bool _EnableDetector(string name, bool enabled) {
        bool rc = false;
        try {
          // An unregistered name throws KeyNotFoundException and a null name throws
          // ArgumentNullException; both are swallowed, so either call does nothing.
          _detectors[name].Enabled = enabled;
        } catch { }
        return rc;
      }
      #endregion
      #region IsDetectorEnabled
      public static bool IsDetectorEnabled(string name) {
        return TheOne._IsDetectorEnabled(name);
      }
      /// <summary>
      /// A missing or null name reads as disabled instead of throwing.
      /// </summary>
      private bool _IsDetectorEnabled(string name) {
        try {
          return _detectors[name].Enabled;
        } catch {
          return false;
        }
      }
      #endregion
      #region HasDetector
      public static bool HasDetector(string name) {
        return TheOne._HasDetector(name);
      }
      private bool _HasDetector(string name) {
        // The null-or-empty test runs first, because ContainsKey throws on a null key.
        return !string.IsNullOrEmpty(name) && _detectors.ContainsKey(name);
      }
      #endregion

      #region subclass DetectorInfo
      public class DetectorInfo {
        public DetectorInfo(string name, bool enabled = true) {
          _name = name;
          _enabled = enabled;
        }
        public string Name {
          get { return _name; }
        }
        public bool Enabled {
          get { return _enabled; }
          set { _enabled = value; }
        }
        private string _name;
        private bool _enabled;

        /// <summary>
        /// Example: the name "Sunell" gives the path "Detectors/Sunell/Enabled".
        /// </summary>
        private const string TagPath_Enabled = "Detectors/{0}/Enabled";

        public void BackupToSettings(Obnenex.PersistentSettings settings) {
          settings.WriteBool(string.Format(TagPath_Enabled, _name), _enabled);
        }
        public void RestoreFromSettings(Obnenex.PersistentSettings settings) {
          // The current flag is passed as GetBool's second argument, so the value held before the
          // restore is what GetBool receives as its fallback.
          _enabled = settings.GetBool(string.Format(TagPath_Enabled, _name), _enabled);
        }
      }
      #endregion
    }
    #endregion
  }
}
