/*
 * Connects the Ptz service to the message framework. A table keyed by name pairs each PTZ function
 * with a command decoder and a response decoder. RegisterService gives ServiceManager the generic
 * PtzCommand.Decode and PtzResponse.Decode, and these pass that table to Command.Decode and
 * Response.Decode. Functions whose reply carries no payload use DecodeStatus, which builds a bare
 * PtzResponse from the function name and error fields. PtzContinuousMoveCommand follows the
 * pattern used by each command: a Function constant, XML encoding of its argument, and a static
 * Decode listed in the table.
 */
using System.Collections.Generic;
using Obnenex;

namespace DeviceIO
{
  public class PtzMessage
  {
    public const string Service = "Ptz";

    /// <summary>
    /// Nineteen functions are listed, and each key should equal the Function string of the command
    /// it decodes. The first delegate decodes the command, and the second decodes its response.
    /// </summary>
    public static readonly ObjectTree Decoders = new ObjectTree(new List<KeyValuePair<string, object>>
    {
      new KeyValuePair<string, object>("ContinuousMove", new Message.Decoder(PtzContinuousMoveCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("AbsoluteMove", new Message.Decoder(PtzAbsoluteMoveCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("RelativeMove", new Message.Decoder(PtzRelativeMoveCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("GetStatus", new Message.Decoder(PtzGetStatusCommand.Decode, PtzGetStatusResponse.Decode)),
      new KeyValuePair<string, object>("GetPanPosition", new Message.Decoder(PtzGetPanPositionCommand.Decode, PtzGetPanPositionResponse.Decode)),
      new KeyValuePair<string, object>("GetTiltPosition", new Message.Decoder(PtzGetTiltPositionCommand.Decode, PtzGetTiltPositionResponse.Decode)),
      new KeyValuePair<string, object>("GetZoomPosition", new Message.Decoder(PtzGetZoomPositionCommand.Decode, PtzGetZoomPositionResponse.Decode)),
      new KeyValuePair<string, object>("SetPreset", new Message.Decoder(PtzSetPresetCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("GotoPreset", new Message.Decoder(PtzGotoPresetCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("GetPresets", new Message.Decoder(PtzGetPresetsCommand.Decode, PtzGetPresetsResponse.Decode)),
      new KeyValuePair<string, object>("ClearPreset", new Message.Decoder(PtzClearPresetCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("ClearPresets", new Message.Decoder(PtzClearPresetsCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("GotoHomePosition", new Message.Decoder(PtzGotoHomePositionCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("SetHomePosition", new Message.Decoder(PtzSetHomePositionCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("ControlAux", new Message.Decoder(PtzControlAuxCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("ControlFocus", new Message.Decoder(PtzControlFocusCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("ControlIris", new Message.Decoder(PtzControlIrisCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("Stop", new Message.Decoder(PtzStopCommand.Decode, PtzResponse.DecodeStatus)),
      new KeyValuePair<string, object>("GetCapabilities", new Message.Decoder(PtzGetCapabilitiesCommand.Decode, PtzGetCapabilitiesResponse.Decode))
    });

    /// <summary>
    /// Passes ServiceManager's boolean result back unchanged; UnregisterService removes the service
    /// under the same name.
    /// </summary>
    public static bool RegisterService()
    {
      return ServiceManager.RegisterService(PtzMessage.Service, PtzCommand.Decode, PtzResponse.Decode);
    }

    public static void UnregisterService()
    {
      ServiceManager.UnregisterService(Service);
    }
  }

  public class PtzCommand : Command
  {
    /// <summary>
    /// Holds the same text as PtzMessage.Service; the base constructor is given PtzMessage.Service,
    /// not this constant.
    /// </summary>
    public const string Service = "Ptz";

    public PtzCommand(string function)
      : base(PtzMessage.Service, function)
    {
    }

    public static Command Decode(MyXmlNode commandNode, string function)
    {
      return Command.Decode(PtzMessage.Decoders, commandNode, function);
    }

    /// <summary>
    /// Builds a plain PtzResponse for this command's function, carrying the given error code and
    /// message.
    /// </summary>
    public override Response NewResponse(int errorCode, string errorMessage)
    {
      return new PtzResponse(Function, errorCode, errorMessage);
    }
  }

  public class PtzResponse : Response
  {
    public PtzResponse(string function, int errorCode, string errorMessage)
      : base(PtzMessage.Service, function, errorCode, errorMessage, null)
    {
    }

    public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog = null)
    {
      return Response.Decode(PtzMessage.Service, PtzMessage.Decoders, responseNode, function, errorCode, errorMessage, responseLog);
    }

    /// <summary>
    /// Ignores responseNode and responseLog, because these replies carry only status; it keeps just
    /// the function name and the error fields.
    /// </summary>
    public static Response DecodeStatus(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
    {
      return new PtzResponse(function, errorCode, errorMessage);
    }

  }

  public class PtzContinuousMoveCommand : PtzCommand
  {
    public const string Function = "ContinuousMove";

    public const string TagSpeed = "Speed";

    public PtzContinuousMoveCommand(PtzSpeed speed)
      : base(Function)
    {
      m_speed = speed;
    }

    public override string ArgumentsString
    {
      get
      {
        return m_speed != null ? m_speed.ToString() : null;
      }
    }

    public PtzSpeed Speed
    {
      get { return m_speed; }
    }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode node = base.Encode(log);
      // With no speed, no Speed child is written.
      if (m_speed != null)
        m_speed.Encode(node, TagSpeed);
      return node;
    }

    public static Command Decode(MyXmlNode commandNode)
    {
      // The Speed child goes through PtzSpeed.Decode, and when that yields null the whole command
      // decodes to null instead of to a move with no speed.
      PtzSpeed speed = PtzSpeed.Decode(commandNode.GetChild(TagSpeed), TagSpeed);
      if (speed == null)
        return null;
      else
        return new PtzContinuousMoveCommand(speed);
    }

    private PtzSpeed m_speed;
  }
}
