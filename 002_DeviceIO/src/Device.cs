using Obnenex;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DeviceIO
{
  /// <summary>
  /// Public representation of a peripheral device with its interfaces and driver(s) if any
  /// </summary>
  public class Device : IDisposable
  {
    /// <summary>
    /// Internal debugging flag
    /// </summary>
    public static bool Debug = false;

    /// <summary>
    /// Unique name of Device
    /// </summary>
    private string _name = "";

    /// <summary>
    /// Driver ports of Device. May be null or empty.
    /// </summary>
    private List<Port> _driverPorts = null;

    /// <summary>
    /// Driver port. May be null if Device does not have a driver.
    /// </summary>
    private Port _driverPort = null;

    /// <summary>
    /// Connectivity interface ports of Device. May be null or empty.
    /// </summary>
    private List<Port> _interfacePorts = null;

    /// <summary>
    /// True iff the Device has been started
    /// </summary>
    private bool _started = false;

    /// <summary>
    /// Named device drivers
    /// </summary>
    private Mutex _driversMutex = new Mutex();
    private Dictionary<string, DeviceDriver> _drivers = new Dictionary<string, DeviceDriver>();

    /// <summary>
    /// Generic device driver
    /// </summary>
    private DeviceDriver _driver = null;

    /// <summary>
    /// Device interfaces
    /// </summary>
    private Mutex _interfacesMutex = new Mutex();
    List<DeviceInterface> _interfaces = new List<DeviceInterface>();     

    /// <summary>
    /// Device Constructor
    /// </summary>
    /// <param name="name">Unique name of Device</param>
    /// <param name="interfacePorts">Connectivity interface ports. May be null or empty</param>
    /// <param name="driverPorts">Driver ports. May be null or empty</param>
    public Device(string name, List<Port> interfacePorts, List<Port> driverPorts) {
      if (Debug) SystemLog.Debug(string.Format("Device.Constructor( {0} )", name), false);
      _name = name;

      _driverPorts = driverPorts;
      if (_driverPorts != null) {
        foreach (var driverPort in _driverPorts) {
          // Each port gets a back-reference to this device. A port passed to two devices ends up
          // pointing at the one constructed last.
          driverPort.Device = this;                                 // Register belonging of drivers to device
        }
        // DriverPort is set only when there is exactly one driver port. With none or several it
        // stays null, and callers must use DriverPorts.
        if (_driverPorts.Count == 1) {
          _driverPort = _driverPorts[0];                     // Handle single driver port
        }
      }

      _interfacePorts = interfacePorts;
      if (_interfacePorts != null) {                                // Verify interface ports given
        foreach (var port in _interfacePorts) {
          port.Device = this;                                       // Register belonging of interfaces to device
        }
      }
    }

    /// <summary>
    /// Device Constructor for single and driver-only port (e.g. RS-485 speed dome)
    /// </summary>
    /// <param name="name">Unique name of Device</param>
    /// <param name="driverPort">driver port</param>
    public Device(string name, Port driverPort) {
      if (Debug) SystemLog.Debug(string.Format("Device.Constructor( {0} )", name), false);
      _name = name;
      // driverPort must not be null, because it is dereferenced below. The single port is also put
      // in DriverPorts, so Start, Stop and Dispose treat both constructors alike.
      _driverPorts = new List<Port>() { driverPort };
      driverPort.Device = this;
      _driverPort = driverPort;
    }

    /// <summary>
    /// Returns details of this instance
    /// </summary>
    public override string ToString() {
      return string.Format("Device( {0} )", _name);
    }

    /// <summary>
    /// remove non-managed resources
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// true iff disposed
    /// </summary>
    private bool _disposed = false;

    /// <summary>
    /// remove non-managed resources
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      if (!_disposed) {
        if (disposing) {
          // Ports are closed by Stop before they are disposed. Each dispose and clear is guarded,
          // so one failing port does not keep the rest from being released.
          Stop();                                                       // stop device
          _driverPort = null;                                           // remove driver port
          if (_driverPorts != null) {
            foreach (var driverPort in _driverPorts) {                    // dispose all driver port(s)
              try {
                driverPort.Dispose();
              } catch (Exception) { }
            }
            try {
              _driverPorts.Clear();                                     // discard driver ports
            } catch (Exception) { }

          }
          if (_interfacePorts != null) {                                // Verify interface port(s) exist(s)
            foreach (var port in _interfacePorts) {                     // dispose all interface port(s)
              try {
                port.Dispose();
              } catch (Exception) { }
            }
            try {
              _interfacePorts.Clear();                                  // discard interface ports
            } catch (Exception) { }
          }

          try {
            _interfacesMutex.Dispose();
          } catch (Exception) { }
          _interfacesMutex = null;

          try {
            _driversMutex.Dispose();
          } catch (Exception) { }
          _driversMutex = null;
        }
        _disposed = true;
      }
    }

    /// <summary>
    /// The finalizer only reports a missed Dispose and releases nothing itself.
    /// </summary>
    ~Device() {
      // base destructor called automatically        
      if (!_disposed) {
        SystemLog.Error(string.Format($"DeviceIO.~Device: not disposed!"), false);
      }
    }

    /// <summary>
    /// Unique name of Device
    /// </summary>
    public string Name {
      get {
        return _name;
      }
    }

    /// <summary>
    /// Connectivity interface ports of Device. May be null or empty.
    /// </summary>
    public List<Port> InterfacePorts {
      get {
        return _interfacePorts;
      }
    }

    /// <summary>
    /// Returns true iff this device has connectivity interface ports installed
    /// </summary>
    public bool HasInterfacePorts() {
      // Only null counts as having no ports. An empty list still returns true.
      return _interfacePorts != null;
    }

    /// <summary>
    /// Driver ports of Device
    /// </summary>
    public List<Port> DriverPorts {
      get {
        return _driverPorts;
      }
    }

    /// <summary>
    /// Driver port of Device
    /// </summary>
    public Port DriverPort {
      get {
        return _driverPort;
      }
    }

    /// <summary>
    /// Starts this device by opening its driver port and all its interface ports.
    /// </summary>
    public bool Start() {
      string logPrefix = string.Format("{0}.Start()", this);
      if (Debug) SystemLog.Debug(logPrefix, false);
      bool success = false;
      if (!IsStarted()) {                                         // Verify device not already started
        SystemLog.Info($"Device {_name} is Starting", false);
        success = true;
        if (_driverPorts != null) {                               // Verify driver port(s) exist(s)
          // Driver ports open first, in list order, stopping at the first failure. The while loop
          // closes only the ports before the failing one. For example, with three ports and index
          // 2 failing, it closes 1 then 0, and the failing port itself is not closed. The
          // interface loop is then skipped because success is false.
          for (int i = 0; success && (i < _driverPorts.Count); ++i) { // for each driver port
            if (!_driverPorts[i].Open()) {
                  while (i-- > 0) {                                     // upon failure for current port
                    _driverPorts[i].Close();                              // close all ports that opened successfully before
                  }
                  success = false;                                      // overall start failed
            }
          }
        }
        if (_interfacePorts != null) {                                // Verify interface port(s) exist(s)
          // Interface ports open only after every driver port opened. On a failure, the earlier
          // interface ports close in reverse order, then every driver port closes.
          for (int i = 0; success && (i < _interfacePorts.Count); ++i) { // for each interface port
            if (!_interfacePorts[i].Open()) {
                  while (i-- > 0) {                                     // upon failure for current port 
                    _interfacePorts[i].Close();                           // close all ports that opened successfully before
                  }
                  if (_driverPorts != null) {                           // Verify driver port(s) exist(s)
                    // This loop reuses i. Success is still true here, so it covers all driver
                    // ports. Setting success to false afterwards ends the outer loop regardless of
                    // the new value of i.
                    for (i = 0; success && (i < _driverPorts.Count); ++i) { // for each driver port
                        _driverPorts[i].Close();                            // close all ports that opened successfully before
                    }
                  }
                  success = false;                                      // overall start failed
            }
          }
        }
        if (success) {
          SystemLog.Info($"Device {_name} is Started", false);
          // _started is set only when every port opened. After a failure, all ports opened by this
          // call are closed again, so Start may be retried.
          _started = true;                                          // successfully started
        } else {
          SystemLog.Error($"Device {_name} failed to start", false);
        }
      } else {
        SystemLog.Warning(string.Format($"{logPrefix}: already started"), false);
      }
      return success;                                             // return success or failure
    }

    /// <summary>
    /// Stops this device by stopping all its interface ports and closing its driver port.
    /// </summary>
    public void Stop() {
      string logPrefix = string.Format("{0}.Stop()", this);
      if (Debug) SystemLog.Debug(logPrefix, false);
      // Stop does nothing unless Start succeeded.
      if (IsStarted()) {                                            // Verify device is running
        if (_interfacePorts != null) {                              // Verify interface port(s) exist(s)
          // Interfaces close before drivers, the reverse of the opening order. Exceptions are
          // swallowed so every port gets a close attempt and the device is always marked stopped.
          for (int i = 0; i < _interfacePorts.Count; ++i) {         // for each interface port
            try {
              _interfacePorts[i].Close();                           // Close interface port
            } catch (Exception) { }
          }
        }
        if (_driverPorts != null) {                                 // Verify driver port(s) exist(s)
          for (int i = 0; i < _driverPorts.Count; ++i) {            // for each driver port
            try {
              _driverPorts[i].Close();                              // close driver port
            } catch (Exception) { }
          }
        }
        SystemLog.Info($"Device {_name} is Stopped", false);
        _started = false;                                           // successfully stopped
      } else {
        // not running
      }
    }

    /// <summary>
    /// Restarts the device.
    /// </summary>
    public bool Restart() {
      string logPrefix = string.Format("{0}.Restart()", this);
      if (Debug) SystemLog.Debug(logPrefix, false);
      bool success = false;
      // A device that was never started is not started here, and Restart returns false for it. If
      // Start fails after Stop, the device is left stopped.
      if (IsStarted()) {
        Stop();                                                     // Stop device
        success = Start();                                          // Start device
      } else {
        SystemLog.Warning(string.Format($"{logPrefix}: not started"), false);
      }
      return success;

    }

    /// <summary>
    /// Returns true iff the device is running i.e. started
    /// </summary>
    public bool IsStarted() {
      return _started;
    }


    /// <summary>
    /// Registers given driver for claiming
    /// </summary>
    /// <param name="driver">interface object to register</param>
    public bool RegisterDriver(DeviceDriver driver) {
      string logPrefix = string.Format("{0}.RegisterDriver( {1} )", this, driver);
      if (Debug) SystemLog.Debug(logPrefix, false);
      bool success = false;
      // WaitOne without a timeout blocks until the mutex is free. The mutex must be released by
      // the thread that acquired it, so the release follows the catch and runs on both paths.
      _driversMutex.WaitOne();                                      // exclusive access
      try {
        // Dictionary.Add throws on a duplicate or null name. That lands in the catch, is logged,
        // and returns false without replacing the existing driver. The first driver registered
        // becomes the generic one.
        _drivers.Add(driver.Name, driver);                          // register driver
        if (_driver == null) {                                      // no generic driver yet
          _driver = driver;                                         // assign generic driver
        }
        success = true;                                             // successful registration
      } catch (Exception ex) {
        SystemLog.Error(string.Format($"{logPrefix}: failed to register driver {driver.Name}: {ex.Message}"), false);
      }
      _driversMutex.ReleaseMutex();                                 // end of exclusive access
      return success;
    }

    /// <summary>
    /// Unregisters given driver for claiming
    /// </summary>
    /// <param name="driver">interface object to register</param>
    public void UnregisterDriver(DeviceDriver driver) {
      string logPrefix = string.Format("{0}.UnregisterDriver( {1} )", this, driver);
      if (Debug) SystemLog.Debug(logPrefix, false);
      _driversMutex.WaitOne();                                      // exclusive access
      try {
        // When the generic driver is removed, no other registered driver takes its place. Unnamed
        // claims then get null until another driver registers. Removing an unknown name is silent.
        if (_driver == driver) {
          _driver = null;                                           // no generic driver (anymore)
        }
        _drivers.Remove(driver.Name);                               // unregister driver
      } catch (Exception ex) {
        SystemLog.Error(string.Format($"{logPrefix}: failed to unregister driver {driver.Name}: {ex.Message}"), false);
      }
      _driversMutex.ReleaseMutex();                                 // end of exclusive access
    }

    /// <summary>
    /// Claims the given named driver or the generic driver
    /// </summary>
    /// <param name="name">unique name of the driver</param>
    /// <param name="millisecondsTimeout">maximum time out in milliseconds to wait before timing out</param>
    public DeviceDriver ClaimDriver(string name = null, int millisecondsTimeout = -1) {
      string logPrefix = string.Format("{0}.ClaimDriver( {1} )", this, name == null ? "(null)" : name);
      if (Debug) SystemLog.Debug(logPrefix, false);
      DeviceDriver driver = null;                                   // no driver claimed
      // An empty name counts as no name and selects the generic driver.
      if (!string.IsNullOrEmpty(name)) {                            // driver name given
        // Only the lookup holds the mutex. The claim below may wait up to millisecondsTimeout and
        // runs unlocked, so registration is not blocked meanwhile.
        _driversMutex.WaitOne();                                    // exclusive access
        bool found = _drivers.TryGetValue(name, out driver);        // lookup named driver
        _driversMutex.ReleaseMutex();                               // end of exclusive access
        if (!found) {
          driver = null;
          SystemLog.Error(string.Format($"{logPrefix}: failed to lookup driver {name}"), false);
        } else if (!driver.Claim(millisecondsTimeout)) {            // claim driver
          SystemLog.Error(string.Format($"{logPrefix}: unable to claim driver {driver}"), false);
          driver = null;                                            // set null upon time out
        }
      } else if (_driver != null) {                                 // no driver name but generic driver installed
        driver = _driver;                                           // use generic driver
        if (!driver.Claim(millisecondsTimeout)) {                   // claim driver
          driver = null;                                            // set null upon time out
          SystemLog.Error(string.Format($"{logPrefix}: unable to claim driver {_driver}"), false);
        }
      }
      // Null means the named driver was not found, it was not claimed in time, or there is no
      // generic driver. Only the last case is not logged.
      return driver;
    }


    /// <summary>
    /// Registers given device interface for claiming
    /// </summary>
    /// <param name="deviceInterface">interface object to register</param>
    public bool RegisterInterface(DeviceInterface deviceInterface) {
      string logPrefix = string.Format("{0}.RegisterInterface( {1} )", this, deviceInterface);
      if (Debug) SystemLog.Debug(logPrefix, false);
      bool success = false;
      _interfacesMutex.WaitOne();                                   // exclusive access
      int index = _interfaces.IndexOf(deviceInterface);
      // Uniqueness uses the interface's Equals. A repeat registration is logged and returns false.
      if (index < 0) {
        _interfaces.Add(deviceInterface);                           // register interface
        success = true;
      } else {
        SystemLog.Warning(string.Format($"{logPrefix}: already registered"), false);
      }
      _interfacesMutex.ReleaseMutex();                              // end of exclusive access
      return success;
    }

    /// <summary>
    /// Unregisters given device interface for claiming
    /// </summary>
    /// <param name="deviceInterface">interface object to unregister</param>
    public void UnregisterInterface(DeviceInterface deviceInterface) {
      string logPrefix = string.Format("{0}.UnregisterInterface( {1} )", this, deviceInterface);
      if (Debug) SystemLog.Debug(logPrefix, false);
      _interfacesMutex.WaitOne();                                   // exclusive access
      int index = _interfaces.IndexOf(deviceInterface);
      if ((index >= 0) && (index < _interfaces.Count)) {
        _interfaces.RemoveAt(index);                                // unregister interface
      } else {
        SystemLog.Warning(string.Format($"{logPrefix}: not registered"), false);
      }
      _interfacesMutex.ReleaseMutex();                              // end of exclusive access
    }

    /// <summary>
    /// Claims all the installed interfaces
    /// </summary>
    /// <param name="millisecondsTimeout">maximum time out in milliseconds to wait before timing out for each interface</param>
    public List<DeviceInterface> ClaimInterfaces(int millisecondsTimeout = -1) {
      string logPrefix = string.Format("{0}.ClaimInterfaces()", this);
      if (Debug) SystemLog.Debug(logPrefix, false);
      List<DeviceInterface> interfaces = new List<DeviceInterface>();
      _interfacesMutex.WaitOne();                                   // exclusive access
      // Claims run while holding the mutex, so waits add up. Three interfaces with a 500 ms
      // timeout can hold it for 1.5 s, blocking register and unregister. Interfaces not claimed in
      // time are left out, so the result may be partial or empty.
      foreach (var deviceInterface in _interfaces) {      
        if ((deviceInterface.Claim(millisecondsTimeout))) {         // claim interface
          interfaces.Add(deviceInterface);                          // add to claimed interfaces
        } else {
          SystemLog.Warning(string.Format($"{logPrefix}: unable to claim interface {deviceInterface}"), false);
        }
      }
      _interfacesMutex.ReleaseMutex();                              // end of exclusive access
      return interfaces;
    }

  }
}
