/*
 * Maps the device's admin-access entries (id, protocol, port) to and from parameters under
 * "Security.AdminAccess.*". Static read entry points return at once for variables that are not
 * invalidated. Otherwise they find the driver through variable.Root.Tag and send a batch or per-id
 * request object. Received entries are turned into path/value pairs for ReceivedParamValues.
 * Writes first assign the new value to the variable, then collect the variables back into ISAPI
 * objects and send a write request unless write-behind is active. GetProtocolPort reads the same
 * parameters to find a protocol's port, falling back to a fixed default.
 */
using System;
using System.Collections.Generic;
using Obnenex;
using IsapiSecurity = Isapi.Ipmd.Security;

namespace GARTETRO
{
	public partial class IsapiDriver : Driver
    {
        #region Read

        #region Batch

        /// <summary>
        /// Has the static (Variable, out Exception) shape that the other read entry points share. A
        /// variable that is not invalidated returns true without building a request.
        /// </summary>
        private static bool ReadIsapiAdminAccesses(Obnenex.Variable variable, out Exception catchedException)
        {
            catchedException = null;
            if (!variable.Invalidated)
            {
                return true;
            }
            // The "as" cast gives null when the root tag is not an IsapiDriver, and that null is
            // passed straight to the request.
            return ReadIsapiAdminAccesses(variable.Root.Tag as IsapiDriver, out catchedException);
        }
        /// <summary>
        /// Convenience overload that throws away any exception the request reports.
        /// </summary>
        private static bool ReadIsapiAdminAccesses(IsapiDriver driver)
        {
            Exception catchedException;
            return ReadIsapiAdminAccesses(driver, out catchedException);
        }
        private static bool ReadIsapiAdminAccesses(IsapiDriver driver, out Exception catchedException)
        {
            ReadIsapiAdminAccessesRequest request = new ReadIsapiAdminAccessesRequest(driver);
            return request.GetResponse(out catchedException);
        }

        /// <summary>
        /// Each entry is keyed by its own id, so its fields land under paths for that id.
        /// </summary>
        private void ReceivedIsapiAdminAccesses(
            IsapiSecurity.AdminAccesses isapiAdminAccesses,
            List<Variable> results = null,
            bool includeDefinitions = false
        )
        {
            if (isapiAdminAccesses == null)
            {
                return;
            }
            foreach (IsapiSecurity.AdminAccess isapiAdminAccess in isapiAdminAccesses)
            {
                ReceivedIsapiAdminAccess(isapiAdminAccess.id, isapiAdminAccess, results, includeDefinitions);
            }
        }

        #endregion // Batch

        #region Singular

        /// <summary>
        /// Reads one entry. The id comes from the variable's path, and a path that cannot be parsed
        /// returns false without sending a request.
        /// </summary>
        private static bool ReadIsapiAdminAccess(Obnenex.Variable variable, out Exception catchedException)
        {
            catchedException = null;
            if (!variable.Invalidated)
            {
                return true;
            }
            string id;
            if (!TryParseIsapiAdminAccessVariable(variable, out id))
            {
                return false;
            }
            return ReadIsapiAdminAccess(variable.Root.Tag as IsapiDriver, id, out catchedException);
        }

        /// <summary>
        /// Needs at least four path items and takes the id from index 2. For example, items
        /// {"Security","AdminAccess","1","PortNo"} give id "1", while a three-item path fails.
        /// </summary>
        private static bool TryParseIsapiAdminAccessVariable(Variable variable, out string id)
        {
            // On failure id is left as "" rather than null.
            id = "";
            string[] pathItems = variable.GetPathItems();
            if (pathItems.Length < 4)
            {
                return false;
            }
            id = pathItems[2];
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            return true;
        }

        private static bool ReadIsapiAdminAccess(IsapiDriver driver, string id)
        {
            Exception catchedException;
            return ReadIsapiAdminAccess(driver, id, out catchedException);
        }
        private static bool ReadIsapiAdminAccess(IsapiDriver driver, string id, out Exception catchedException)
        {
            ReadIsapiAdminAccessRequest request = new ReadIsapiAdminAccessRequest(driver, id);
            return request.GetResponse(out catchedException);
        }

