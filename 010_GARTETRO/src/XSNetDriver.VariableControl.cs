/*
 * Turns value writes from a parameter tree into command-line commands for a network switch, sent
 * over a terminal session, and then records each written value back into the tree. Each static
 * Write_ handler receives the tree variable and the new value, finds the owning driver through
 * param.Root.Tag, takes the interface name from the parameter and casts the value, then calls the
 * matching instance method. The instance method checks its arguments, sends one command through
 * ExecuteCommand in the needed terminal mode, and calls AddParam only when that call returns a
 * non-null line list; the content of that list is not inspected. ExecuteCommand makes sure of the
 * connection, switches mode, runs the command and logs every failure under the caller's name,
 * while LineToWords and WordsToLine split and join whitespace-separated text.
 */
using DeviceIO;
using Obnenex;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace GARTETRO
{
    public partial class XSNetDriver : Driver
    {
        #region - - - - - - Variable control - - - - - -

        #region - VLAN - Mode

        /// <summary>
        /// Sets the switch-wide VLAN mode in global configuration mode, so no interface name is
        /// passed; for example 2 is sent as "vlan mode 2" and stored as IntValue 2. The out
        /// exception is always null here, because failures are only logged and reported through the
        /// false return.
        /// </summary>
        bool WriteVlanMode(int vlanMode, out Exception catchedException)
        {
            // The method name found through reflection is also passed as the caller to
            // ExecuteCommand, so the debug trace and any error line both name this method.
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {vlanMode} )");
            catchedException = null;
            // A null result means the connection could not be made, the mode switch failed or no
            // response came back; ExecuteCommand has already logged which one, so this method
            // returns false without logging again.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, "vlan mode " + vlanMode.ToString(), Terminal.Mode.Configuration) == null)
                return false;
            // The tree is updated only after the command got a response, so a failed send leaves
            // the stored value as it was.
            this.AddParam(ParamPath_VlanMode, new IntValue(vlanMode), VarDef_VlanMode);
            return true;
        }

        #endregion

        #region - Spanning-Trees - Auto-Edge

        /// <summary>
        /// Static write handler called with a parameter from the tree. The owning driver is found
        /// through param.Root.Tag, and this same pattern repeats in every handler below. If the
        /// value cannot be cast to bool, the cast exception is reported and nothing is sent.
        /// </summary>
        static bool Write_InterfaceSpanningTreeAutoEdge(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            // If param or param.Root is null, the exception is swallowed and driver stays null;
            // the as-cast also gives null when Tag holds some other object.
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            catchedException = null;
            // The name is not checked here; an empty name is caught later by the instance method,
            // which logs it and returns false.
            var interfaceName = GetInterfaceNameFromParam(param);
            var enable = false;
            // The cast runs before the driver check, so a value that is not a bool is reported
            // even when no driver is attached.
            try { enable = value.CastToBool().Value; } catch (Exception e) { catchedException = e; return false; }
            // A missing driver gives false with catchedException still null and nothing logged, so
            // the caller cannot tell it apart from a rejected write by the exception alone.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // The instance method's out exception is passed straight through to the tree's
                // caller.
                return driver.WriteInterfaceSpanningTreeAutoEdge(interfaceName, enable, out catchedException);
            }
        }
        /// <summary>
        /// Convenience overload for callers inside the driver that only need the success flag; the
        /// exception is discarded.
        /// </summary>
        bool WriteInterfaceSpanningTreeAutoEdge(string interfaceName, bool enable)
        {
            Exception catchedException;
            return this.WriteInterfaceSpanningTreeAutoEdge(interfaceName, enable, out catchedException);
        }
        /// <summary>
        /// Enables or disables autoedge on one interface and mirrors the new state into the tree on
        /// success.
        /// </summary>
        bool WriteInterfaceSpanningTreeAutoEdge(string interfaceName, bool enable, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {enable} )");
            catchedException = null;
            // Rejecting an empty name here stops a mode switch into interface configuration
            // without a target interface.
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // true sends "spanning-tree autoedge", false sends "no spanning-tree autoedge", both
            // inside interface configuration mode for interfaceName.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, (enable ? "" : "no ") + "spanning-tree autoedge", Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // The interface name fills the format argument of the path template, so each interface
            // keeps its own autoedge entry in the tree.
            this.AddParam(String.Format(ParamPath_InterfaceXSpanningTreeAutoEdge, interfaceName), new BoolValue(enable), VarDef_InterfaceXSpanningTreeAutoEdge);
            return true;
        }

        #endregion

        #region - Spanning-Trees - Edge-Port

        /// <summary>
        /// Same handler pattern as for autoedge. A failed bool cast is reported, and nothing is
        /// sent.
        /// </summary>
        static bool Write_InterfaceSpanningTreeEdgePort(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            // Same lookup as the autoedge handler; any exception while reading param.Root.Tag
            // leaves driver null.
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            catchedException = null;
            // Interface name as taken from the parameter; an empty one is rejected further on.
            var interfaceName = GetInterfaceNameFromParam(param);
            var enable = false;
            // A failed bool cast returns here with the cast exception, before the driver is looked
            // at.
            try { enable = value.CastToBool().Value; } catch (Exception e) { catchedException = e; return false; }
            // No driver attached to the tree root: false with a null exception.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Forwards to the instance method, which fills catchedException.
                return driver.WriteInterfaceSpanningTreeEdgePort(interfaceName, enable, out catchedException);
            }
        }
        /// <summary>
        /// Overload that drops the exception and returns only the success flag.
        /// </summary>
        bool WriteInterfaceSpanningTreeEdgePort(string interfaceName, bool enable)
        {
            Exception catchedException;
            return this.WriteInterfaceSpanningTreeEdgePort(interfaceName, enable, out catchedException);
        }
        /// <summary>
        /// Enables or disables the edge-port setting on one interface and stores the result as a
        /// BoolValue.
        /// </summary>
        bool WriteInterfaceSpanningTreeEdgePort(string interfaceName, bool enable, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {enable} )");
            catchedException = null;
            // An empty interface name is logged as an error and nothing is sent.
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // true sends "spanning-tree edgeport", false its "no" form, in interface configuration
            // mode.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, (enable ? "" : "no ") + "spanning-tree edgeport", Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Reached only after the command got a response, so the stored bool matches what was
            // sent.
            this.AddParam(String.Format(ParamPath_InterfaceXSpanningTreeEdgePort, interfaceName), new BoolValue(enable), VarDef_InterfaceXSpanningTreeEdgePort);
            return true;
        }

        #endregion

        #region - Spanning-Trees - Force-Version

        /// <summary>
        /// Handles the force-version setting, which arrives from the tree as a string rather than a
        /// number.
        /// </summary>
        static bool Write_InterfaceSpanningTreeForceVersion(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            catchedException = null;
            var interfaceName = GetInterfaceNameFromParam(param);
            var forceVersion = "";
            // A failed string cast is swallowed and leaves "", which the instance method rejects
            // as invalid; in that case catchedException stays null instead of carrying the cast
            // error.
            try { forceVersion = value.CastToString().Value; } catch (Exception) { }
            // Without a driver the write fails with no exception and no log line.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // The whole string is passed on; the instance method takes the number out of it.
                return driver.WriteInterfaceSpanningTreeForceVersion(interfaceName, forceVersion, out catchedException);
            }
        }
        /// <summary>
        /// Overload without the out exception.
        /// </summary>
        bool WriteInterfaceSpanningTreeForceVersion(string interfaceName, string forceVersion)
        {
            Exception catchedException;
            return this.WriteInterfaceSpanningTreeForceVersion(interfaceName, forceVersion, out catchedException);
        }
        /// <summary>
        /// Only the first word of forceVersion is sent, as an integer, while the full string is
        /// stored in the tree.
        /// </summary>
        bool WriteInterfaceSpanningTreeForceVersion(string interfaceName, string forceVersion, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {forceVersion} )");
            catchedException = null;
            // Both the interface name and the version text must be non-empty before anything is
            // parsed or sent.
            if (string.IsNullOrEmpty(interfaceName) || string.IsNullOrEmpty(forceVersion))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            int ver = 0;
            // Leading whitespace is dropped by the split, so " 2" still yields the word "2".
            var words = LineToWords(forceVersion);
            // The first word must parse as an int; "abc" or a whitespace-only string is logged as
            // a warning and rejected. For "2 extra" the words are "2" and "extra", and ver becomes
            // 2.
            if ((words.Count == 0) || (!int.TryParse(words[0], out ver)))
            {
                Obnenex.SystemLog.Warning($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {forceVersion} ): invalid argument");
                return false;
            }
            // Continuing the example, the command is "spanning-tree force-version 2"; later words
            // never reach the switch.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, "spanning-tree force-version " + ver.ToString(), Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // The stored value is the original text, so for input "2 extra" the tree holds "2
            // extra" and not "2".
            this.AddParam(String.Format(ParamPath_InterfaceXSpanningTreeForceVersion, interfaceName), new StringValue(forceVersion), VarDef_InterfaceXSpanningTreeForceVersion);
            return true;
        }

        #endregion

        #region - Spanning-Trees - Guard-Root

        /// <summary>
        /// A value that cannot be cast to bool is rejected with the cast exception, and nothing is
        /// sent.
        /// </summary>
        static bool Write_InterfaceSpanningTreeGuardRoot(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            // Driver lookup as in the other handlers; a failed read leaves driver null.
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            catchedException = null;
            // The interface name comes from the parameter and is checked by the instance method.
            var interfaceName = GetInterfaceNameFromParam(param);
            var enable = false;
            // A value that cannot be cast to bool ends the write here, with the cast exception.
            try { enable = value.CastToBool().Value; } catch (Exception e) { catchedException = e; return false; }
            // No driver attached: false with a null exception and no log.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Forwards the cast bool and the interface name to the instance method.
                return driver.WriteInterfaceSpanningTreeGuardRoot(interfaceName, enable, out catchedException);
            }
        }
        /// <summary>
        /// Overload that discards the exception.
        /// </summary>
        bool WriteInterfaceSpanningTreeGuardRoot(string interfaceName, bool enable)
        {
            Exception catchedException;
            return this.WriteInterfaceSpanningTreeGuardRoot(interfaceName, enable, out catchedException);
        }
        /// <summary>
        /// Enables or disables root guard on one interface and records the bool under the
        /// interface's path.
        /// </summary>
        bool WriteInterfaceSpanningTreeGuardRoot(string interfaceName, bool enable, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {enable} )");
            catchedException = null;
            // An empty interface name is rejected before any terminal traffic.
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // The enabled form of this setting is the command "spanning-tree guard root", the
            // line that the running-config parser reads back.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, (enable ? "" : "no ") + "spanning-tree guard root", Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Runs only after a response came back, so the tree shows root guard as sent.
            this.AddParam(String.Format(ParamPath_InterfaceXSpanningTreeGuardRoot, interfaceName), new BoolValue(enable), VarDef_InterfaceXSpanningTreeGuardRoot);
            return true;
        }

        #endregion

        #region - Spanning-Trees - Link-Type

        /// <summary>
        /// Handles the link type, a free-form string that is passed to the switch unchanged.
        /// </summary>
        static bool Write_InterfaceSpanningTreeLinkType(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            catchedException = null;
            var interfaceName = GetInterfaceNameFromParam(param);
            var linkType = "";
            // A failed string cast is swallowed, leaving "", which the instance method then
            // rejects with a null exception.
            try { linkType = value.CastToString().Value; } catch (Exception) { }
            // A missing driver fails the write without logging.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Forwards the link-type text as it was cast.
                return driver.WriteInterfaceSpanningTreeLinkType(interfaceName, linkType, out catchedException);
            }
        }
        /// <summary>
        /// Overload without the out exception.
        /// </summary>
        bool WriteInterfaceSpanningTreeLinkType(string interfaceName, string linkType)
        {
            Exception catchedException;
            return this.WriteInterfaceSpanningTreeLinkType(interfaceName, linkType, out catchedException);
        }
        /// <summary>
        /// Sets the link type on one interface; the text is not checked against a list, only for
        /// emptiness.
        /// </summary>
        bool WriteInterfaceSpanningTreeLinkType(string interfaceName, string linkType, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {linkType} )");
            catchedException = null;
            // An empty name or an empty link type is logged as invalid and nothing is sent.
            if (string.IsNullOrEmpty(interfaceName) || string.IsNullOrEmpty(linkType))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // The text is appended verbatim, so "point-to-point" becomes "spanning-tree link-type
            // point-to-point"; the switch alone decides whether it is valid.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, "spanning-tree link-type " + linkType, Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Stored as the same string that was sent.
            this.AddParam(String.Format(ParamPath_InterfaceXSpanningTreeLinkType, interfaceName), new StringValue(linkType), VarDef_InterfaceXSpanningTreeLinkType);
            return true;
        }

        #endregion

        #region - Spanning-Trees - Portfast-Bpdu-Filter

        /// <summary>
        /// Handles the BPDU-filter option as a string, so the switch command's keyword is sent as
        /// given.
        /// </summary>
        static bool Write_InterfaceSpanningTreePortFastBpduFilter(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            catchedException = null;
            var interfaceName = GetInterfaceNameFromParam(param);
            var bpduFilter = "";
            // A failed cast leaves "", which is rejected later with a null exception.
            try { bpduFilter = value.CastToString().Value; } catch (Exception) { }
            // No driver: false, with nothing logged.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Passes the cast string on.
                return driver.WriteInterfaceSpanningTreePortFastBpduFilter(interfaceName, bpduFilter, out catchedException);
            }
        }
        /// <summary>
        /// Overload that drops the exception.
        /// </summary>
        bool WriteInterfaceSpanningTreePortFastBpduFilter(string interfaceName, string bpduFilter)
        {
            Exception catchedException;
            return this.WriteInterfaceSpanningTreePortFastBpduFilter(interfaceName, bpduFilter, out catchedException);
        }
        /// <summary>
        /// Sends the BPDU-filter keyword for one interface; only emptiness is checked.
        /// </summary>
        bool WriteInterfaceSpanningTreePortFastBpduFilter(string interfaceName, string bpduFilter, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {bpduFilter} )");
            catchedException = null;
            // Both the interface name and the option text are required.
            if (string.IsNullOrEmpty(interfaceName) || string.IsNullOrEmpty(bpduFilter))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // The option is appended verbatim after "spanning-tree portfast bpdu-filter ".
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, "spanning-tree portfast bpdu-filter " + bpduFilter, Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Stored as the text that was sent.
            this.AddParam(String.Format(ParamPath_InterfaceXSpanningTreePortFastBpduFilter, interfaceName), new StringValue(bpduFilter), VarDef_InterfaceXSpanningTreePortFastBpduFilter);
            return true;
        }

        #endregion

        #region - Spanning-Trees - Portfast-Bpdu-Guard

        /// <summary>
        /// Handles the BPDU-guard option as a string, in the same way as the BPDU-filter handler.
        /// </summary>
        static bool Write_InterfaceSpanningTreePortFastBpduGuard(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            catchedException = null;
            var interfaceName = GetInterfaceNameFromParam(param);
            var bpduGuard = "";
            // A failed cast leaves "", so the instance method rejects it and the exception stays
            // null.
            try { bpduGuard = value.CastToString().Value; } catch (Exception) { }
            // No driver: false with no exception.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Forwards the cast string.
                return driver.WriteInterfaceSpanningTreePortFastBpduGuard(interfaceName, bpduGuard, out catchedException);
            }
        }
        /// <summary>
        /// Overload without the out exception.
        /// </summary>
        bool WriteInterfaceSpanningTreePortFastBpduGuard(string interfaceName, string bpduGuard)
        {
            Exception catchedException;
            return this.WriteInterfaceSpanningTreePortFastBpduGuard(interfaceName, bpduGuard, out catchedException);
        }
        /// <summary>
        /// Sends the BPDU-guard keyword for one interface; only emptiness is checked.
        /// </summary>
        bool WriteInterfaceSpanningTreePortFastBpduGuard(string interfaceName, string bpduGuard, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {bpduGuard} )");
            catchedException = null;
            // An empty interface name or option is logged and rejected.
            if (string.IsNullOrEmpty(interfaceName) || string.IsNullOrEmpty(bpduGuard))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // The option text follows "spanning-tree portfast bpdu-guard " exactly as received.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, "spanning-tree portfast bpdu-guard " + bpduGuard, Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Stored as the string that was sent.
            this.AddParam(String.Format(ParamPath_InterfaceXSpanningTreePortFastBpduGuard, interfaceName), new StringValue(bpduGuard), VarDef_InterfaceXSpanningTreePortFastBpduGuard);
            return true;
        }

        #endregion

        #region - Poe - Enable

        /// <summary>
        /// In the PoE handlers, catchedException is assigned after the casts instead of before.
        /// Every return path sets it, so the out parameter is always set.
        /// </summary>
        static bool Write_InterfaceXPoeEnable(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            // Driver lookup; any exception leaves driver null.
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            var interfaceName = GetInterfaceNameFromParam(param);
            var enable = false;
            // A failed bool cast returns with the cast exception before the null assignment below.
            try { enable = value.CastToBool().Value; } catch (Exception e) { catchedException = e; return false; }
            catchedException = null;
            // No driver: false with catchedException null.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Forwards to the instance method, which sets the out exception again.
                return driver.WriteInterfaceXPoeEnable(interfaceName, enable, out catchedException);
            }
        }
        /// <summary>
        /// Overload that discards the exception.
        /// </summary>
        bool WriteInterfaceXPoeEnable(string interfaceName, bool enable)
        {
            Exception catchedException;
            return this.WriteInterfaceXPoeEnable(interfaceName, enable, out catchedException);
        }
        /// <summary>
        /// Switches PoE on or off for one interface and stores the new state as a bool.
        /// </summary>
        bool WriteInterfaceXPoeEnable(string interfaceName, bool enable, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {enable} )");
            catchedException = null;
            // An empty interface name is logged and nothing is sent.
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // true sends "poe enable", false "no poe enable", in interface configuration mode.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, (enable ? "" : "no ") + "poe enable", Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Only reached after a response, so the stored state follows the command.
            this.AddParam(String.Format(ParamPath_InterfaceXPoeEnable, interfaceName), new BoolValue(enable), VarDef_InterfaceXPoeEnable);
            return true;
        }

        #endregion

        #region - Poe - Fixed-Power-Limit

        /// <summary>
        /// A value that cannot be cast to double is rejected with the cast exception, and nothing
        /// is sent.
        /// </summary>
        static bool Write_InterfaceXPoeFixedPowerLimit(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            // Same driver lookup; failures leave driver null.
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            var interfaceName = GetInterfaceNameFromParam(param);
            var limit = 0d;
            // A value that cannot be cast to double ends the write with the cast exception; the
            // limit's range is not checked anywhere here.
            try { limit = value.CastToDouble().Value; } catch (Exception e) { catchedException = e; return false; }
            catchedException = null;
            // A missing driver gives false with a null exception.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // The unrounded double is passed on; rounding happens only in the command text.
                return driver.WriteInterfaceXPoeFixedPowerLimit(interfaceName, limit, out catchedException);
            }
        }
        /// <summary>
        /// Overload without the out exception.
        /// </summary>
        bool WriteInterfaceXPoeFixedPowerLimit(string interfaceName, double limit)
        {
            Exception catchedException;
            return this.WriteInterfaceXPoeFixedPowerLimit(interfaceName, limit, out catchedException);
        }
        /// <summary>
        /// Sets a fixed PoE power limit on one interface.
        /// </summary>
        bool WriteInterfaceXPoeFixedPowerLimit(string interfaceName, double limit, out Exception catchedException)
        {
            // The interpolated debug text uses the current culture, so the log may show a comma
            // where the command text uses a point.
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {limit:F1} )");
            catchedException = null;
            // An empty interface name is rejected before rounding or sending.
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // The limit is sent with exactly one decimal, so 15.46 goes out as "15.5". The tree
            // still stores the unrounded double. Formatting uses the invariant culture, so the
            // decimal separator in the command text is always a point.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, "poe fixed-power-limit " + limit.ToString("F1", CultureInfo.InvariantCulture), Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Stores the double as received, for example 15.46 even though the switch was sent
            // "15.5".
            this.AddParam(String.Format(ParamPath_InterfaceXPoeFixedPowerLimit, interfaceName), new DoubleValue(limit), VarDef_InterfaceXPoeFixedPowerLimit);
            return true;
        }

        #endregion

        #region - Poe - Power-Classification-Enable

        /// <summary>
        /// A failed cast is rejected with the cast exception, and nothing is sent.
        /// </summary>
        static bool Write_InterfaceXPoePowerClassificationEnable(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            // Driver lookup as in the other PoE handlers.
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            var interfaceName = GetInterfaceNameFromParam(param);
            var enable = false;
            // A failed cast returns with the cast exception.
            try { enable = value.CastToBool().Value; } catch (Exception e) { catchedException = e; return false; }
            catchedException = null;
            // No driver: false, no exception.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Forwards the bool to the instance method.
                return driver.WriteInterfaceXPoePowerClassificationEnable(interfaceName, enable, out catchedException);
            }
        }
        /// <summary>
        /// Overload that drops the exception.
        /// </summary>
        bool WriteInterfaceXPoePowerClassificationEnable(string interfaceName, bool enable)
        {
            Exception catchedException;
            return this.WriteInterfaceXPoePowerClassificationEnable(interfaceName, enable, out catchedException);
        }
        /// <summary>
        /// Switches PoE power classification on or off for one interface.
        /// </summary>
        bool WriteInterfaceXPoePowerClassificationEnable(string interfaceName, bool enable, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {enable} )");
            catchedException = null;
            // An empty interface name is rejected with an error log.
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // true sends "poe power-classification enable", false the same command with "no " in
            // front.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, (enable ? "" : "no ") + "poe power-classification enable", Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Stored as a bool under the interface's path after a response.
            this.AddParam(String.Format(ParamPath_InterfaceXPoePowerClassificationEnable, interfaceName), new BoolValue(enable), VarDef_InterfaceXPoePowerClassificationEnable);
            return true;
        }

        #endregion

        #region - Poe - Power-Down-Alarm-Enable

        /// <summary>
        /// A failed cast is rejected with the cast exception, and nothing is sent.
        /// </summary>
        static bool Write_InterfaceXPoePowerDownAlarmEnable(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            // Driver lookup; exceptions leave driver null.
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            var interfaceName = GetInterfaceNameFromParam(param);
            var enable = false;
            // A failed cast returns with the cast exception.
            try { enable = value.CastToBool().Value; } catch (Exception e) { catchedException = e; return false; }
            catchedException = null;
            // No driver: false, no exception.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Forwards the bool.
                return driver.WriteInterfaceXPoePowerDownAlarmEnable(interfaceName, enable, out catchedException);
            }
        }
        /// <summary>
        /// Overload without the out exception.
        /// </summary>
        bool WriteInterfaceXPoePowerDownAlarmEnable(string interfaceName, bool enable)
        {
            Exception catchedException;
            return this.WriteInterfaceXPoePowerDownAlarmEnable(interfaceName, enable, out catchedException);
        }
        /// <summary>
        /// Switches the PoE power-down alarm on or off for one interface.
        /// </summary>
        bool WriteInterfaceXPoePowerDownAlarmEnable(string interfaceName, bool enable, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {enable} )");
            catchedException = null;
            // An empty interface name is logged and rejected.
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // true sends "poe power-down-alarm enable", false its "no" form.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, (enable ? "" : "no ") + "poe power-down-alarm enable", Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Recorded in the tree only after the command got a response.
            this.AddParam(String.Format(ParamPath_InterfaceXPoePowerDownAlarmEnable, interfaceName), new BoolValue(enable), VarDef_InterfaceXPoePowerDownAlarmEnable);
            return true;
        }

        #endregion

        #region - Poe - Power-Priority

        /// <summary>
        /// Handles the PoE priority, sent as text and stored as a value tied to
        /// InterfaceXPoePowerPriorityList.
        /// </summary>
        static bool Write_InterfaceXPoePowerPriority(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            var interfaceName = GetInterfaceNameFromParam(param);
            // A failed cast is swallowed and leaves priority null.
            string priority = null; try { priority = value.CastToString().Value; } catch (Exception) { }
            catchedException = null;
            // Unlike the other string handlers, the empty or null priority is rejected here,
            // because the instance method does not check it; this path returns false with a null
            // exception and no log.
            if ((driver == null) || string.IsNullOrEmpty(priority))
            {
                return false; // Error
            }
            else
            {
                // Forwards the priority text unchanged.
                return driver.WriteInterfaceXPoePowerPriority(interfaceName, priority, out catchedException);
            }
        }
        /// <summary>
        /// Overload without the out exception.
        /// </summary>
        bool WriteInterfaceXPoePowerPriority(string interfaceName, string priority)
        {
            Exception catchedException;
            return this.WriteInterfaceXPoePowerPriority(interfaceName, priority, out catchedException);
        }
        /// <summary>
        /// Only the interface name is checked, so callers of this overload must pass a non-empty
        /// priority themselves; a null priority would turn the command into "poe power-priority "
        /// with nothing after it.
        /// </summary>
        bool WriteInterfaceXPoePowerPriority(string interfaceName, string priority, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {priority} )");
            catchedException = null;
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // The priority text is appended as received, with no check against the list.
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, "poe power-priority " + priority, Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // The value is stored together with InterfaceXPoePowerPriorityList, so the tree entry
            // keeps the allowed choices next to the chosen one.
            this.AddParam(String.Format(ParamPath_InterfaceXPoePowerPriority, interfaceName), new EnumStringValue(InterfaceXPoePowerPriorityList, priority), VarDef_InterfaceXPoePowerPriority);
            return true;
        }

        #endregion

        #region - Poe - Scheduling-Enable

        /// <summary>
        /// A failed cast is rejected with the cast exception, and nothing is sent.
        /// </summary>
        static bool Write_InterfaceXPoeSchedulingEnable(Obnenex.Variable param, Obnenex.Value value, out Exception catchedException)
        {
            // Driver lookup as in the other handlers.
            XSNetDriver driver = null;
            try { driver = param.Root.Tag as XSNetDriver; } catch (Exception) { }
            var interfaceName = GetInterfaceNameFromParam(param);
            var enable = false;
            // A failed bool cast returns with the cast exception.
            try { enable = value.CastToBool().Value; } catch (Exception e) { catchedException = e; return false; }
            catchedException = null;
            // No driver: false, no exception.
            if (driver == null)
            {
                return false; // Error
            }
            else
            {
                // Forwards the bool to the instance method.
                return driver.WriteInterfaceXPoeSchedulingEnable(interfaceName, enable, out catchedException);
            }
        }
        /// <summary>
        /// Overload that drops the exception.
        /// </summary>
        bool WriteInterfaceXPoeSchedulingEnable(string interfaceName, bool enable)
        {
            Exception catchedException;
            return this.WriteInterfaceXPoeSchedulingEnable(interfaceName, enable, out catchedException);
        }
        /// <summary>
        /// Switches PoE scheduling on or off for one interface.
        /// </summary>
        bool WriteInterfaceXPoeSchedulingEnable(string interfaceName, bool enable, out Exception catchedException)
        {
            if (Debug) Obnenex.SystemLog.Debug($"{MethodBase.GetCurrentMethod().Name}( {interfaceName}, {enable} )");
            catchedException = null;
            // An empty interface name is logged and rejected.
            if (string.IsNullOrEmpty(interfaceName))
            {
                Obnenex.SystemLog.Error($"{MethodBase.GetCurrentMethod().Name}: invalid arguments");
                return false;
            }
            // true sends "poe scheduling enable", false the same with "no ".
            if (this.ExecuteCommand(MethodBase.GetCurrentMethod().Name, (enable ? "" : "no ") + "poe scheduling enable", Terminal.Mode.InterfaceConfiguration, interfaceName) == null)
                return false;
            // Stored as a bool after a response.
            this.AddParam(String.Format(ParamPath_InterfaceXPoeSchedulingEnable, interfaceName), new BoolValue(enable), VarDef_InterfaceXPoeSchedulingEnable);
            return true;
        }

        #endregion

        #endregion

        #region - - - - - - Terminal Usage- - - - - -

        /// <summary>
        /// Shared send path for every write above. The steps run in a fixed order: connect, switch
        /// mode, then run the command. A null result always means that one step failed and that the
        /// failure is already logged under caller; otherwise the response lines are returned.
        /// </summary>
        List<string> ExecuteCommand(string caller, string command, Terminal.Mode mode = (Terminal.Mode)(-1), string interfaceName = null, string customPrompt = null)
        {
            // The connection is checked or restored before the mode switch, because switching
            // modes needs a live session.
            if (!this._terminal.AssureConnection())
            {
                this.SystemLogErrorNoConnection(caller);
                return null;
            }
            // The default mode (Terminal.Mode)(-1) means "keep the current mode", so global
            // commands can be sent without any mode change.
            if (mode != (Terminal.Mode)(-1))
            {
                // For interface configuration mode, interfaceName selects the interface; a failed
                // switch stops the command from running in the wrong context.
                if (!this._terminal.SwitchToMode(mode, interfaceName))
                {
                    this.SystemLogErrorInvalidState(caller);
                    return null;
                }
            }
            // customPrompt is handed to the terminal unchanged; the writers above never set it.
            var retList = this._terminal.ExecuteCommand(command, customPrompt);
            // A null list is treated as no response; any non-null list, even an empty one, counts
            // as success for the callers.
            if (retList == null)
            {
                this.SystemLogErrorNoResponse(caller);
                return null;
            }
            return retList;
        }
        /// <summary>
        /// Same connection and mode steps as ExecuteCommand, but the command is written without any
        /// result being returned to the caller, so failures are only visible in the log.
        /// </summary>
        void WriteLine(string caller, string command, Terminal.Mode mode = (Terminal.Mode)(-1), string interfaceName = null)
        {
            if (!this._terminal.AssureConnection())
            {
                this.SystemLogErrorNoConnection(caller);
                return;
            }
            // The (Terminal.Mode)(-1) default again means "stay in the current mode".
            if (mode != (Terminal.Mode)(-1))
            {
                if (!this._terminal.SwitchToMode(mode, interfaceName))
                {
                    this.SystemLogErrorInvalidState(caller);
                    return;
                }
            }
            // Reached only when the connection is up and any requested mode switch worked.
            this._terminal.WriteLine(command);
        }
        /// <summary>
        /// Error helpers that keep one message format; for example a lost session in WriteVlanMode
        /// logs "XSNetDriver.WriteVlanMode: no connection".
        /// </summary>
        void SystemLogErrorNoConnection(string caller) { this.SystemLogError(caller, "no connection"); }
        void SystemLogErrorInvalidState(string caller) { this.SystemLogError(caller, "invalid state"); }
        void SystemLogErrorNoResponse(string caller) { this.SystemLogError(caller, "no response"); }
        void SystemLogErrorInvalidResponse(string caller) { this.SystemLogError(caller, "invalid response"); }
        /// <summary>
        /// Every helper above ends here, so a change to this format changes every error line the
        /// driver writes.
        /// </summary>
        void SystemLogError(string caller, string message)
        {
            Obnenex.SystemLog.Error($"XSNetDriver.{caller}: {message}");
        }

        #endregion

        #region - - - - - - Misc - - - - - -

        /// <summary>
        /// Splits a line into its non-whitespace runs; for example "  ab\tc " gives "ab" and "c". A
        /// null or empty line gives an empty list, never null.
        /// </summary>
        static List<string> LineToWords(string line)
        {
            var words = new List<string>();
            if (!string.IsNullOrEmpty(line))
            {
                // -1 means the scan is currently between words; otherwise it holds the start index
                // of the word being read.
                var wordStartIndex = -1;
                for (int i = 0; i < line.Length; i++)
                {
                    if (wordStartIndex < 0)
                    {
                        // char.IsWhiteSpace counts tabs and other Unicode spaces as separators as
                        // well as blanks.
                        if (!char.IsWhiteSpace(line[i]))
                        {
                            wordStartIndex = i;
                        }
                    }
                    else
                    {
                        if (char.IsWhiteSpace(line[i]))
                        {
                            // The word ends just before the whitespace at i, so its length is i
                            // minus the start; runs of several spaces produce no empty words.
                            words.Add(line.Substring(wordStartIndex, i - wordStartIndex));
                            wordStartIndex = -1;
                        }
                    }
                }
                // Adds the last word when the line ends without trailing whitespace; without this,
                // "a b" would give only "a".
                if (wordStartIndex >= 0)
                {
                    words.Add(line.Substring(wordStartIndex, line.Length - wordStartIndex));
                }
            }
            return words;
        }
        /// <summary>
        /// Joins words with single spaces, starting at wordIndex; for example "spanning-tree",
        /// "link-type", "p2p" from index 1 gives "link-type p2p". A null list or an index past the
        /// end gives "".
        /// </summary>
        static string WordsToLine(List<string> words, int wordIndex = 0)
        {
            var sb = new StringBuilder();
            if (words != null)
            {
                for (; wordIndex < words.Count; wordIndex++)
                {
                    // The separator goes in only once something has been appended, so the result
                    // never starts with a space.
                    if (sb.Length > 0)
                        sb.Append(" ");
                    sb.Append(words[wordIndex]);
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}
