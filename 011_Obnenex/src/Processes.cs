using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace Obnenex {
  // ####################
  // # ProcessGetListResponse
  // ####################
  public class ProcessGetListResponse: ProcessResponse {
    #region Xml tags
    // Main node tag
    public const string  ProcessesTag          = "Processes";
    #endregion

    #region Data members
    /// <summary>
    /// Null is allowed here; Encode then writes an empty Processes node and ArgumentsString reports
    /// a count of 0.
    /// </summary>
    private List<ProcessInfo> _processes;
    #endregion

    /// <summary>
    /// The GetList response always reports success: error code 0 and no message.
    /// </summary>
    public ProcessGetListResponse(List<ProcessInfo> processes):
     base("GetList", 0, null) {
      _processes = processes;
    }

    #region Public properties
    public List<ProcessInfo> Processes {
      get {return _processes;}
    }

    public override string ArgumentsString {
      get {return string.Format("Processes.Count = {0}", _processes != null ? _processes.Count : 0);}
    }
    #endregion

    #region Methods
    // Overrides
    public override MyXmlNode Encode(Log log = null) {
      var node = base.Encode(log);

      // The Processes node is added even when the list is null or empty, so a decoder can tell an
      // empty list from a malformed response.
      var processesNode = new MyXmlNode(ProcessesTag, (string)null);
      if (_processes != null) {
        foreach (var processInfo in _processes) {
          processInfo.Encode(processesNode);
        }
      }
      node.AddChild(processesNode);

      return node;
    }

    // Static methods
    public static Response DecodeProcessGetListResponse(MyXmlNode responseNode, int errorCode, string errorMessage) {
      // A response without a Processes node decodes to null rather than to an empty list.
      var processesNode = responseNode.GetChild(ProcessesTag);
      if (processesNode == null) {
        return null;
      }

      List<ProcessInfo> processes = new List<ProcessInfo>();
      var processInfoNodes = processesNode.GetChildren("ProcessInfo");
      if (processInfoNodes != null) {
        foreach (var processInfoNode in processInfoNodes) {
          // Entries that Decode2 rejects are dropped, so the decoded count can be smaller than the
          // number of ProcessInfo nodes.
          var processInfo = ProcessInfo.Decode2(processInfoNode);
          if (processInfo != null) {
            processes.Add(processInfo);
          }
        }
      }

      return new ProcessGetListResponse(processes);
    }
    #endregion
  }

  // ####################
  // # ShutdownCommand
  // ####################
  public class ShutdownCommand: ProcessStartCommand {
    /// <summary>
    /// Runs "shutdown /s /t 0": power off with a zero-second delay.
    /// </summary>
    public ShutdownCommand():
     base(ProcessMessage.ShutdownFunction, new List<string>{"shutdown", "/s", "/t", "0"}) {
    }

    public static Command DecodeProcessShutdownCommand(MyXmlNode commandNode) {
      return new ShutdownCommand();
    }

    public override User.Right GetRequiredRight() {
      return ProcessMessage.MachineControlRight;
    }
  }

  // ####################
  // # RebootCommand
  // ####################
  public class RebootCommand: ProcessStartCommand {
    /// <summary>
    /// Same as ShutdownCommand but with /r, so the machine restarts with no delay.
    /// </summary>
    public RebootCommand():
     base(ProcessMessage.RebootFunction, new List<string>{"shutdown", "/r", "/t", "0"}) {
    }

    public static Command DecodeProcessRebootCommand(MyXmlNode commandNode) {
      return new RebootCommand();
    }

    public override User.Right GetRequiredRight() {
      return ProcessMessage.MachineControlRight;
    }
  }

  // ####################
  // # LogoffCommand
  // ####################
  public class LogoffCommand: ProcessCommand {
    // Set to 0 to log off the current user.
    [DllImport("user32", EntryPoint = "ExitWindowsEx")]
    public static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

    public LogoffCommand():
     base("Logoff") {
    }

    public static Command DecodeProcessLogoffCommand(MyXmlNode commandNode) {
      return new LogoffCommand();
    }

    #region Virtual/Overriden methods (Command)
    public override void ServerSideExecute(RcServer server, RcXmlConnection connection, Log log = null) {
      // ExitWindowsEx reports failure through its return value, which is ignored, so the caller
      // gets a success response whether or not the logoff started.
      try {
        ExitWindowsEx(0, 0);
      } catch (Exception) {
      }

      // Send response
      {
        Response response = new ProcessResponse("Logoff", 0, null);

        response.Encode(log);
        connection.Write(response.Xml);
      }
    }

    public override User.Right GetRequiredRight() {
      return ProcessMessage.MachineControlRight;
    }
    #endregion
  }

  // ####################
  // # LockCommand
  // ####################
  public class LockCommand: ProcessCommand {
    [DllImport("user32", EntryPoint = "LockWorkStation")]
    public static extern void LockWorkStation();

    public LockCommand():
     base("Lock") {
    }

    public static Command DecodeProcessLockCommand(MyXmlNode commandNode) {
      return new LockCommand();
    }

    #region Virtual/Overriden methods (Command)
    public override void ServerSideExecute(RcServer server, RcXmlConnection connection, Log log = null) {
      // LockWorkStation's outcome is not checked; the response always carries error code 0.
      try {
        LockWorkStation();
      } catch (Exception) {
      }

      // Send response
      {
        Response response = new ProcessResponse("Lock", 0, null);

        response.Encode(log);
        connection.Write(response.Xml);
      }
    }

    public override User.Right GetRequiredRight() {
      return ProcessMessage.MachineControlRight;
    }
    #endregion
  }
}
