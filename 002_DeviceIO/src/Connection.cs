using Obnenex;
using System;

namespace DeviceIO
{
  /// <summary>
  /// Interface to data connection
  /// </summary>
  public class Connection : IDisposable
  {
    // Port that created this Connection
    private Port _port;

    /// <summary>
    /// Dispose releases only what an override of Dispose(bool) frees. It does not stop the
    /// communication process and does not detach from the port.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ///
    /// remove non-managed resources
    ///
    protected virtual void Dispose(bool disposing) {
    }

    /// <summary>
    /// Optional NetworkClient or alike object for relaying/communication with device
    /// </summary>
    private CommunicationProcess _communicationProcess = null;

    /// <summary>
    /// Internal debugging flag
    /// </summary>
    public static bool Debug = false;

    /// <summary>
    /// Connection Constructor
    /// </summary>
    /// <param name="port">Device interface port</param>
    public Connection(Port port) {
      if (Debug) SystemLog.Debug(string.Format("Connection.Constructor( {0} )", port), false);
      _port = port;
    }

    /// <summary>
    /// Returns details of this instance
    /// </summary>
    public override string ToString() {
      return ThisString;
    }

    /// <summary>
    /// Returns details of this instance
    /// </summary>
    private string ThisString {
      get {
        return string.Format("Connection( {0} )", _port);
      }
    }

    /// <summary>
    /// Closes the connection to the device.
    /// </summary>
    public virtual void Close() {
      if (Debug) SystemLog.Debug(string.Format("{0}.Close()", ThisString), false);
      try {
        // Detaching from the port is separate from Stop, so a started communication process keeps
        // running until Stop is called. Failures while detaching are ignored.
        _port.RemoveConnection(this);
      } catch (Exception) { }
    }

    /// <summary>
    /// The interface port to which this Connection belongs
    /// </summary>
    public Port Port {
      get {
        return _port;
      }
    }

    /// <summary>
    /// Starts this connection.
    /// </summary>
    /// <param name="factory">Factory for the connection process responsible for relaying/processing data</param>
    /// <returns>True iff the Connection was successfully started</returns>
    public virtual bool Start(CommunicationProcessFactory factory) {
      if (Debug) SystemLog.Debug(string.Format("{0}.Start( {1} )", ThisString, factory), false);
      bool success = false;
      // A second Start is refused and logged. The running process is kept, and false is returned
      // even though the connection is running.
      if (!IsStarted()) {
        if (factory != null) {                                              // Verify CommunicationProcessFactory
          _communicationProcess = factory.NewCommunicationProcess(this);    // Create new Communication process
          if (_communicationProcess != null) {                              // Verify CommunicationProcess
            success = _communicationProcess.Start();                        // Start Communication process
            // A process that was created but failed to start is disposed and dropped. This keeps
            // IsStarted false, so Start can be retried.
            if (!success) {
              _communicationProcess.Dispose();
              _communicationProcess = null;
            }
          } else {
            SystemLog.Error(string.Format($"{string.Format("{0}.Start( {1} )", ThisString, factory)}: Failed to create communication process"), false);
          }
        } else {
          SystemLog.Error(string.Format($"{string.Format("{0}.Start( {1} )", ThisString, factory)}: No communication process factory given"), false);
        }
      } else {
        SystemLog.Warning(string.Format($"{string.Format("{0}.Start( {1} )", ThisString, factory)}: already started"), false);
      }
      return success;
    }

    /// <summary>
    /// Stops this device connection.
    /// </summary>
    public virtual void Stop() {
      if (Debug) SystemLog.Debug(string.Format("{0}.Stop()", ThisString), false);
      if (IsStarted()) {
        try {
          // Stop and Dispose each have their own catch, so Dispose still runs when Stop throws.
          // The field is cleared either way, which leaves the connection restartable.
          _communicationProcess.Stop();                     // stop communication process
        } catch (Exception) { }
        try {
          _communicationProcess.Dispose();                  // Dispose communication process
        } catch (Exception) { }
        _communicationProcess = null;                       // Disable it
      } else {
        // Not running
      }
    }

    /// <summary>
    /// Returns true iff the process is running i.e. started
    /// </summary>
    private bool IsStarted() {
      // Started state is exactly whether a process object is held. Start and Stop keep the field
      // null whenever no process is running.
      return _communicationProcess != null;
    }
  }
}
