/*
 * Maps NTP server records from the device onto parameters keyed by server id and writes them back
 * as a complete list. ReceivedIsapiNtpServer flattens one record. On the write side, the static
 * hook stores the new value in the variable and then calls the instance write.
 * CollectIsapiNtpServers rebuilds every server from the parameters under the NtpServers subtree
 * and returns null unless at least one field changed, in which case nothing is sent.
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
        /// Flattens one NTP server into path/value pairs using its id as the key. A null record is
        /// ignored. The id and addressing format type are always written, and the rest only when
        /// their has flags are set.
        /// </summary>
        private void ReceivedIsapiNtpServer(Isapi.Ipmd.NtpServer isapiNtpServer, List<Variable> results = null, bool includeDefinitions = false)
        {
            if (isapiNtpServer == null)
            {
                return;
            }

            var values = new List<KeyValuePair<string, string>>();
            {
                // The path key is the record's id taken exactly as it is, with no check for an
                // empty value.
                var id = isapiNtpServer.id;

                values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NtpServersXId, id), isapiNtpServer.id));
                values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NtpServersXAddressingFormatType, id), isapiNtpServer.addressingFormatType));

                // Host name, IPv4 and IPv6 address are each gated by their own has flag, so a
                // server can report any mix of them.
                if (isapiNtpServer.hasHostName)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NtpServersXHostName, id), isapiNtpServer.hostName));
                }

                if (isapiNtpServer.hasIpAddress)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NtpServersXIpAddress, id), isapiNtpServer.ipAddress));
                }

                if (isapiNtpServer.hasIpv6Address)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NtpServersXIpv6Address, id), isapiNtpServer.ipv6Address));
                }

                if (isapiNtpServer.hasPortNo)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NtpServersXPortNo, id), isapiNtpServer.portNo.ToString()));
                }

                if (isapiNtpServer.hasSynchronizeInterval)
                {
                    values.Add(new KeyValuePair<string, string>(string.Format(ParamPath_NtpServersXSynchronizeInterval, id), isapiNtpServer.synchronizeInterval.ToString()));
                }
            }

            if (values.Count > 0)
            {
                ReceivedParamValues(values, results, includeDefinitions);
            }
        }

        /// <summary>
        /// Fire-and-forget refresh of the server list; the result and the exception are dropped.
        /// </summary>
        private void ReadIsapiNtpServers()
        {
            System.Exception catchedException;
            ReadIsapiNtpServers(this, out catchedException);
        }

        /// <summary>
        /// Write hook for a bound variable. It assigns the new value first, so that collecting
        /// finds it, and then writes through the driver in the root's Tag. It returns true only if
        /// the resulting error counts as OK, and false on any exception.
        /// </summary>
        private static bool WriteIsapiNtpServers(Obnenex.Variable variable, Obnenex.Value value, out System.Exception catchedException)
        {
            var result = false;
            catchedException = null;
            try
            {
                variable.Value.Assign(value);
                result = Obnenex.Error.IsOK((variable.Root.Tag as IsapiDriver).WriteIsapiNtpServers(out catchedException));
            }
            catch (System.Exception e)
            {
                catchedException = e;
            }
            return result;
        }

        private Obnenex.Error WriteIsapiNtpServers(List<Variable> results = null)
        {
            System.Exception catchedException;
            return WriteIsapiNtpServers(out catchedException, results);
        }

        /// <summary>
        /// Skips the write entirely in write-behind mode. Otherwise it collects the modified
        /// servers, clears their marks, sends the whole list and returns the response's error. The
        /// result is null when nothing was sent or no response came back.
        /// </summary>
        private Obnenex.Error WriteIsapiNtpServers(out System.Exception catchedException, List<Variable> results = null)
        {
            var result = (Obnenex.Error)null;
            catchedException = null;
            try
            {
                if (!IsWriteBehind())
                {
                    var isapiNtpServers = CollectIsapiNtpServers(true, true, results);
                    if (isapiNtpServers != null)
                    {
                        var request = new Isapi.Ipmd.NtpServers.WriteRequest(GetClient(), isapiNtpServers);
                        var response = request.GetResponse(out catchedException);
                        if (response != null)
                        {
                            result = response.Error;
                            try { response.Dispose(); } catch { }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                catchedException = e;
                result = new Obnenex.Error(Obnenex.Error.Codes.Error);
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the server list from the parameter tree. The result is null if no server
        /// variables can be selected, or if no field in any server was modified.
        /// </summary>
        private Isapi.Ipmd.NtpServers CollectIsapiNtpServers(bool modifiedOnly, bool clearModified, List<Variable> results = null)
        {
            var vars = GetNtpServers();
            if (vars == null)
            {
                return null;
            }

            var result = new Isapi.Ipmd.NtpServers();
            var modified = false;
            // One shared modified flag is passed through every server. A change in any one server
            // makes the whole list count as modified, and every server, changed or not, is
            // included.
            foreach (var var in vars)
            {
                // Each selected variable's Name is used as the index for formatting that server's
                // paths.
                result.Add(CollectIsapiNtpServer(var.Name, modifiedOnly, clearModified, ref modified, results));
            }

            return modified ? result : null;
        }

        /// <summary>
        /// Builds one server from its parameters. A failed read leaves the field unset, and for
        /// flagged fields it also clears the matching has flag.
        /// </summary>
        private Isapi.Ipmd.NtpServer CollectIsapiNtpServer(string index, bool modifiedOnly, bool clearModified, ref bool modified, List<Variable> results = null)
        {
            var result = new Isapi.Ipmd.NtpServer();
            var iModified = false;
            {
                // The id and format type share a local iModified that is never read again. Only
                // the shared modified flag carries their change state out of the method.
                try { result.id                        = CollectVariable(string.Format(ParamPath_NtpServersXId, index), ref modified, ref iModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
                try { result.addressingFormatType      = CollectVariable(string.Format(ParamPath_NtpServersXAddressingFormatType, index), ref modified, ref iModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
                // For the optional fields, the record's own has flag is passed where the other
                // calls pass iModified. The flag is then forced to false if the read throws, so an
                // unreadable field is never sent as present.
                try { result.hostName                  = CollectVariable(string.Format(ParamPath_NtpServersXHostName, index), ref modified, ref result.hasHostName, modifiedOnly, clearModified, results).CastToString().Value; } catch { result.hasHostName = false; }
                try { result.ipAddress                 = CollectVariable(string.Format(ParamPath_NtpServersXIpAddress, index), ref modified, ref result.hasIpAddress, modifiedOnly, clearModified, results).CastToString().Value; } catch { result.hasIpAddress = false; }
                try { result.ipv6Address               = CollectVariable(string.Format(ParamPath_NtpServersXIpv6Address, index), ref modified, ref result.hasIpv6Address, modifiedOnly, clearModified, results).CastToString().Value; } catch { result.hasIpv6Address = false; }
                // The port and the sync interval are read as integers; a value that cannot be cast
                // is handled the same way, by clearing its has flag.
                try { result.portNo                    = CollectVariable(string.Format(ParamPath_NtpServersXPortNo, index), ref modified, ref result.hasPortNo, modifiedOnly, clearModified, results).CastToInt().Value; } catch { result.hasPortNo = false; }
                try { result.synchronizeInterval       = CollectVariable(string.Format(ParamPath_NtpServersXSynchronizeInterval, index), ref modified, ref result.hasSynchronizeInterval, modifiedOnly, clearModified, results).CastToInt().Value; } catch { result.hasSynchronizeInterval = false; }
            }
            return result;
        }

        /// <summary>
        /// Selects the direct children of the NtpServers subtree, splitting on '.'.
        /// </summary>
        private List<Obnenex.Variable> GetNtpServers()
        {
            return SelectParameters(new List<string>() { "NtpServers.*" }, false, '.');
        }
    }
}
