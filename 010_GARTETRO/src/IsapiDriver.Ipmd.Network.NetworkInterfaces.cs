/*
 * Reads network interface settings from the device into per-interface parameters, and writes an
 * interface's IP address settings back. Reads either cover the whole interface list, which
 * ReceivedIsapiNetworkInterfaces fans out to ReceivedIsapiNetworkInterface once per element, or
 * target one interface whose id comes from the variable's path. Every received interface produces
 * paths built by formatting the ParamPath templates with its network id, so interfaces never
 * overwrite each other. Writes work the other way round: CollectIsapiNetworkIPAddress assembles an
 * IPAddress object from the parameters, and WriteIsapiNetworkIPAddress sends it only when
 * something changed and write-behind is off.
 */
using System;
using System.Collections.Generic;
using Isapi;
using Obnenex;

namespace GARTETRO
{
    public partial class IsapiDriver : Driver
    {
        /// <summary>
        /// Read hook for the whole interface list. A variable that is not invalidated returns true
        /// at once with no request. Otherwise the read goes through the driver held in the root
        /// variable's Tag.
        /// </summary>
        private static bool ReadIsapiNetworkInterfaces(Obnenex.Variable variable, out System.Exception catchedException)
        {
            catchedException = null;
            if (!variable.Invalidated)
            {
                return true;
            }

            return ReadIsapiNetworkInterfaces(variable.Root.Tag as IsapiDriver, out catchedException);
        }

        private static bool ReadIsapiNetworkInterfaces(IsapiDriver driver)
        {
            System.Exception catchedException;
            return ReadIsapiNetworkInterfaces(driver, out catchedException);
        }

        /// <summary>
        /// Builds one list request for the driver and returns its success flag; any exception goes
        /// back through the out parameter.
        /// </summary>
        private static bool ReadIsapiNetworkInterfaces(IsapiDriver driver, out System.Exception catchedException)
        {
            return new ReadIsapiNetworkInterfacesRequest(driver).GetResponse(out catchedException);
        }

        /// <summary>
        /// Handles a received interface list. A null list is ignored. Each element is handed on
        /// with its own id, so the per-interface method does all the value writing and all the
        /// reporting into results.
        /// </summary>
        private void ReceivedIsapiNetworkInterfaces(Isapi.Ipmd.Network.NetworkInterfaces isapiNetworkInterfaces, List<Variable> results = null, bool includeDefinitions = false)
        {
            if (isapiNetworkInterfaces == null)
            {
                return;
            }

            var values = new List<KeyValuePair<string, string>>();
            {
                // The id given to the per-interface method is the element's own id field. Two
                // elements with the same id would therefore write to the same parameter paths, and
                // the later one wins.
                foreach (var isapiNetworkInterface in isapiNetworkInterfaces)
                {
                    ReceivedIsapiNetworkInterface(isapiNetworkInterface.id, isapiNetworkInterface, results, includeDefinitions);
                }
            }

            if (values.Count > 0)
            {
                ReceivedParamValues(values, results, includeDefinitions);
            }
        }

        private void ReadIsapiNetworkInterfaces()
        {
            System.Exception catchedException;
            ReadIsapiNetworkInterfaces(this, out catchedException);
        }

        /// <summary>
        /// Read hook for a single interface. It skips the request when the variable is still valid.
        /// It returns false without a request if no network id can be taken from the variable's
        /// path, and in that case catchedException stays null.
        /// </summary>
        private static bool ReadIsapiNetworkInterface(Obnenex.Variable variable, out System.Exception catchedException)
        {
            catchedException = null;
            if (!variable.Invalidated)
            {
                return true;
            }

            var networkId = (string)null;
            // If parsing fails, false is returned. A variable path that is too short or has an
            // empty id item never reaches the device.
            if (!TryParseIsapiNetworkInterfaceVariable(variable, out networkId))
            {
                return false;
            }

            return ReadIsapiNetworkInterface(variable.Root.Tag as IsapiDriver, networkId, out catchedException);
        }

