/*
 * The System TestConnection command, which can carry one detected-device node. Encode wraps a copy
 * of that node in a DetectedDevice element, and Decode takes the first child of that element back
 * out.
 */
using Obnenex;
using System;

namespace DeviceIO {
public class SystemTestConnectionCommand : SystemCommand {
	#region Xml 
	public const string Function						= "TestConnection";
	public const string TagDetectedDevice				= "DetectedDevice";



	/// <summary>
	/// Stays null when no device is given; Encode then writes no DetectedDevice element.
	/// </summary>
	private MyXmlNode _detectedDeviceNode				= null;
	#endregion



	#region Constructors
	public SystemTestConnectionCommand(MyXmlNode detectedDeviceNode = null) : base(Function) {
		_detectedDeviceNode								= detectedDeviceNode;
	}
	#endregion

	#region Methods
	/// <summary>
	/// Returns null without a device node, otherwise only the device node's name, not its contents.
	/// </summary>
	public override String ArgumentsString {
		get { 
			if (_detectedDeviceNode == null) {
				return null;
			}
			return _detectedDeviceNode.Name; 
		}
	}
	public MyXmlNode DetectedDeviceNode					{ get { return _detectedDeviceNode; } }
	
	
	
	public override MyXmlNode Encode(Log log = null) {
		MyXmlNode commandNode							= base.Encode(log);
		if (_detectedDeviceNode != null) {
			MyXmlNode tagNode							= new MyXmlNode(TagDetectedDevice, null);
			// Adds a clone, so the caller's node is not attached into the command tree.
			tagNode.AddChild(_detectedDeviceNode.Clone());
			commandNode.AddChild(tagNode);
		}
		return commandNode;
	}
	/// <summary>
	/// Only the first child of DetectedDevice is used, and it is cloned. A missing or empty
	/// DetectedDevice element decodes to a command with no device node.
	/// </summary>
	public static Command Decode(MyXmlNode commandNode) {
		MyXmlNode detectedDeviceNode								= null;
		MyXmlNode detectedDeviceNode_withoutName_Node				= commandNode.GetChild(TagDetectedDevice);
		if (detectedDeviceNode_withoutName_Node != null && detectedDeviceNode_withoutName_Node.Children != null && detectedDeviceNode_withoutName_Node.Children.Count > 0) {
			detectedDeviceNode										= detectedDeviceNode_withoutName_Node.Children[0].Clone();
		}
		return new SystemTestConnectionCommand(detectedDeviceNode);
	}
	#endregion
} // class SystemTestConnectionCommand
} // namespace DeviceIO
