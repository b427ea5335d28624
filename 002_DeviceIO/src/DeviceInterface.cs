using System;
using System.Collections.Generic;

using Obnenex;
using LogLevel = Obnenex.SystemLog.LogLevels;

namespace DeviceIO {
  /// <summary>
  /// An interface registers with the device of its connection's port and forwards commands to
  /// drivers it claims there; the drivers map turns an address into a driver name.
  /// </summary>
  public class DeviceInterface : CommunicationProcess {
    public static bool Debug = false;

    private Dictionary<int, string> _drivers;
    private bool _started = false;

    public DeviceInterface(string name, Dictionary<int, string> drivers, Connection connection) : base(name, connection) {
      if (Debug) SystemLog.Debug(string.Format("DeviceInterface.Constructor( {0} )", connection), false);
      _drivers = drivers;
    }

    public override string ToString() {
      return ThisString;
    }

    private string ThisString {
      get {
        if (SystemLog.LogLevel >= LogLevel.Debug) {
          return string.Format("DeviceInterface()::{0}", base.ToString());
        }
        else {
          return string.Format("DeviceInterface()");
        }
      }
    }

    //**********
    // a main program calls Start() to make sure the interface is started and Stop() to make it stopped
    //
    public override bool Start() {
      bool ok = false;
      if (Debug) SystemLog.Debug(string.Format("{0}.Start()", ThisString), false);
      if (!IsStarted()) {
        if (base.Start()) {
          // As with drivers, a failed registration stops the base process again so Start leaves no
          // half-started state.
          if (Connection.Port.Device.RegisterInterface(this)) {
            _started = true;
            ok = true;
          }
          else {
            base.Stop();
          }
        }
      }
      else {
        SystemLog.Warning(string.Format("{0}: already started", string.Format("{0}.Start()", ThisString)), false);
      }
      return ok;
    }

    public override void Stop() {
      if (Debug) SystemLog.Debug(string.Format("{0}.Stop()", ThisString), false);
      if (IsStarted()) {
        try {
          // Unregistering is best effort; exceptions are ignored so the interface is always marked
          // stopped.
          Connection.Port.Device.UnregisterInterface(this);
        }
        catch (Exception) {
        }
        _started = false;
        base.Stop();
      }
    }

    private bool IsStarted() {
      return _started;
    }

    //**********
    // ReceiveCommand() receives a command from an interface, but does not always succeed if the interface
    // already has a command and the device does not have asynchronous messages or commands;
    // the device can return the response of an interface command at any time;
    // a main program calls ReceiveCommand() when the device supports asynchronous messages or commands or
    // when the device responds faster than a command is sent;
    //
    public virtual Command ReceiveCommand() {
      SystemLog.Warning(string.Format("{0}.ReceiveCommand: should not be here", ThisString), false);
      return null;
    }

    // SendResponse() sends a response for a command to the device;
    // not all devices need an interface response (for example a camera needs it, but a dome does not);
    // default it only logs a warning
    //
    public virtual void SendResponse(Response response) {
      SystemLog.Warning(string.Format("{0}.SendResponse: should not be here", ThisString), false);
    }

    //**********
    // SendMessage() sends a command or response message from the device to the interface;
    // this does not have to be in response to an interface command;
    // not all devices need a message, or are able to receive a message in the device driver;
    // default it does not send a message
    //
    public virtual bool SendMessage(Message message) {
      return false;
    }

    //**********
    // called by a derived class, default driver
    //
    protected virtual Response ExecuteDriverCommand(Command command) {
      if (Debug) SystemLog.Debug(string.Format("{0}.ExecuteDriverCommand( {1} )", ThisString, command), false);
      Response response = null;
      // A null name with an infinite timeout lets the device pick the driver and waits until one
      // is free; the claimed driver must be released after the command.
      DeviceDriver driver = ClaimDriver(null, -1);
      if (driver != null) {
        // ExecuteCommand claims the driver again for itself, so the driver is held across both the
        // outer and inner claim.
        try {
          response = driver.ExecuteCommand(command);
        }
        finally {
          driver.Release();
        }
      }
      else {
        SystemLog.Error(string.Format("{0}: no driver", string.Format("{0}.ExecuteDriverCommand( {1} )", ThisString, command)), false);
      }
      return response;
    }

    // called by a derived class, selecting address driver
    //
    protected virtual Response ExecuteDriverCommand(int address, Command command) {
      if (Debug) SystemLog.Debug(string.Format("{0}.ExecuteDriverCommand( {1}, {2} )", ThisString, address, command), false);
      Response response = null;
      DeviceDriver driver = ClaimDriver(address, -1);
      if (driver != null) {
        try {
          response = driver.ExecuteCommand(command);
        }
        finally {
          driver.Release();
        }
      }
      else {
        SystemLog.Error(string.Format("{0}: no driver", string.Format("{0}.ExecuteDriverCommand( {1}, {2} )", ThisString, address, command)), false);
      }
      return response;
    }

    //**********
    // pass on to the device
    //
    public DeviceDriver ClaimDriver(string name = null, int millisecondsTimeout = -1) { return Connection.Port.Device.ClaimDriver(name, millisecondsTimeout); }
    public DeviceDriver ClaimDriver(int address, int millisecondsTimeout = -1) {
      string name = null;
      // Addresses of zero or below, a missing map or an unknown address all fall back to a null
      // name, so the device's default driver is claimed, for example address 0 or an unmapped 7.
      if ((address > 0) && (_drivers != null)) {
        if (!_drivers.TryGetValue(address, out name)) {
          name = null;
        }
      }
      return ClaimDriver(name, millisecondsTimeout);
    }
  }
}
