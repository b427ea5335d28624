/*
 * A PTZ response for the GetCapabilities function that carries one PtzCapabilities object. It
 * encodes that object under the base response node and decodes it back from a child named
 * PtzCapabilities.Tag.
 */
using System;

using Obnenex;

namespace DeviceIO {
public class PtzGetCapabilitiesResponse : PtzResponse {
	#region Properties
	public PtzCapabilities PtzCapabilities 	{ get; }
	#endregion



	#region Constructors
	/// <summary>
	/// Always built as a success: error code 0 and no message.
	/// </summary>
	public PtzGetCapabilitiesResponse(PtzCapabilities ptzCapabilities) : base(PtzGetCapabilitiesCommand.Function, 0, null) {
		PtzCapabilities						= ptzCapabilities;
	}
	#endregion

	#region Methods
	public override string ArgumentsString {
		get { 
			return String.Format("{0}", PtzCapabilities); 
		}
	}
	public override MyXmlNode Encode(Log log = null) {
		MyXmlNode responseNode				= base.Encode(log);
		// Attaches the capabilities node as a child of the base response node.
		PtzCapabilities.Encode(responseNode);
		return responseNode;
	}
	public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog) {
		// The error arguments are ignored. A missing or wrongly named capabilities node makes
		// Decode return null rather than a response.
		PtzCapabilities ptzCapabilities		= DeviceIO.PtzCapabilities.Decode(responseNode.GetChild(DeviceIO.PtzCapabilities.Tag));
		if (ptzCapabilities == null) {
			return null;
		}
		return new PtzGetCapabilitiesResponse(ptzCapabilities);
	}
	#endregion
} // class PtzGetCapabilitiesResponse
} // namespace DeviceIO
