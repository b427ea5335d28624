/*
 * Turns a device's network capability record into flat parameter values and loads it on demand.
 * Reads come in through three static overloads that end in one ReadIsapiNetworkCapRequest, or
 * through the instance wrapper at the end of the file. ReceivedIsapiNetworkCap takes the parsed
 * record and writes its flags as path/value string pairs through ReceivedParamValues. Optional
 * capabilities are written only when the record marks them as present.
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
        /// Read hook for a bound variable. If the variable is not invalidated, its cached value
        /// stands: the method returns true with no exception and sends no request. Otherwise it
        /// reads through the driver stored in the root variable's Tag.
        /// </summary>
        private static bool ReadIsapiNetworkCap(Obnenex.Variable variable, out System.Exception catchedException)
        {
            catchedException = null;
            if (!variable.Invalidated)
            {
                return true;
            }

            return ReadIsapiNetworkCap(variable.Root.Tag as IsapiDriver, out catchedException);
        }

        /// <summary>
        /// Convenience overload for callers that only need success or failure. The exception is
        /// taken and then dropped.
        /// </summary>
        private static bool ReadIsapiNetworkCap(IsapiDriver driver)
        {
            System.Exception catchedException;
            return ReadIsapiNetworkCap(driver, out catchedException);
        }

        /// <summary>
        /// The overload that does the work: it builds one request for the given driver and returns
        /// its success flag, passing any exception back to the caller.
        /// </summary>
        private static bool ReadIsapiNetworkCap(IsapiDriver driver, out System.Exception catchedException)
        {
            return new ReadIsapiNetworkCapRequest(driver).GetResponse(out catchedException);
        }

        /// <summary>
        /// Flattens the capability record into pairs of parameter path and text value. With a null
        /// record nothing is written. The optional results list and includeDefinitions flag are
        /// passed on unchanged to ReceivedParamValues.
        /// </summary>
        private void ReceivedIsapiNetworkCap(Isapi.Ipmd.Network.NetworkCap isapiNetworkCap, List<Variable> results = null, bool includeDefinitions = false)
        {
            if (isapiNetworkCap == null)
            {
                return;
            }

            var values = new List<KeyValuePair<string, string>>();
            {
                // The first four capabilities are added every time, so a non-null record always
                // produces at least four pairs.
                values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportWireless, isapiNetworkCap.isSupportWireless.ToString()));
                values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportPPPoE, isapiNetworkCap.isSupportPPPoE.ToString()));
                values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportBond, isapiNetworkCap.isSupportBond.ToString()));
                values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupport802_1x, isapiNetworkCap.isSupport802_1x.ToString()));

                // Each remaining capability is guarded by its has flag, so a capability the record
                // does not report leaves its parameter untouched rather than writing a default.
                if (isapiNetworkCap.hasIsSupportNtp)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportNtp, isapiNetworkCap.isSupportNtp.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportFtp)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportFtp, isapiNetworkCap.isSupportFtp.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportUpnp)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportUpnp, isapiNetworkCap.isSupportUpnp.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportPNP)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportPNP, isapiNetworkCap.isSupportPNP.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportDdns)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportDdns, isapiNetworkCap.isSupportDdns.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportHttps)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportHttps, isapiNetworkCap.isSupportHttps.ToString()));
                }

                // SNMP is the one capability read from a nested object. Its presence is decided by
                // snmpCap being non-null, and the value comes from that object's isSupport.
                if (isapiNetworkCap.snmpCap != null)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportSnmp, isapiNetworkCap.snmpCap.isSupport.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportExtNetCfg)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportExtNetCfg, isapiNetworkCap.isSupportExtNetCfg.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportIPFilter)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportIPFilter, isapiNetworkCap.isSupportIPFilter.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportEZVIZ)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportEZVIZ, isapiNetworkCap.isSupportEZVIZ.ToString()));
                }

                if (isapiNetworkCap.hasIsSupportEhome)
                {
                    values.Add(new KeyValuePair<string, string>(ParamPath_NetworkIsSupportEhome, isapiNetworkCap.isSupportEhome.ToString()));
                }
            }

            if (values.Count > 0)
            {
                ReceivedParamValues(values, results, includeDefinitions);
            }
        }

        /// <summary>
        /// Fire-and-forget refresh on this driver: both the success flag and the exception are
        /// dropped.
        /// </summary>
        private void ReadIsapiNetworkCap()
        {
            System.Exception catchedException;
            ReadIsapiNetworkCap(this, out catchedException);
        }
    }
}
