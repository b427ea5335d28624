/*
 * Declares the switch driver's variable table, its default connection details and the nested
 * Telnet terminal that steps the device's command line between modes. Each static Definition pairs
 * a variable with a read method and an optional write method, and many variables share one reader
 * such as Read_RunningConfig or Read_IpInterfacesBrief. The Terminal tracks the current mode in
 * _mode and moves between Disconnected, Exec, Privileged, Configuration and InterfaceConfiguration
 * one step at a time, sending "enable", "disable", "configure terminal" or "exit". Each step sets
 * _prompt to the prompt expected next before sending its command, then reads _mode back to confirm
 * the change.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading; 
using NetUtils;
using DeviceIO;
using Obnenex;
using static Obnenex.Variable;

namespace GARTETRO {
	public partial class XSNetDriver : Driver {
// Variable definitions ___________________________________________________________________________________________________________

		private static Definition VarDef_DeviceBrand						= new StringDefinition( Read_DeviceBrand, null								);
		/// <summary>
		/// Definitions built with null as the second argument, like the brand, firmware version and
		/// MAC address here, are given no write method.
		/// </summary>
		private static Definition VarDef_FirmwareVersion					= new StringDefinition( Read_FirmwareVersion, null							);
		private static Definition VarDef_MacAddress							= new StringDefinition( Read_MacAddress, null								);

		/// <summary>
		/// The device name is read through the same running-config reader as most variables below,
		/// but is written by its own hostname writer.
		/// </summary>
		private static Definition VarDef_DeviceName							= new StringDefinition( Read_RunningConfig, Write_Hostname					);
		/// <summary>
		/// DHCP state and the Current* addresses below have no writer, while the Static* addresses
		/// above them each have their own.
		/// </summary>
		private static Definition VarDef_Dhcp								= new StringDefinition( Read_RunningConfig, null							);
		private static Definition VarDef_StaticIpAddress					= new IPAddressDefinition( Read_RunningConfig, Write_IpAddress				);
		private static Definition VarDef_StaticSubnetMask					= new IPAddressDefinition( Read_RunningConfig, Write_SubnetMask				);
		private static Definition VarDef_StaticDefaultGateway				= new IPAddressDefinition( Read_RunningConfig, Write_IpDefaultGateway		);
		private static Definition VarDef_CurrentIpAddress					= new IPAddressDefinition( Read_RunningConfig, null							);
		private static Definition VarDef_CurrentSubnetMask					= new IPAddressDefinition( Read_RunningConfig, null							);
		private static Definition VarDef_CurrentDefaultGateway				= new IPAddressDefinition( Read_RunningConfig, null							);
		/// <summary>
		/// The per-interface MAC address reuses the device-level MAC reader rather than the
		/// interface-brief reader used by the next three definitions.
		/// </summary>
		private static Definition VarDef_InterfaceXMacAddress				= new StringDefinition( Read_MacAddress, null								);
		/// <summary>
		/// Of the interface-brief variables, only the IP address has a write method; status and
		/// protocol are given null.
		/// </summary>
		private static Definition VarDef_InterfaceXIPAddress				= new StringDefinition( Read_IpInterfacesBrief, Write_InterfaceXIPAddress	);
		private static Definition VarDef_InterfaceXStatus					= new StringDefinition( Read_IpInterfacesBrief, null						);
		private static Definition VarDef_InterfaceXProtocol					= new StringDefinition( Read_IpInterfacesBrief, null						);
		private static Definition VarDef_InterfaceXMtu						= new IntDefinition( Read_RunningConfig, Write_InterfaceMtu					);
		/// <summary>
		/// Each *List field holds the allowed text values passed to the EnumStringDefinition
		/// declared right after it.
		/// </summary>
		private static List<string> InterfaceXFlowControlList				= new List<string>{ "on", "off" };
		private static Definition VarDef_InterfaceXFlowControl				= new EnumStringDefinition( Read_RunningConfig, Write_InterfaceFlowControl, InterfaceXFlowControlList );
		private static Definition VarDef_InterfaceXSpanningTreeAutoEdge		= new BoolDefinition( Read_RunningConfig, Write_InterfaceSpanningTreeAutoEdge				);
		private static Definition VarDef_InterfaceXSpanningTreeEdgePort		= new BoolDefinition( Read_RunningConfig, Write_InterfaceSpanningTreeEdgePort				);
		/// <summary>
		/// Each entry puts its number first, so the list runs "0 (STP)" through "3 (MSTP)" with "1
		/// (Not supported)" kept in its slot.
		/// </summary>
		private static List<string> InterfaceXSpanningTreeForceVersionList	= new List<string>{ "0 (STP)", "1 (Not supported)", "2 (RSTP)", "3 (MSTP)" };
		private static Definition VarDef_InterfaceXSpanningTreeForceVersion	= new EnumStringDefinition( Read_RunningConfig, Write_InterfaceSpanningTreeForceVersion, InterfaceXSpanningTreeForceVersionList );
		private static Definition VarDef_InterfaceXSpanningTreeGuardRoot	= new BoolDefinition( Read_RunningConfig, Write_InterfaceSpanningTreeGuardRoot				);
		private static List<string> InterfaceXSpanningTreeLinkTypeList		= new List<string>{ "point-to-point", "shared" };
		private static Definition VarDef_InterfaceXSpanningTreeLinkType		= new EnumStringDefinition( Read_RunningConfig, Write_InterfaceSpanningTreeLinkType, InterfaceXSpanningTreeLinkTypeList );
		private static List<string> InterfaceXSpanningTreePortFastBpduFilterList	= new List<string>{ "default", "disable", "enable" };
		private static Definition VarDef_InterfaceXSpanningTreePortFastBpduFilter	= new EnumStringDefinition( Read_RunningConfig, Write_InterfaceSpanningTreePortFastBpduFilter, InterfaceXSpanningTreePortFastBpduFilterList );
		private static List<string> InterfaceXSpanningTreePortFastBpduGuardList		= new List<string>{ "default", "disable", "enable" };
		private static Definition VarDef_InterfaceXSpanningTreePortFastBpduGuard	= new EnumStringDefinition( Read_RunningConfig, Write_InterfaceSpanningTreePortFastBpduGuard, InterfaceXSpanningTreePortFastBpduGuardList );

		/// <summary>
		/// PoE settings per interface, all read from the running config and each with its own
		/// writer.
		/// </summary>
		private static Definition VarDef_InterfaceXPoeEnable							= new BoolDefinition( Read_RunningConfig, Write_InterfaceXPoeEnable );
		/// <summary>
		/// Besides the read and write methods this passes 0 and 65, the format "{0}" and the suffix
		/// "W".
		/// </summary>
		private static Definition VarDef_InterfaceXPoeFixedPowerLimit					= new DoubleDefinition( Read_RunningConfig, Write_InterfaceXPoeFixedPowerLimit, 0, 65, "{0}", "W" );
		private static Definition VarDef_InterfaceXPoePowerClassificationEnable			= new BoolDefinition( Read_RunningConfig, Write_InterfaceXPoePowerClassificationEnable );
		private static Definition VarDef_InterfaceXPoePowerDownAlarmEnable				= new BoolDefinition( Read_RunningConfig, Write_InterfaceXPoePowerDownAlarmEnable );
		private static List<string> InterfaceXPoePowerPriorityList						= new List<string>{ "high", "medium", "low" };
		private static Definition VarDef_InterfaceXPoePowerPriority						= new EnumStringDefinition( Read_RunningConfig, Write_InterfaceXPoePowerPriority, InterfaceXPoePowerPriorityList );
		private static Definition VarDef_InterfaceXPoeSchedulingEnable					= new BoolDefinition( Read_RunningConfig, Write_InterfaceXPoeSchedulingEnable);

		private static Definition VarDef_NtpServer							= new IPAddressDefinition( Read_RunningConfig, Write_NtpServer				);
		private static Definition VarDef_NtpPollingInterval					= new IntDefinition( Read_RunningConfig, Write_NtpPollingInterval			);
		private static Definition VarDef_NtpEnable							= new BoolDefinition( Read_RunningConfig, Write_NtpEnable					);
		private static Definition VarDef_ClockTimezone						= new StringDefinition( Read_RunningConfig, null							);
		/// <summary>
		/// IGMP snooping, SNMP MAC-notification, LLDP transmit/receive/notification, line login and
		/// remote log variables in this block are given null writers.
		/// </summary>
		private static Definition VarDef_IgmpSnoopingEnable					= new BoolDefinition( Read_RunningConfig, null								);
		private static Definition VarDef_IgmpSnoopingPassiveForward			= new StringDefinition( Read_RunningConfig, null							);
		private static Definition VarDef_IgmpSnoopingForceForward			= new StringDefinition( Read_RunningConfig, null							);
		private static Definition VarDef_SnmpServerEnable					= new BoolDefinition( Read_RunningConfig, Write_SnmpServerEnable			);
		private static Definition VarDef_SnmpServerGetCommunityString		= new StringDefinition( Read_RunningConfig, Write_SnmpServerGetCommunityString );
		private static Definition VarDef_SnmpServerSetCommunityString		= new StringDefinition( Read_RunningConfig, Write_SnmpServerSetCommunityString );
		private static Definition VarDef_SnmpServerMacNotificationInterval	= new IntDefinition( Read_RunningConfig, null								);
		private static Definition VarDef_SnmpServerMacNotificationHistorySize	= new IntDefinition( Read_RunningConfig, null							);
		private static Definition VarDef_SnmpServerContact					= new StringDefinition( Read_RunningConfig, Write_SnmpServerContact			);
		private static Definition VarDef_SnmpServerDescription				= new StringDefinition( Read_RunningConfig, Write_SnmpServerDescription		);
		private static Definition VarDef_SnmpServerLocation					= new StringDefinition( Read_RunningConfig, Write_SnmpServerLocation		);
		private static Definition VarDef_SnmpServerTrapsXCommunityString	= new StringDefinition( Read_RunningConfig, Write_SnmpServerTrapsXCommunityString );
		private static Definition VarDef_SnmpServerTrapsXIPAddress			= new IPAddressDefinition( Read_RunningConfig, Write_SnmpServerTrapsXIPAddress );
		private static Definition VarDef_SnmpServerTrapTypeLinkDown			= new StringDefinition( Read_RunningConfig, Write_SnmpServerTrapTypeLinkDown );
		private static Definition VarDef_SnmpServerTrapTypeLinkUp			= new StringDefinition( Read_RunningConfig, Write_SnmpServerTrapTypeLinkUp	);
		private static Definition VarDef_SnmpServerV3User					= new StringDefinition( Read_RunningConfig, Write_SnmpServerV3User			);
		private static Definition VarDef_DhcpServerRangeMin					= new IPAddressDefinition( Read_RunningConfig, Write_DhcpServerRangeMin		);
		private static Definition VarDef_DhcpServerRangeMax					= new IPAddressDefinition( Read_RunningConfig, Write_DhcpServerRangeMax		);
		private static Definition VarDef_DhcpServerSubnetMask				= new IPAddressDefinition( Read_RunningConfig, Write_DhcpServerSubnetMask	);
		private static Definition VarDef_DhcpServerLeaseTime				= new IntDefinition( Read_RunningConfig, Write_DhcpServerLeaseTime			);
		private static Definition VarDef_LldpEnable							= new BoolDefinition( Read_RunningConfig, Write_LldpEnable					);
		private static Definition VarDef_LldpTxPkt							= new BoolDefinition( Read_RunningConfig, null								);
		private static Definition VarDef_LldpRcvPkt							= new BoolDefinition( Read_RunningConfig, null								);
		private static Definition VarDef_LldpNotification					= new BoolDefinition( Read_RunningConfig, null								);
		/// <summary>
		/// Memory is the only variable read through Read_MemoryUsage.
		/// </summary>
		private static Definition VarDef_Memory								= new StringDefinition( Read_MemoryUsage, null								);
		private static Definition VarDef_VlanMode							= new IntDefinition( Read_RunningConfig, Write_VlanMode						);
		private static Definition VarDef_LineXLogin							= new BoolDefinition( Read_RunningConfig, null								);
		private static Definition VarDef_RemoteLogEnable					= new BoolDefinition( Read_RunningConfig, null								);

		/// <summary>
		/// Passes 0 and Double.MaxValue where the PoE power limit above passes 0 and 65, and has no
		/// writer.
		/// </summary>
		private static Definition VarDef_PoeSystemPowerBudget				= new DoubleDefinition( Read_RunningConfig, null, 0, Double.MaxValue		);

		/// <summary>
		/// Debug gates the constructor's SystemLog.Debug line in Terminal, which reads this outer
		/// static field directly.
		/// </summary>
		public static bool Debug						= false;
		public static bool DebugIgnoredLines			= false;


		/// <summary>
		/// Builds a Details object from four named integer variables, each seeded from a Terminal
		/// constant: port 23, a 10 s terminal timeout, a 10000 ms command response timeout and the
		/// receiver timeout.
		/// </summary>
		public static Details DefaultDetails = new Details(  // details for connection failure detection
			new List<Variable> {
				new Variable( "TerminalPort",					new IntValue( XSNetDriver.Terminal.DefaultPort ) ),
				new Variable( "TerminalTimeoutSeconds",			new IntValue( XSNetDriver.Terminal.DefaultTerminalTimeoutSeconds ) ),
				new Variable( "CommandResponseTimeoutMilliseconds",	new IntValue( XSNetDriver.Terminal.DefaultCommandResponseTimoutMilliseconds ) ),
				new Variable( "ReceiverTimoutMilliseconds",		new IntValue( XSNetDriver.Terminal.ReceiverTimeoutMilliseconds ) )
			}
		);

		/// <summary>
		/// The durations here are 23 h 59 min 59 s for firmware, brand and MAC address, 10 s for
		/// the interface brief and memory usage, and 30 s for the running config.
		/// </summary>
		private static TimeSpan HoldOffTime_GetFirmwareVersion					= new TimeSpan( 23, 59, 59 );
		private static TimeSpan HoldOffTime_GetBrand							= new TimeSpan( 23, 59, 59 );
		private static TimeSpan HoldOffTime_GetMacAddress						= new TimeSpan( 23, 59, 59 );
		private static TimeSpan HoldOffTime_GetIpInterfacesBrief				= new TimeSpan( 0, 0, 10 );
		private static TimeSpan HoldOffTime_GetRunningConfig					= new TimeSpan( 0, 0, 30 );
		private static TimeSpan HoldOffTime_GetMemoryUsage						= new TimeSpan( 0, 0, 10 );

		/// <summary>
		/// The five-argument TimeSpan is days, hours, minutes, seconds, milliseconds, so this is 30
		/// seconds; unlike the durations above it is readonly.
		/// </summary>
		private static readonly TimeSpan _writeIpAddressAndSubnetInterTime		= new TimeSpan( 0, 0, 0, 30, 0 );


		public partial class Terminal : Telnet.Terminal {
			public const int DefaultPort = 23;
			public const int DefaultVirtualScreenWidth = 80;
			public const int DefaultVirtualScreenHeight = 40;
			public const int DefaultTerminalTimeoutSeconds = 10;
			public const int DefaultPreWriteWaitTimeMilliseconds = 1;
			public const int DefaultPostLogoutWaitTimeMilliseconds = 50;
			public const int DefaultCommandResponseTimoutMilliseconds = 10000;
			public const int DefaultReceiverTimeoutMilliseconds = 1000;
			
			/// <summary>
			/// Each *RegEx constant is its plain prompt with backslash escapes added, e.g.
			/// "(config)#" becomes "\(config\)\#" so the parentheses match literally.
			/// </summary>
			private const string LoginPrompt = "login:";
			private const string LoginPromptRegEx = "login\\:";
			private const int LoginPromptTimeoutSeconds = 1;
			private const string PasswordPrompt = "Password:";
			private const string PasswordPromptRegEx = "Password\\:";
			private const int PasswordPromptTimeoutSeconds = 5;
			public const string ExecModePrompt = ">";
			private const string ExecModePromptRegEx = "\\>";
			private const int ExecModePromptTimeoutSeconds = 5;
			/// <summary>
			/// The pager marker has no regex counterpart.
			/// </summary>
			private const string MorePrompt = "--More--";
			public const string PrivilegedModePrompt = "#";
			private const string PrivilegedModePromptRegEx = "\\#";
			private const int PrivilegedModePromptTimeoutSeconds = 1;
			public const string ConfigurationModePrompt = "(config)#";
			private const string ConfigurationModePromptRegEx = "\\(config\\)\\#";
			public const string InterfaceConfigurationModePrompt = "(config-if)#";
			private const string InterfaceConfigurationModePromptRegEx = "\\(config-if\\)\\#";

			private XSNetDriver _driver;
			/// <summary>
			/// Copied from the constructor argument, which DefaultDetails seeds with 10000 ms.
			/// </summary>
			private int _commandResponseTimoutMilliseconds; 
			/// <summary>
			/// Current command-line mode; every SwitchTo* method branches on it and the step
			/// methods read it back after their command.
			/// </summary>
			private Mode _mode;
			private string _name;
			/// <summary>
			/// Prompt the terminal expects next; the step methods overwrite it before sending a
			/// command and restore the previous value on failure.
			/// </summary>
			private string _prompt;
			private string _customPrompt;
			private bool _receiverEnabled;
			private int _receiverTimeoutMilliseconds;
			private DateTime _lastReceivedCharTime;
			/// <summary>
			/// Manual-reset event created unsignaled, so once set it stays signaled until reset
			/// explicitly; Dispose releases it and sets the field to null.
			/// </summary>
			private System.Threading.EventWaitHandle _receivedLinesEvent = new System.Threading.EventWaitHandle( false, System.Threading.EventResetMode.ManualReset );
			private List<string> _receivedLines;
			private object _execution = new object();
			private DateTime _commandResponseTimoutTime;
			private bool _disposed;
			/// <summary>
			/// Compared with the requested name in SwitchToInterfaceConfigurationMode to decide
			/// whether the current interface context can be kept.
			/// </summary>
			private string _interfaceName;

			/// <summary>
			/// Connects to driver.Device.Hostname on the given port and stores the driver and both
			/// timeouts for later use.
			/// </summary>
			public Terminal( XSNetDriver driver, int terminalPort, int terminalTimeoutSeconds, int commandResponseTimoutMilliseconds, int receiverTimeoutMilliseconds ) : base( driver.Device.Hostname, terminalPort, terminalTimeoutSeconds, VirtualScreenWidth, VirtualScreenHeight ) {
				_driver									= driver;
				_commandResponseTimoutMilliseconds		= commandResponseTimoutMilliseconds;
				_receiverTimeoutMilliseconds			= receiverTimeoutMilliseconds;
				if( Debug ) SystemLog.Debug( String.Format( "{0}.Constructor: {1}", this, String.Format( "{0}s timeout, {1}x{2}", TimeoutSeconds, VirtualScreenWidth, VirtualScreenHeight ) ) );
			}

			/// <summary>
			/// The _disposed flag makes disconnecting and releasing the event happen once;
			/// base.Dispose is still called on every invocation.
			/// </summary>
			protected override void Dispose( bool disposing ) {
				if( !_disposed ) {
					if( disposing ) {
						// free managed resources
						this.Disconnect();
						// Exceptions from releasing the event are swallowed so the flag and base
						// dispose still run.
						try{ _receivedLinesEvent.Dispose(); } catch( Exception ) { }
						_receivedLinesEvent					= null;
					}
					_disposed								= true;
				}
				base.Dispose( disposing );
			}
			/// <summary>
			/// Only logs an error when Dispose was never called; it frees nothing itself.
			/// </summary>
			~Terminal() {	// Finalizer by the garbage collector if the developer has forgotten to call Dispose
				if( !_disposed ) {
					SystemLog.Error( String.Format( "GARTETRO.XSNetDriver.~Terminal: not disposed!" ) );
				}
			}

			public override string ToString() {
				return String.Format( "XSNetDriver.Terminal( {0}:{1} )", this.Driver.Device.Hostname, Port );
			}

			public XSNetDriver Driver {
				get {
					return _driver;
				}
			}

			public bool HasName() {
				return !String.IsNullOrEmpty( _name );
			}

			public String Name {
				get {
					return _name;
				}
			}

			/// <summary>
			/// Routes to the SwitchTo* method for the target mode; interfaceName is used only for
			/// InterfaceConfiguration, and an unknown mode returns false.
			/// </summary>
			public bool SwitchToMode( Mode mode, string interfaceName = null ) {
				switch( mode ) {
					case Mode.Disconnected:				return SwitchToDisconnectedMode();
					case Mode.Exec:						return SwitchToExecMode();
					case Mode.Privileged:				return SwitchToPrivilegedMode();
					case Mode.Configuration:			return SwitchToConfigurationMode();
					case Mode.InterfaceConfiguration:	return SwitchToInterfaceConfigurationMode( interfaceName );
				}
				return false;
			}

			/// <summary>
			/// Steps down one mode at a time: each case performs one transition and, on success,
			/// recurses so the next step is chosen from the updated _mode. The &amp;&amp; stops the
			/// chain with false at the first failed step.
			/// </summary>
			public bool SwitchToDisconnectedMode() {
				switch( _mode ) {
					case Mode.Disconnected:				return true;
					case Mode.Exec:						return SwitchFromExecToDisconnected();
					case Mode.Privileged:				return SwitchFromPrivilegedToExec()				&& SwitchToDisconnectedMode();
					case Mode.Configuration:			return SwitchFromConfigurationToPrivileged()	&& SwitchToDisconnectedMode();
					case Mode.InterfaceConfiguration:	return SwitchFromInterfaceConfigurationToConfiguration()	&& SwitchToDisconnectedMode();
				}
				return false;
			}

			/// <summary>
			/// From InterfaceConfiguration the chain runs: exit to Configuration, recurse, exit to
			/// Privileged, recurse, "disable" to Exec, which returns directly.
			/// </summary>
			public bool SwitchToExecMode() {
				switch( _mode ) {
					case Mode.Disconnected:				return SwitchFromDisconnectedToExec();
					case Mode.Exec:						return true;
					case Mode.Privileged:				return SwitchFromPrivilegedToExec();
					case Mode.Configuration:			return SwitchFromConfigurationToPrivileged()	&& SwitchToExecMode();
					case Mode.InterfaceConfiguration:	return SwitchFromInterfaceConfigurationToConfiguration()	&& SwitchToExecMode();
				}
				return false;
			}

			/// <summary>
			/// From Disconnected this connects, recurses, and then sends "enable" from Exec.
			/// </summary>
			public bool SwitchToPrivilegedMode() {
				switch( _mode) {
					case Mode.Disconnected:				return SwitchFromDisconnectedToExec()		&& SwitchToPrivilegedMode();
					case Mode.Exec:						return SwitchFromExecToPrivileged();
					case Mode.Privileged:				return true;
					case Mode.Configuration:			return SwitchFromConfigurationToPrivileged();
					case Mode.InterfaceConfiguration:	return SwitchFromInterfaceConfigurationToConfiguration()	&& SwitchToPrivilegedMode();
				}
				return false;
			}
			/// <summary>
			/// From Exec it takes two steps, "enable" then "configure terminal"; from
			/// InterfaceConfiguration it needs only one exit.
			/// </summary>
			public bool SwitchToConfigurationMode() {
				switch( _mode) {
					case Mode.Disconnected:				return SwitchFromDisconnectedToExec()		&& SwitchToConfigurationMode();
					case Mode.Exec:						return SwitchFromExecToPrivileged()			&& SwitchToConfigurationMode();
					case Mode.Privileged:				return SwitchFromPrivilegedToConfiguration();
					case Mode.Configuration:			return true;
					case Mode.InterfaceConfiguration:	return SwitchFromInterfaceConfigurationToConfiguration();
				}
				return false;
			}
			/// <summary>
			/// Climbs toward Configuration first, then enters the named interface.
			/// </summary>
			public bool SwitchToInterfaceConfigurationMode( string interfaceName ) {
				switch( _mode) {
					case Mode.Disconnected:				return SwitchFromDisconnectedToExec()		&& SwitchToInterfaceConfigurationMode( interfaceName );
					case Mode.Exec:						return SwitchFromExecToPrivileged()			&& SwitchToInterfaceConfigurationMode( interfaceName );
					case Mode.Privileged:				return SwitchFromPrivilegedToConfiguration()	&& SwitchToInterfaceConfigurationMode( interfaceName );
					case Mode.Configuration:			return SwitchFromConfigurationToInterfaceConfiguration( interfaceName );
					// Already in interface mode on the same name (two nulls count as equal)
					// returns true without sending anything; a different name exits to
					// Configuration and re-enters with the new one.
					case Mode.InterfaceConfiguration:	return IsEqualStrings( _interfaceName, interfaceName ) || ( SwitchFromInterfaceConfigurationToConfiguration() && SwitchFromConfigurationToInterfaceConfiguration( interfaceName ) );
				}
				return false;
			}

			/// <summary>
			/// Null-safe, case-sensitive ordinal comparison: (null, null) is true, (null, "x") and
			/// ("x", null) are false, ("Gi1", "gi1") is false.
			/// </summary>
			private bool IsEqualStrings( string string1, string string2 ) {
				if( string1 == null )	return string2 == null;
				return string2 == null ? false : string1.Equals( string2 );
			}

			/// <summary>
			/// Connect's result decides whether the mode climb can continue.
			/// </summary>
			private bool SwitchFromDisconnectedToExec() {
				return this.Connect();
			}
			/// <summary>
			/// Disconnect's outcome is not checked; this step always reports success.
			/// </summary>
			private bool SwitchFromExecToDisconnected() {
				Disconnect();
				return true;
			}

			/// <summary>
			/// A closed connection must be restored first, otherwise false. Success needs both a
			/// non-null command result and _mode reading Privileged afterwards.
			/// </summary>
			private bool SwitchFromExecToPrivileged() {
				if( !IsOpenConnection() && !AssureConnection() )	return false;
				string previousPrompt				= _prompt;
				_prompt								= PrivilegedModePrompt;
				if( ExecuteCommand( "enable" ) != null && _mode == Mode.Privileged )	return true;
				// Restoring the old prompt keeps the terminal expecting the prompt of the mode it
				// is still in.
				_prompt								= previousPrompt;
				return false;
			}
			/// <summary>
			/// If the connection is closed, a successful AssureConnection counts as success and no
			/// "disable" is sent.
			/// </summary>
			private bool SwitchFromPrivilegedToExec() {
				if( !IsOpenConnection() ) {
					if( !AssureConnection() )	return false;
					return true;
				}
				string previousPrompt				= _prompt;
				_prompt								= ExecModePrompt;
				if( ExecuteCommand( "disable" ) != null && _mode == Mode.Exec )	return true;
				_prompt								= previousPrompt;
				return false;
			}

			/// <summary>
			/// With a closed connection it reconnects and sends "enable" before "configure
			/// terminal", so the command is issued from Privileged mode.
			/// </summary>
			private bool SwitchFromPrivilegedToConfiguration() {
				if( !IsOpenConnection() ) {
					if( !AssureConnection() )			return false;
					if( !SwitchFromExecToPrivileged() )	return false;
				}
				string previousPrompt				= _prompt;
				_prompt								= ConfigurationModePrompt;
				if( ExecuteCommand( "configure terminal" ) != null && _mode == Mode.Configuration ) return true;
				_prompt								= previousPrompt;
				return false;
			}
			/// <summary>
			/// With a closed connection it reconnects and sends "enable" and then returns true
			/// without sending "exit".
			/// </summary>
			private bool SwitchFromConfigurationToPrivileged() {
				if( !IsOpenConnection() ) {
					if( !AssureConnection() )			return false;
					if( !SwitchFromExecToPrivileged() )	return false;
					return true;
				}
				string previousPrompt				= _prompt;
				_prompt								= PrivilegedModePrompt;
				if( ExecuteCommand( "exit" ) != null && _mode == Mode.Privileged ) return true;
				_prompt								= previousPrompt;
				return false;
			}
		}
	}
}
