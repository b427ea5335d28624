/*
 * Maps a camera's DDNS and SNMP network settings between the device's ISAPI objects and this
 * driver's path-addressed variables. Read entry points skip variables that aren't Invalidated and
 * otherwise hand off to request objects; the Received methods flatten a device response into
 * path/value pairs for ReceivedParamValues. Write entry points first assign the new value to the
 * variable, then rebuild the device object from the driver's variables through the Collect
 * methods, send it with a WriteRequest on GetClient(), and return the response's Error. When
 * IsWriteBehind() is true, nothing is collected or sent.
 */
using System;
using System.Collections.Generic;
using Obnenex;

namespace GARTETRO
{
	public partial class IsapiDriver : Driver
	{
		/// <summary>
		/// Read hook for a single DDNS variable. A variable that isn't Invalidated counts as
		/// already current and returns true without contacting the device. A path with no usable
		/// entry id returns false and leaves catchedException null.
		/// </summary>
		private static bool ReadIsapiDdns(Variable variable, out Exception catchedException)
		{
			catchedException = null;

			if (!variable.Invalidated)
				return true;

			// Holds the DDNS entry id taken from the variable's path, used to ask the device for
			// that one entry.
			string id;
			if (!TryParseIsapiDdnsVariable(variable, out id))
				return false;

			return ReadIsapiDdns(variable.Root.Tag as IsapiDriver, id, out catchedException);
		}

		/// <summary>
		/// Pulls the DDNS entry id out of a variable path. The path needs at least four items and
		/// the id is the third one. For items Network, DDNS, 1, Enabled the id is "1". Shorter
		/// paths, or an empty third item, give false.
		/// </summary>
		private static bool TryParseIsapiDdnsVariable(Variable variable, out string id)
		{
			// id is set before any return, so on failure callers get an empty string rather than
			// an unassigned value.
			id = "";

			var path = variable.GetPathItems();
			if (path.Length < 4)
				return false;

			id = path[2];
			if (string.IsNullOrEmpty(id))
				return false;
			
			return true;
		}

		/// <summary>
		/// Overload for callers that don't need the exception; any exception reported by the
		/// request is dropped here.
		/// </summary>
		private static bool ReadIsapiDdns(IsapiDriver driver, string id)
		{
			Exception catchedException;
			return ReadIsapiDdns(driver, id, out catchedException);
		}

		/// <summary>
		/// Sends the read for one DDNS entry and reports only whether the request succeeded.
		/// </summary>
		private static bool ReadIsapiDdns(IsapiDriver driver, string id, out Exception catchedException)
		{
			return new ReadIsapiDdnsRequest(driver, id).GetResponse(out catchedException);
		}

		/// <summary>
		/// Walks a list of DDNS entries from the device and files each one under its own id, so the
		/// ids the device sent decide which variable paths get values.
		/// </summary>
		private void ReceivedIsapiDdnss(Isapi.Ipmd.Network.Ddnss isapiDdnss, List<Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiDdnss == null)
				return;

			foreach (var isapiDdns in isapiDdnss)
			{
				ReceivedIsapiDdns(isapiDdns.id, isapiDdns, results, includeDefinitions);
			}
		}
		
		/// <summary>
		/// Flattens one DDNS entry into path/value pairs. Every path is built by formatting the
		/// caller's id into a ParamPath_DdnsX template, so the same id has to be used later when
		/// collecting the entry for a write.
		/// </summary>
		private void ReceivedIsapiDdns(string id, Isapi.Ipmd.Network.Ddns isapiDdns, List<Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiDdns == null)
				return;

			var paramValues = new List<KeyValuePair<string, string>>();
			
			
			// Id, enabled flag and provider are added unconditionally, even when a string is null.
			paramValues.Add(new KeyValuePair<string, string>(
				string.Format(ParamPath_DdnsXId, id),
				isapiDdns.id
			));
			
			paramValues.Add(new KeyValuePair<string, string>(
				string.Format(ParamPath_DdnsXEnabled, id),
				isapiDdns.enabled.ToString()
			));
			
			paramValues.Add(new KeyValuePair<string, string>(
				string.Format(ParamPath_DdnsXProvider, id),
				isapiDdns.provider
			));
			
