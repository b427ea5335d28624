/*
 * Exposes a terminal-managed device's settings as a tree of dot-separated parameter paths and
 * serves them through a single "System" service. The constructor registers the service functions;
 * Start creates a Terminal from the driver details, and Stop disconnects and disposes it, so every
 * terminal-backed call must come between Start and Stop. Parameter reads and writes first call
 * InitParams and only then call UpdateParams or WriteParams, stopping at the first Error returned.
 * Running-configuration text is routed by its keyword words through RunningConfigLineHandlers.
 * Per-query timestamps and hold-off periods are kept so that repeated device queries can be spaced
 * out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Obnenex;

namespace GARTETRO
{
    public partial class XSNetDriver : Driver
    {
        #region Parameters

        /// <summary>
        /// Parameter paths are dot-separated names; the ones containing "{0}" are templates filled
        /// with string.Format, so ParamPath_InterfaceXMtu formatted with 3 gives
        /// "Interfaces.3.Mtu".
        /// </summary>
        private const string ParamPath_General = "General";
        private const string ParamPath_DeviceName = "General.UnitName";
        private const string ParamPath_FirmwareVersion = "General.FirmwareVersion";
        private const string ParamPath_Brand = "General.Brand";
        private const string ParamPath_DeviceBrand = "General.Brand.CompanyName";

        /// <summary>
        /// The fixed Network paths below all address entry "1" of the Network group, while
        /// ParamPath_NetworkX builds the path of any numbered entry.
        /// </summary>
        private const string ParamPath_Network = "Network";
        private const string ParamPath_NetworkX = "Network.{0}";
        private const string ParamPath_MacAddress = "Network.1.MacAddress";
        private const string ParamPath_Dhcp = "Network.1.Dhcp";
        private const string ParamPath_StaticIpAddress = "Network.1.StaticIpAddress";
        private const string ParamPath_StaticSubnetMask = "Network.1.StaticSubnetMask";
        private const string ParamPath_StaticDefaultGateway = "Network.1.StaticDefaultGateway";
        private const string ParamPath_CurrentIpAddress = "Network.1.CurrentIpAddress";
        private const string ParamPath_CurrentSubnetMask = "Network.1.CurrentSubnetMask";
        private const string ParamPath_CurrentDefaultGateway = "Network.1.CurrentDefaultGateway";

        /// <summary>
        /// Per-interface paths; the interface identifier goes into the "{0}" slot, so each
        /// interface gets its own subtree under "Interfaces".
        /// </summary>
        private const string ParamPath_Interfaces = "Interfaces";
        private const string ParamPath_InterfaceX = "Interfaces.{0}";
        private const string ParamPath_InterfaceXMacAddress = "Interfaces.{0}.MacAddress";
        private const string ParamPath_InterfaceXIPAddress = "Interfaces.{0}.IPAddress";
        private const string ParamPath_InterfaceXStatus = "Interfaces.{0}.Status";
        private const string ParamPath_InterfaceXProtocol = "Interfaces.{0}.Protocol";

        private const string ParamPath_InterfaceXMtu = "Interfaces.{0}.Mtu";
        private const string ParamPath_InterfaceXFlowControl = "Interfaces.{0}.FlowControl";

        /// <summary>
        /// Spanning-tree settings nest one level below each interface, so they share the
        /// "Interfaces.{0}.SpanningTree" prefix with the group path itself.
        /// </summary>
        private const string ParamPath_InterfaceXSpanningTree = "Interfaces.{0}.SpanningTree";
        private const string ParamPath_InterfaceXSpanningTreeAutoEdge = "Interfaces.{0}.SpanningTree.AutoEdge";
        private const string ParamPath_InterfaceXSpanningTreeEdgePort = "Interfaces.{0}.SpanningTree.EdgePort";
        private const string ParamPath_InterfaceXSpanningTreeForceVersion = "Interfaces.{0}.SpanningTree.ForceVersion";
        private const string ParamPath_InterfaceXSpanningTreeGuardRoot = "Interfaces.{0}.SpanningTree.GuardRoot";
        private const string ParamPath_InterfaceXSpanningTreeLinkType = "Interfaces.{0}.SpanningTree.LinkType";
        private const string ParamPath_InterfaceXSpanningTreePortFastBpduFilter = "Interfaces.{0}.SpanningTree.PortFastBpduFilter";
        private const string ParamPath_InterfaceXSpanningTreePortFastBpduGuard = "Interfaces.{0}.SpanningTree.PortFastBpduGuard";

        /// <summary>
        /// PoE settings form a subtree of each interface, formatted the same way as the other
        /// interface templates.
        /// </summary>
        private const string ParamPath_InterfaceXPoe = "Interfaces.{0}.Poe";
        private const string ParamPath_InterfaceXPoeEnable = "Interfaces.{0}.Poe.Enable";
        private const string ParamPath_InterfaceXPoeFixedPowerLimit = "Interfaces.{0}.Poe.FixedPowerLimit";
        private const string ParamPath_InterfaceXPoePowerClassificationEnable = "Interfaces.{0}.Poe.ClassificationEnable";
        private const string ParamPath_InterfaceXPoePowerDownAlarmEnable = "Interfaces.{0}.Poe.PowerDownAlarmEnable";
        private const string ParamPath_InterfaceXPoePowerPriority = "Interfaces.{0}.Poe.PowerPriority";
        private const string ParamPath_InterfaceXPoeSchedulingEnable = "Interfaces.{0}.Poe.SchedulingEnable";

        /// <summary>
        /// Lower and upper bounds for a fixed PoE power limit, held as doubles so that fractional
        /// limits in the 0.0 to 65.0 range can be represented.
        /// </summary>
        private const double PoeFixedPowerLimitMin = 0.0;
        private const double PoeFixedPowerLimitMax = 65.0;

        private const string ParamPath_Ntp = "Ntp";
        private const string ParamPath_NtpServer = "Ntp.Server";
        private const string ParamPath_NtpPollingInterval = "Ntp.PollingInterval";
        private const string ParamPath_NtpEnable = "Ntp.Enable";

        private const string ParamPath_Clock = "Clock";
        private const string ParamPath_ClockTimezone = "Clock.Timezone";

        private const string ParamPath_Igmp = "Igmp";
        private const string ParamPath_IgmpSnooping = "Igmp.Snooping";
        private const string ParamPath_IgmpSnoopingEnable = "Igmp.Snooping.Enable";
        private const string ParamPath_IgmpSnoopingPassiveForward = "Igmp.Snooping.PassiveForward";
        private const string ParamPath_IgmpSnoopingForceForward = "Igmp.Snooping.ForceForward";

        private const string ParamPath_SnmpServer = "SnmpServer";
        private const string ParamPath_SnmpServerEnable = "SnmpServer.Enable";
        private const string ParamPath_SnmpServerGetCommunityString = "SnmpServer.GetCommunityString";
        private const string ParamPath_SnmpServerSetCommunityString = "SnmpServer.SetCommunityString";
        private const string ParamPath_SnmpServerMacNotification = "SnmpServer.MacNotification";
        private const string ParamPath_SnmpServerMacNotificationInterval = "SnmpServer.MacNotification.Interval";
        private const string ParamPath_SnmpServerMacNotificationHistorySize = "SnmpServer.MacNotification.HistorySize";
        private const string ParamPath_SnmpServerContact = "SnmpServer.Contact";
        private const string ParamPath_SnmpServerDescription = "SnmpServer.Description";
        private const string ParamPath_SnmpServerLocation = "SnmpServer.Location";
        private const string ParamPath_SnmpServerTraps = "SnmpServer.Traps";
        /// <summary>
        /// Numbered trap entries run from 1 to 5 and fill the "{0}" slot of the Traps templates, so
        /// trap 2 gives "SnmpServer.Traps.2.IPAddress".
        /// </summary>
        private const int SnmpServerTrapsMinNumber = 1;
        private const int SnmpServerTrapsMaxNumber = 5;
        private const string ParamPath_SnmpServerTrapsX = "SnmpServer.Traps.{0}";
        private const string ParamPath_SnmpServerTrapsXCommunityString = "SnmpServer.Traps.{0}.CommunityString";
        private const string ParamPath_SnmpServerTrapsXIPAddress = "SnmpServer.Traps.{0}.IPAddress";
        /// <summary>
        /// TrapType sits directly under "SnmpServer.Traps", so it is a sibling of the numbered
        /// entries "1" to "5" rather than a child of any one of them.
        /// </summary>
        private const string ParamPath_SnmpServerTrapType = "SnmpServer.Traps.TrapType";
        private const string ParamPath_SnmpServerTrapTypeLinkDown = "SnmpServer.Traps.TrapType.LinkDown";
        private const string ParamPath_SnmpServerTrapTypeLinkUp = "SnmpServer.Traps.TrapType.LinkUp";
        private const string ParamPath_SnmpServerV3User = "SnmpServer.V3User";

        private const string ParamPath_DhcpServer = "DhcpServer";
        private const string ParamPath_DhcpServerRangeMin = "DhcpServer.RangeMin";
        private const string ParamPath_DhcpServerRangeMax = "DhcpServer.RangeMax";
        private const string ParamPath_DhcpServerSubnetMask = "DhcpServer.SubnetMask";
        private const string ParamPath_DhcpServerLeaseTime = "DhcpServer.LeaseTime";

        private const string ParamPath_Lldp = "Lldp";
        private const string ParamPath_LldpEnable = "Lldp.Enable";
        private const string ParamPath_LldpTxPkt = "Lldp.TxPkt";
        private const string ParamPath_LldpRcvPkt = "Lldp.RcvPkt";
        private const string ParamPath_LldpNotification = "Lldp.Notification";

        private const string ParamPath_Memory = "Memory";
        private const string ParamPath_MemoryTotal = "Memory.Total";
        private const string ParamPath_MemoryUsed = "Memory.Used";
        private const string ParamPath_MemoryFree = "Memory.Free";

        private const string ParamPath_Vlan = "Vlan";
        private const string ParamPath_VlanMode = "Vlan.Mode";

        private const string ParamPath_Line = "Line";
        private const string ParamPath_LineX = "Line.{0}";
        private const string ParamPath_LineXLogin = "Line.{0}.Login";

        private const string ParamPath_RemoteLogEnable = "RemoteLog.Enable";

        private const string ParamPath_PoeSystemPowerBudget = "Poe.SystemPowerBudget";

        #endregion

        /// <summary>
        /// Returned by Name and used by the constructor to fetch default details when none are
        /// passed in, so both depend on this exact string.
        /// </summary>
        public const string DriverName = "XSNet";
        /// <summary>
        /// Detail keys read by NewTerminal; a detail that is absent falls back to the default given
        /// at that call site.
        /// </summary>
        public const string DriverDetail_TerminalPort = "TerminalPort";
        public const string DriverDetail_TerminalTimeoutSeconds = "TerminalTimeoutSeconds";
        public const string DriverDetail_CommandResponseTimeoutMilliseconds = "CommandResponseTimeoutMilliseconds";
        public const string DriverDetail_ReceiverTimeoutMilliseconds = "ReceiverTimoutMilliseconds";

        #region Privates

        /// <summary>
        /// An explicit cast of -1 to the enum type; C# allows any integer value in an enum, so this
        /// acts as a "no mode" sentinel as long as no named Terminal.Mode member has the value -1.
        /// </summary>
        private const Terminal.Mode NoMode = (Terminal.Mode) (-1);
        /// <summary>
        /// Created by Start and set back to null by Stop, so it is only usable while the driver is
        /// started.
        /// </summary>
        private Terminal _terminal;
        /// <summary>
        /// Reset to false on every successful Start, so parameter initialisation is redone after
        /// each restart rather than carried over.
        /// </summary>
        private bool _isParamsInitialized = false;

        #endregion Privates

        #region Syntax

        // Configuration

        private const string ConfigStateLineInvalid = "Invalid line";
        /// <summary>
        /// Outcome texts that describe how a single configuration line was handled.
        /// </summary>
        private const string ConfigStateInvalidState = "Invalid state";
        private const string ConfigStateLineIgnored = "Line ignored";
        private const string ConfigStateLineFailed = "Line failed";

        // Resource Configuration Commands
        private const string Word_Hostname = "hostname";

        /// <summary>
        /// Keyword constants for command words. Several different sub-commands share the same text
        /// (for example "enable"), so the word on its own does not identify a setting; the command
        /// it follows does.
        /// </summary>
        private const string Word_Bridge = "bridge";
        private const string Word_BridgeShutdown = "shutdown";
        private const string Word_BridgeGroupProtocol = "protocol";
        private const string Word_BridgeGroupProtocolRstp = "rstp";
        private const string Word_BridgeGroupProtocolRstpVlanBridge = "vlan-bridge";

        /// <summary>
        /// SNMP server sub-command words; "enable" appears both as a server setting and under
        /// trap-type, and the surrounding words tell the two apart.
        /// </summary>
        private const string Word_SnmpServer = "snmp-server";
        private const string Word_SnmpServerCommunity = "community";
        private const string Word_SnmpServerMacNotification = "mac-notification";
        private const string Word_SnmpServerContact = "contact";
        private const string Word_SnmpServerDescription = "description";
        private const string Word_SnmpServerEnable = "enable";
        private const string Word_SnmpServerLocation = "location";
        private const string Word_SnmpServerTrapCommunity = "trap-community";
        private const string Word_SnmpServerTrapIPAddress = "trap-ipaddress";
        private const string Word_SnmpServerTrapType = "trap-type";
        private const string Word_SnmpServerV3User = "v3-user";
        private const string Word_SnmpServerCommunityGet = "get";
        private const string Word_SnmpServerCommunitySet = "set";
        private const string Word_SnmpServerMacNotificationInterval = "interval";
        private const string Word_SnmpServerMacNotificationHistorySize = "history-size";
        private const string Word_SnmpServerTrapTypeEnable = "enable";
        private const string Word_SnmpServerTrapTypeEnableLinkDown = "linkDown";
        private const string Word_SnmpServerTrapTypeEnableLinkUp = "linkUp";

        private const string Word_DhcpServer = "dhcp-server";
        private const string Word_DhcpServerRange = "range";
        private const string Word_DhcpServerSubnetMask = "subnet-mask";
        private const string Word_DhcpServerLeaseTime = "lease-time";

        private const string Word_RemoteLog = "remote-log";
        private const string Word_RemoteLogEnable = "enable";

        private const string Word_Lldp = "lldp";
        private const string Word_LldpEnable = "enable";
        private const string Word_LldpTxPkt = "tx-pkt";
        private const string Word_LldpRcvPkt = "rcv-pkt";
        private const string Word_LldpNotification = "notification";

        // Interface Configuration Commands
        private const string Word_Interface = "interface";
        /// <summary>
        /// Interface configuration words, each matching one entry in RunningConfigLineHandlers.
        /// </summary>
        private const string Word_Mtu = "mtu";
        private const string Word_SwitchPort = "switchport";
        private const string Word_BridgeGroup = "bridge-group";
        private const string Word_FlowControl = "flowcontrol";
        private const string Word_SpanningTree = "spanning-tree";
        // spanning-tree sub commands
        private const string Word_SpanningTreeAutoEdge = "autoedge";
        private const string Word_SpanningTreeEdgePort = "edgeport";
        private const string Word_SpanningTreeForceVersion = "force-version";
        private const string Word_SpanningTreeGuard = "guard";
        private const string Word_SpanningTreeLinkType = "link-type";
        private const string Word_SpanningTreePortFast = "portfast";
        // spanning-tree guard sub commands
        private const string Word_SpanningTreeGuardRoot = "root";
        /// <summary>
        /// The portfast sub-words; each maps to its own PortFastBpdu parameter path.
        /// </summary>
        private const string Word_SpanningTreePortFastBpduFilter = "bpdu-filter";
        private const string Word_SpanningTreePortFastBpduGuard = "bpdu-guard";

        // Router IP Configuration Commands
        private const string Word_Ip = "ip";
        private const string Word_IpIgmp = "igmp";
        private const string Word_IpDefaultGateway = "default-gateway";
        // igmp sub commands
        private const string Word_IpIgmpSnooping = "snooping";
        // igmp snooping sub commands
        private const string Word_IpIgmpSnoopingEnable = "enable";
        private const string Word_IpIgmpSnoopingPassiveForward = "passive-forward";
        private const string Word_IpIgmpSnoopingForceForward = "force-forward";

        /// <summary>
        /// Word following "ip" for an address setting.
        /// </summary>
        private const string Word_IpAddress = "address";

        // Ntp Commands
        private const string Word_Ntp = "ntp";
        private const string Word_NtpServer = "server";
        private const string Word_NtpPollingInterval = "polling-interval";
        private const string Word_NtpEnable = "enable";

        // VLAN Configuration Commands
        private const string Word_Vlan = "vlan";
        private const string Word_VlanMode = "mode";

        private const string Word_Clock = "clock";
        private const string Word_ClockTimezone = "timezone";

        // Line Commands
        private const string Word_Line = "line";
        /// <summary>
        /// "login" has its own handler entry, separate from "line", even though its parameter path
        /// sits under a Line entry.
        /// </summary>
        private const string Word_Login = "login";

        // Poe Commands
        private const string Word_Poe = "poe";
        private const string Word_PoeSystemPowerBudget = "system-power-budget";
        private const string Word_PoeEnable = "enable";
        private const string Word_PoeFixedPowerLimit = "fixed-power-limit";
        private const string Word_PoePowerClassification = "power-classification";
        private const string Word_PoePowerDownAlarm = "power-down-alarm";
        private const string Word_PoePowerPriority = "power-priority";
        private const string Word_PoeScheduleTime = "schedule-time";
        private const string Word_PoeScheduling = "scheduling";
        /// <summary>
        /// Three distinct constants share the text "enable" so that each PoE sub-command keeps its
        /// own named word.
        /// </summary>
        private const string Word_PoePowerClassificationEnable = "enable";
        private const string Word_PoePowerDownAlarmEnable = "enable";
        private const string Word_PoeSchedulingEnable = "enable";

        /// <summary>
        /// Prefix word for negated command forms.
        /// </summary>
        private const string NegatedPrefix = "no";

        #endregion Syntax

        #region Constructor

        /// <summary>
        /// A null details argument is replaced by the manager's defaults for DriverName before the
        /// base constructor runs, so the base class always receives a details object from this
        /// constructor.
        /// </summary>
        public XSNetDriver( Device device, Driver.Details details = null )
            : base( device, details != null ? details : Manager.GetDefaultDriverDetails( DriverName ) )
        {
            // Registers one service named "System" with eight functions. Callers look these
            // functions up by their string names, so renaming a string here breaks those callers
            // even though the delegates still compile.
            SetServices( new Driver.Services
            {
                new Service(
                    "System",
                    new List<Service.Function>
                    {
                        new Service.Function(
                            "TestConnection",
                            TestConnection
                        ),
                        new Service.Function(
                            "GetParameters",
                            SystemGetParameters
                        ),
                        new Service.Function(
                            "SetParameters",
                            SystemSetParameters
                        ),
                        new Service.Function(
                            "GetAllParameters",
                            SystemGetAllParameters
                        ),
                        new Service.Function(
                            "Reboot",
                            SystemReboot
                        ),
                        new Service.Function(
                            "GetNetworkSettings",
                            GetNetworkSettings
                        ),
                        new Service.Function(
                            "ChangeNetworkSettings",
                            ChangeNetworkSettings
                        ),
                        new Service.Function(
                            "ChangePassword",
                            ChangePassword
                        ),
                    }
                )
            } );
        }

        #endregion Constructor

        #region Driver Overrides

        #region Driver Overrides - Methods

        public override string Name { get { return DriverName; } }

        /// <summary>
        /// Creates the terminal only when base.Start succeeds. On failure it returns false and
        /// leaves _terminal and _isParamsInitialized as they were.
        /// </summary>
        public override Boolean Start( NetUtils.Network network )
        {
            Boolean isStarted = false;

            if ( base.Start( network ) )
            {
                // A new Terminal is built on each start, so detail changes such as the port or the
                // timeouts take effect on the next Start.
                NewTerminal();

                // Forces the next InitParams call to rebuild state for this new terminal session.
                _isParamsInitialized = false;

                isStarted = true;
            }

            return isStarted;
        }

        /// <summary>
        /// Does nothing unless the driver is started; the terminal is torn down before base.Stop so
        /// that it is released while the driver is still marked as started.
        /// </summary>
        public override void Stop()
        {
            if ( IsStarted() )
            {
                DeleteTerminal();

                base.Stop();
            }
        }

        private void NewTerminal()
        {
            // Port defaults to 23 and the terminal timeout to 10 seconds. The two millisecond
            // timeouts default to Terminal's own constants when the details do not override them.
            _terminal = new Terminal(
                this,
                GetIntDetail( DriverDetail_TerminalPort, 23 ),
                GetIntDetail( DriverDetail_TerminalTimeoutSeconds, 10 ),
                GetIntDetail( DriverDetail_CommandResponseTimeoutMilliseconds, Terminal.CommandResponseTimeoutMilliseconds ),
                GetIntDetail( DriverDetail_ReceiverTimeoutMilliseconds, Terminal.ReceiverTimeoutMilliseconds )
            );
        }

        /// <summary>
        /// Disconnects before disposing. Any exception from Dispose is swallowed so that _terminal
        /// is always set to null afterwards and a later Start can build a fresh one.
        /// </summary>
        private void DeleteTerminal()
        {
            _terminal.Disconnect();

            try
            {
                _terminal.Dispose();
            }
            catch ( Exception )
            {

            }

            _terminal = null;
        }

        /// <summary>
        /// Returns null if the driver is not started. With noUpdate it returns the base information
        /// without touching the terminal. Otherwise it records the terminal's name, when one is
        /// known, as the device-name parameter and as FriendlyName, and then triggers a MAC address
        /// query.
        /// </summary>
        public override DeviceInfo GetDeviceInfo( Boolean noUpdate = false )
        {
            if ( Debug )
            {
                SystemLog.Debug( string.Format( "XSNetDriver.GetDeviceInfo" ) );
            }

            if ( !IsStarted() )
            {
                SystemLog.Error( string.Format( "XSNetDriver.GetDeviceInfo: driver is not started" ) );
                return null;
            }

            // The base call always passes false, whatever noUpdate is, and noUpdate is only
            // applied in the check that follows.
            DeviceInfo result = base.GetDeviceInfo( false );

            if ( noUpdate )
                return result;

            if ( _terminal.HasName() )
            {
                AddParam( ParamPath_DeviceName, new StringValue( _terminal.Name ), VarDef_DeviceName );

                result.FriendlyName = _terminal.Name;
            }

            // The return value is not used here; the call is made only for its effect of
            // refreshing the MAC address.
            GetMacAddress();

            return result;
        }

        /// <summary>
        /// InitParams must succeed before any read; its error is returned unchanged and no update
        /// is attempted.
        /// </summary>
        protected override Error ReadParameters( List<string> parameterPaths, bool includeDefinitions, List<Variable> results )
        {
            if ( Debug )
            {
                SystemLog.Debug( string.Format( "XSNetDriver.ReadParameters( {0}, {1} )", GetString( parameterPaths ), includeDefinitions ), false );
            }

            Error error = InitParams();

            if ( error != null )
            {
                return error;
            }

            return UpdateParams( "ReadParameters", parameterPaths, results, includeDefinitions );
        }

        /// <summary>
        /// Same order as for reads: initialise first, and write only if initialisation returned no
        /// error.
        /// </summary>
        protected override Error WriteParameters( List<Variable> parameters, List<Variable> results )
        {
            if ( Debug )
            {
                SystemLog.Debug( string.Format( "XSNetDriver.WriteParameters( {0} )", GetParameterNamesString( parameters ) ), false );
            }

            Error error = InitParams();

            if ( error != null )
            {
                return error;
            }

            return WriteParams( "WriteParameters", parameters, results );
        }

        protected override Error ReadAllParameters( bool includeDefinitions, List<Variable> results )
        {
            if ( Debug )
            {
                SystemLog.Debug( string.Format( "XSNetDriver.ReadAllParameters()" ) );
            }

            Error error = InitParams();

            if ( error != null )
            {
                return error;
            }

            // A one-element list holding "*" is passed as the path list so that UpdateParams
            // handles the request as a request for every parameter.
            List<string> parameterPaths = new List<string> { "*" };

            return UpdateParams( "ReadAllParameters", parameterPaths, results, includeDefinitions );
        }

        #region Debug Helper Methods

        /// <summary>
        /// Builds a log string from variable paths: null gives "(null)", an empty list gives
        /// "(empty)", one item gives its bare path, and more give a braced list, so paths "a.b" and
        /// "c" give "{ a.b, c }".
        /// </summary>
        private string GetParameterNamesString( List<Variable> list )
        {
            StringBuilder buffer = new StringBuilder();

            if ( list == null )
            {
                buffer.Append( "(null)" );
            }
            else if ( list.Count == 0 )
            {
                buffer.Append( "(empty)" );
            }
            else if ( list.Count == 1 )
            {
                // GetPath with '.' yields the same dot-separated form used by the ParamPath
                // constants.
                buffer.Append( list[ 0 ].GetPath( '.' ) );
            }
            else
            {
                buffer.Append( "{ " );

                for ( int i = 0; i < list.Count; ++i )
                {
                    if ( i > 0 )
                    {
                        buffer.Append( ", " );
                    }

                    buffer.Append( list[ i ].GetPath( '.' ) );
                }

                buffer.Append( " }" );
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Same formatting rules as GetParameterNamesString, applied to plain strings, so { "x",
        /// "y" } gives "{ x, y }".
        /// </summary>
        private string GetString( List<string> list )
        {
            StringBuilder buffer = new StringBuilder();

            if ( list == null )
            {
                buffer.Append( "(null)" );
            }
            else if ( list.Count == 0 )
            {
                buffer.Append( "(empty)" );
            }
            else if ( list.Count == 1 )
            {
                buffer.Append( list[ 0 ] );
            }
            else
            {
                buffer.Append( "{ " );

                for ( int i = 0; i < list.Count; ++i )
                {
                    if ( i > 0 )
                    {
                        buffer.Append( ", " );
                    }

                    buffer.Append( list[ i ] );
                }

                buffer.Append( " }" );
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Formats key/value pairs for logs. A single pair is appended through KeyValuePair's own
        /// ToString, which gives "[key, value]", while two or more pairs are each wrapped as "{
        /// key, value }" inside an outer brace pair.
        /// </summary>
        private string GetString( List<KeyValuePair<string, string>> list )
        {
            StringBuilder buffer = new StringBuilder();

            if ( list == null )
            {
                buffer.Append( "(null)" );
            }
            else if ( list.Count == 0 )
            {
                buffer.Append( "(empty)" );
            }
            else if ( list.Count == 1 )
            {
                buffer.Append( list[ 0 ] );
            }
            else
            {
                buffer.Append( "{ " );

                for ( int i = 0; i < list.Count; ++i )
                {
                    if ( i > 0 )
                    {
                        buffer.Append( ", " );
                    }

                    buffer.Append( "{ " );
                    // The "{0}" and "{1}" placeholders here are AppendFormat arguments, not
                    // parameter-path templates.
                    buffer.AppendFormat( "{0}, {1}", list[ i ].Key, list[ i ].Value );
                    buffer.Append( " }" );
                }

                buffer.Append( " }" );
            }

            return buffer.ToString();
        }

        #endregion

        #endregion Driver Overrides - Methods

        #endregion Driver Overrides

        #region Variables

        // Configuration parameters

        private Obnenex.IPAddressValue _writeIpAddressValue;

        /// <summary>
        /// Together with _writeIpAddressValue, holds an address value captured for a write; the
        /// matching timestamps are declared at the end of this class.
        /// </summary>
        private Obnenex.IPAddressValue _writeSubnetMaskValue;

        #region RunningConfigLines definition

        // Running configuration parameters

        private DateTime _last_GetFirmwareVersion = DateTime.Now - HoldOffTime_GetFirmwareVersion;
        private DateTime _last_GetBrand = DateTime.Now - HoldOffTime_GetBrand;
        private DateTime _last_GetMacAddress = DateTime.Now - HoldOffTime_GetMacAddress;
        private DateTime _last_GetIpInterfacesBrief = DateTime.Now - HoldOffTime_GetIpInterfacesBrief;
        private DateTime _last_GetRunningConfig = DateTime.Now - HoldOffTime_GetRunningConfig;
        private DateTime _last_GetMemoryUsage = DateTime.Now - HoldOffTime_GetMemoryUsage;

        /// <summary>
        /// Maps each keyword constant to the method that handles lines for it, with 19 entries. A
        /// List of pairs keeps the declared order and would allow the same keyword to appear twice,
        /// unlike a dictionary.
        /// </summary>
        private List<KeyValuePair<string, HandleLineDelegate>> RunningConfigLineHandlers =
            new List<KeyValuePair<string, HandleLineDelegate>>
            {
                new KeyValuePair<string, HandleLineDelegate>( Word_Hostname, HandleLine_Hostname ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Bridge, HandleLine_Bridge ),
                new KeyValuePair<string, HandleLineDelegate>( Word_SnmpServer, HandleLine_SnmpServer ),
                new KeyValuePair<string, HandleLineDelegate>( Word_DhcpServer, HandleLine_DhcpServer ),
                new KeyValuePair<string, HandleLineDelegate>( Word_RemoteLog, HandleLine_RemoteLog ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Lldp, HandleLine_Lldp ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Interface, HandleLine_Interface ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Mtu, HandleLine_Mtu ),
                new KeyValuePair<string, HandleLineDelegate>( Word_SwitchPort, HandleLine_SwitchPort ),
                new KeyValuePair<string, HandleLineDelegate>( Word_BridgeGroup, HandleLine_BridgeGroup ),
                new KeyValuePair<string, HandleLineDelegate>( Word_FlowControl, HandleLine_FlowControl ),
                new KeyValuePair<string, HandleLineDelegate>( Word_SpanningTree, HandleLine_SpanningTree ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Ip, HandleLine_Ip ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Ntp, HandleLine_Ntp ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Vlan, HandleLine_Vlan ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Clock, HandleLine_Clock ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Line, HandleLine_Line ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Login, HandleLine_Login ),
                new KeyValuePair<string, HandleLineDelegate>( Word_Poe, HandleLine_Poe ),
            };

        #endregion RunningConfigLines definition

        /// <summary>
        /// Both write timestamps are set to the construction time, paired with the captured IP
        /// address and subnet mask values above.
        /// </summary>
        private DateTime _writeIpAddressValueTime = DateTime.Now;
        private DateTime _writeSubnetMaskValueTime = DateTime.Now;

        #endregion Variables
    }
}
