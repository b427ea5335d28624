using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Obnenex {
  // ####################
  // # ProcessMessage
  // ####################
  /// <summary>
  /// The "Process" service: starting programs, listing the running processes and controlling the
  /// machine (shutdown, reboot, logoff, lock) on the machine of an RcCommandServer.
  /// </summary>
  public class ProcessMessage {
    public const string Service = "Process";

    public const string StartFunction    = "Start";
    public const string GetListFunction  = "GetList";
    public const string ShutdownFunction = "Shutdown";
    public const string RebootFunction   = "Reboot";
    public const string LogoffFunction   = "Logoff";
    public const string LockFunction     = "Lock";

    #region Rights
    /// <summary>
    /// Shut down, reboot, log off or lock the machine.
    /// </summary>
    public static readonly User.Right MachineControlRight = new User.Right("Process.MachineControl");
    /// <summary>
    /// Start a program.
    /// </summary>
    public static readonly User.Right StartProcessRight = new User.Right("Process.Start");
    /// <summary>
    /// List the running processes.
    /// </summary>
    public static readonly User.Right ReadProcessesRight = new User.Right("Process.Read");
    #endregion

    public static bool RegisterService() {
      return ServiceManager.RegisterService(Service, new DecodeCommand(ProcessCommand.DecodeProcessCommand), new DecodeResponse(ProcessResponse.DecodeProcessResponse));
    }

    public static void UnregisterService() {
      ServiceManager.UnregisterService(Service);
    }
  }

  // ####################
  // # ProcessCommand
  // ####################
  public class ProcessCommand: Command {
    public ProcessCommand(string function):
     base(ProcessMessage.Service, function) {
    }

    /// <summary>
    /// Null for an unknown function or a command that does not decode.
    /// </summary>
    public static Command DecodeProcessCommand(MyXmlNode commandNode, string function) {
      switch (function) {
        case ProcessMessage.StartFunction:    return ProcessStartCommand.DecodeProcessStartCommand(commandNode);
        case ProcessMessage.GetListFunction:  return ProcessGetListCommand.DecodeProcessGetListCommand(commandNode);
        case ProcessMessage.ShutdownFunction: return ShutdownCommand.DecodeProcessShutdownCommand(commandNode);
        case ProcessMessage.RebootFunction:   return RebootCommand.DecodeProcessRebootCommand(commandNode);
        case ProcessMessage.LogoffFunction:   return LogoffCommand.DecodeProcessLogoffCommand(commandNode);
        case ProcessMessage.LockFunction:     return LockCommand.DecodeProcessLockCommand(commandNode);
      }
      return null;
    }
  }

  // ####################
  // # ProcessStartCommand
  // ####################
  /// <summary>
  /// Starts a program on the server: the first item of the command line is the program, the others
  /// its arguments.
  /// </summary>
  public class ProcessStartCommand: ProcessCommand {
    #region Xml tags
    public const string CommandLineTag = "CommandLine";
    public const string ArgumentTag    = "Argument";
    #endregion

    private List<string> _commandLine;

    public ProcessStartCommand(List<string> commandLine):
     this(ProcessMessage.StartFunction, commandLine) {
    }

    /// <summary>
    /// For the commands that start a given program under a function of their own.
    /// </summary>
    protected ProcessStartCommand(string function, List<string> commandLine):
     base(function) {
      _commandLine = commandLine;
    }

    #region Public properties
    public List<string> CommandLine {
      get {return _commandLine;}
    }

    public override string ArgumentsString {
      get {return string.Format("commandLine = {0}", string.Join(" ", _commandLine));}
    }
    #endregion

    #region Methods
    public override MyXmlNode Encode(Log log = null) {
      var node = base.Encode(log);

      var commandLineNode = new MyXmlNode(CommandLineTag, (string)null);
      foreach (var argument in _commandLine) {
        commandLineNode.AddChild(new MyXmlNode(ArgumentTag, argument));
      }
      node.AddChild(commandLineNode);

      return node;
    }

    /// <summary>
    /// Null without a command line or with an empty one.
    /// </summary>
    public static Command DecodeProcessStartCommand(MyXmlNode commandNode) {
      var commandLineNode = commandNode.GetChild(CommandLineTag);
      if (commandLineNode == null) {
        return null;
      }

      var commandLine = new List<string>();
      foreach (var argumentNode in commandLineNode.GetChildren(ArgumentTag)) {
        commandLine.Add(argumentNode.Value ?? "");
      }
      if (commandLine.Count == 0) {
        return null;
      }

      return new ProcessStartCommand(commandLine);
    }

    /// <summary>
    /// Arguments joined for the process start: an argument with blanks or quotes is quoted.
    /// </summary>
    public static string JoinArguments(IEnumerable<string> arguments) {
      var builder = new StringBuilder();
      foreach (var argument in arguments) {
        if (builder.Length > 0) {
          builder.Append(' ');
        }
        if (argument.Length > 0 && argument.IndexOfAny(new char[] {' ', '\t', '"'}) < 0) {
          builder.Append(argument);
        }
        else {
          builder.Append('"').Append(argument.Replace("\"", "\\\"")).Append('"');
        }
      }
      return builder.ToString();
    }

    public override void ServerSideExecute(RcServer server, RcXmlConnection connection, Log log = null) {
      Response response;
      try {
        var startInfo = new ProcessStartInfo(_commandLine[0], JoinArguments(_commandLine.GetRange(1, _commandLine.Count - 1)));
        startInfo.UseShellExecute = false;
        using (Process process = Process.Start(startInfo)) {
          if (log != null) {
            log.Info(string.Format("{0}: started process {1}", this, process != null ? process.Id.ToString() : "?"));
          }
        }
        response = new ProcessResponse(Function, 0, null);
      }
      catch (Exception exception) {
        response = new ExceptionResponse(ProcessMessage.Service, Function, exception);
      }

      response.Encode(log);
      connection.Write(response.Xml);
    }

    public override User.Right GetRequiredRight() {
      return ProcessMessage.StartProcessRight;
    }
    #endregion
  }

  // ####################
  // # ProcessGetListCommand
  // ####################
  /// <summary>
  /// Lists the processes running on the server; answered with a ProcessGetListResponse.
  /// </summary>
  public class ProcessGetListCommand: ProcessCommand {
    public ProcessGetListCommand():
     base(ProcessMessage.GetListFunction) {
    }

    public static Command DecodeProcessGetListCommand(MyXmlNode commandNode) {
      return new ProcessGetListCommand();
    }

    public override void ServerSideExecute(RcServer server, RcXmlConnection connection, Log log = null) {
      Response response;
      try {
        var processes = new List<ProcessInfo>();
        foreach (Process process in Process.GetProcesses()) {
          using (process) {
            processes.Add(new ProcessInfo(process));
          }
        }
        response = new ProcessGetListResponse(processes);
      }
      catch (Exception exception) {
        response = new ExceptionResponse(ProcessMessage.Service, Function, exception);
      }

      response.Encode(log);
      connection.Write(response.Xml);
    }

    public override User.Right GetRequiredRight() {
      return ProcessMessage.ReadProcessesRight;
    }
  }

  // ####################
  // # ProcessResponse
  // ####################
  public class ProcessResponse: Response {
    public ProcessResponse(string function, int errorCode, string errorMessage):
     base(ProcessMessage.Service, function, errorCode, errorMessage, null) {
    }

    /// <summary>
    /// A response that is not OK decodes to a plain Response; GetList to its list, the others to
    /// the status only.
    /// </summary>
    public static Response DecodeProcessResponse(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog = null) {
      if (errorCode != 0) {
        return new Response(ProcessMessage.Service, function, errorCode, errorMessage, responseLog);
      }
      switch (function) {
        case ProcessMessage.GetListFunction:
          return ProcessGetListResponse.DecodeProcessGetListResponse(responseNode, errorCode, errorMessage);
        case ProcessMessage.StartFunction:
        case ProcessMessage.ShutdownFunction:
        case ProcessMessage.RebootFunction:
        case ProcessMessage.LogoffFunction:
        case ProcessMessage.LockFunction:
          return new ProcessResponse(function, errorCode, errorMessage);
      }
      return null;
    }
  }

  // ####################
  // # ProcessInfo
  // ####################
  /// <summary>
  /// A running process: its id and name.
  /// </summary>
  public class ProcessInfo {
    #region Xml tags
    public const string Tag     = "ProcessInfo";
    public const string IdTag   = "Id";
    public const string NameTag = "Name";
    #endregion

    private int    _id;
    private string _name;

    public ProcessInfo(int id, string name) {
      _id = id;
      _name = name;
    }

    public ProcessInfo(Process process):
     this(process.Id, process.ProcessName) {
    }

    public int Id {
      get {return _id;}
    }

    public string Name {
      get {return _name;}
    }

    public override string ToString() {
      return string.Format("{0} ( {1} )", _name, _id);
    }

    /// <summary>
    /// Adds a ProcessInfo node to the parent.
    /// </summary>
    public MyXmlNode Encode(MyXmlNode parentNode) {
      var node = new MyXmlNode(Tag, (string)null);
      node.AddChild(new MyXmlNode(IdTag, _id.ToString(CultureInfo.InvariantCulture)));
      node.AddChild(new MyXmlNode(NameTag, _name));
      parentNode.AddChild(node);
      return node;
    }

    /// <summary>
    /// Reads a ProcessInfo node itself (not its parent); null without a valid id.
    /// </summary>
    public static ProcessInfo Decode2(MyXmlNode processInfoNode) {
      var idNode = processInfoNode.GetChild(IdTag);
      int id;
      if (idNode == null || !int.TryParse(idNode.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id)) {
        return null;
      }
      var nameNode = processInfoNode.GetChild(NameTag);
      return new ProcessInfo(id, nameNode != null ? nameNode.Value : null);
    }
  }
}
