/*
 * Runs device commands through a communication process that registers itself with its connection's
 * device when started and unregisters when stopped. Start must succeed before the command methods
 * are used; until then they log an error or warning and return false or null. ExecuteCommand
 * claims the process, clears the single stored response, then calls SendCommand and, only if that
 * succeeds, ReceiveResponse, and finally releases the process. The stored response is filled only
 * through SetResponse and emptied by ReceiveResponse. So ExecuteCommand returns a response only if
 * SetResponse runs between the clearing and the receive, for example inside an overriding
 * SendCommand.
 */
using System;
using System.Collections.Generic;

using Obnenex;
using LogLevel = Obnenex.SystemLog.LogLevels;

namespace DeviceIO {
  public class DeviceDriver : CommunicationProcess {
    public static bool Debug = false;

    /// <summary>
    /// Single slot for the latest response given to SetResponse; ReceiveResponse hands it out once
    /// and empties it.
    /// </summary>
    private Response _response = null;
    /// <summary>
    /// Becomes true only after both base.Start and device registration succeed, and every command
    /// method checks it first.
    /// </summary>
    private bool _started = false;

    public DeviceDriver(string name, Connection connection) : base(name, connection) {
      if (Debug) SystemLog.Debug(string.Format("DeviceDriver.Constructor( {0} )", connection), false);
    }

    public override string ToString() {
      return ThisString;
    }

    private string ThisString {
      get {
        // The base description is added only when logging is at Debug level or finer.
        if (SystemLog.LogLevel >= LogLevel.Debug) {
          return string.Format("DeviceDriver()::{0}", base.ToString());
        }
        else {
          return string.Format("DeviceDriver()");
        }
      }
    }

    //**********
    // a main program calls Start() to make sure the driver is started and Stop() to make it stopped
    //
    public override bool Start() {
      bool ok = false;
      if (Debug) SystemLog.Debug(string.Format("{0}.Start()", ThisString), false);
      // Calling Start on a driver that is already started logs a warning and returns false, not
      // true.
      if (!IsStarted()) {
        if (base.Start()) {
          // If the device refuses the registration, the base is stopped again, so a failed Start
          // leaves nothing running.
          if (Connection.Port.Device.RegisterDriver(this)) {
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
        // Errors from unregistering are swallowed so that the flag is still cleared and base.Stop
        // still runs.
        try {
          Connection.Port.Device.UnregisterDriver(this);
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
    // a main program calles ExecuteCommand() to sequentially execute commands
    // ExecuteCommnad() calls SendCommand() followed by ReceiveResponse()
    //
    public virtual bool SendCommand(Command command) {
      bool ok = false;
      if (IsStarted()) {
        SystemLog.Info(string.Format("{0}.SendCommand( {1} )", ThisString, command), false);
        // The base version transmits nothing; it only logs and reports success while started.
        ok = true;
      }
      else {
        SystemLog.Error(string.Format("{0}.SendCommand( {1} ): not started", ThisString, command), false);
      }
      return ok;
    }

    public virtual Response ReceiveResponse() {
      Response response = null;
      if (IsStarted()) {
        // Take and clear: a second call with no SetResponse in between returns null.
        response = _response;
        _response = null;
        if (response != null) {
          // Only responses worth noting are logged at Info: a failed response, one with an error
          // message, or one carrying data; a plain OK without data is not logged.
          if (!response.IsOK() || response.HasErrorMessage() || response.HasData()) {
            SystemLog.Info(string.Format("{0}.ReceiveResponse() returns {1}", ThisString, response.ToString()), false);
          }
        }
        else {
          if (Debug) SystemLog.Debug(string.Format("{0}.ReceiveResponse(): returns no response", ThisString), false);
        }
      }
      else {
        SystemLog.Error(string.Format("{0}.ReceiveResponse(): not started", ThisString), false);
      }
      return response;
    }

    // Communicate with the device
    //
    // a main program calles ExecuteCommand() to execute a command and receive its response
    //
    public virtual Response ExecuteCommand(Command command) {
      if (Debug) SystemLog.Debug(string.Format("{0}.ExecuteCommand( {1} )", ThisString, command), false);
      Response response = null;
      if (IsStarted()) {
        // The Release in the finally block pairs with this Claim, so an exception from SendCommand
        // or ReceiveResponse does not leave the process claimed.
        Claim(-1);
        try {
          // Drops any response left over from an earlier command, so the result can only come from
          // this command.
          _response = null;
          if (SendCommand(command)) {
            response = ReceiveResponse();
          }
        }
        finally {
          Release();
        }
      }
      else {
        SystemLog.Warning(string.Format("{0}: not started", string.Format("{0}.ExecuteCommand( {1} )", ThisString, command)), false);
      }
      return response;
    }

    //**********
    // a derived class sets the response
    //
    protected virtual void SetResponse(Response response) {
      if (Debug) SystemLog.Debug(string.Format("{0}.SetResponse( {1})", ThisString, response), false);
      // Overwrites any response that has not yet been received.
      _response = response;
    }

    //**********
    // pass on to the device
    //
    public List<DeviceInterface> ClaimInterfaces(int millisecondsTimeout = -1) { return Connection.Port.Device.ClaimInterfaces(millisecondsTimeout); }
  }
}
