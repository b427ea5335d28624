/*
 * The System FactoryDefaults command, with one flag: whether to keep network settings. The flag is
 * written as a KeepNetworkSettings child and read back from it.
 */
using System;

using Obnenex;

namespace DeviceIO {
public class SystemFactoryDefaultsCommand : SystemCommand {
	#region Xml 
	public const string Function						= "FactoryDefaults";
	public const string TagKeepNetworkSettings			= "KeepNetworkSettings";
	#endregion



	#region Fields
	bool _keepNetworkSettings;
	#endregion
	
	
	#region Constructors
	public SystemFactoryDefaultsCommand(bool keepNetworkSettings) : base(Function) {
		_keepNetworkSettings = keepNetworkSettings;
	}
	#endregion



	#region Methods
	public override String ArgumentsString {
		get { 
			// Shows only the flag's value, "True" or "False".
			return _keepNetworkSettings.ToString(); 
		}
	}
	public bool KeepNetworkSettings { get { return _keepNetworkSettings; } }
	
	
	
	public override MyXmlNode Encode(Log log = null) {
		MyXmlNode commandNode					= base.Encode(log);
		// bool.ToString writes "True" or "False", which Boolean.Parse in Decode accepts.
		commandNode.AddChild(new MyXmlNode(TagKeepNetworkSettings, _keepNetworkSettings.ToString()));
		return commandNode;
	}
	/// <summary>
	/// If the child is missing or its value does not parse, the flag defaults to false; for
	/// example, "yes" gives false.
	/// </summary>
	public static Command Decode(MyXmlNode commandNode) {
		bool keepNetworkSettings				= false;
		MyXmlNode keepNetworkSettings_Node		= commandNode.GetChild(TagKeepNetworkSettings);
		if (keepNetworkSettings_Node != null) {
			try {
				keepNetworkSettings				= Boolean.Parse(keepNetworkSettings_Node.Value);
			} catch {
			}
		}
		return new SystemFactoryDefaultsCommand(keepNetworkSettings);
	}
	#endregion
} // class SystemFactoryDefaultsCommand
} // namespace DeviceIO
