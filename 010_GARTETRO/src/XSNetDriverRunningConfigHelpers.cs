/*
 * Turns the tokenised words of one running-configuration line into driver parameters, with one
 * static handler for each keyword path. Each HandleLine_ entry point checks the parser state held
 * in RunningConfigState and forwards to a Base or Interface handler. That handler compares the
 * word at wordsIndex with a keyword, moves the index past it and calls a narrower handler, until a
 * leaf stores a value through driver.AddParam. HandleBaseLine_Interface is the only handler here
 * that writes the state: it records the interface name and switches to Interface, and the
 * per-interface leaves format that name into their parameter paths.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO
{
    public partial class XSNetDriver : Driver
    {
        /// <summary>
        /// Reads exactly one word after the keyword as a whole number of minutes and stores it as
        /// an IntValue. The word-count checks run before parsing, so a line with an extra trailing
        /// word fails on the count even when the number is also bad. The negated flag is not
        /// consulted, so a negated line stores its value just as a plain line does.
        /// </summary>
        private static bool HandleBaseLine_DhcpServerLeaseTime(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {
            // Returns false, storing nothing, when no word follows the keyword at wordsIndex.
            if (!CheckWordsAvailable("HandleLine_DhcpServerLeaseTime", words, wordsIndex))
            {
                return false;
            }
            // Post-increment returns the current word and moves wordsIndex past it, so the next
            // check can see whether anything trails the value.
            var leaseTimeMinutesString = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleLine_DhcpServerLeaseTime", words, wordsIndex))
            {
                return false;
            }

            int leaseTimeMinutes;
            // int.TryParse accepts an optional sign and digits within Int32. For example, "60"
            // stores 60, while "1.5", an empty word or a value beyond Int32 goes to LineInvalid.
            if (!int.TryParse(leaseTimeMinutesString, out leaseTimeMinutes))
            {
                return LineInvalid("HandleLine_DhcpServerLeaseTime", words, $"invalid {Word_DhcpServerLeaseTime}");
            }

            driver.AddParam(ParamPath_DhcpServerLeaseTime, new IntValue(leaseTimeMinutes), VarDef_DhcpServerLeaseTime);

            return true;
        }

        private static bool HandleLine_RemoteLog(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
        int wordsIndex)
        {
            // Remote-log lines are handled only at the top level. In Interface or any other state,
            // the line goes to InvalidState and nothing is stored.
            switch (state.state)
            {
                case RunningConfigState.States.Base:
                    return HandleBaseLine_RemoteLog(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_RemoteLog", words);
            }
        }

        private static bool HandleBaseLine_RemoteLog(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_RemoteLog", words, wordsIndex))
            {
                return false;
            }

            // Only the literal sub-keyword "enable" leads to a stored setting. Any other word
            // after the keyword sends the whole line to LineIgnored.
            if (words[wordsIndex] == "enable")
            {
                // Pre-increment passes the index of the word just after "enable", so the leaf only
                // has to confirm that nothing follows it.
                return HandleBaseLine_RemoteLogEnable(driver, state, negated, words, ++wordsIndex);
            }

            return LineIgnored("HandleBaseLine_RemoteLog", words);
        }

        private static bool HandleBaseLine_RemoteLogEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            // "enable" takes no value, so any further word fails this check and nothing is stored.
            if (!CheckNoMoreWordsAvailable("HandleLine_RemoteLogEnable", words, wordsIndex))
            {
                return false;
            }


            // The stored flag is the inverse of negated: a plain line stores true and a negated
            // line stores false.
            driver.AddParam(ParamPath_RemoteLogEnable, new BoolValue(!negated), VarDef_RemoteLogEnable);

            return true;
        }

        private static bool HandleLine_Lldp(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
        {
            // LLDP is the only keyword in this group accepted in both states. At the top level it
            // carries the global enable switch, and inside an interface block it carries the
            // transmit, receive and notification switches.
            switch (state.state)
            {
                case RunningConfigState.States.Base:
                    return HandleBaseLine_Lldp(driver, state, negated, words, wordsIndex);

                case RunningConfigState.States.Interface:
                    return HandleInterfaceLine_Lldp(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_Lldp", words);
            }
        }

        private static bool HandleBaseLine_Lldp(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_Lldp", words, wordsIndex))
            {
                return false;
            }

            // For words such as ["lldp", "enable"] with wordsIndex at 1, this test matches and
            // index 2 is passed on. The leaf then finds no further words and stores the flag.
            if (words[wordsIndex] == "enable")
            {
                return HandleBaseLine_LldpEnable(driver, state, negated, words, ++wordsIndex);
            }


            return LineIgnored("HandleBaseLine_Lldp", words);
        }

        private static bool HandleBaseLine_LldpEnable(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            // A word after "enable" makes the line fail here, so exactly two keyword words make a
            // valid line.
            if (!CheckNoMoreWordsAvailable("HandleBaseLine_LldpEnable", words, wordsIndex))
            {
                return false;
            }

            driver.AddParam(ParamPath_LldpEnable, new BoolValue(!negated), VarDef_LldpEnable);

            return true;
        }

        private static bool HandleInterfaceLine_Lldp(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            // An interface-level LLDP line needs at least one sub-keyword. A bare keyword with
            // nothing after it returns false.
            if (!CheckWordsAvailable("HandleInterfaceLine_Lldp", words, wordsIndex))
            {
                return false;
            }


            // The sub-keywords are compared against Word_ constants in turn. The first match
            // returns at once, and an unmatched word falls through to LineIgnored.
            if (words[wordsIndex] == Word_LldpTxPkt)
            {
                return HandleInterfaceLine_LldpTxPkt(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_LldpRcvPkt)
            {
                return HandleInterfaceLine_LldpRcvPkt(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_LldpNotification)
            {
                return HandleInterfaceLine_LldpNotification(driver, state, negated, words, ++wordsIndex);
            }

            return LineIgnored("HandleInterfaceLine_Lldp", words);
        }

        private static bool HandleInterfaceLine_LldpTxPkt(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            // Each of these three leaves is a bare switch with no value word. The stored BoolValue
            // comes only from negated.
            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_LldpTxPkt", words, wordsIndex))
            {
                return false;
            }

            driver.AddParam(ParamPath_LldpTxPkt, new BoolValue(!negated), VarDef_LldpTxPkt);

            return true;
        }

        private static bool HandleInterfaceLine_LldpRcvPkt(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_LldpRcvPkt", words, wordsIndex))
            {
                return false;
            }

            driver.AddParam(ParamPath_LldpRcvPkt, new BoolValue(!negated), VarDef_LldpRcvPkt);

            return true;
        }

        private static bool HandleInterfaceLine_LldpNotification(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            // As with the transmit and receive leaves, a trailing word returns false before
            // anything is stored.
            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_LldpNotification", words, wordsIndex))
            {
                return false;
            }

            driver.AddParam(ParamPath_LldpNotification, new BoolValue(!negated), VarDef_LldpNotification);

            return true;
        }


        private static bool HandleLine_Interface(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {
            // An interface block can be opened only from Base. An interface line met while already
            // in Interface state goes to InvalidState, so in the code shown a new block is
            // accepted only once the state is Base again.
            switch (state.state)
            {
                case RunningConfigState.States.Base:
                    return HandleBaseLine_Interface(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_Interface", words);
            }
        }

        private static bool HandleBaseLine_Interface(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_Interface", words, wordsIndex))
            {
                return false;
            }

            // The raw word is passed through InterfaceName before the trailing-word check. The
            // result is what the per-interface handlers format into their paths, and what the
            // address handler compares with "vlan1_1".
            var interfaceName = InterfaceName(words[wordsIndex++]);

            if (!CheckNoMoreWordsAvailable("HandleBaseLine_Interface", words, wordsIndex))
            {
                return false;
            }

            // The name is stored before the state switch, and only after both count checks pass. A
            // line with no name or with two names therefore leaves the previous state and name
            // untouched.
            state.interfaceName = interfaceName;
            state.state = RunningConfigState.States.Interface;

            return true;
        }

        private static bool HandleLine_Mtu(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
        {
            // MTU is accepted only inside an interface block, because its path needs
            // state.interfaceName, which HandleBaseLine_Interface sets.
            switch (state.state)
            {
                case RunningConfigState.States.Interface:
                    return HandleInterfaceLine_Mtu(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_Mtu", words);
            }
        }

        private static bool HandleInterfaceLine_Mtu(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleInterfaceLine_Mtu", words, wordsIndex))
            {
                return false;
            }

            // The value word is taken before the count check, so a missing value and an extra
            // trailing word are both rejected before any parsing.
            var mtuString = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_Mtu", words, wordsIndex))
            {
                return false;
            }

            int mtu;
            // For example, "1500" stores 1500, while a non-numeric word or a number beyond Int32
            // goes to LineInvalid with a message built from Word_Mtu.
            if (!int.TryParse(mtuString, out mtu))
            {
                return LineInvalid("HandleInterfaceLine_Mtu", words, $"invalid {Word_Mtu}");
            }

            // string.Format substitutes the current interface name into the path template, so each
            // interface gets its own MTU parameter. For an interface named eth1, the placeholder
            // receives eth1.
            driver.AddParam(string.Format(ParamPath_InterfaceXMtu, state.interfaceName), new IntValue(mtu), VarDef_InterfaceXMtu);

            return true;
        }

        private static bool HandleLine_SwitchPort(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {
            switch (state.state)
            {
                case RunningConfigState.States.Interface:
                    return HandleInterfaceLine_SwitchPort(driver, state, negated, words, wordsIndex);

                default:
                    // Unlike the other dispatchers, this one writes its own debug log entry and
                    // returns false directly instead of calling InvalidState.
                    SystemLog.Debug($"XSNetDriver.HandleLine_SwitchPort( {WordsToLine(words)} ): {ConfigStateLineInvalid}");
                    return false;
            }
        }

        private static bool HandleInterfaceLine_SwitchPort(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            // Switchport lines are accepted in Interface state but not parsed. Every such line
            // goes to LineIgnored, whatever its words, and nothing is stored.
            return LineIgnored("HandleInterfaceLine_SwitchPort", words);
        }

        private static bool HandleLine_BridgeGroup(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {
            switch (state.state)
            {
                case RunningConfigState.States.Interface:
                    return HandleInterfaceLine_BridgeGroup(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_BridgeGroup", words);
            }
        }

        private static bool HandleInterfaceLine_BridgeGroup(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            // At least one word must follow the keyword, otherwise the result is false. Even when
            // a word is present, its content is not stored.
            if (!CheckWordsAvailable("HandleInterfaceLine_BridgeGroup", words, wordsIndex))
            {
                return false;
            }

            return LineIgnored("HandleInterfaceLine_BridgeGroup", words);
        }

        private static bool HandleLine_FlowControl(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {
            switch (state.state)
            {
                case RunningConfigState.States.Interface:
                    return HandleInterfaceLine_FlowControl(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_FlowControl", words);
            }
        }

        private static bool HandleInterfaceLine_FlowControl(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleInterfaceLine_FlowControl", words, wordsIndex))
            {
                return false;
            }

            // The single word after the keyword is the flow-control setting. No count or content
            // rule applies to it beyond being the last word on the line.
            var flowControl = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_FlowControl", words, wordsIndex))
            {
                return false;
            }

            // The raw word is not checked here. It is wrapped in an EnumStringValue together with
            // InterfaceXFlowControlList, and stored under the current interface's path.
            driver.AddParam(string.Format(ParamPath_InterfaceXFlowControl, state.interfaceName), new EnumStringValue(InterfaceXFlowControlList, flowControl), VarDef_InterfaceXFlowControl);

            return true;
        }

        private static bool HandleLine_SpanningTree(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {
            // Spanning-tree options exist only per interface. At the top level the line goes to
            // InvalidState.
            switch (state.state)
            {
                case RunningConfigState.States.Interface:
                    return HandleInterfaceLine_SpanningTree(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_SpanningTree", words);
            }
        }

        private static bool HandleInterfaceLine_SpanningTree(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleInterfaceLine_SpanningTree", words, wordsIndex))
            {
                return false;
            }


            // Six options are recognised. AutoEdge, EdgePort and the root guard are flags driven
            // by negated. ForceVersion, LinkType and the two PortFast options each take one value
            // word, stored as plain text.
            if (words[wordsIndex] == Word_SpanningTreeAutoEdge)
            {
                return HandleInterfaceLine_SpanningTreeAutoEdge(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_SpanningTreeEdgePort)
            {
                return HandleInterfaceLine_SpanningTreeEdgePort(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_SpanningTreeForceVersion)
            {
                return HandleInterfaceLine_SpanningTreeForceVersion(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_SpanningTreeGuard)
            {
                return HandleInterfaceLine_SpanningTreeGuard(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_SpanningTreeLinkType)
            {
                return HandleInterfaceLine_SpanningTreeLinkType(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_SpanningTreePortFast)
            {
                return HandleInterfaceLine_SpanningTreePortFast(driver, state, negated, words, ++wordsIndex);
            }

            return LineIgnored("HandleInterfaceLine_SpanningTree", words);
        }

        private static bool HandleInterfaceLine_SpanningTreeAutoEdge(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            // A trailing word makes the line fail before anything is stored, so the flag form
            // takes no argument.
            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_SpanningTreeAutoEdge", words, wordsIndex))
            {
                return false;
            }

            // The interface name fills the path template, so the same option set on two interfaces
            // writes two separate parameters.
            driver.AddParam(string.Format(ParamPath_InterfaceXSpanningTreeAutoEdge, state.interfaceName), new BoolValue(!negated), VarDef_InterfaceXSpanningTreeAutoEdge);

            return true;
        }

        private static bool HandleInterfaceLine_SpanningTreeEdgePort(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_SpanningTreeEdgePort", words, wordsIndex))
            {
                return false;
            }

            driver.AddParam(string.Format(ParamPath_InterfaceXSpanningTreeEdgePort, state.interfaceName), new BoolValue(!negated), VarDef_InterfaceXSpanningTreeEdgePort);

            return true;
        }

        private static bool HandleInterfaceLine_SpanningTreeForceVersion(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            // The version word is required. A line that ends at the sub-keyword returns false.
            if (!CheckWordsAvailable("HandleInterfaceLine_SpanningTreeForceVersion", words, wordsIndex))
            {
                return false;
            }

            var forceVersion = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_SpanningTreeForceVersion", words, wordsIndex))
            {
                return false;
            }

            // The version is stored as a StringValue without validation. The negated flag is not
            // consulted, so a negated line stores its word like a plain one.
            driver.AddParam(string.Format(ParamPath_InterfaceXSpanningTreeForceVersion, state.interfaceName), new StringValue(forceVersion), VarDef_InterfaceXSpanningTreeForceVersion);

            return true;
        }

        private static bool HandleInterfaceLine_SpanningTreeGuard(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleInterfaceLine_SpanningTreeGuardRoot", words, wordsIndex))
            {
                return false;
            }


            // Root is the only guard kind handled. Any other guard word goes to LineIgnored and
            // stores nothing.
            if (words[wordsIndex] == Word_SpanningTreeGuardRoot)
            {
                return HandleInterfaceLine_SpanningTreeGuardRoot(driver, state, negated, words, ++wordsIndex);
            }


            return LineIgnored("HandleInterfaceLine_SpanningTreeGuardRoot", words);
        }

        private static bool HandleInterfaceLine_SpanningTreeGuardRoot(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_SpanningTreeGuardRoot", words, wordsIndex))
            {
                return false;
            }

            // The root guard is a flag: true for a plain line and false for a negated one, stored
            // under the current interface's path.
            driver.AddParam(string.Format(ParamPath_InterfaceXSpanningTreeGuardRoot, state.interfaceName), new BoolValue(!negated), VarDef_InterfaceXSpanningTreeGuardRoot);

            return true;
        }

        private static bool HandleInterfaceLine_SpanningTreeLinkType(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleInterfaceLine_SpanningTreeLinkType", words, wordsIndex))
            {
                return false;
            }

            var linkType = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_SpanningTreeLinkType", words, wordsIndex))
            {
                return false;
            }

            // The link type word is stored as text unchanged, with no check against a list of
            // allowed values.
            driver.AddParam(string.Format(ParamPath_InterfaceXSpanningTreeLinkType, state.interfaceName), new StringValue(linkType), VarDef_InterfaceXSpanningTreeLinkType);

            return true;
        }

        private static bool HandleInterfaceLine_SpanningTreePortFast(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            // PortFast needs a further sub-keyword. A bare portfast line with nothing after it
            // returns false here.
            if (!CheckWordsAvailable("HandleInterfaceLine_SpanningTreeGuardRoot", words, wordsIndex))
            {
                return false;
            }


            // Only the BPDU filter and BPDU guard forms are handled. Any other word after portfast
            // goes to LineIgnored.
            if (words[wordsIndex] == Word_SpanningTreePortFastBpduFilter)
            {
                return HandleInterfaceLine_SpanningTreePortFastBpduFilter(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_SpanningTreePortFastBpduGuard)
            {
                return HandleInterfaceLine_SpanningTreePortFastBpduGuard(driver, state, negated, words, ++wordsIndex);
            }


            return LineIgnored("HandleInterfaceLine_SpanningTreeGuardRoot", words);
        }

        private static bool HandleInterfaceLine_SpanningTreePortFastBpduFilter(XSNetDriver driver, RunningConfigState state,
            bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleInterfaceLine_SpanningTreePortFastBpduFilter", words, wordsIndex))
            {
                return false;
            }

            // The word after the filter keyword is the value, so a valid line is the keyword path
            // followed by exactly one value word.
            var bpduFilter = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_SpanningTreePortFastBpduFilter", words, wordsIndex))
            {
                return false;
            }

            driver.AddParam(string.Format(ParamPath_InterfaceXSpanningTreePortFastBpduFilter, state.interfaceName), new StringValue(bpduFilter), VarDef_InterfaceXSpanningTreePortFastBpduFilter);

            return true;
        }

        private static bool HandleInterfaceLine_SpanningTreePortFastBpduGuard(XSNetDriver driver, RunningConfigState state,
            bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleInterfaceLine_SpanningTreePortFastBpduGuard", words, wordsIndex))
            {
                return false;
            }

            // Same shape as the filter leaf: one value word, stored as text under the current
            // interface's path, with negated not consulted.
            var bpduGuard = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_SpanningTreePortFastBpduGuard", words, wordsIndex))
            {
                return false;
            }

            driver.AddParam(string.Format(ParamPath_InterfaceXSpanningTreePortFastBpduGuard, state.interfaceName), new StringValue(bpduGuard), VarDef_InterfaceXSpanningTreePortFastBpduGuard);

            return true;
        }


        private static bool HandleLine_Ip(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words, int wordsIndex)
        {
            // At the top level, ip leads to IGMP snooping and the default gateway. Inside an
            // interface block it leads to the interface address.
            switch (state.state)
            {
                case RunningConfigState.States.Base:
                    return HandleBaseLine_Ip(driver, state, negated, words, wordsIndex);

                case RunningConfigState.States.Interface:
                    return HandleInterfaceLine_Ip(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_Ip", words);
            }
        }

        private static bool HandleBaseLine_Ip(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_Ip", words, wordsIndex))
            {
                return false;
            }


            if (words[wordsIndex] == Word_IpIgmp)
            {
                return HandleBaseLine_IpIgmp(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_IpDefaultGateway)
            {
                return HandleBaseLine_IpDefaultGateway(driver, state, negated, words, ++wordsIndex);
            }


            return LineIgnored("HandleBaseLine_Ip", words);
        }

        private static bool HandleBaseLine_IpIgmp(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_IpIgmp", words, wordsIndex))
            {
                return false;
            }


            // Snooping is the only IGMP option handled. Any other word after the IGMP keyword is
            // ignored.
            if (words[wordsIndex] == Word_IpIgmpSnooping)
            {
                return HandleBaseLine_IpIgmpSnooping(driver, state, negated, words, ++wordsIndex);
            }

            return LineIgnored("HandleBaseLine_IpIgmp", words);
        }

        private static bool HandleBaseLine_IpIgmpSnooping(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_IpIgmpSnooping", words, wordsIndex))
            {
                return false;
            }


            // Three snooping options are handled. The literal "enable" is a flag, while
            // passive-forward and force-forward each take one value word stored as text.
            if (words[wordsIndex] == "enable")
            {
                return HandleBaseLine_IpIgmpSnoopingEnable(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_IpIgmpSnoopingPassiveForward)
            {
                return HandleBaseLine_IpIgmpSnoopingPassiveForward(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_IpIgmpSnoopingForceForward)
            {
                return HandleBaseLine_IpIgmpSnoopingForceForward(driver, state, negated, words, ++wordsIndex);
            }


            return LineIgnored("HandleBaseLine_IpIgmpSnooping", words);
        }

        private static bool HandleBaseLine_IpIgmpSnoopingEnable(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckNoMoreWordsAvailable("HandleBaseLine_IpIgmpSnoopingEnable", words, wordsIndex))
            {
                return false;
            }

            // The global snooping flag follows the same inversion rule as the other enable leaves:
            // false only for a negated line.
            driver.AddParam(ParamPath_IgmpSnoopingEnable, new BoolValue(!negated), VarDef_IgmpSnoopingEnable);

            return true;
        }

        private static bool HandleBaseLine_IpIgmpSnoopingPassiveForward(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_IpIgmpSnoopingPassiveForward", words, wordsIndex))
            {
                return false;
            }

            var passiveForward = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleBaseLine_IpIgmpSnoopingPassiveForward", words, wordsIndex))
            {
                return false;
            }

            // The value is stored as text as given. The negated flag is not consulted.
            driver.AddParam(ParamPath_IgmpSnoopingPassiveForward, new StringValue(passiveForward), VarDef_IgmpSnoopingPassiveForward);

            return true;
        }

        private static bool HandleBaseLine_IpIgmpSnoopingForceForward(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_IpIgmpSnoopingForceForward", words, wordsIndex))
            {
                return false;
            }

            var forceForward = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleBaseLine_IpIgmpSnoopingForceForward", words, wordsIndex))
            {
                return false;
            }

            // Stored like passive-forward: a single word kept as a StringValue, with no check on
            // its content.
            driver.AddParam(ParamPath_IgmpSnoopingForceForward, new StringValue(forceForward), VarDef_IgmpSnoopingForceForward);

            return true;
        }

        private static bool HandleBaseLine_IpDefaultGateway(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_IpDefaultGateway", words, wordsIndex))
            {
                return false;
            }

            var ipDefaultGatewayString = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleBaseLine_IpDefaultGateway", words, wordsIndex))
            {
                return false;
            }

            // The gateway word is stored as text, without address validation, under both the
            // current and the static paths.
            driver.AddParam(ParamPath_CurrentDefaultGateway, new StringValue(ipDefaultGatewayString), VarDef_CurrentDefaultGateway);
            driver.AddParam(ParamPath_StaticDefaultGateway, new StringValue(ipDefaultGatewayString), VarDef_StaticDefaultGateway);

            // The same word is also copied into the device info as both the configured and the
            // actual gateway, so all four places hold identical text after this line.
            driver.GetDeviceInfo(true).ConfigDefaultGateway = ipDefaultGatewayString;
            driver.GetDeviceInfo(true).ActualDefaultGateway = ipDefaultGatewayString;
            return true;
        }

        private static bool HandleInterfaceLine_Ip(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleInterfaceLine_Ip", words, wordsIndex))
            {
                return false;
            }


            // Only the address form of ip is handled inside an interface block. Other ip
            // sub-keywords are ignored.
            if (words[wordsIndex] == Word_IpAddress)
            {
                return HandleInterfaceLine_IpAddress(driver, state, negated, words, ++wordsIndex);
            }

            return LineIgnored("HandleInterfaceLine_Ip", words);
        }

        private static bool HandleInterfaceLine_IpAddress(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            // The address word is required. A line that ends at the address keyword returns false
            // before any parameter is written.
            if (!CheckWordsAvailable("HandleInterfaceLine_IpAddress", words, wordsIndex))
            {
                return false;
            }

            var ipAddressString = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleInterfaceLine_IpAddress", words, wordsIndex))
            {
                return false;
            }

            // The raw address text is always stored for the current interface, whether or not it
            // parses, before the vlan1_1 check below.
            driver.AddParam(string.Format(ParamPath_InterfaceXIPAddress, state.interfaceName), new StringValue(ipAddressString), VarDef_InterfaceXIPAddress);

            // Only the interface named vlan1_1, compared case-insensitively through ToLower, also
            // feeds the device-wide address and mask. For any other interface the handler stops
            // after the per-interface parameter and returns true.
            if (state.interfaceName.ToLower() == "vlan1_1")
            {
                // The text is split into an address and a mask. If IsValid fails, no device-wide
                // value is written and the handler still returns true.
                var ipAddressAndSubnet = new IPAddressAndSubnet(ipAddressString);

                if (ipAddressAndSubnet.IsValid())
                {
                    var ipAddress = ipAddressAndSubnet.IpAddress;

                    // Clone is called once for each parameter. The result is cast with as, which
                    // yields null if Clone returns anything other than an IPAddressValue.
                    driver.AddParam(ParamPath_StaticIpAddress, ipAddress.Clone() as IPAddressValue, VarDef_StaticIpAddress);
                    driver.AddParam(ParamPath_CurrentIpAddress, ipAddress.Clone() as IPAddressValue, VarDef_CurrentIpAddress);

                    // The device info holds the text form obtained through CastToString, with the
                    // configured and actual fields set to the same string.
                    driver.GetDeviceInfo(false).ConfigIpAddress = ipAddress.CastToString().Value;
                    driver.GetDeviceInfo(false).ActualIpAddress = ipAddress.CastToString().Value;


                    var subnetMask = ipAddressAndSubnet.SubnetMask;

                    // The subnet mask follows the same pattern as the address: a separate Clone
                    // for the static and the current paths, then its text form copied into the
                    // device info.
                    driver.AddParam(ParamPath_StaticSubnetMask, subnetMask.Clone() as IPAddressValue, VarDef_StaticSubnetMask);
                    driver.AddParam(ParamPath_CurrentSubnetMask, subnetMask.Clone() as IPAddressValue, VarDef_CurrentSubnetMask);

                    driver.GetDeviceInfo(false).ConfigSubnetMask = subnetMask.CastToString().Value;
                    driver.GetDeviceInfo(false).ActualSubnetMask = subnetMask.CastToString().Value;
                }
            }

            return true;
        }


        private static bool HandleLine_Ntp(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
        int wordsIndex)
        {
            // NTP lines are handled only at the top level. Inside an interface block they go to
            // InvalidState.
            switch (state.state)
            {
                case RunningConfigState.States.Base:
                    return HandleBaseLine_Ntp(driver, state, negated, words, wordsIndex);

                default:
                    return InvalidState("HandleLine_Ntp", words);
            }
        }

        private static bool HandleBaseLine_Ntp(XSNetDriver driver, RunningConfigState state, bool negated, List<string> words,
           int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_Ntp", words, wordsIndex))
            {
                return false;
            }


            // Three sub-keywords are handled: the server takes one word stored as text, the
            // polling interval takes one integer, and the literal "enable" is tested last, after
            // the two Word_ constants.
            if (words[wordsIndex] == Word_NtpServer)
            {
                return HandleBaseLine_NtpServer(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == Word_NtpPollingInterval)
            {
                return HandleBaseLine_NtpPollingInterval(driver, state, negated, words, ++wordsIndex);
            }

            if (words[wordsIndex] == "enable")
            {
                return HandleBaseLine_NtpEnable(driver, state, negated, words, ++wordsIndex);
            }


            return LineIgnored("HandleBaseLine_Ntp", words);
        }

        private static bool HandleBaseLine_NtpServer(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_NtpServer", words, wordsIndex))
            {
                return false;
            }

            // Any single word is stored unchanged as the server, with no address or name checks.
            var ipNtpServerString = words[wordsIndex++];

            if (!CheckNoMoreWordsAvailable("HandleBaseLine_NtpServer", words, wordsIndex))
            {
                return false;
            }

            driver.AddParam(ParamPath_NtpServer, new StringValue(ipNtpServerString), VarDef_NtpServer);

            return true;
        }

        private static bool HandleBaseLine_NtpPollingInterval(XSNetDriver driver, RunningConfigState state, bool negated,
            List<string> words,
            int wordsIndex)
        {

            if (!CheckWordsAvailable("HandleBaseLine_NtpPollingInterval", words, wordsIndex))
            {
                return false;
            }


            int intervalSeconds;
            // Here the number is parsed before the trailing-word check, the reverse of the
            // lease-time and MTU handlers. A bad number followed by an extra word goes to
            // LineInvalid, while "600" with nothing after it stores 600.
            if (!int.TryParse(words[wordsIndex++], out intervalSeconds))
            {
                return LineInvalid("HandleBaseLine_NtpPollingInterval", words, $"invalid {Word_NtpPollingInterval}");
            }

            if (!CheckNoMoreWordsAvailable("HandleBaseLine_NtpPollingInterval", words, wordsIndex))
            {
                return false;
            }

            // The parsed seconds are stored without a range check, so 0 or a negative value such
            // as "-5" is accepted. The negated flag is not consulted.
            driver.AddParam(ParamPath_NtpPollingInterval, new IntValue(intervalSeconds), VarDef_NtpPollingInterval);

            return true;
        }


    }
}
