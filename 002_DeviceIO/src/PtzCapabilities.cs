/*
 * Holds one device's PTZ capability flags plus a count, and converts them to and from a MyXmlNode
 * tree. A new or reset instance has every flag false and PtzCount 0. Copy, Clone and the copy
 * constructor share one private routine that assigns all fourteen properties. Encode writes one
 * child element per property under a node named Tag and then tries to attach that node to a
 * parent. Decode reads each child back on its own, so a missing or unreadable child leaves that
 * property at its default.
 */
using System;

using Obnenex;

namespace DeviceIO {
public class PtzCapabilities : ICloneable {

	#region Constants
	/// <summary>
	/// Public because PtzGetCapabilitiesResponse looks up the capabilities node by this name;
	/// Decode also refuses any node whose name differs from it.
	/// </summary>
	public const string Tag							= "PtzCapabilities";
	/// <summary>
	/// These names are used by both Encode and Decode, so renaming one changes the XML written and
	/// read in the same step.
	/// </summary>
	const string Tag_Supported 						= "Supported";
	const string Tag_PtzCount 						= "PtzCount";
	const string Tag_ContinuousMoveSupported 		= "ContinuousMoveSupported";
	const string Tag_AbsoluteMoveSupported 			= "AbsoluteMoveSupported";
	const string Tag_RelativeMoveSupported 			= "RelativeMoveSupported";
	const string Tag_GetStatusSupported 			= "GetStatusSupported";
	const string Tag_GetPanPositionSupported 		= "GetPanPositionSupported";
	const string Tag_GetTiltPositionSupported 		= "GetTiltPositionSupported";
	const string Tag_GetZoomPositionSupported 		= "GetZoomPositionSupported";
	const string Tag_PresetsSupported 				= "PresetsSupported";
	const string Tag_HomePositionSupported 			= "HomePositionSupported";
	const string Tag_FocusSupported 				= "FocusSupported";
	const string Tag_IrisSupported 					= "IrisSupported";
	const string Tag_AuxSupported 					= "AuxSupported";
	#endregion



	#region Properties
	public bool Supported 					{ get; set; }
	public int PtzCount 					{ get; set; }
	public bool ContinuousMoveSupported 	{ get; set; }
	public bool AbsoluteMoveSupported 		{ get; set; }
	public bool RelativeMoveSupported 		{ get; set; }
	public bool GetStatusSupported 			{ get; set; }
	public bool GetPanPositionSupported 	{ get; set; }
	public bool GetTiltPositionSupported 	{ get; set; }
	public bool GetZoomPositionSupported 	{ get; set; }
	public bool PresetsSupported 			{ get; set; }
	public bool HomePositionSupported 		{ get; set; }
	public bool FocusSupported 				{ get; set; }
	public bool IrisSupported 				{ get; set; }
	public bool AuxSupported 				{ get; set; }
	#endregion



	#region Constructors
	/// <summary>
	/// Starts from the all-false, zero-count state that InitThis sets.
	/// </summary>
	public PtzCapabilities() {
		InitThis();
	}
	/// <summary>
	/// Takes every value from the argument, so passing null throws NullReferenceException; no
	/// InitThis call is needed because CopyThis assigns every property.
	/// </summary>
	public PtzCapabilities(PtzCapabilities ptzCapabilities) {
		CopyThis(ptzCapabilities);
	}
	#endregion

	#region ICloneable
	/// <summary>
	/// Builds the copy through the copy constructor; the result is typed Object, so callers cast it
	/// back to PtzCapabilities.
	/// </summary>
	public virtual Object Clone() {
		return new PtzCapabilities(this);
	}
	#endregion

	
	
	/// <summary>
	/// The constructor calls the private InitThis rather than this virtual method, so a subclass
	/// override of Init does not run during construction.
	/// </summary>
	public virtual void Init() {
		InitThis();
	}
	private void InitThis() {
		Supported = false;
		PtzCount = 0;
		ContinuousMoveSupported = false;
		AbsoluteMoveSupported = false;
		RelativeMoveSupported = false;
		GetStatusSupported = false;
		GetPanPositionSupported = false;
		GetTiltPositionSupported = false;
		GetZoomPositionSupported = false;
		PresetsSupported = false;
		HomePositionSupported = false;
		FocusSupported = false;
		IrisSupported = false;
		AuxSupported = false;
	}
	
	
	