        /// <summary>
        /// Takes the network id from the variable's path items. At least four items are needed, and
        /// the id is the third one. For a four-item path whose third item is "2", networkId becomes
        /// "2" and the method returns true.
        /// </summary>
        private static bool TryParseIsapiNetworkInterfaceVariable(Obnenex.Variable variable, out string networkId)
        {
            networkId = "";

            var path = variable.GetPathItems();
            // Fewer than four items means the variable is not inside an interface subtree.
            // networkId is left as the empty string.
            if (path.Length < 4)
            {
                return false;
            }

            networkId = path[2];
            // An empty id item is rejected, so formatting a path with an empty id can never happen
            // later on.
            if (string.IsNullOrEmpty(networkId))
            {
                return false;
            }

            return true;
        }

        private static bool ReadIsapiNetworkInterface(IsapiDriver driver, string networkId)
        {
            System.Exception catchedException;
            return ReadIsapiNetworkInterface(driver, networkId, out catchedException);
        }

        /// <summary>
        /// Builds one request for the given interface id and returns its success flag.
        /// </summary>
        private static bool ReadIsapiNetworkInterface(IsapiDriver driver, string networkId, out System.Exception catchedException)
        {
            return new ReadIsapiNetworkInterfaceRequest(driver, networkId).GetResponse(out catchedException);
        }

        /// <summary>
        /// Flattens one interface into parameters keyed by networkId. Each nested section is
        /// written only when its object is non-null. Inside a section, string fields are skipped
        /// when null or empty, and flagged numeric fields are skipped unless their has flag is set.
        /// Plain value fields are written without a check.
        /// </summary>
        private void ReceivedIsapiNetworkInterface(string networkId, Isapi.Ipmd.Network.NetworkInterface isapiNetworkInterface, List<Variable> results = null, bool includeDefinitions = false)
        {
            if (isapiNetworkInterface == null)
            {
                return;
            }

            var values = new List<KeyValuePair<string, string>>();
            {
                // The id entry is written for every non-null interface, so the interface appears
                // in the parameter tree even when all of its sections are absent.
                values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXId, networkId), networkId));