        private void ReceivedIsapiAdminAccess(
            string id,
            IsapiSecurity.AdminAccess isapiAdminAccess,
            List<Variable> results = null,
            bool includeDefinitions = false
        )
        {
            // A missing id or a null entry adds nothing and does not call ReceivedParamValues.
            if (string.IsNullOrEmpty(id) || isapiAdminAccess == null)
            {
                return;
            }
            List<KeyValuePair<string, string>> paths = new List<KeyValuePair<string, string>>();
            // Each field has its own try block, so an exception while formatting one field is
            // swallowed and the remaining fields are still added.
            try
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_SecurityAdminAccessXId, id), isapiAdminAccess.id));
            }
            catch
            {
            }


            try
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_SecurityAdminAccessXProtocol, id), isapiAdminAccess.protocol));
            }
            catch
            {
            }
            try
            {
                paths.Add(new KeyValuePair<string, string>(string.Format(ParamPath_SecurityAdminAccessXPortNo, id), isapiAdminAccess.portNo.ToString()));
            }
            catch
            {
            }
            if (paths.Count > 0)
            {
                ReceivedParamValues(paths, results, includeDefinitions);
            }
        }

        #endregion // Singular

        #region Read All

        private void ReadIsapiAdminAccesses()
        {
            Exception catchedException;
            ReadIsapiAdminAccesses(this, out catchedException);
        }

        #endregion // Read All

        #region Protocol Ports

        /// <summary>
        /// 80, 443 and 554 are the standard ports for HTTP, HTTPS and RTSP. Each is used only when
        /// no admin-access parameter gives a port for that protocol.
        /// </summary>
        private int GetHttpPort()
        {
            return GetProtocolPort("HTTP", 80);
        }

        private int GetHttpsPort()
        {
            return GetProtocolPort("HTTPS", 443);
        }

        private int GetRtspPort()
        {
            return GetProtocolPort("RTSP", 554);
        }

        /// <summary>
        /// Scans the children of Security.AdminAccess.* and returns the port of the first entry
        /// whose protocol exactly equals the argument, using case-sensitive ==. For example, an
        /// entry with protocol "HTTP" and port 8080 makes GetHttpPort return 8080, but "http" would
        /// not match. If a matching port cannot be cast to int, the exception is swallowed and the
        /// scan goes on to the next entry.
        /// </summary>
        private int GetProtocolPort(string protocol, int defaultPortNo)
        {
            List<string> paths = new List<string>();
            paths.Add("Security.AdminAccess.*");
            List<Variable> adminAccesses = SelectParameters(paths, false, '.');
            foreach (Variable adminAccess in adminAccesses)
            {
                Variable protocolVariable = adminAccess.GetChildByPath(ParamName_SecurityAdminAccessXProtocol, '.');
                if (protocolVariable != null && protocolVariable.Value.CastToString().Value == protocol)
                {
                    Variable portNoVariable = adminAccess.GetChildByPath(ParamName_SecurityAdminAccessXPortNo, '.');
                    if (portNoVariable != null)
                    {
                        try
                        {
                            return portNoVariable.Value.CastToInt().Value;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return defaultPortNo;
        }

        #endregion // Protocol Ports

        #endregion // Read

        #region Write

        #region Batch

        /// <summary>
        /// The value is assigned into the variable first so that the collect step sees it. True
        /// comes back only when Error.IsOK accepts the write result. Any exception, including one
        /// from a root tag that is not an IsapiDriver, ends up in catchedException with a false
        /// result.
        /// </summary>
        private static bool WriteIsapiAdminAccesses(Obnenex.Variable variable, Obnenex.Value value, out Exception catchedException)
        {
            catchedException = null;
            bool returnValue = false;
            try
            {
                variable.Value.Assign(value);
                returnValue = Error.IsOK(
                    (variable.Root.Tag as IsapiDriver).WriteIsapiAdminAccesses(out catchedException)
                );
            }
            catch (Exception e)
            {
                catchedException = e;
            }
            return returnValue;
        }

        private Error WriteIsapiAdminAccesses(List<Obnenex.Variable> results = null)
        {
            Exception catchedException;
            return WriteIsapiAdminAccesses(out catchedException, results);
        }

        /// <summary>
        /// Returns null when write-behind is active, when nothing was modified, or when no response
        /// arrives. The response's Error is returned otherwise. An exception thrown here gives an
        /// Error with code Failed.
        /// </summary>
        private Error WriteIsapiAdminAccesses(out Exception catchedException, List<Obnenex.Variable> results = null)
        {
            Error commitResult = null;
            catchedException = null;
            try
            {
                if (!IsWriteBehind())
                {
                    IsapiSecurity.AdminAccesses isapiAdminAccesses;
                    // modifiedOnly and clearModified are both true, so null comes back unless at
                    // least one admin-access variable changed.
                    isapiAdminAccesses = CollectIsapiAdminAccesses(true, true, results);
                    if (isapiAdminAccesses != null)
                    {
                        Isapi.Response response;
                        response = new IsapiSecurity.AdminAccesses.WriteRequest(
                            GetClient(),
                            isapiAdminAccesses
                        ).GetResponse(out catchedException);
                        	if (response != null)
                        	{
	                        // The Error is read before Dispose. Exceptions from disposal are
	                        // swallowed so they cannot replace the result.
	                        commitResult = response.Error;
	                        try
	                        {
	                        	response.Dispose();
	                        }
	                        catch
	                        {
	                        }
                        	}
                    }
                }
            }
            catch (Exception e)
            {
                catchedException = e;
                commitResult = new Error(Error.Codes.Failed);
            }
            return commitResult;
        }

        #endregion // Batch

        #region Singular

        /// <summary>
        /// Same flow as the batch write, except that the entry id comes from the variable path. A
        /// path that cannot be parsed returns false, and by then the value has already been
        /// assigned.
        /// </summary>
        private static bool WriteIsapiAdminAccess(Obnenex.Variable variable, Obnenex.Value value, out Exception catchedException)
        {
            catchedException = null;
            bool returnValue = false;
            try
            {
                variable.Value.Assign(value);
                string id;
                if (!TryParseIsapiAdminAccessVariable(variable, out id))
                {
                    return false;
                }
                returnValue = Error.IsOK(
                    (variable.Root.Tag as IsapiDriver).WriteIsapiAdminAccess(id, out catchedException)
                );
            }
            catch (Exception e)
            {
                catchedException = e;
            }
            return returnValue;
        }

        /// <summary>
        /// Mirrors the batch write but collects and sends a single entry by id. It gives the same
        /// null and Failed results.
        /// </summary>
        private Error WriteIsapiAdminAccess(string id, out Exception catchedException, List<Obnenex.Variable> results = null)
        {
            Error commitResult = null;
            catchedException = null;
            try
            {
                if (!IsWriteBehind())
                {
                    IsapiSecurity.AdminAccess isapiAdminAccess;
                    isapiAdminAccess = CollectIsapiAdminAccess(id, true, true, results);
                    if (isapiAdminAccess != null)
                    {
                        Isapi.Response response;
                        response = new IsapiSecurity.AdminAccess.WriteRequest(
                            GetClient(), id,
                            isapiAdminAccess
                        ).GetResponse(out catchedException);
                       if (response != null)
                       {
		                commitResult = response.Error;
		                        try
		                        {
		                        	response.Dispose();
		                        }
		                        catch
		                        {
		                        }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                catchedException = e;
                commitResult = new Error(Error.Codes.Failed);
            }
            return commitResult;
        }

        #endregion // Singular

        #endregion // Write

        #region Collect

        /// <summary>
        /// The modified flag is passed by ref through every entry, and the inner call gets
        /// modifiedOnly false. So when any single entry changed, the whole list is returned with
        /// every entry filled in. For example, with three entries where only the second port
        /// changed, all three are sent.
        /// </summary>
        private IsapiSecurity.AdminAccesses CollectIsapiAdminAccesses(
            bool modifiedOnly,
            bool clearModified,
            List<Obnenex.Variable> results = null
        )
        {
            IsapiSecurity.AdminAccesses isapiAdminAccesses;
            isapiAdminAccesses = new IsapiSecurity.AdminAccesses();
            bool modified = false;
            foreach (Variable adminAccess in GetAdminAccesses())
            {
                // Each child's Name is used as the id in the path templates.
                isapiAdminAccesses.Add(
                    CollectIsapiAdminAccess(adminAccess.Name, ref modified, false, clearModified, results)
                );
            }
            return (!modifiedOnly || modified ? isapiAdminAccesses : null);
        }

        /// <summary>
        /// Returns null when modifiedOnly is set and none of this entry's variables changed.
        /// </summary>
        private IsapiSecurity.AdminAccess CollectIsapiAdminAccess(
            string id,
            bool modifiedOnly,
            bool clearModified,
            List<Obnenex.Variable> results = null
        )
        {
            bool modified = false;
            IsapiSecurity.AdminAccess isapiAdminAccess = CollectIsapiAdminAccess(id, ref modified, modifiedOnly, clearModified, results);
            return (!modifiedOnly || modified ? isapiAdminAccess : null);
        }
        /// <summary>
        /// Each field has its own try block. A missing variable or a failed cast leaves that field
        /// as the freshly created object had it, and the other fields are still collected.
        /// </summary>
        private IsapiSecurity.AdminAccess CollectIsapiAdminAccess(
            string id,
            ref bool modified,
            bool modifiedOnly,
            bool clearModified,
            List<Obnenex.Variable> results = null
        )
        {
            IsapiSecurity.AdminAccess isapiAdminAccess;
            isapiAdminAccess = new IsapiSecurity.AdminAccess();
            bool forceInclude = false;

            try
            {
                isapiAdminAccess.id = CollectVariable(
                    string.Format(ParamPath_SecurityAdminAccessXId, id),
                    ref modified, ref forceInclude, modifiedOnly, clearModified, results
                ).CastToString().Value;
            }
            catch {}
            try
            {
                isapiAdminAccess.protocol = CollectVariable(
                    string.Format(ParamPath_SecurityAdminAccessXProtocol, id),
                    ref modified, ref forceInclude, modifiedOnly, clearModified, results
                ).CastToString().Value;
            }
            catch {}
            try
            {
                isapiAdminAccess.portNo = CollectVariable(
                    string.Format(ParamPath_SecurityAdminAccessXPortNo, id),
                    ref modified, ref forceInclude, modifiedOnly, clearModified, results
                ).CastToInt().Value;
            }
            catch {}
            return isapiAdminAccess;
        }

        /// <summary>
        /// Uses the same selection that GetProtocolPort builds, with '.' as the path separator.
        /// </summary>
        private List<Variable> GetAdminAccesses()
        {
            return SelectParameters(
                new List<string> { "Security.AdminAccess.*" }, false, '.'
            );
        }

        #endregion // Collect
    }
}