	/// <summary>
	/// Overwrites all fourteen properties from the argument, which must not be null.
	/// </summary>
	public virtual void Copy(PtzCapabilities ptzCapabilities) {
		CopyThis(ptzCapabilities);
	}
	private void CopyThis(PtzCapabilities ptzCapabilities) {
		Supported 					= ptzCapabilities.Supported;
		PtzCount 					= ptzCapabilities.PtzCount;
		ContinuousMoveSupported 	= ptzCapabilities.ContinuousMoveSupported;
		AbsoluteMoveSupported 		= ptzCapabilities.AbsoluteMoveSupported;
		RelativeMoveSupported 		= ptzCapabilities.RelativeMoveSupported;
		GetStatusSupported 			= ptzCapabilities.GetStatusSupported;
		GetPanPositionSupported 	= ptzCapabilities.GetPanPositionSupported;
		GetTiltPositionSupported 	= ptzCapabilities.GetTiltPositionSupported;
		GetZoomPositionSupported 	= ptzCapabilities.GetZoomPositionSupported;
		PresetsSupported 			= ptzCapabilities.PresetsSupported;
		HomePositionSupported 		= ptzCapabilities.HomePositionSupported;
		FocusSupported 				= ptzCapabilities.FocusSupported;
		IrisSupported 				= ptzCapabilities.IrisSupported;
		AuxSupported 				= ptzCapabilities.AuxSupported;
	}
	
	
	
	/// <summary>
	/// Children are added in a fixed order, with values from ToString: bools become "True" or
	/// "False" and PtzCount becomes decimal text. Boolean.Parse and Int32.Parse in Decode read
	/// these forms back, so the values survive an encode and decode.
	/// </summary>
	public virtual MyXmlNode Encode(MyXmlNode parentNode) {
		MyXmlNode ptzCapabilitiesNode	= new MyXmlNode(Tag, null);
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_Supported,					Supported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_PtzCount,					PtzCount.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_ContinuousMoveSupported,		ContinuousMoveSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_AbsoluteMoveSupported,		AbsoluteMoveSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_RelativeMoveSupported,		RelativeMoveSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_GetStatusSupported,			GetStatusSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_GetPanPositionSupported,		GetPanPositionSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_GetTiltPositionSupported,	GetTiltPositionSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_GetZoomPositionSupported,	GetZoomPositionSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_PresetsSupported,			PresetsSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_HomePositionSupported,		HomePositionSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_FocusSupported,				FocusSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_IrisSupported,				IrisSupported.ToString() ));
		ptzCapabilitiesNode.AddChild(new MyXmlNode(Tag_AuxSupported,				AuxSupported.ToString() ));
		
		// parentNode may be null, as ToString passes it. The exception from AddChild is swallowed,
		// and the node is still returned, detached.
		try {
			parentNode.AddChild(ptzCapabilitiesNode);
		} catch {
		}
		return ptzCapabilitiesNode;
	}
	/// <summary>
	/// Returns null when the node is null or not named Tag. Otherwise it returns a default instance
	/// filled from whichever children decode.
	/// </summary>
	public static PtzCapabilities Decode(MyXmlNode ptzCapabilitiesNode) {
		PtzCapabilities ptzCapabilities			= null;
		if (ptzCapabilitiesNode != null && ptzCapabilitiesNode.Name == Tag) {
			ptzCapabilities						= new PtzCapabilities();
			// Each property has its own try, so one failure does not stop the rest. For example, a
			// PtzCount of "abc" leaves PtzCount at 0 while the flags after it are still read.
			try {
				ptzCapabilities.Supported		= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_Supported).Value);
			} catch {
			}
			try {
				ptzCapabilities.PtzCount		= Int32.Parse(ptzCapabilitiesNode.GetChild(Tag_PtzCount).Value);
			} catch {
			}
			try {
				ptzCapabilities.ContinuousMoveSupported	= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_ContinuousMoveSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.AbsoluteMoveSupported	= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_AbsoluteMoveSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.RelativeMoveSupported	= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_RelativeMoveSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.GetStatusSupported		= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_GetStatusSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.GetPanPositionSupported	= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_GetPanPositionSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.GetTiltPositionSupported	= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_GetTiltPositionSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.GetZoomPositionSupported	= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_GetZoomPositionSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.PresetsSupported			= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_PresetsSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.HomePositionSupported		= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_HomePositionSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.FocusSupported				= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_FocusSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.IrisSupported				= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_IrisSupported).Value);
			} catch {
			}
			try {
				ptzCapabilities.AuxSupported				= Boolean.Parse(ptzCapabilitiesNode.GetChild(Tag_AuxSupported).Value);
			} catch {
			}
		}
		return ptzCapabilities;
	}
	
	
	
	/// <summary>
	/// Encodes with a null parent, so the node is built detached, and returns that node's own text
	/// form.
	/// </summary>
	public override string ToString() {
		return Encode(null).ToString();
	}
} // class PtzCapabilities
} // namespace DeviceIO