                // When ipAddress is present, its version and addressing type are written without
                // an emptiness check, unlike the address fields below.
                if (isapiNetworkInterface.ipAddress != null)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressIpVersion, networkId), isapiNetworkInterface.ipAddress.ipVersion));
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressAddressingType, networkId), isapiNetworkInterface.ipAddress.addressingType));

                    // An empty address is left out instead of being written as an empty string. A
                    // parameter from an earlier read therefore keeps its old value when the device
                    // stops reporting the field.
                    if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.ipAddress))
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressIpAddress, networkId), isapiNetworkInterface.ipAddress.ipAddress));
                    }

                    if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.subnetMask))
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressSubnetMask, networkId), isapiNetworkInterface.ipAddress.subnetMask));
                    }

                    if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.ipv6Address))
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressIpv6Address, networkId), isapiNetworkInterface.ipAddress.ipv6Address));
                    }

                    // The bit mask is numeric, so its presence comes from hasBitMask rather than
                    // from an emptiness check.
                    if (isapiNetworkInterface.ipAddress.hasBitMask)
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressBitMask, networkId), isapiNetworkInterface.ipAddress.bitMask.ToString()));
                    }

                    // The gateway and both DNS entries each hold an IPv4 and an IPv6 address, and
                    // each address is written on its own. One entry can therefore produce zero,
                    // one or two parameters.
                    if (isapiNetworkInterface.ipAddress.defaultGateway != null)
                    {
                        if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.defaultGateway.ipAddress))
                        {
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressDefaultGatewayIpAddress, networkId), isapiNetworkInterface.ipAddress.defaultGateway.ipAddress));
                        }

                        if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.defaultGateway.ipv6Address))
                        {
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressDefaultGatewayIpv6Address, networkId), isapiNetworkInterface.ipAddress.defaultGateway.ipv6Address));
                        }
                    }

                    if (isapiNetworkInterface.ipAddress.primaryDNS != null)
                    {
                        if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.primaryDNS.ipAddress))
                        {
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressPrimaryDnsIpAddress, networkId), isapiNetworkInterface.ipAddress.primaryDNS.ipAddress));
                        }

                        if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.primaryDNS.ipv6Address))
                        {
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressPrimaryDnsIpv6Address, networkId), isapiNetworkInterface.ipAddress.primaryDNS.ipv6Address));
                        }
                    }

                    if (isapiNetworkInterface.ipAddress.secondaryDNS != null)
                    {
                        if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.secondaryDNS.ipAddress))
                        {
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressSecondaryDnsIpAddress, networkId), isapiNetworkInterface.ipAddress.secondaryDNS.ipAddress));
                        }

                        if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.secondaryDNS.ipv6Address))
                        {
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressSecondaryDnsIpv6Address, networkId), isapiNetworkInterface.ipAddress.secondaryDNS.ipv6Address));
                        }
                    }

                    // IPv6 mode adds the addressing type and an indexed list of extra addresses,
                    // each keyed by interface id and address key.
                    if (isapiNetworkInterface.ipAddress.ipv6Mode != null)
                    {

                        if (!string.IsNullOrEmpty(isapiNetworkInterface.ipAddress.ipv6Mode.ipV6AddressingType))
                        {
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressIpv6ModeIpv6AddressingType, networkId), isapiNetworkInterface.ipAddress.ipv6Mode.ipV6AddressingType));
                        }

                        if (isapiNetworkInterface.ipAddress.ipv6Mode.v6Addresses != null)
                        {
                            // The count is read once before the loop; elements are then read by
                            // position.
                            var v6AddrLen = isapiNetworkInterface.ipAddress.ipv6Mode.v6Addresses.Count;
                            for (var i = 0; i < v6AddrLen; i++)
                            {
                                var v6Addr = isapiNetworkInterface.ipAddress.ipv6Mode.v6Addresses[i];
                                // The address key is the element's id when it has one, and
                                // otherwise its one-based position. For example, the first element
                                // with an empty id uses key "1", while an element whose id is "5"
                                // uses key "5" whatever its position.
                                var j = string.IsNullOrEmpty(v6Addr.id) ? (i + 1).ToString() : v6Addr.id;
                                // The id parameter is written only when the id is really present.
                                // An element keyed by position gets no id entry, only its other
                                // fields under that key.
                                if (!string.IsNullOrEmpty(v6Addr.id))
                                {
                                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYId, networkId, j), v6Addr.id));
                                }

                                if (!string.IsNullOrEmpty(v6Addr.type))
                                {
                                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYType, networkId, j), v6Addr.type));
                                }
                                if (!string.IsNullOrEmpty(v6Addr.address))
                                {
                                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYAddress, networkId, j), v6Addr.address));
                                }
                                if (v6Addr.hasBitMask)
                                {
                                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXIpAddressIpv6ModeV6AddressesYBitMask, networkId, j), v6Addr.bitMask.ToString()));
                                }
                            }
                        }
                    }
                }

                // When the wireless section is present, its enabled state is always written. Mode,
                // channel and SSID are written only when non-empty.
                if (isapiNetworkInterface.wireless != null)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessEnabled, networkId), isapiNetworkInterface.wireless.enabled.ToString()));

                    if (!string.IsNullOrEmpty(isapiNetworkInterface.wireless.wirelessNetworkMode))
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessWirelessNetworkMode, networkId), isapiNetworkInterface.wireless.wirelessNetworkMode));
                    }

                    if (!string.IsNullOrEmpty(isapiNetworkInterface.wireless.channel))
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessChannel, networkId), isapiNetworkInterface.wireless.channel));
                    }

                    if (!string.IsNullOrEmpty(isapiNetworkInterface.wireless.ssid))
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessSsid, networkId), isapiNetworkInterface.wireless.ssid));
                    }

                    if (isapiNetworkInterface.wireless.hasWmmEnabled)
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessWmmEnabled, networkId), isapiNetworkInterface.wireless.wmmEnabled.ToString()));
                    }

                    // The security mode, WEP and WPA sub-sections are handled one after another,
                    // and each needs its own object to be non-null.
                    if (isapiNetworkInterface.wireless.wirelessSecurity != null)
                    {
                        if (!string.IsNullOrEmpty(isapiNetworkInterface.wireless.wirelessSecurity.securityMode))
                        {
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessSecurityMode, networkId), isapiNetworkInterface.wireless.wirelessSecurity.securityMode));
                        }

                        if (isapiNetworkInterface.wireless.wirelessSecurity.wep != null)
                        {
                            if (!string.IsNullOrEmpty(isapiNetworkInterface.wireless.wirelessSecurity.wep.authenticationType))
                            {
                                values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessSecurityWepAuthenticationType, networkId), isapiNetworkInterface.wireless.wirelessSecurity.wep.authenticationType));
                            }
                            // The default transmit key index is written without a presence check,
                            // while the key length below needs hasWepKeyLength.
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessSecurityWepDefaultTransmitKeyIndex, networkId), isapiNetworkInterface.wireless.wirelessSecurity.wep.defaultTransmitKeyIndex.ToString()));

                            if (isapiNetworkInterface.wireless.wirelessSecurity.wep.hasWepKeyLength)
                            {
                                values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessSecurityWepKeyLength, networkId), isapiNetworkInterface.wireless.wirelessSecurity.wep.wepKeyLength.ToString()));
                            }
                        }

                        if (isapiNetworkInterface.wireless.wirelessSecurity.wpa != null)
                        {
                            if (!string.IsNullOrEmpty(isapiNetworkInterface.wireless.wirelessSecurity.wpa.algorithmType))
                            {
                                values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessSecurityWpaAlgorithmType, networkId), isapiNetworkInterface.wireless.wirelessSecurity.wpa.algorithmType));
                            }

                            if (!string.IsNullOrEmpty(isapiNetworkInterface.wireless.wirelessSecurity.wpa.sharedKey))
                            {
                                values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessSecurityWpaSharedKey, networkId), isapiNetworkInterface.wireless.wirelessSecurity.wpa.sharedKey));
                            }

                            // The WPA key length is written without a presence check, unlike the
                            // algorithm type and shared key above it.
                            values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXWirelessSecurityWpaKeyLength, networkId), isapiNetworkInterface.wireless.wirelessSecurity.wpa.wpaKeyLength.ToString()));
                        }
                    }
                }

                // The UPnP discovery flag is always written when discovery is present; zeroconf
                // needs its has flag.
                if (isapiNetworkInterface.discovery != null)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXDiscoveryUPnPEnabled, networkId), isapiNetworkInterface.discovery.upnpEnabled.ToString()));

                    if (isapiNetworkInterface.discovery.hasZeroconfEnabled)
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXDiscoveryZeroconfEnabled, networkId), isapiNetworkInterface.discovery.zeroconfEnabled.ToString()));
                    }
                }

                // When the link section is present, the MAC address is written only if non-empty.
                // Negotiation, speed, duplex and MTU are always written as text.
                if (isapiNetworkInterface.link != null)
                {
                    if (!string.IsNullOrEmpty(isapiNetworkInterface.link.MACAddress))
                    {
                        values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXLinkMacAddress, networkId), isapiNetworkInterface.link.MACAddress));
                    }

                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXLinkAutoNegotiation, networkId), isapiNetworkInterface.link.autoNegotiation.ToString()));
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXLinkSpeed, networkId), isapiNetworkInterface.link.speed.ToString()));
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXLinkDuplex, networkId), isapiNetworkInterface.link.duplex.ToString()));
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXLinkMtu, networkId), isapiNetworkInterface.link.MTU.ToString()));
                }

                // The default-connection flag is written only when the device reports it.
                if (isapiNetworkInterface.hasDefaultConnection)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NetworkInterfacesXDefaultConnection, networkId), isapiNetworkInterface.defaultConnection.ToString()));
                }
            }

            if (values.Count > 0)
            {
                ReceivedParamValues(values, results, includeDefinitions);
            }
        }

        /// <summary>
        /// Fire-and-forget refresh of one interface; the result and the exception are dropped.
        /// </summary>
        private void ReadIsapiNetworkInterface(string networkId)
        {
            System.Exception catchedException;
            ReadIsapiNetworkInterface(this, networkId, out catchedException);
        }

        /// <summary>
        /// Sends the collected IP address settings for one interface. The return value is null when
        /// write-behind is active, when nothing was modified, or when no response came back.
        /// Otherwise it is the response's error, or an Error built with code Error if an exception
        /// was thrown.
        /// </summary>
        private Obnenex.Error WriteIsapiNetworkIPAddress(string networkId, out System.Exception catchedException, List<Variable> results = null)
        {
            var result = (Obnenex.Error)null;
            catchedException = null;
            try
            {
                // In write-behind mode nothing is collected or sent, so the modified marks are
                // left as they are.
                if (!IsWriteBehind())
                {
                    // Collects only modified values and clears their modified marks. The marks are
                    // therefore cleared before the request is sent, whether or not it then
                    // succeeds.
                    var isapiNetworkIPAddress = CollectIsapiNetworkIPAddress(networkId, true, true, results);
                    if (isapiNetworkIPAddress != null)
                    {
                        var request = new Isapi.Ipmd.Network.IPAddress.WriteRequest(GetClient(), networkId, isapiNetworkIPAddress);
                        var response = request.GetResponse(out catchedException);
                        // A null response leaves result null, while catchedException holds
                        // whatever GetResponse reported.
                        if (response != null)
                        {
                            result = response.Error;
                            // The response is disposed once its error has been taken. A failure
                            // while disposing is swallowed so that it cannot replace that error.
                            try { response.Dispose(); } catch { }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception while collecting or sending is reported through catchedException
                // and turned into a generic error result instead of being thrown.
                catchedException = e;
                result = new Obnenex.Error(Obnenex.Error.Codes.Error);
            }
            return result;
        }

        /// <summary>
        /// Builds an IPAddress object from the parameter tree. The modified and iModified flags are
        /// shared across all fields, so a change to any one of them makes the whole object count as
        /// modified.
        /// </summary>
        private Isapi.Ipmd.Network.IPAddress CollectIsapiNetworkIPAddress(string networkId, bool modifiedOnly, bool clearModified, List<Variable> results = null)
        {
            var result = new Isapi.Ipmd.Network.IPAddress();
            var modified = false;
            var iModified = false;
            
            // The IP version is fixed at "v4" and does not come from a parameter.
            result.ipVersion = "v4";
            // The addressing type is required: if reading it throws, the whole method returns null
            // and no later fields are collected.
            try { result.addressingType                  = CollectVariable(NetworkInterface1ParamPaths[0], ref modified, ref iModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { return null; }
            // The address, subnet mask and gateway come from the fixed NetworkInterface1ParamPaths
            // entries at positions 1 to 3, not from paths formatted with networkId. A failure on
            // any of them is ignored and leaves that field unset.
            try { result.ipAddress                       = CollectVariable(NetworkInterface1ParamPaths[1], ref modified, ref iModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
            try { result.subnetMask                      = CollectVariable(NetworkInterface1ParamPaths[2], ref modified, ref iModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
            // The gateway object is created only if reading the variable succeeds. If the read
            // throws, defaultGateway stays unassigned instead of holding an empty object.
            try { result.defaultGateway = new Isapi.Ipmd.Network.IPAddress.DefaultGateway() { ipAddress = CollectVariable(NetworkInterface1ParamPaths[3], ref modified, ref iModified, modifiedOnly, clearModified, results).CastToString().Value }; } catch { }
            // Primary DNS is the only field read from a path formatted with networkId; a failure
            // leaves primaryDNS unassigned.
            try { result.primaryDNS = new Isapi.Ipmd.Network.IPAddress.PrimaryDNS() { ipAddress = CollectVariable(string.Format(ParamPath_NetworkInterfacesXIpAddressPrimaryDnsIpAddress, networkId), ref modified, ref iModified, modifiedOnly, clearModified, results).CastToString().Value }; } catch { }

            // When modifiedOnly is false, the object is always returned. When it is true, the
            // object is returned only if at least one collected field was marked modified;
            // otherwise the result is null, which tells the write path to send nothing.
            return (!modifiedOnly || modified) ? result : null;
        }

        /// <summary>
        /// Selects the direct children of the interfaces subtree, splitting paths on '.'. The false
        /// argument is passed through to SelectParameters unchanged.
        /// </summary>
        private List<Obnenex.Variable> GetNetworkInterfaces()
        {
            return SelectParameters(new List<string>() { "Network.Interfaces.*" }, false, '.');
        }
    }
}
