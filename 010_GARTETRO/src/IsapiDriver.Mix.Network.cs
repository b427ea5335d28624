/*
 * Moves network, wireless access point, device information, IEEE 802.1X and DDNSS settings between
 * the device's ISAPI interface and the driver's parameter tree. Reads either go through a request
 * object whose GetResponse fills the tree, or, for Network 1, copy the already-read interface 1
 * parameters into a second set of paths through ReceivedParamValues. Writes first assign the
 * incoming value to its variable. Then, unless the driver is in write-behind mode, they gather the
 * modified parameters into an ISAPI object, send it and turn the response Error into a success
 * flag. Static overloads that take a Variable find their driver through variable.Root.Tag, and the
 * Variable-based read handlers skip the device when the variable is not invalidated.
 */
using System;
using System.Collections.Generic;
using Obnenex;
using Variable = Obnenex.Variable;

namespace GARTETRO
{
	partial class IsapiDriver : Driver
	{
		//
		//////////////// Read and write parameters ///////////////////
		//
		#region Network Interface 1

		static bool ReadNetwork1(IsapiDriver driver)
		{
			// Overload for callers that do not need the failure; the exception from the full
			// overload is discarded.
			Exception catchedException;
			return ReadNetwork1(driver, out catchedException);
		}
		static bool ReadNetwork1(IsapiDriver driver, out Exception catchedException)
		{
			// Cleared first so that the common path, where the interface parameters are already
			// valid and no request is made, reports no exception.
			catchedException = null;

			// Read Network Interface 1 parameters
			if (!HasValidNetworkInterface1(driver) && !ReadIsapiNetworkInterface(driver, "1", out catchedException)) {
				return false;
			}

			// Get Network Interface 1 values
			var receivedParamValues = new List<KeyValuePair<string, string>>();
			// Each getter yields false or null when its parameter is absent or has no value, so
			// null strings can reach the list below.
			var dhcp = driver.IsNetworkInterface1Dhcp();
			var ipAddress = driver.GetNetworkInterface1IPAddress();
			var subnetMask = driver.GetNetworkInterface1SubnetMask();
			var gateway = driver.GetNetworkInterface1DefaultGateway();
			receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_Dhcp, dhcp.ToString()));
			receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_CurrentIpAddress, ipAddress));
			receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_CurrentSubnetMask, subnetMask));
			receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_CurrentDefaultGateway, gateway));
			receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_StaticIpAddress, dhcp ? "" : ipAddress));
			receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_StaticSubnetMask, dhcp ? "" : subnetMask));
			receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_StaticDefaultGateway, dhcp ? "" : gateway));

			// Update the read parameters
			driver.ReceivedParamValues(receivedParamValues);

			return true;
		}

		/// <summary>
		/// Instance shortcut that ignores the result, so its callers cannot tell whether the read
		/// succeeded.
		/// </summary>
		private void ReadNetwork1()
		{
			IsapiDriver.ReadNetwork1(this);
		}

		#endregion	// Network Interface 1

		#region Network Interface 1 helpers

		/// <summary>
		/// True only when every path in NetworkInterface1ParamPaths matches a selected variable by
		/// its '.'-joined path and that variable is not invalidated. One missing or invalidated
		/// entry gives false, which ReadNetwork1 answers by re-reading from the device. An empty
		/// path list gives true.
		/// </summary>
		private static bool HasValidNetworkInterface1(IsapiDriver driver)
		{
			var ps = driver.GetNetworkInterface1Parameters();

			foreach (var pp in NetworkInterface1ParamPaths) {
				var found = false;
				var invalidated = false;

				foreach (var p in ps) {
					// The first matching variable decides; later variables with the same path are
					// not examined.
					if (p.GetPath('.') == pp) {
						found = true;
						invalidated = p.Invalidated;
						break;
					}
				}

				if (!found || invalidated) {
					return false;
				}
			}

			return true;
		}

		private List<Variable> GetNetworkInterface1Parameters()
		{
			return SelectParameters(NetworkInterface1ParamPaths, false, '.');
		}

		/// <summary>
		/// Index 0 of NetworkInterface1ParamPaths holds the addressing mode as text. The comparison
		/// ignores case, so "Dynamic" gives true, while "static", null, a missing value or any
		/// other text all give false.
		/// </summary>
		private bool IsNetworkInterface1Dhcp()
		{
			var v = GetParameterByPath(NetworkInterface1ParamPaths[0]);
			if (v == null || !v.HasValue()) {
				return false;
			}

			var text = v.Value.CastToString().Value;
			if (text == null) {
				return false;
			}

			if (text.ToLower() == "static") {
				return false;
			}
			if (text.ToLower() == "dynamic") {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Indexes 1, 2 and 3 hold the address, subnet mask and default gateway. These getters
		/// return null, not an empty string, when the parameter is missing or unset.
		/// </summary>
		private string GetNetworkInterface1IPAddress()
		{
			var v = GetParameterByPath(NetworkInterface1ParamPaths[1]);
			if (v == null || !v.HasValue()) {
				return null;
			}

			return v.Value.CastToString().Value;
		}

		private string GetNetworkInterface1SubnetMask()
		{
			var v = GetParameterByPath(NetworkInterface1ParamPaths[2]);
			if (v == null || !v.HasValue()) {
				return null;
			}

			return v.Value.CastToString().Value;
		}

		private string GetNetworkInterface1DefaultGateway()
		{
			var v = GetParameterByPath(NetworkInterface1ParamPaths[3]);
			if (v == null || !v.HasValue()) {
				return null;
			}

			return v.Value.CastToString().Value;
		}

		#endregion	// Network Interface 1 helpers

		#region Network 1

		/// <summary>
		/// Write handler for a Network 1 variable. The value is assigned first, so it stays in the
		/// tree even when the device write is skipped or fails.
		/// </summary>
		private static bool WriteNetwork1( Variable variable, Obnenex.Value value, out Exception catchedException )
		{
			// Some default variable might be NULL in case of errors
			var ret = false;
			// Any exception, including a null reference when Root.Tag is not an IsapiDriver, is
			// caught and returned through catchedException with false; the catch also keeps the
			// out parameter assigned on that path.
			try {
				variable.Value.Assign( value );

				if( ( variable.Root.Tag as IsapiDriver ).IsWriteBehind() ) { //如果Write方式为write behind则跳过isapi请求
					catchedException = null;
					ret = true;
				} else {
					// Success only when Obnenex.Error.IsOK accepts the Error returned by the
					// instance writer.
					ret = Obnenex.Error.IsOK( ( variable.Root.Tag as IsapiDriver ).WriteNetwork1( out catchedException ) );
				}
			} catch( Exception ex ) {
				catchedException = ex;
			}

			return ret;
		}

		private Obnenex.Error WriteNetwork1()
		{
			Exception catchedException = null;
			return this.WriteNetwork1( out catchedException );
		}

		/// <summary>
		/// Turns the Network 1 parameters back into the interface 1 format, stores them and then
		/// sends the address settings for interface "1".
		/// </summary>
		private Obnenex.Error WriteNetwork1( out Exception catchedException )
		{
			catchedException = null;

			// Validate the values
			var dhcp = this.IsNetwork1Dhcp();
			var ipAddress = this.GetNetwork1IPAddress();
			var subnetMask = this.GetNetwork1SubnetMask();
			var gateway = this.GetNetwork1DefaultGateway();
			// A static configuration needs a non-empty address and subnet mask, but the gateway is
			// not checked. DHCP skips the check. Returning here leaves both the interface
			// parameters and the device untouched.
			if( !dhcp ) {
				if( string.IsNullOrEmpty( ipAddress ) ||
					string.IsNullOrEmpty( subnetMask ) ) {
					return new Obnenex.Error( Obnenex.Error.Codes.DataInvalid, "Network1 settings are incorrect." );
				}
			}

			List<KeyValuePair<string, string>> receivedParamValues = new List<KeyValuePair<string, string>>();
			// The boolean becomes the mode text that IsNetworkInterface1Dhcp parses, true as
			// "dynamic" and false as "static", so a later ReadNetwork1 reads it back. Under DHCP
			// only the mode is stored and the interface's address entries are not sent.
			receivedParamValues.Add( new KeyValuePair<string, string>( NetworkInterface1ParamPaths[0], dhcp ? "dynamic" : "static" ) );
			if( !dhcp ) {
				receivedParamValues.Add( new KeyValuePair<string, string>( NetworkInterface1ParamPaths[1], ipAddress ) );
				receivedParamValues.Add( new KeyValuePair<string, string>( NetworkInterface1ParamPaths[2], subnetMask ) );
				receivedParamValues.Add( new KeyValuePair<string, string>( NetworkInterface1ParamPaths[3], gateway ) );
			}
			// Stored before the write call below, which receives only the interface id "1" and an
			// out exception.
			this.ReceivedParamValues( receivedParamValues );

			// Write the settings
			return this.WriteIsapiNetworkIPAddress("1", out catchedException);
		}
		#endregion

		#region Network 1 helpers

		/// <summary>
		/// Same check as HasValidNetworkInterface1, applied to Network1ParamPaths.
		/// </summary>
		private static bool HasValidNetwork1(IsapiDriver driver)
		{
			var ps = driver.GetNetwork1Parameters();

			foreach (var pp in Network1ParamPaths) {
				var found = false;
				var invalidated = false;

				foreach (var p in ps) {
					if (p.GetPath('.') == pp) {
						found = true;
						invalidated = p.Invalidated;
						break;
					}
				}

				if (!found || invalidated) {
					return false;
				}
			}

			return true;
		}

		private List<Variable> GetNetwork1Parameters()
		{
			return SelectParameters(Network1ParamPaths, false, '.');
		}

		/// <summary>
		/// Unlike the interface mode text, Network 1 keeps DHCP at index 0 as a boolean. A missing
		/// or unset value counts as static, and the validation in WriteNetwork1 then applies.
		/// </summary>
		private bool IsNetwork1Dhcp()
		{
			var v = GetParameterByPath(Network1ParamPaths[0]);
			if (v == null || !v.HasValue()) {
				return false;
			}

			return v.Value.CastToBool().Value;
		}

		private string GetNetwork1IPAddress()
		{
			var v = GetParameterByPath(Network1ParamPaths[1]);
			if (v == null || !v.HasValue()) {
				return null;
			}

			return v.Value.CastToString().Value;
		}

		private string GetNetwork1SubnetMask()
		{
			var v = GetParameterByPath(Network1ParamPaths[2]);
			if (v == null || !v.HasValue()) {
				return null;
			}

			return v.Value.CastToString().Value;
		}

		private string GetNetwork1DefaultGateway()
		{
			var v = GetParameterByPath(Network1ParamPaths[3]);
			if (v == null || !v.HasValue()) {
				return null;
			}

			return v.Value.CastToString().Value;
		}

		#endregion	// Network 1 helpers

		#region Wireless Access Points

		/// <summary>
		/// Read handler for an access point variable. A variable that is not invalidated is taken
		/// as current, so the result is true and no request is made.
		/// </summary>
		private static bool ReadIsapiWirelessAccessPoints(Variable variable, out Exception catchedException)
		{
			catchedException = null;

			if (!variable.Invalidated) {
				return true;
			}

			// Parse variable path
			string networkId;
			int accessPointId;
			// A path that cannot be parsed fails with no exception. The parsed access point number
			// only validates the path; the request below reads every access point of the network.
			if (!TryParseIsapiWirelessAccessPointVariable(variable, out networkId, out accessPointId)) {
				return false;
			}

			var driver = variable.Root.Tag as IsapiDriver;
			return IsapiDriver.ReadIsapiWirelessAccessPoints(driver, networkId, out catchedException);
		}

		/// <summary>
		/// Needs at least seven path items: item 2 names the network and item 5 must parse as an
		/// integer. Example: items a, b, n1, c, d, 3, e give networkId "n1" and accessPointId 3.
		/// Fewer items, an empty item 2 or a non-numeric item 5 give false, and the outputs may
		/// then hold partial values.
		/// </summary>
		private static bool TryParseIsapiWirelessAccessPointVariable(Variable variable,
			out string networkId, out int accessPointId)
		{
			networkId = "";
			accessPointId = 0;

			var pathItems = variable.GetPathItems();
			if (pathItems.Length < 7) {
				return false;
			}

			networkId = pathItems[2];
			if (string.IsNullOrEmpty(networkId)) {
				return false;
			}

			if (!int.TryParse(pathItems[5], out accessPointId)) {
				return false;
			}

			return true;
		}

		private static bool ReadIsapiWirelessAccessPoints(IsapiDriver driver, string networkId)
		{
			Exception catchedException;
			return IsapiDriver.ReadIsapiWirelessAccessPoints(driver, networkId, out catchedException);
		}

		private static bool ReadIsapiWirelessAccessPoints(IsapiDriver driver, string networkId, out Exception catchedException)
		{
			return new ReadIsapiWirelessAccessPointsRequest(driver, networkId).GetResponse(out catchedException);
		}

		/// <summary>
		/// Flattens the access points received for one network into path and value pairs and hands
		/// them to ReceivedParamValues, passing results and includeDefinitions through. A null list
		/// is ignored.
		/// </summary>
		private void ReceivedIsapiWirelessAccessPoints(string networkId,
			Isapi.Ipmd.Network.WirelessAccessPoints isapiWirelessAccessPoints,
			System.Collections.Generic.List<Obnenex.Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiWirelessAccessPoints == null) {
				return;
			}

			var receivedParamValues = new List<KeyValuePair<string, string>>();

			foreach (var wap in isapiWirelessAccessPoints) {
				// Each format string is filled with networkId and this access point's own id, so
				// every access point gets its own set of paths.
				var id = wap.id;

				// The id entry and the SSID entry are always added, with SSID as "" when the
				// device sends none. Mode, channel and security mode are added only when
				// non-empty, and speed and signal strength only when their has-flags are set.
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfacesXWirelessAccessPointsYId,
						networkId, id), id.ToString()));

				if (!string.IsNullOrEmpty(wap.networkMode)) {
					receivedParamValues.Add(new KeyValuePair<string, string>(
						string.Format(ParamPath_NetworkInterfacesXWirelessAccessPointsYNetworkMode,
							networkId, id), wap.networkMode));
				}

				if (!string.IsNullOrEmpty(wap.channel)) {
					receivedParamValues.Add(new KeyValuePair<string, string>(
						string.Format(ParamPath_NetworkInterfacesXWirelessAccessPointsYChannel,
							networkId, id), wap.channel));
				}

				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfacesXWirelessAccessPointsYSsid,
						networkId, id), string.IsNullOrEmpty(wap.ssid) ? "" : wap.ssid));

				if (wap.hasSpeed) {
					receivedParamValues.Add(new KeyValuePair<string, string>(
						string.Format(ParamPath_NetworkInterfacesXWirelessAccessPointsYSpeed,
							networkId, id), wap.speed.ToString()));
				}

				if (wap.hasSignalStrength) {
					receivedParamValues.Add(new KeyValuePair<string, string>(
						string.Format(ParamPath_NetworkInterfacesXWirelessAccessPointsYSignalStrength,
							networkId, id), wap.signalStrength.ToString()));
				}

				if (!string.IsNullOrEmpty(wap.securityMode)) {
					receivedParamValues.Add(new KeyValuePair<string, string>(
						string.Format(ParamPath_NetworkInterfacesXWirelessAccessPointsYSecurityMode,
							networkId, id), wap.securityMode));
				}
			}

			// An empty access point list produces no pairs and no call.
			if (receivedParamValues.Count > 0) {
				ReceivedParamValues(receivedParamValues, results, includeDefinitions);
			}
		}

		private void ReadIsapiWirelessAccessPoints(string networkId)
		{
			Exception catchedException;
			IsapiDriver.ReadIsapiWirelessAccessPoints(this, networkId, out catchedException);
		}

		/// <summary>
		/// One request per network interface, by name. Each result is ignored, so a failed
		/// interface does not stop the others.
		/// </summary>
		private void ReadAllIsapiWirelessAccessPoints()
		{
			var networkInterfaces = GetNetworkInterfaces();
			foreach (var i in networkInterfaces) {
				ReadIsapiWirelessAccessPoints(i.Name);
			}
		}

		#endregion	// Wireless Access Points

		#region Device Info

		private void ResetReadIsapiDeviceInfoHoldOffTimer()
		{
			_isapiDeviceInfoLastUpdateTimer.Reset();
		}

		private void TriggerReadIsapiDeviceInfoHoldOffTimer()
		{
			_isapiDeviceInfoLastUpdateTimer.Start(ReadIsapiDeviceInfoHoldOffMilliseconds);
		}

		/// <summary>
		/// True only while the timer started by TriggerReadIsapiDeviceInfoHoldOffTimer is running
		/// and has not timed out; a timer that was never started or has expired gives false.
		/// </summary>
		private bool IsReadIsapiDeviceInfoHoldOff()
		{
			return _isapiDeviceInfoLastUpdateTimer.IsRunning() && !_isapiDeviceInfoLastUpdateTimer.IsTimeout();
		}

		/// <summary>
		/// Read handler for device info variables; a variable that is not invalidated gives true
		/// with no request.
		/// </summary>
		private static bool ReadIsapiDeviceInfo(Variable variable, out Exception catchedException)
		{
			catchedException = null;

			if( !variable.Invalidated ) {
				return true;
			}

			var driver = variable.Root.Tag as IsapiDriver;
			return IsapiDriver.ReadIsapiDeviceInfo(driver, out catchedException);
		}

		private bool ReadIsapiDeviceInfo()
		{
			return IsapiDriver.ReadIsapiDeviceInfo(this);
		}

		private static bool ReadIsapiDeviceInfo(IsapiDriver driver)
		{
			Exception catchedException;
			return IsapiDriver.ReadIsapiDeviceInfo(driver, out catchedException);
		}

		private static bool ReadIsapiDeviceInfo(IsapiDriver driver, out Exception catchedException)
		{
			return new ReadIsapiDeviceInfoRequest(driver).GetResponse(out catchedException);
		}	

		/// <summary>
		/// Maps a received device info object onto the device parameters. Reference fields are
		/// added when non-null and optional fields when their has-flag is set, so absent values are
		/// never passed on. A null object is ignored.
		/// </summary>
		private void ReceivedIsapiDeviceInfo(Isapi.Ipmd.DeviceInfo isapiDeviceInfo,
			System.Collections.Generic.List<Obnenex.Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiDeviceInfo == null) {
				return;
			}

			var receivedParamValues = new List<KeyValuePair<string, string>>();
			if (isapiDeviceInfo.deviceName != null) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_DeviceName, isapiDeviceInfo.deviceName));
			}
			if (isapiDeviceInfo.hasDeviceDescription) {
				// The device description is stored under the product type path.
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_ProductType, isapiDeviceInfo.deviceDescription));
			}
			if (isapiDeviceInfo.hasDeviceLocation) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_Location, isapiDeviceInfo.deviceLocation));
			}
			if (isapiDeviceInfo.hasSystemContact) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_SystemContact, isapiDeviceInfo.systemContact));
			}
			if (isapiDeviceInfo.model != null) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_DeviceModel, isapiDeviceInfo.model));
			}
			if (isapiDeviceInfo.serialNumber != null) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_SerialNumber, isapiDeviceInfo.serialNumber));
			}
			if (isapiDeviceInfo.macAddress != null) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_MacAddress, isapiDeviceInfo.macAddress));
			}
			if (isapiDeviceInfo.firmwareVersion != null) {
				// Version and release date are joined by one space. Example: version "V2" with
				// date "d1" gives "V2 d1", and a null date leaves "V2". Boot, encoder and decoder
				// versions follow the same rule.
				var text = isapiDeviceInfo.firmwareVersion;
				if (isapiDeviceInfo.firmwareReleasedDate != null) {
					text += string.Format(" {0}", isapiDeviceInfo.firmwareReleasedDate);
				}
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_FirmwareVersion, text));
			}
			if (isapiDeviceInfo.bootVersion != null) {
				var text = isapiDeviceInfo.bootVersion;
				if (isapiDeviceInfo.bootReleasedDate != null) {
					text += string.Format(" {0}", isapiDeviceInfo.bootReleasedDate);
				}
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_BootVersion, text));
			}
			if (isapiDeviceInfo.hardwareVersion != null) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_HardwareVersion, isapiDeviceInfo.hardwareVersion));
			}
			if (isapiDeviceInfo.encoderVersion != null) {
				var text = isapiDeviceInfo.encoderVersion;
				if (isapiDeviceInfo.encoderReleasedDate != null) {
					text += string.Format(" {0}", isapiDeviceInfo.encoderReleasedDate);
				}
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_EncoderVersion, text));
			}
			if (isapiDeviceInfo.decoderVersion != null) {
				var text = isapiDeviceInfo.decoderVersion;
				if (isapiDeviceInfo.decoderReleasedDate != null) {
					text += string.Format(" {0}", isapiDeviceInfo.decoderReleasedDate);
				}
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_DecoderVersion, text));
			}
			if (isapiDeviceInfo.hasTelecontrolID) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_TelecontrolID, isapiDeviceInfo.telecontrolID.ToString()));
			}
			if (isapiDeviceInfo.hasSupportBeep) {
				receivedParamValues.Add(new KeyValuePair<string, string>(ParamPath_SupportBeep, isapiDeviceInfo.supportBeep.ToString()));
			}

			if (receivedParamValues.Count > 0) {
				ReceivedParamValues(receivedParamValues, results, includeDefinitions);
			}
		}

		/// <summary>
		/// Write handler for a device info variable. It assigns the value, then lets the instance
		/// writer send all modified device info fields in one request.
		/// </summary>
		private static bool WriteIsapiDeviceInfo( Variable variable, Obnenex.Value value, out Exception catchedException )
		{
			var ret = false;
			try {

				// Some default variable might be NULL in case of errors
				variable.Value.Assign( value );

				ret = Obnenex.Error.IsOK( ( variable.Root.Tag as IsapiDriver ).WriteIsapiDeviceInfo( out catchedException ) );
			} catch( Exception ex ) {
				catchedException = ex;
			}

			return ret;
		}

		private Obnenex.Error WriteIsapiDeviceInfo(List<Variable> results = null)
		{
			Exception catchedException;
			return WriteIsapiDeviceInfo(out catchedException, results);
		}

		/// <summary>
		/// Sends only when not in write-behind mode and when collection, run with modifiedOnly and
		/// clearModified set, returns an object. In either skipped case the result is null, not an
		/// Error object.
		/// </summary>
		private Obnenex.Error WriteIsapiDeviceInfo(out Exception catchedException, List<Variable> results = null)
		{
			Obnenex.Error ret = null;
			catchedException = null;

			try {
				if (!IsWriteBehind()) {
					var isapiDeviceInfo = this.CollectIsapiDeviceInfo( modifiedOnly: true, clearModified: true, results: results );
					if (isapiDeviceInfo != null) {
						// A null response leaves the result null, with catchedException as
						// GetResponse set it.
						var response = new Isapi.Ipmd.DeviceInfo.WriteRequest(GetClient(), isapiDeviceInfo).GetResponse(out catchedException);
						if (response != null) {
							// The Error is read before Dispose, and a failure in Dispose is
							// swallowed so it cannot replace the device's answer.
							ret = response.Error;
							try {
								response.Dispose();
							} catch {
							}
						}
					}
				}
			} catch (Exception ex) {
				// Any exception during collection or sending becomes a ContextInvalid error, with
				// the exception returned beside it.
				catchedException = ex;
				ret = new Obnenex.Error(Obnenex.Error.Codes.ContextInvalid);
			}

			return ret;
		}

		/// <summary>
		/// Builds a DeviceInfo from the parameter tree. Each parameter goes through CollectVariable
		/// in its own try block, so one failure does not stop the rest. touched is shared by every
		/// call; the flag passed by ref is the field's has-flag for optional fields and the
		/// otherwise unused accessVariable for the rest.
		/// </summary>
		private Isapi.Ipmd.DeviceInfo CollectIsapiDeviceInfo(bool modifiedOnly, bool clearModified, System.Collections.Generic.List<Obnenex.Variable> results = null)
		{
			var info = new Isapi.Ipmd.DeviceInfo();
			var touched = false;
			var accessVariable = false;

			try {
				info.deviceName = CollectVariable(ParamPath_DeviceName, ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
			}

			// For optional fields a failure clears the has-flag, so the field is left out of the
			// request.
			try {
				info.deviceDescription = CollectVariable(ParamPath_ProductType, ref touched, ref info.hasDeviceDescription, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
				info.hasDeviceDescription = false;
			}

			try {
				info.deviceLocation = CollectVariable(ParamPath_Location, ref touched, ref info.hasDeviceLocation, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
				info.hasDeviceLocation = false;
			}

			try {
				info.systemContact = CollectVariable(ParamPath_SystemContact, ref touched, ref info.hasSystemContact, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
				info.hasSystemContact = false;
			}

			try {
				// Model, serial number, MAC address and the version entries go through
				// CollectVariable, but their values are never stored in info, so they can affect
				// touched and results yet are never sent.
				CollectVariable(ParamPath_DeviceModel, ref touched, ref accessVariable, modifiedOnly, clearModified, results);
			} catch {
			}

			try {
				CollectVariable(ParamPath_SerialNumber, ref touched, ref accessVariable, modifiedOnly, clearModified, results);
			} catch {
			}

			try {
				CollectVariable(ParamPath_MacAddress, ref touched, ref accessVariable, modifiedOnly, clearModified, results);
			} catch {
			}

			try {
				CollectVariable(ParamPath_FirmwareVersion, ref touched, ref accessVariable, modifiedOnly, clearModified, results);
			} catch {
			}

			try {
				CollectVariable(ParamPath_BootVersion, ref touched, ref accessVariable, modifiedOnly, clearModified, results);
			} catch {
			}

			try {
				CollectVariable(ParamPath_HardwareVersion, ref touched, ref accessVariable, modifiedOnly, clearModified, results);
			} catch {
			}

			try {
				CollectVariable(ParamPath_EncoderVersion, ref touched, ref accessVariable, modifiedOnly, clearModified, results);
			} catch {
			}

			try {
				CollectVariable(ParamPath_DecoderVersion, ref touched, ref accessVariable, modifiedOnly, clearModified, results);
			} catch {
			}

			try {
				info.telecontrolID = CollectVariable(ParamPath_TelecontrolID, ref touched, ref info.hasTelecontrolID, modifiedOnly, clearModified, results).CastToInt().Value;
			} catch {
				info.hasTelecontrolID = false;
			}

			try {
				info.supportBeep = CollectVariable(ParamPath_SupportBeep, ref touched, ref info.hasSupportBeep, modifiedOnly, clearModified, results).CastToBool().Value;
			} catch {
				info.hasSupportBeep = false;
			}

			// With modifiedOnly, null means nothing was touched and the writer skips the request;
			// without it the object is always returned.
			return (!modifiedOnly || touched) ? info : null;
		}

		#endregion	// Device Info

		#region Network Interface 802.1x

		/// <summary>
		/// Read handler for an 802.1X variable. A current variable gives true, and an unparsable
		/// path gives false with no exception.
		/// </summary>
		private static bool ReadIsapiIeee802_1x( Variable variable, out Exception catchedException )
		{
			catchedException = null;

			if( !variable.Invalidated ) {
				return true;
			}

			// Parse variable path
			string networkId;
			if( !TryParseIsapiNetworkInterfaceVariable( variable, out networkId ) ) {
				return false;
			}

			var driver = variable.Root.Tag as IsapiDriver;
			return IsapiDriver.ReadIsapiIeee802_1x( driver, networkId, out catchedException );
		}

		private static bool ReadIsapiIeee802_1x(IsapiDriver driver, string networkId)
		{
			Exception catchedException;
			return IsapiDriver.ReadIsapiIeee802_1x(driver, networkId, out catchedException);
		}

		private static bool ReadIsapiIeee802_1x(IsapiDriver driver, string networkId, out Exception catchedException)
		{
			return new ReadIsapiIeee802_1xRequest(driver, networkId).GetResponse(out catchedException);
		}

		/// <summary>
		/// Maps a received 802.1X object for one network onto its parameters. enabled is always
		/// added, strings only when non-empty, and the two optional booleans only when their
		/// has-flags are set.
		/// </summary>
		private void ReceivedIsapiIeee802_1x(string networkId, Isapi.Ipmd.Network.Ieee802_1x isapiIeee802_1x, 
			System.Collections.Generic.List<Obnenex.Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiIeee802_1x == null) {
				return;
			}

			var receivedParamValues = new List<KeyValuePair<string, string>>();

			receivedParamValues.Add(new KeyValuePair<string, string>(
				string.Format(ParamPath_NetworkInterfaceXIeee802_1xEnabled,
					networkId), isapiIeee802_1x.enabled.ToString()));

			if (!string.IsNullOrEmpty(isapiIeee802_1x.authenticationProtocolType)) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xAuthenticationProtocolType,
						networkId), isapiIeee802_1x.authenticationProtocolType));
			}

			if (!string.IsNullOrEmpty(isapiIeee802_1x.innerTTLSAuthenticationMethod)) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xInnerTTLSAuthenticationMethod,
						networkId), isapiIeee802_1x.innerTTLSAuthenticationMethod));
			}

			if (!string.IsNullOrEmpty(isapiIeee802_1x.innerEAPProtocolType)) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xInnerEAPProtocolType,
						networkId), isapiIeee802_1x.innerEAPProtocolType));
			}

			if (isapiIeee802_1x.hasValidateServerEnabled) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xValidateServerEnabled,
						networkId), isapiIeee802_1x.validateServerEnabled.ToString()));
			}

			if (!string.IsNullOrEmpty(isapiIeee802_1x.userName)) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xUserName,
						networkId), isapiIeee802_1x.userName));
			}

			if (!string.IsNullOrEmpty(isapiIeee802_1x.password)) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xPassword,
						networkId), isapiIeee802_1x.password));
			}

			if (!string.IsNullOrEmpty(isapiIeee802_1x.anonymousID)) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xAnonymousID,
						networkId), isapiIeee802_1x.anonymousID));
			}

			if (isapiIeee802_1x.hasAutoPACProvisioningEnabled) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xAutoPACProvisioningEnabled,
						networkId), isapiIeee802_1x.autoPACProvisioningEnabled.ToString()));
			}

			if (!string.IsNullOrEmpty(isapiIeee802_1x.EAPOLVersion)) {
				receivedParamValues.Add(new KeyValuePair<string, string>(
					string.Format(ParamPath_NetworkInterfaceXIeee802_1xEAPOLVersion,
						networkId), isapiIeee802_1x.EAPOLVersion));
			}

			if (receivedParamValues.Count > 0) {
				ReceivedParamValues(receivedParamValues, results, includeDefinitions);
			}
		}

		/// <summary>
		/// One request per network interface, by name; the results are ignored.
		/// </summary>
		private void ReadAllIsapiIeee802_1x()
		{
			var networkInterfaces = GetNetworkInterfaces();
			foreach (var i in networkInterfaces) {
				IsapiDriver.ReadIsapiIeee802_1x(this, i.Name);
			}
		}

		#region Write & collect Isapi Ieee802_1x

		/// <summary>
		/// Write handler for an 802.1X variable. The value is assigned before the path is parsed,
		/// so an unparsable path still leaves the new value in the tree and returns false with no
		/// exception.
		/// </summary>
		private static bool WriteIsapiIeee802_1x( Variable variable, Obnenex.Value value, out Exception catchedException )
		{
			catchedException = null;

			// Some default variable might be NULL in case of errors
			var ret = false;
			try {
				variable.Value.Assign( value );

				// Parse variable path
				string networkId;
				if( !TryParseIsapiNetworkInterfaceVariable( variable, out networkId ) ) {
					return false;
				}

				ret = Obnenex.Error.IsOK( ( variable.Root.Tag as IsapiDriver ).WriteIsapiIeee802_1x( networkId, out catchedException ) );
			} catch( Exception ex ) {
				catchedException = ex;
			}

			return ret;
		}

		private Obnenex.Error WriteIsapiIeee802_1x(string networkId, List<Variable> results = null)
		{
			Exception catchedException;
			return WriteIsapiIeee802_1x(networkId, out catchedException, results);
		}

		/// <summary>
		/// Same flow as the device info writer: null when in write-behind mode or nothing was
		/// modified, ContextInvalid on an exception, otherwise the response Error.
		/// </summary>
		private Obnenex.Error WriteIsapiIeee802_1x(string networkId, out Exception catchedException, List<Variable> results = null)
		{
			Obnenex.Error ret = null;
			catchedException = null;

			try {
				if (!IsWriteBehind()) {
					var ieee802_1x = this.CollectIsapiIeee802_1x(networkId, modifiedOnly: true, clearModified: true, results: results );
					if (ieee802_1x != null) {
						var response = new Isapi.Ipmd.Network.Ieee802_1x.WriteRequest(GetClient(), networkId, ieee802_1x).GetResponse(out catchedException);
						if (response != null) {
							ret = response.Error;
							try {
								response.Dispose();
							} catch {
							}
						}
					}
				}
			} catch (Exception ex) {
				catchedException = ex;
				ret = new Obnenex.Error(Obnenex.Error.Codes.ContextInvalid);
			}

			return ret;
		}

		/// <summary>
		/// Collects the 802.1X parameters of one network. All fields pass the shared
		/// accessVariable, and a field whose read throws keeps its default. The two optional
		/// booleans set their own has-flags: true after a successful read, false when it throws.
		/// </summary>
		private Isapi.Ipmd.Network.Ieee802_1x CollectIsapiIeee802_1x(string networkId, bool modifiedOnly, bool clearModified, System.Collections.Generic.List<Obnenex.Variable> results = null)
		{
			var ieee802_1x = new Isapi.Ipmd.Network.Ieee802_1x();
			var touched = false;
			var accessVariable = false;

			try {
				ieee802_1x.enabled = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xEnabled, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToBool().Value;
			} catch {
			}

			try {
				ieee802_1x.authenticationProtocolType = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xAuthenticationProtocolType, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
			}

			try {
				ieee802_1x.innerTTLSAuthenticationMethod = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xInnerTTLSAuthenticationMethod, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
			}

			try {
				ieee802_1x.validateServerEnabled = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xValidateServerEnabled, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToBool().Value;
				// Reached only when the read and cast above succeed.
				ieee802_1x.hasValidateServerEnabled = true;
			} catch {
				ieee802_1x.hasValidateServerEnabled = false;
			}

			try {
				ieee802_1x.userName = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xUserName, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
			}

			try {
				ieee802_1x.password = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xPassword, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
			}

			try {
				ieee802_1x.anonymousID = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xAnonymousID, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
			}

			try {
				ieee802_1x.autoPACProvisioningEnabled = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xAutoPACProvisioningEnabled, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToBool().Value;
				ieee802_1x.hasAutoPACProvisioningEnabled = true;
			} catch {
				ieee802_1x.hasAutoPACProvisioningEnabled = false;
			}

			try {
				ieee802_1x.EAPOLVersion = CollectVariable(string.Format(ParamPath_NetworkInterfaceXIeee802_1xEAPOLVersion, networkId), ref touched, ref accessVariable, modifiedOnly, clearModified, results).CastToString().Value;
			} catch {
			}

			// Null under modifiedOnly when no 802.1X parameter of this network was touched.
			return (!modifiedOnly || touched) ? ieee802_1x : null;
		}

		#endregion			

		#endregion	// Network Interface 802.1x

		#region DDNSS

		/// <summary>
		/// DDNSS read handler. The device is queried only when the variable is invalidated;
		/// otherwise the result is true with no exception.
		/// </summary>
		private static bool ReadIsapiDdnss(Variable variable, out Exception catchedException)
		{
			catchedException = null;

			if (!variable.Invalidated) {
				return true;
			}

			var driver = variable.Root.Tag as IsapiDriver;
			return IsapiDriver.ReadIsapiDdnss(driver, out catchedException);
		}

		private static bool ReadIsapiDdnss(IsapiDriver driver)
		{
			Exception catchedException;
			return IsapiDriver.ReadIsapiDdnss(driver, out catchedException);
		}

		private static bool ReadIsapiDdnss(IsapiDriver driver, out Exception catchedException)
		{
			// The request object performs the read, and its GetResponse result and exception are
			// returned unchanged.
			return new ReadIsapiDdnssRequest(driver).GetResponse(out catchedException);
		}

		#endregion	// DDNSS
	}
}