			// Server address fields are only reported when the device sent a serverAddress block.
			// Within that block, empty host name and IP addresses are left out, so their variables
			// keep whatever value they already had.
			if (isapiDdns.serverAddress != null)
			{
				paramValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_DdnsXServerAddressingFormatType, id),
					isapiDdns.serverAddress.addressingFormatType
				));
				
				if (!string.IsNullOrEmpty(isapiDdns.serverAddress.hostName))
					paramValues.Add(new KeyValuePair<string, string>(
						string.Format(ParamPath_DdnsXServerHostname, id),
						isapiDdns.serverAddress.hostName
					));
				
				if (!string.IsNullOrEmpty(isapiDdns.serverAddress.ipAddress))
					paramValues.Add(new KeyValuePair<string, string>(
						string.Format(ParamPath_DdnsXServerIPAddress, id),
						isapiDdns.serverAddress.ipAddress
					));
				
				if (!string.IsNullOrEmpty(isapiDdns.serverAddress.ipv6Address))
					paramValues.Add(new KeyValuePair<string, string>(
						string.Format(ParamPath_DdnsXServerIPv6Address, id),
						isapiDdns.serverAddress.ipv6Address
					));
			}
			
			// The port is reported only when hasPortNo says the device supplied one, so a default
			// port of zero is never pushed into the variable.
			if (isapiDdns.hasPortNo)
				paramValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_DdnsXPortNo, id),
					isapiDdns.portNo.ToString()
				));
			
			// Empty domain name, user name and password are skipped for the same reason as the
			// address fields.
			if (!string.IsNullOrEmpty(isapiDdns.deviceDomainName))
				paramValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_DdnsXDeviceDomainName, id),
					isapiDdns.deviceDomainName
				));
			
			if (!string.IsNullOrEmpty(isapiDdns.userName))
				paramValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_DdnsXUsername, id),
					isapiDdns.userName
				));
			
			if (!string.IsNullOrEmpty(isapiDdns.password))
				paramValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_DdnsXPassword, id),
					isapiDdns.password
				));
			
			if (paramValues.Count > 0)
				ReceivedParamValues(paramValues, results, includeDefinitions);
		}

		/// <summary>
		/// Reads every DDNS entry on this driver's device; any failure or exception is not reported
		/// to the caller.
		/// </summary>
		private void ReadAllIsapiDdnss()
		{
			ReadIsapiDdnss(this);
		}
		
		/// <summary>
		/// Write hook for the DDNS list as a whole. The new value is stored in the variable first,
		/// so collection picks it up as modified. An exception anywhere, including a null driver
		/// when Root.Tag isn't an IsapiDriver, ends up in catchedException and gives false.
		/// </summary>
		private static bool WriteIsapiDdnss(Variable variable, Value value, out Exception catchedException)
		{
			catchedException = null;

			var success = false;
			try
			{
				variable.Value.Assign(value);

				var driver = variable.Root.Tag as IsapiDriver;
				success = Error.IsOK(driver.WriteIsapiDdnss(out catchedException, null));
			}
			catch (Exception e)
			{
				catchedException = e;
			}
			return success;
		}

		private Error WriteIsapiDdnss(List<Variable> results = null)
		{
			Exception catchedException;
			return WriteIsapiDdnss(out catchedException, results);
		}

		/// <summary>
		/// Builds the full DDNS list from modified variables and sends it in one write. Modified
		/// flags are cleared during collection, before the request goes out, so a failed write
		/// doesn't leave them set for a retry. The result stays null when write-behind is on, when
		/// nothing was modified, or when no response came back.
		/// </summary>
		private Error WriteIsapiDdnss(out Exception catchedException, List<Variable> results = null)
		{
			Error error = null;
			catchedException = null;
			try
			{
				if (!IsWriteBehind())
				{
					var isapiDdnss = CollectIsapiDdnss(
						modifiedOnly: true,
						clearModified: true,
						results: results
					);
					if (isapiDdnss != null)
					{
						var response = new Isapi.Ipmd.Network.Ddnss.WriteRequest(GetClient(), isapiDdnss).GetResponse(out catchedException);
						if (response != null)
						{
							error = response.Error;
							// Disposal errors are swallowed so they can't replace the error that
							// was already read from the response.
							try { response.Dispose(); } catch {}
						}
					}
				}
			}
			catch (Exception e)
			{
				catchedException = e;
				// Any exception during collection or sending is reported as a general error
				// together with the exception itself.
				error = new Error(Error.Codes.General_Error);
			}
			return error;
		}
		
		/// <summary>
		/// Write hook for one DDNS entry. The value is assigned before the path is parsed, so an
		/// unparsable path still leaves the variable changed but returns false with no exception.
		/// </summary>
		private static bool WriteIsapiDdns(Variable variable, Value value, out Exception catchedException)
		{
			catchedException = null;

			var success = false;
			try
			{
				variable.Value.Assign(value);

				string id;
				if (!TryParseIsapiDdnsVariable(variable, out id))
					return false;

				var driver = variable.Root.Tag as IsapiDriver;
				success = Error.IsOK(driver.WriteIsapiDdns(id, out catchedException, null));
			}
			catch (Exception e)
			{
				catchedException = e;
			}
			return success;
		}

		private Error WriteIsapiDdns(string id, List<Variable> results = null)
		{
			Exception catchedException;
			return WriteIsapiDdns(id, out catchedException, results);
		}

		/// <summary>
		/// Same flow as the list write, but collects and sends only the entry named by id, using
		/// the per-entry WriteRequest.
		/// </summary>
		private Error WriteIsapiDdns(string id, out Exception catchedException, List<Variable> results = null)
		{
			Error error = null;
			catchedException = null;
			try
			{
				if (!IsWriteBehind())
				{
					var isapiDdns = CollectIsapiDdns(
						id:id,
						modifiedOnly: true,
						clearModified: true,
						results: results
					);
					if (isapiDdns != null)
					{
						var response = new Isapi.Ipmd.Network.Ddns.WriteRequest(GetClient(), id, isapiDdns).GetResponse(out catchedException);
						if (response != null)
						{
							error = response.Error;
							try { response.Dispose(); } catch {}
						}
					}
				}
			}
			catch (Exception e)
			{
				catchedException = e;
				error = new Error(Error.Codes.General_Error);
			}
			return error;
		}

		/// <summary>
		/// Collects every DDNS entry found under Network.DDNS, using each entry variable's Name as
		/// its id. One modified flag is shared across all entries. With modifiedOnly, the whole
		/// list, unmodified entries included, is returned as soon as any one entry changed, and
		/// null when none did.
		/// </summary>
		private Isapi.Ipmd.Network.Ddnss CollectIsapiDdnss(bool modifiedOnly, bool clearModified, List<Variable> results = null)
		{
			var isapiDdnss = new Isapi.Ipmd.Network.Ddnss();
			var modified = false;
			foreach (var ddns in GetDdnss())
			{
				isapiDdnss.Add(
					CollectIsapiDdns(ddns.Name, ref modified, modifiedOnly, clearModified, results)
				);
			}
			
			return modifiedOnly && !modified
				? null
				: isapiDdnss;
		}

		/// <summary>
		/// Single-entry form. It gives null when modifiedOnly is set and none of that entry's
		/// variables were modified.
		/// </summary>
		private Isapi.Ipmd.Network.Ddns CollectIsapiDdns(string id, bool modifiedOnly, bool clearModified, List<Variable> results = null)
		{
			var modified = false;
			var isapiDdns = CollectIsapiDdns(id, ref modified, modifiedOnly, clearModified, results);
			
			return modifiedOnly && !modified
				? null
				: isapiDdns;
		}

		/// <summary>
		/// Builds one DDNS object from the variables under the given id. Each field sits in its own
		/// try/catch, so a missing variable or a failed cast leaves that field at its default
		/// without stopping the rest. The modified flag is passed by ref and is only ever raised by
		/// CollectVariable, so callers can accumulate it across entries.
		/// </summary>
		private Isapi.Ipmd.Network.Ddns CollectIsapiDdns(string id, ref bool modified, bool modifiedOnly, bool clearModified, List<Variable> results = null)
		{
			var isapiDdns = new Isapi.Ipmd.Network.Ddns();
			var subModified = false;


			try {
			isapiDdns.id =
				CollectVariable(
					string.Format(ParamPath_DdnsXId, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			
			try {
			isapiDdns.enabled =
				CollectVariable(
					string.Format(ParamPath_DdnsXEnabled, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToBool().Value;
			}
			catch {}
			
			
			try {
			isapiDdns.provider =
				CollectVariable(
					string.Format(ParamPath_DdnsXProvider, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			
			// A server address object is always created here, so a collected entry carries one
			// even when no address variables exist.
			isapiDdns.serverAddress = new Isapi.Ipmd.Network.Ddns.ServerAddress();
			
			try {
			isapiDdns.serverAddress.addressingFormatType =
				CollectVariable(
					string.Format(ParamPath_DdnsXServerAddressingFormatType, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			try {
			isapiDdns.serverAddress.hostName =
				CollectVariable(
					string.Format(ParamPath_DdnsXServerHostname, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			try {
			isapiDdns.serverAddress.ipAddress =
				CollectVariable(
					string.Format(ParamPath_DdnsXServerIPAddress, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			try {
			isapiDdns.serverAddress.ipv6Address =
				CollectVariable(
					string.Format(ParamPath_DdnsXServerIPv6Address, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			
			// The port passes hasPortNo in place of the shared subModified flag, so what
			// CollectVariable reports for this one variable decides whether the port counts as
			// present in the outgoing object.
			try {
			isapiDdns.portNo =
				CollectVariable(
					string.Format(ParamPath_DdnsXPortNo, id),
					ref modified, ref isapiDdns.hasPortNo, modifiedOnly, clearModified, results
				)
				.CastToInt().Value;
			}
			catch {}
			
			try {
			isapiDdns.deviceDomainName =
				CollectVariable(
					string.Format(ParamPath_DdnsXDeviceDomainName, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			try {
			isapiDdns.userName =
				CollectVariable(
					string.Format(ParamPath_DdnsXUsername, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			try {
			isapiDdns.password =
				CollectVariable(
					string.Format(ParamPath_DdnsXPassword, id),
					ref modified, ref subModified, modifiedOnly, clearModified, results
				)
				.CastToString().Value;
			}
			catch {}
			
			return isapiDdns;
		}

		/// <summary>
		/// Selects the child variables of Network.DDNS with '.' as the path separator. Each
		/// result's Name becomes a DDNS entry id in CollectIsapiDdnss.
		/// </summary>
		private List<Variable> GetDdnss()
		{
			return SelectParameters(
				new List<string>
				{
					"Network.DDNS.*"
				}, false, '.'
			);
		}

		/// <summary>
		/// Read hook for any SNMP variable. SNMP is read as a single block, so there's no path
		/// parsing. A variable that isn't Invalidated returns true without contacting the device.
		/// </summary>
		private static bool ReadIsapiSnmp(Variable variable, out Exception catchedException)
		{
			catchedException = null;

			if (!variable.Invalidated)
				return true;

			return ReadIsapiSnmp(variable.Root.Tag as IsapiDriver, out catchedException);
		}

		private static bool ReadIsapiSnmp(IsapiDriver driver)
		{
			Exception catchedException;
			return ReadIsapiSnmp(driver, out catchedException);
		}

		private static bool ReadIsapiSnmp(IsapiDriver driver, out Exception catchedException)
		{
			return new ReadIsapiSnmpRequest(driver).GetResponse(out catchedException);
		}

		/// <summary>
		/// Flattens the device's SNMP settings into path/value pairs. Each of the v1, v2 and
		/// advanced sections is reported only when present, so a missing section leaves its
		/// variables untouched.
		/// </summary>
		private void ReceivedIsapiSnmp(Isapi.Ipmd.Network.Snmp isapiSnmp, List<Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiSnmp == null)
				return;

			var paramValues = new List<KeyValuePair<string, string>>();
			
			
			if (isapiSnmp.SNMPv1c != null)
			{
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpV1_notificationEnabled,
					isapiSnmp.SNMPv1c.notificationEnabled.ToString()
				));
				
				if (isapiSnmp.SNMPv1c.SNMPTrapReceiverList != null)
				{
					// Trap receivers are keyed by the id the device sent, so each receiver maps to
					// its own set of variable paths. A null id formats into the template as an
					// empty segment.
					foreach (var isapiTrapReceiver in isapiSnmp.SNMPv1c.SNMPTrapReceiverList)
					{
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpV1_TrapReceiversX_id, isapiTrapReceiver.id),
							isapiTrapReceiver.id
						));
						
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpV1_TrapReceiversX_ReceiverAddress, isapiTrapReceiver.id),
							isapiTrapReceiver.ReceiverAddress
						));
						
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpV1_TrapReceiversX_notificationType, isapiTrapReceiver.id),
							isapiTrapReceiver.notificationType
						));
		
						// An empty community string is not reported, so a previously known value
						// isn't overwritten with an empty one.
						if (!string.IsNullOrEmpty(isapiTrapReceiver.communityString))
							paramValues.Add(new KeyValuePair<string, string>(
								string.Format(ParamPath_SnmpV1_TrapReceiversX_communityString, isapiTrapReceiver.id),
								isapiTrapReceiver.communityString
							));
					}
				}
				
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpV1_enabled,
					isapiSnmp.SNMPv1c.enabled.ToString()
				));
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpV1_writeCommunity,
					isapiSnmp.SNMPv1c.writeCommunity
				));
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpV1_readCommunity,
					isapiSnmp.SNMPv1c.readCommunity
				));
			}
			
			if (isapiSnmp.SNMPv2c != null)
			{
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpV2_notificationEnabled,
					isapiSnmp.SNMPv2c.notificationEnabled.ToString()
				));
				
				if (isapiSnmp.SNMPv2c.SNMPTrapReceiverList != null)
				{
					foreach (var isapiTrapReceiver in isapiSnmp.SNMPv2c.SNMPTrapReceiverList)
					{
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpV2_TrapReceiversX_id, isapiTrapReceiver.id),
							isapiTrapReceiver.id
						));
						
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpV2_TrapReceiversX_ReceiverAddress, isapiTrapReceiver.id),
							isapiTrapReceiver.ReceiverAddress
						));
						
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpV2_TrapReceiversX_notificationType, isapiTrapReceiver.id),
							isapiTrapReceiver.notificationType
						));
		
						if (!string.IsNullOrEmpty(isapiTrapReceiver.communityString))
							paramValues.Add(new KeyValuePair<string, string>(
								string.Format(ParamPath_SnmpV2_TrapReceiversX_communityString, isapiTrapReceiver.id),
								isapiTrapReceiver.communityString
							));
					}
				}
				
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpV2_enabled,
					isapiSnmp.SNMPv2c.enabled.ToString()
				));
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpV2_writeCommunity,
					isapiSnmp.SNMPv2c.writeCommunity
				));
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpV2_readCommunity,
					isapiSnmp.SNMPv2c.readCommunity
				));
			}

			if (isapiSnmp.SNMPAdvanced != null)
			{
				// localEngineID is converted with ToString whatever its type, and unlike the flags
				// below it has no has-guard.
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpAdvanced_localEngineID,
					isapiSnmp.SNMPAdvanced.localEngineID.ToString()
				));
				
				
				// Optional flags carry a has-field. They are reported only when the device
				// actually sent them, so a default false isn't mistaken for a real setting.
				if (isapiSnmp.SNMPAdvanced.hasAuthenticationNotificationEnabled)
					paramValues.Add(new KeyValuePair<string, string>(
						ParamPath_SnmpAdvanced_authenticationNotificationEnabled,
						isapiSnmp.SNMPAdvanced.authenticationNotificationEnabled.ToString()
						
					));
				
				if (isapiSnmp.SNMPAdvanced.SNMPUserList != null)
				{
					foreach (var isapiUser in isapiSnmp.SNMPAdvanced.SNMPUserList)
					{
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpAdvancedUsersX_id, isapiUser.id),
							isapiUser.id
						));
						
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpAdvancedUsersX_userName, isapiUser.id),
							isapiUser.userName
						));
						
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpAdvancedUsersX_remoteEngineID, isapiUser.id),
							isapiUser.remoteEngineID.ToString()
						));
						
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpAdvancedUsersX_snmpAuthenticationMethod, isapiUser.id),
							isapiUser.snmpAuthenticationMethod
						));
						
						// Authentication and privacy keys and passwords are added only when
						// non-empty; the method names are always added.
						if (!string.IsNullOrEmpty(isapiUser.snmpAuthenticationKey))
							paramValues.Add(new KeyValuePair<string, string>(
								string.Format(ParamPath_SnmpAdvancedUsersX_snmpAuthenticationKey, isapiUser.id),
								isapiUser.snmpAuthenticationKey
							));
						
						if (!string.IsNullOrEmpty(isapiUser.snmpAuthenticationPassword))
							paramValues.Add(new KeyValuePair<string, string>(
								string.Format(ParamPath_SnmpAdvancedUsersX_snmpAuthenticationPassword, isapiUser.id),
								isapiUser.snmpAuthenticationPassword
							));
						
						paramValues.Add(new KeyValuePair<string, string>(
							string.Format(ParamPath_SnmpAdvancedUsersX_snmpPrivacyMethod, isapiUser.id),
							isapiUser.snmpPrivacyMethod
						));
						
						if (!string.IsNullOrEmpty(isapiUser.snmpPrivacyKey))
							paramValues.Add(new KeyValuePair<string, string>(
								string.Format(ParamPath_SnmpAdvancedUsersX_snmpPrivacyKey, isapiUser.id),
								isapiUser.snmpPrivacyKey
							));
						
						if (!string.IsNullOrEmpty(isapiUser.snmpPrivacyPassword))
							paramValues.Add(new KeyValuePair<string, string>(
								string.Format(ParamPath_SnmpAdvancedUsersX_snmpPrivacyPassword, isapiUser.id),
								isapiUser.snmpPrivacyPassword
							));
					}
				}

				if (isapiSnmp.SNMPAdvanced.hasNotificationEnabled)
					paramValues.Add(new KeyValuePair<string, string>(
						ParamPath_SnmpAdvanced_notificationEnabled,
						isapiSnmp.SNMPAdvanced.notificationEnabled.ToString()
					));
				
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_SnmpAdvanced_enabled,
					isapiSnmp.SNMPAdvanced.enabled.ToString()
				));
			}
			
			// The listen port is guarded the same way, so an absent port never shows up as zero.
			if (isapiSnmp.hasListenPort)
				paramValues.Add(new KeyValuePair<string, string>(
					ParamPath_Snmp_listenPort,
					isapiSnmp.listenPort.ToString()
				));
			
			if (paramValues.Count > 0)
				ReceivedParamValues(paramValues, results, includeDefinitions);
		}

		/// <summary>
		/// Reads the SNMP block for this driver's device; any failure or exception is not reported
		/// to the caller.
		/// </summary>
		private void ReadIsapiSnmp()
		{
			ReadIsapiSnmp(this);
		}
		
		/// <summary>
		/// Write hook for any SNMP variable. The value is assigned first, and then the whole SNMP
		/// block is collected and sent. Exceptions are returned through catchedException and give
		/// false.
		/// </summary>
		private static bool WriteIsapiSnmp(Variable variable, Value value, out Exception catchedException)
		{
			catchedException = null;

			var success = false;
			try
			{
				variable.Value.Assign(value);

				var driver = variable.Root.Tag as IsapiDriver;
				success = Error.IsOK(driver.WriteIsapiSnmp(out catchedException, null));
			}
			catch (Exception e)
			{
				catchedException = e;
			}
			return success;
		}

		private Error WriteIsapiSnmp(List<Variable> results = null)
		{
			Exception catchedException;
			return WriteIsapiSnmp(out catchedException, results);
		}

		/// <summary>
		/// Collects the SNMP block from modified variables with their flags cleared, and sends it
		/// only when something changed. As with DDNS, a null result means write-behind is on,
		/// nothing changed, or no response came back, and any exception becomes a general error.
		/// </summary>
		private Error WriteIsapiSnmp(out Exception catchedException, List<Variable> results = null)
		{
			Error error = null;
			catchedException = null;
			try
			{
				if (!IsWriteBehind())
				{
					var isapiSnmp = CollectIsapiSnmp(
						modifiedOnly: true,
						clearModified: true,
						results: results
					);
					if (isapiSnmp != null)
					{
						var response = new Isapi.Ipmd.Network.Snmp.WriteRequest(GetClient(), isapiSnmp).GetResponse(out catchedException);
						if (response != null)
						{
							error = response.Error;
							try { response.Dispose(); } catch {}
						}
					}
				}
			}
			catch (Exception e)
			{
				catchedException = e;
				error = new Error(Error.Codes.General_Error);
			}
			return error;
		}
	}
}
