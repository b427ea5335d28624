/*
 * Defines the PTZ command and response messages that are carried as MyXmlNode trees. Each command
 * passes its Function name to the base constructor, and each response reuses its command's
 * Function constant, so a request and its reply share one name. Encode calls the base Encode first
 * and then adds argument children under fixed tag names. The static Decode methods read those same
 * tags back, so renaming a tag on one side breaks the other. Decoders for commands with arguments
 * return null when a required argument is absent or unrecognised, while response decoders always
 * build an object and leave absent values null.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace DeviceIO
{
	/// <summary>
	/// Command carrying a target position and an optional speed; the position is required when
	/// decoding, the speed is not.
	/// </summary>
	public class PtzAbsoluteMoveCommand : PtzCommand
	{
		#region Constants
		public const string Function = "AbsoluteMove";
		public const string TagPosition = "Position";
		public const string TagSpeed = "Speed";
		#endregion
		#region Fields
		/// <summary>
		/// May be null when the command is built directly; Encode then skips it and ArgumentsString
		/// shows it as empty text.
		/// </summary>
		private PtzVector m_position;
		private PtzSpeed m_speed;
		#endregion
		#region Construction
		public PtzAbsoluteMoveCommand(PtzVector position, PtzSpeed speed)
			: base(Function)
		{
			m_position = position;
			m_speed = speed;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get
			{
				string positionText = m_position != null ? m_position.ToString() : "";
				string speedText = m_speed != null ? m_speed.ToString() : "";
				// Missing parts become empty text rather than null, so a position with no speed
				// formats as the position's text followed by ", " and nothing after it.
				return String.Format("{0}, {1}", positionText, speedText);
			}
		}
		public PtzVector Position { get { return m_position; } }
		public PtzSpeed Speed { get { return m_speed; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			// The base node comes first, and each value is handed that node and its tag, so it
			// ends up in the same node that Decode later searches with GetChild.
			MyXmlNode node = base.Encode(log);
			if (m_position != null)
				m_position.Encode(node, TagPosition);
			if (m_speed != null)
				m_speed.Encode(node, TagSpeed);
			return node;
		}
		public static Command Decode(MyXmlNode commandNode)
		{
			// Position is mandatory: if decoding it gives null, the whole command is rejected with
			// null, so callers must check the result.
			PtzVector position = PtzVector.Decode(commandNode.GetChild(TagPosition), TagPosition);
			if (position == null)
				return null;
			// Speed is optional; a null result is kept and the command is built without a speed.
			PtzSpeed speed = PtzSpeed.Decode(commandNode.GetChild(TagSpeed), TagSpeed);
			return new PtzAbsoluteMoveCommand(position, speed);
		}
		#endregion
	}

	/// <summary>
	/// Uses the same layout and tags as the absolute move, so its encoded node differs only in the
	/// function name passed to the base.
	/// </summary>
	public class PtzRelativeMoveCommand : PtzCommand
	{
		#region Constants
		public const string Function = "RelativeMove";
		public const string TagPosition = "Position";
		public const string TagSpeed = "Speed";
		#endregion
		#region Fields
		private PtzVector m_position;
		private PtzSpeed m_speed;
		#endregion
		#region Construction
		public PtzRelativeMoveCommand(PtzVector position, PtzSpeed speed)
			: base(Function)
		{
			m_position = position;
			m_speed = speed;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get
			{
				string positionText = m_position != null ? m_position.ToString() : "";
				string speedText = m_speed != null ? m_speed.ToString() : "";
				return String.Format("{0}, {1}", positionText, speedText);
			}
		}
		public PtzVector Position { get { return m_position; } }
		public PtzSpeed Speed { get { return m_speed; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			if (m_position != null)
				m_position.Encode(node, TagPosition);
			if (m_speed != null)
				m_speed.Encode(node, TagSpeed);
			return node;
		}
		public static Command Decode(MyXmlNode commandNode)
		{
			// As with the absolute move, a Position that decodes to null makes Decode return null,
			// while Speed may stay null.
			PtzVector position = PtzVector.Decode(commandNode.GetChild(TagPosition), TagPosition);
			if (position == null)
				return null;
			PtzSpeed speed = PtzSpeed.Decode(commandNode.GetChild(TagSpeed), TagSpeed);
			return new PtzRelativeMoveCommand(position, speed);
		}
		#endregion
	}

	/// <summary>
	/// Carries no arguments in its encoded node; ForcedUpdate lives only on the object, as this
	/// class adds nothing to what the base encodes.
	/// </summary>
	public class PtzGetStatusCommand : PtzCommand
	{
		#region Constants
		public const string Function = "GetStatus";
		#endregion
		#region Fields
		private bool m_forcedUpdate;
		#endregion
		#region Construction
		public PtzGetStatusCommand(bool forcedUpdate = false)
			: base(Function)
		{
			m_forcedUpdate = forcedUpdate;
		}
		#endregion
		#region Public interface
		public bool ForcedUpdate { get { return m_forcedUpdate; } }
		/// <summary>
		/// The node is not read, so a decoded instance always has ForcedUpdate false.
		/// </summary>
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzGetStatusCommand();
		}
		#endregion
	}

	/// <summary>
	/// Reply to GetStatus; its function name comes from PtzGetStatusCommand.Function, so the
	/// request and the reply share one name.
	/// </summary>
	public class PtzGetStatusResponse : PtzResponse
	{
		#region Constants
		public const string TagPosition = "Position";
		#endregion
		#region Fields
		private PtzVector m_position;
		#endregion
		#region Construction
		public PtzGetStatusResponse(int errorCode, string errorMessage, PtzVector position)
			: base(PtzGetStatusCommand.Function, errorCode, errorMessage)
		{
			m_position = position;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			// Returns null, not empty text, when no position is held.
			get { return m_position != null ? m_position.ToString() : null; }
		}
		public PtzVector Position { get { return m_position; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			if (m_position != null)
				m_position.Encode(node, TagPosition);
			return node;
		}
		/// <summary>
		/// Hides the base Decode with the same parameters. Unlike the command decoders, it does not
		/// reject a Position that decodes to null; it builds a response whose Position is null. The
		/// error code and message are passed through unchanged.
		/// </summary>
		public static new Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Obnenex.Log responseLog)
		{
			PtzVector position = PtzVector.Decode(responseNode.GetChild(TagPosition), TagPosition);
			return new PtzGetStatusResponse(errorCode, errorMessage, position);
		}
		#endregion
	}

	/// <summary>
	/// Same pattern as GetStatus: the forced-update flag is not encoded, and Decode ignores the
	/// node.
	/// </summary>
	public class PtzGetPanPositionCommand : PtzCommand
	{
		#region Constants
		public const string Function = "GetPanPosition";
		#endregion
		#region Fields
		private bool m_forcedUpdate;
		#endregion
		#region Construction
		public PtzGetPanPositionCommand(bool forcedUpdate = false)
			: base(Function)
		{
			m_forcedUpdate = forcedUpdate;
		}
		#endregion
		#region Public interface
		public bool ForcedUpdate { get { return m_forcedUpdate; } }
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzGetPanPositionCommand();
		}
		#endregion
	}

	/// <summary>
	/// Reply carrying a single pan value under the PanPosition tag, which is distinct from the
	/// Position tag used by GetStatus.
	/// </summary>
	public class PtzGetPanPositionResponse : PtzResponse
	{
		#region Constants
		public const string TagPosition = "PanPosition";
		#endregion
		#region Fields
		private Vector1D m_panPosition;
		#endregion
		#region Construction
		public PtzGetPanPositionResponse(int errorCode, string errorMessage, Vector1D panPosition)
			: base(PtzGetPanPositionCommand.Function, errorCode, errorMessage)
		{
			m_panPosition = panPosition;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get { return m_panPosition != null ? m_panPosition.ToString() : null; }
		}
		public Vector1D PanPosition { get { return m_panPosition; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			if (m_panPosition != null)
				m_panPosition.Encode(node, TagPosition);
			return node;
		}
		public static new Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Obnenex.Log responseLog)
		{
			// Vector1D.Decode is given the same tag that Encode used; a null result yields a
			// response with no pan value rather than a null response.
			Vector1D panPosition = Vector1D.Decode(responseNode.GetChild(TagPosition), TagPosition);
			return new PtzGetPanPositionResponse(errorCode, errorMessage, panPosition);
		}
		#endregion
	}

	/// <summary>
	/// Like the pan query, the flag is not encoded, so Decode restores the default false.
	/// </summary>
	public class PtzGetTiltPositionCommand : PtzCommand
	{
		#region Constants
		public const string Function = "GetTiltPosition";
		#endregion
		#region Fields
		private bool m_forcedUpdate;
		#endregion
		#region Construction
		public PtzGetTiltPositionCommand(bool forcedUpdate = false)
			: base(Function)
		{
			m_forcedUpdate = forcedUpdate;
		}
		#endregion
		#region Public interface
		public bool ForcedUpdate { get { return m_forcedUpdate; } }
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzGetTiltPositionCommand();
		}
		#endregion
	}

	/// <summary>
	/// Tilt counterpart of the pan reply, keyed by the TiltPosition tag; its ArgumentsString gives
	/// null when no value is held.
	/// </summary>
	public class PtzGetTiltPositionResponse : PtzResponse
	{
		#region Constants
		public const string TagPosition = "TiltPosition";
		#endregion
		#region Fields
		private Vector1D m_tiltPosition;
		#endregion
		#region Construction
		public PtzGetTiltPositionResponse(int errorCode, string errorMessage, Vector1D tiltPosition)
			: base(PtzGetTiltPositionCommand.Function, errorCode, errorMessage)
		{
			m_tiltPosition = tiltPosition;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get { return m_tiltPosition != null ? m_tiltPosition.ToString() : null; }
		}
		public Vector1D TiltPosition { get { return m_tiltPosition; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			if (m_tiltPosition != null)
				m_tiltPosition.Encode(node, TagPosition);
			return node;
		}
		public static new Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Obnenex.Log responseLog)
		{
			Vector1D tiltPosition = Vector1D.Decode(responseNode.GetChild(TagPosition), TagPosition);
			return new PtzGetTiltPositionResponse(errorCode, errorMessage, tiltPosition);
		}
		#endregion
	}

	/// <summary>
	/// Zoom query with the same unencoded forced-update flag as the pan and tilt queries.
	/// </summary>
	public class PtzGetZoomPositionCommand : PtzCommand
	{
		#region Constants
		public const string Function = "GetZoomPosition";
		#endregion
		#region Fields
		private bool m_forcedUpdate;
		#endregion
		#region Construction
		public PtzGetZoomPositionCommand(bool forcedUpdate = false)
			: base(Function)
		{
			m_forcedUpdate = forcedUpdate;
		}
		#endregion
		#region Public interface
		public bool ForcedUpdate { get { return m_forcedUpdate; } }
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzGetZoomPositionCommand();
		}
		#endregion
	}

	/// <summary>
	/// Zoom reply under the ZoomPosition tag; encoding skips the child when the value is null, and
	/// decoding turns a missing value back into null.
	/// </summary>
	public class PtzGetZoomPositionResponse : PtzResponse
	{
		#region Constants
		public const string TagPosition = "ZoomPosition";
		#endregion
		#region Fields
		private Vector1D m_zoomPosition;
		#endregion
		#region Construction
		public PtzGetZoomPositionResponse(int errorCode, string errorMessage, Vector1D zoomPosition)
			: base(PtzGetZoomPositionCommand.Function, errorCode, errorMessage)
		{
			m_zoomPosition = zoomPosition;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get { return m_zoomPosition != null ? m_zoomPosition.ToString() : null; }
		}
		public Vector1D ZoomPosition { get { return m_zoomPosition; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			if (m_zoomPosition != null)
				m_zoomPosition.Encode(node, TagPosition);
			return node;
		}
		public static new Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Obnenex.Log responseLog)
		{
			Vector1D zoomPosition = Vector1D.Decode(responseNode.GetChild(TagPosition), TagPosition);
			return new PtzGetZoomPositionResponse(errorCode, errorMessage, zoomPosition);
		}
		#endregion
	}

	/// <summary>
	/// Command naming a preset to store; Decode requires the Preset child.
	/// </summary>
	public class PtzSetPresetCommand : PtzCommand
	{
		#region Constants
		public const string Function = "SetPreset";
		public const string TagPreset = "Preset";
		#endregion
		#region Fields
		private PtzPreset m_preset;
		#endregion
		#region Construction
		public PtzSetPresetCommand(PtzPreset preset)
			: base(PtzSetPresetCommand.Function)
		{
			m_preset = preset;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get { return m_preset != null ? m_preset.ToString() : null; }
		}
		public PtzPreset Preset { get { return m_preset; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			if (m_preset != null)
				m_preset.Encode(node, TagPreset);
			return node;
		}
		public static Command Decode(MyXmlNode commandNode)
		{
			// If the Preset child does not decode, null is returned instead of a command with no
			// preset.
			PtzPreset preset = PtzPreset.Decode(commandNode.GetChild(TagPreset), TagPreset);
			if (preset == null)
				return null;
			return new PtzSetPresetCommand(preset);
		}
		#endregion
	}

	/// <summary>
	/// Uses the same Preset tag as SetPreset, so only the function name tells the two apart in the
	/// encoded node.
	/// </summary>
	public class PtzGotoPresetCommand : PtzCommand
	{
		#region Constants
		public const string Function = "GotoPreset";
		public const string TagPreset = "Preset";
		#endregion
		#region Fields
		private PtzPreset m_preset;
		#endregion
		#region Construction
		public PtzGotoPresetCommand(PtzPreset preset)
			: base(PtzGotoPresetCommand.Function)
		{
			m_preset = preset;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get { return m_preset != null ? m_preset.ToString() : null; }
		}
		public PtzPreset Preset { get { return m_preset; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			if (m_preset != null)
				m_preset.Encode(node, TagPreset);
			return node;
		}
		public static Command Decode(MyXmlNode commandNode)
		{
			PtzPreset preset = PtzPreset.Decode(commandNode.GetChild(TagPreset), TagPreset);
			if (preset == null)
				return null;
			return new PtzGotoPresetCommand(preset);
		}
		#endregion
	}

	/// <summary>
	/// Argument-free query; its Function name is reused by PtzGetPresetsResponse.
	/// </summary>
	public class PtzGetPresetsCommand : PtzCommand
	{
		#region Constants
		public const string Function = "GetPresets";
		#endregion
		#region Construction
		public PtzGetPresetsCommand()
			: base(Function)
		{
		}
		#endregion
		#region Public interface
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzGetPresetsCommand();
		}
		#endregion
	}

	/// <summary>
	/// Reply listing presets inside a Presets wrapper node, with one Preset child per entry.
	/// </summary>
	public class PtzGetPresetsResponse : PtzResponse
	{
		#region Constants
		public const string TagPresets = "Presets";
		public const string TagPreset = "Preset";
		#endregion
		#region Fields
		/// <summary>
		/// Null and empty mean different things after decoding: null when the Presets wrapper was
		/// absent, empty when it held no decodable entries.
		/// </summary>
		private List<PtzPreset> m_presets;
		#endregion
		#region Construction
		public PtzGetPresetsResponse(int errorCode, string errorMessage, List<PtzPreset> presets)
			: base(PtzGetPresetsCommand.Function, errorCode, errorMessage)
		{
			m_presets = presets;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			// Shows a count, so a list of three gives "3 presets", and it shows "(null)" when
			// there is no list.
			get { return m_presets != null ? String.Format("{0} presets", m_presets.Count) : "(null)"; }
		}
		public List<PtzPreset> Presets { get { return m_presets; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			// The wrapper is created even for a null or empty list, so decoding this node gives an
			// empty list, never null.
			MyXmlNode presetsNode = new MyXmlNode(TagPresets, null);
			// Every entry is dereferenced, so the list must not contain null elements; entries are
			// written into the wrapper before it is attached to the response node.
			if (m_presets != null)
				foreach (PtzPreset preset in m_presets)
					preset.Encode(presetsNode, TagPreset);
			node.AddChild(presetsNode);
			return node;
		}
		public static new Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Obnenex.Log responseLog)
		{
			// Stays null only when the Presets wrapper is missing.
			List<PtzPreset> presets = null;
			MyXmlNode presetsNode = responseNode.GetChild(TagPresets);
			if (presetsNode != null)
			{
				presets = new List<PtzPreset>();
				List<MyXmlNode> presetChildren = presetsNode.GetChildren(TagPreset);
				// A null result from GetChildren is treated like having no children, which leaves
				// an empty list.
				if (presetChildren != null)
					foreach (MyXmlNode presetNode in presetChildren)
					{
						PtzPreset preset = PtzPreset.Decode(presetNode, TagPreset);
						// Entries that fail to decode are dropped silently: three Preset children
						// with one bad entry give a list of two and an ArgumentsString of "2
						// presets".
						if (preset != null)
							presets.Add(preset);
					}
			}
			return new PtzGetPresetsResponse(errorCode, errorMessage, presets);
		}
		#endregion
	}

	/// <summary>
	/// Needs a preset just like SetPreset and GotoPreset, and is rejected on decode without one.
	/// </summary>
	public class PtzClearPresetCommand : PtzCommand
	{
		#region Constants
		public const string Function = "ClearPreset";
		public const string TagPreset = "Preset";
		#endregion
		#region Fields
		private PtzPreset m_preset;
		#endregion
		#region Construction
		public PtzClearPresetCommand(PtzPreset preset)
			: base(Function)
		{
			m_preset = preset;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get { return m_preset != null ? m_preset.ToString() : null; }
		}
		public PtzPreset Preset { get { return m_preset; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			if (m_preset != null)
				m_preset.Encode(node, TagPreset);
			return node;
		}
		public static Command Decode(MyXmlNode commandNode)
		{
			PtzPreset preset = PtzPreset.Decode(commandNode.GetChild(TagPreset), TagPreset);
			if (preset == null)
				return null;
			return new PtzClearPresetCommand(preset);
		}
		#endregion
	}

	/// <summary>
	/// Clears presets without arguments; the node holds only what the base encodes.
	/// </summary>
	public class PtzClearPresetsCommand : PtzCommand
	{
		#region Constants
		public const string Function = "ClearPresets";
		#endregion
		#region Construction
		public PtzClearPresetsCommand()
			: base(Function)
		{
		}
		#endregion
		#region Public interface
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzClearPresetsCommand();
		}
		#endregion
	}

	/// <summary>
	/// No arguments; Decode ignores the node and builds a fresh instance.
	/// </summary>
	public class PtzGotoHomePositionCommand : PtzCommand
	{
		#region Constants
		public const string Function = "GotoHomePosition";
		#endregion
		#region Construction
		public PtzGotoHomePositionCommand()
			: base(Function)
		{
		}
		#endregion
		#region Public interface
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzGotoHomePositionCommand();
		}
		#endregion
	}

	/// <summary>
	/// No arguments, encoded and decoded the same way as GotoHomePosition apart from the function
	/// name.
	/// </summary>
	public class PtzSetHomePositionCommand : PtzCommand
	{
		#region Constants
		public const string Function = "SetHomePosition";
		#endregion
		#region Construction
		public PtzSetHomePositionCommand()
			: base(Function)
		{
		}
		#endregion
		#region Public interface
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzSetHomePositionCommand();
		}
		#endregion
	}

	/// <summary>
	/// Switches a numbered auxiliary output; both the number and the on/off state are required when
	/// decoding.
	/// </summary>
	public class PtzControlAuxCommand : PtzCommand
	{
		#region Constants
		public const string Function = "ControlAux";

		public const string TagAuxNumber = "AuxNumber";
		public const string TagAuxControl = "AuxControl";

		/// <summary>
		/// Wire text for the aux state; GetAuxControlFromText matches it exactly and
		/// case-sensitively, so "on" is not accepted.
		/// </summary>
		public const string AuxControlOffText = "Off";
		public const string AuxControlOnText = "On";
		/// <summary>
		/// Written for any value other than Off or On; GetAuxControlFromText does not accept it, so
		/// such a command cannot be decoded back.
		/// </summary>
		public const string AuxControlUndefinedText = "Undefined";
		#endregion
		#region Fields
		private int m_auxNumber;
		private AuxControls m_auxControl;
		#endregion
		#region Construction
		public PtzControlAuxCommand(int auxNumber, AuxControls auxControl)
			: base(Function)
		{
			m_auxNumber = auxNumber;
			m_auxControl = auxControl;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get
			{
				// Uses the enum names rather than the wire text, so aux 2 switched On formats as
				// "2, On".
				return String.Format("{0}, {1}", m_auxNumber, m_auxControl);
			}
		}
		public int AuxNumber { get { return m_auxNumber; } }
		public AuxControls AuxControl { get { return m_auxControl; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			// The number node is created without a value and then given the decimal text of the
			// number, which Decode parses back with Int32.TryParse.
			MyXmlNode numberNode = new MyXmlNode(TagAuxNumber, null);
			numberNode.Value = m_auxNumber.ToString();
			node.AddChild(numberNode);
			MyXmlNode controlNode = new MyXmlNode(TagAuxControl, GetAuxControlText(m_auxControl));
			node.AddChild(controlNode);
            return node;
		}
		public static Command Decode(MyXmlNode commandNode)
		{
			// Both initial values are overwritten before use, or the method returns null first.
			int auxNumber = 0;
            AuxControls auxControl = AuxControls.Off;
            MyXmlNode numberNode = commandNode.GetChild(TagAuxNumber);
			// A missing node, a null value, text that is not an integer, or a number outside the
			// Int32 range such as "3000000000" all make Decode return null.
			if (numberNode == null || !Int32.TryParse(numberNode.Value, out auxNumber))
				return null;
			MyXmlNode controlNode = commandNode.GetChild(TagAuxControl);
			if (controlNode == null)
				return null;
			// Unrecognised text maps to -1, which the negative check below catches.
			auxControl = GetAuxControlFromText(controlNode.Value);
			if ((int)auxControl < 0)
				return null;
			return new PtzControlAuxCommand(auxNumber, auxControl);
		}

		/// <summary>
		/// Inverse of GetAuxControlFromText for the two known states; every other value becomes
		/// "Undefined".
		/// </summary>
		public static string GetAuxControlText(AuxControls auxControl)
		{
			switch (auxControl)
			{
				case AuxControls.Off:
					return AuxControlOffText;
				case AuxControls.On:
					return AuxControlOnText;
				default:
					return AuxControlUndefinedText;
			}
		}

		public static AuxControls GetAuxControlFromText(string text)
		{
			if (text == AuxControlOffText)
				return AuxControls.Off;
			if (text == AuxControlOnText)
				return AuxControls.On;
			// Marks unknown text; callers detect it by casting to int and testing for a negative
			// value, as Decode does.
			return (AuxControls)(-1);
		}
		#endregion
	}

	/// <summary>
	/// Sends one focus mode or movement; Decode needs a FocusControl child holding one of the five
	/// known texts.
	/// </summary>
	public class PtzControlFocusCommand : PtzCommand
	{
		#region Constants
		public const string Function = "ControlFocus";

		public const string TagFocusControl = "FocusControl";
		
		public const string FocusControlAutoText = "Auto";
		public const string FocusControlManualText = "Manual";
		public const string FocusControlNearText = "Near";
		public const string FocusControlFarText = "Far";
		public const string FocusControlStopText = "Stop";
		/// <summary>
		/// Only GetFocusControlText produces this text, and the reverse mapping rejects it, so such
		/// a command does not survive a round trip.
		/// </summary>
		public const string FocusControlUndefinedText = "Undefined";
		#endregion
		#region Fields
		private FocusControls m_focusControl;
		#endregion
		#region Construction
		public PtzControlFocusCommand(FocusControls focusControl)
			: base(Function)
		{
			m_focusControl = focusControl;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get
			{
				// Formats the enum name rather than its wire text.
				return String.Format("{0}", m_focusControl);
			}
		}
		public FocusControls FocusControl { get { return m_focusControl; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			// The control is written as the node's value through GetFocusControlText, so
			// FocusControls.Near becomes "Near".
			MyXmlNode focusControlNode = new MyXmlNode(TagFocusControl, GetFocusControlText(m_focusControl));
			node.AddChild(focusControlNode);
			return node;
		}
		public static Command Decode(MyXmlNode commandNode)
		{
            FocusControls focusControl = FocusControls.Auto;
            MyXmlNode focusControlNode = commandNode.GetChild(TagFocusControl);
			if (focusControlNode == null)
				return null;
			// Text "Far" maps to FocusControls.Far; any other text, including a different case or
			// a null value, maps to -1 and the command is rejected.
			focusControl = GetFocusControlFromText(focusControlNode.Value);
			if ((int)focusControl < 0)
				return null;
			return new PtzControlFocusCommand(focusControl);
		}

		public static string GetFocusControlText(FocusControls focusControl)
		{
			switch (focusControl)
			{
				case FocusControls.Auto:
					return FocusControlAutoText;
				case FocusControls.Manual:
					return FocusControlManualText;
				case FocusControls.Near:
					return FocusControlNearText;
				case FocusControls.Far:
					return FocusControlFarText;
				case FocusControls.Stop:
					return FocusControlStopText;
				default:
					return FocusControlUndefinedText;
			}
		}

		/// <summary>
		/// Exact ordinal comparisons against the five text constants, tried in order; the first
		/// match wins.
		/// </summary>
		public static FocusControls GetFocusControlFromText(string text)
		{
			if (text == FocusControlAutoText)
				return FocusControls.Auto;
			if (text == FocusControlManualText)
				return FocusControls.Manual;
			if (text == FocusControlNearText)
				return FocusControls.Near;
			if (text == FocusControlFarText)
				return FocusControls.Far;
			if (text == FocusControlStopText)
				return FocusControls.Stop;
			return (FocusControls)(-1);
		}
		#endregion
	}

	/// <summary>
	/// Mirror of the focus command for the iris, with Open and Close in place of Near and Far.
	/// </summary>
	public class PtzControlIrisCommand : PtzCommand
	{
		#region Constants
		public const string Function = "ControlIris";

		public const string TagIrisControl = "IrisControl";
		
		public const string IrisControlAutoText = "Auto";
		public const string IrisControlManualText = "Manual";
		public const string IrisControlCloseText = "Close";
		public const string IrisControlOpenText = "Open";
		public const string IrisControlStopText = "Stop";
		public const string IrisControlUndefinedText = "Undefined";
		#endregion
		#region Fields
		private IrisControls m_irisControl;
		#endregion
		#region Construction
		public PtzControlIrisCommand(IrisControls irisControl)
			: base(Function)
		{
			m_irisControl = irisControl;
		}
		#endregion
		#region Public interface
		public override string ArgumentsString
		{
			get
			{
				return String.Format("{0}", m_irisControl);
			}
		}
		public IrisControls IrisControl { get { return m_irisControl; } }
		public override MyXmlNode Encode(Obnenex.Log log = null)
		{
			MyXmlNode node = base.Encode(log);
			// Encoding goes through GetIrisControlText, so a value outside the five known ones is
			// written as "Undefined" and later rejected by Decode.
			MyXmlNode irisControlNode = new MyXmlNode(TagIrisControl, GetIrisControlText(m_irisControl));
			node.AddChild(irisControlNode);
			return node;
		}
		public static Command Decode(MyXmlNode commandNode)
		{
            IrisControls irisControl = IrisControls.Auto;
            MyXmlNode irisControlNode = commandNode.GetChild(TagIrisControl);
			if (irisControlNode == null)
				return null;
			// Unknown text gives -1, which the next check turns into a null result.
			irisControl = GetIrisControlFromText(irisControlNode.Value);
			if ((int)irisControl < 0)
				return null;
			return new PtzControlIrisCommand(irisControl);
		}

		public static string GetIrisControlText(IrisControls irisControl)
		{
			switch (irisControl)
			{
				case IrisControls.Auto:
					return IrisControlAutoText;
				case IrisControls.Manual:
					return IrisControlManualText;
				case IrisControls.Open:
					return IrisControlOpenText;
				case IrisControls.Close:
					return IrisControlCloseText;
				case IrisControls.Stop:
					return IrisControlStopText;
				default:
					return IrisControlUndefinedText;
			}
		}

		/// <summary>
		/// Case-sensitive match on the five iris texts; anything else returns -1.
		/// </summary>
		public static IrisControls GetIrisControlFromText(string text)
		{
			if (text == IrisControlAutoText)
				return IrisControls.Auto;
			if (text == IrisControlManualText)
				return IrisControls.Manual;
			if (text == IrisControlOpenText)
				return IrisControls.Open;
			if (text == IrisControlCloseText)
				return IrisControls.Close;
			if (text == IrisControlStopText)
				return IrisControls.Stop;
			return (IrisControls)(-1);
		}
		#endregion
	}

	/// <summary>
	/// Stop carries no arguments; the base node alone describes it.
	/// </summary>
	public class PtzStopCommand : PtzCommand
	{
		#region Constants
		public const string Function = "Stop";
		#endregion
		#region Construction
		public PtzStopCommand()
			: base(Function)
		{
		}
		#endregion
		#region Public interface
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzStopCommand();
		}
		#endregion
	}

	/// <summary>
	/// Capabilities query with no arguments; Decode builds a fresh instance without reading the
	/// node.
	/// </summary>
	public class PtzGetCapabilitiesCommand : PtzCommand
	{
		#region Constants
		public const string Function = "GetCapabilities";
		#endregion
		#region Construction
		public PtzGetCapabilitiesCommand()
			: base(Function)
		{
		}
		#endregion
		#region Public interface
		public static Command Decode(MyXmlNode commandNode)
		{
			return new PtzGetCapabilitiesCommand();
		}
		#endregion
	}
}
