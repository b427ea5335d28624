/*
 * Reads data from an ISAPI device through small helper classes, each bound to the IsapiDriver
 * passed to its constructor. Most helpers take the same path: build a typed GET request on the
 * driver's client, wait for its response, cast it to the expected response type, pass its Data to
 * the driver's matching Received method, then dispose the response. Their bool result is true only
 * when that cast succeeded. The request being waited on is kept in a field that is set just before
 * the wait and cleared after it, and each helper's Abort acts on that field. ReadParamsRequest
 * works on the driver's parameter variables instead, reading each one and returning clones.
 * TestConnectionCaller wraps the DeviceInfo helper as an async command caller and turns its
 * outcome into a command response.
 */
using System;
using System.Collections.Generic;
using Obnenex;
using Variable = Obnenex.Variable;
using VarDef = Obnenex.Variable.Definition;
using VarFactory = Obnenex.Variable.Factory;

namespace GARTETRO
{
	/// <summary>
	/// Driver for device with an ISAPI (IP Station Application Programming Interface).
	/// <p>For a list of parameters, see the ISAPI-Parameters.csv file.</p>
	/// </summary>
	public partial class IsapiDriver : Driver
	{
		/// <summary>
		/// Hold off millisecs for a repeated read-isapi-device-info request,
		/// after detecting a connection or config change.
		/// </summary>
		public static int ReadIsapiDeviceInfoHoldOffMilliseconds = 9000;

        /// <summary>
        /// System reboot timeout in millisecs
        /// </summary>
		public static int SystemRebootTimeout = 120000;
		/// <summary>
		/// For devices which only supply positive pan position values
		/// I.e. -180 is represented with 180, -90 with 270, etc.
		/// For GV-EBD3713-BO devices, this is True.
		/// </summary>
		public static bool ForcePositiveAbsolutePanPositions = false;
		/// <summary>
		/// For some device which only supply positive tilt position values
		/// For GV-EBD3713-BO devices, this is False.
		/// </summary>
		public static bool ForcePositiveAbsoluteTiltPositions = false;

		#region Debug
		public static bool Debug = false;
		#endregion

		#region VarDefDB
		/// <summary>
		///Static database containing the variable definitions of all variables supported by this driver.
		/// </summary>
		static Obnenex.Variable.Definition.Database VarDefDB;
		#endregion
		
		/// <summary>
		/// List of parameters which belong to network interface NA0002 / Network/Interfaces/Interface[1]/
		/// </summary>
		private static readonly List<string> NetworkInterface1ParamPaths = new List<string>(new string[]
		{
			"Network/Interfaces/Interface/ID"
			,"Network/Interfaces/Interface/IPAddress/IPAddress"
			,"Network/Interfaces/Interface/IPAddress/AddressingType"
			,"Network/Interfaces/Interface/IPAddress/DefaultGateway"
			,"Network/Interfaces/Interface/IPAddress/SubnetMask"
			,"Network/Interfaces/Interface/Wireless/Authentication/PreSharedKey"
			,"Network/Interfaces/Interface/Wireless/Authentication/WEPKey"
			,"Network/Interfaces/Interface/Wireless/Authentication/WirelessPassword"
			,"Network/Interfaces/Interface/Wireless/MacAddress"
			,"Network/Interfaces/Interface/Wireless/ChannelNumber"
			,"Network/Interfaces/Interface/Wireless/ESSID"
			,"Network/Interfaces/Interface/Wireless/Mode"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/Mode"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/EncryptionType"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/AuthenticationType"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/AuthenticationType11r"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/DefaultKeyIndex"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/KeyLength"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/WEPAuthenticationType"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/SelectPresharedKey"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/KeyGenMode"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/PassPhrase64"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/PassPhrase128"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/PassPhrase256"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/Passphrase"
			,"Network/Interfaces/Interface/Wireless/Security/WirelessSecurityMode/MixedMode"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/Enabled"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/PowerSaveType"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/MaxSPLength"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/AckPolicy_AC_Background"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/AckPolicy_AC_Video"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/AckPolicy_AC_Voice"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/AckPolicy_AC_BestEffort"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/CWMAX_AC_Background"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/CWMAX_AC_Video"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/CWMAX_AC_Voice"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/CWMAX_AC_BestEffort"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/CWMIN_AC_Background"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/CWMIN_AC_Video"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/CWMIN_AC_Voice"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/CWMIN_AC_BestEffort"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/AIFSN_AC_Background"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/AIFSN_AC_Video"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/AIFSN_AC_Voice"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/AIFSN_AC_BestEffort"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/TXOP_AC_Background"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/TXOP_AC_Video"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/TXOP_AC_Voice"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/TXOP_AC_BestEffort"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/ACM_AC_Background"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/ACM_AC_Video"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/ACM_AC_Voice"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/ACM_AC_BestEffort"
			,"Network/Interfaces/Interface/Wireless/WMM-QoS/ID"
			,"Network/Interfaces/Interface/Wireless/WirelessFrequency/ChannelNumber"
			,"Network/Interfaces/Interface/Wireless/WirelessFrequency/ChannelType"
			,"Network/Interfaces/Interface/Wireless/WirelessFrequency/LatticePoint"
			,"Network/Interfaces/Interface/Wireless/WirelessFrequency/WirelessCountry"
		});
		/// <summary>
		/// List of parameters which belong to /Network Network/
		/// </summary>
		private static readonly List<string> Network1ParamPaths = new List<string>(new string[]
		{
			"Network/ReservedPorts/ReservedPort/ProtocolType"
			,"Network/ReservedPorts/ReservedPort/PortNo"
		});

		#region ReadParamsRequest
		/// <summary>
		/// Helper class for handling a read-params command,
		/// </summary>
		private class ReadParamsRequest
		{
			/// <summary>
			/// Driver whose parameter variables are selected, invalidated, read and cloned; checked
			/// for null only in GetResponse, not in the constructor.
			/// </summary>
			IsapiDriver _driver;
			/// <summary>
			/// Stored by the constructor but not read anywhere in this class.
			/// </summary>
			string _caller;
			/// <summary>
			/// Names used to select the driver's parameters; the same list is passed to
			/// SelectParameters twice, once for reading and once for filling in the unread entries.
			/// </summary>
			List<string> _paramNames;
			/// <summary>
			/// Passed to every Clone call, so read results and filled-in entries carry definitions
			/// only when this is true.
			/// </summary>
			bool _includeDefinitions;

			/// <summary>
			/// Checked once per parameter before its read, so Abort stops the loop between reads
			/// and never interrupts a read that is already running.
			/// </summary>
			bool _abortRequest = false;

			/// <summary>
			/// Only stores its arguments; a null driver or null name list is reported later by
			/// GetResponse as INTERNAL.
			/// </summary>
			public ReadParamsRequest(IsapiDriver driver, string caller, List<string> paramNames, bool includeDefinitions)
			{
				_driver = driver;
				_caller = caller;
				_paramNames = paramNames;
				_includeDefinitions = includeDefinitions;
			}

			/// <summary>
			/// Do the work.
			/// </summary>
			/// <param name="results">Variable copies with their current values.</param>
			/// <param name="catchedException"></param>
			/// <returns>OK or ERROR or ABORT.</returns>
			public Error GetResponse(List<Variable> results, out Exception catchedException)
			{
				// Each Read call below overwrites this out value, so after the loop it holds the
				// exception of the last read attempted, not of the first one that failed.
				catchedException = null;

				// On this path results is left untouched, unlike every other return of this
				// method.
				if (_driver == null
					||
					_paramNames == null)
				{
					return new Error(Error.Codes.INTERNAL, null);
				}

				// Null stands for no error so far; it is kept through the loop unless a read fails
				// or an abort is seen.
				Error error = null;

				// The '.' separator matches the one used with GetPath in the second loop, which is
				// what lets entries from both loops be compared by path.
				List<Variable> parameters1 = this._driver.SelectParameters(_paramNames, true, '.');
				// The selected variables are invalidated before any read, and the reads below then
				// act on these same variable objects.
				this._driver.InvalidateParameters(parameters1);

				// Read parameters
				foreach (Variable variable in parameters1)
				{
					// ABORT is set here without checking the earlier value, so it replaces an
					// ERROR from a read that failed earlier; the second loop still runs after this
					// break.
					if (_abortRequest)
					{
						error = new Error(Error.Codes.ABORT, null);
						break;
					}

					// Variables that cannot be read are skipped here and are added unread by the
					// second loop.
					if (variable.CanRead())
					{
						// The variable is passed to its own Read; only after a successful read is
						// a clone taken, so results holds a snapshot of the freshly read value.
						if (variable.Read(variable, out catchedException))
						{
							// OK
							results.Add(variable.Clone(_includeDefinitions) as Variable);
						}
						else
						{
							// Only the first failure creates an ERROR. Example: with A, B and C
							// selected, B failing and C failing both lead here, but the ERROR made
							// for B is kept and C changes nothing.
							if (Error.IsOK(error))
							{
								error = new Error(Error.Codes.ERROR, null);
							}
						}
					}
				}

				// Add remaining unread parameters to this command response
				foreach (Variable parameter2 in this._driver.SelectParameters(_paramNames, true, '.'))
				{
					// Dotted path of the freshly selected variable, compared against each entry
					// already in results.
					string parameter2Path = parameter2.GetPath('.');
					// Entries are matched by their dotted path, so a path that is already in
					// results is never added a second time. Entries whose read was skipped or
					// failed are added by this loop.
					if (results.Find(delegate(Variable x) { return x.GetPath('.') == parameter2Path; }) == null)
					{
						// Appended after all successful reads, in selection order. Example: with A
						// readable and read, B not readable and C failing, results ends as A, B,
						// C, with B and C cloned from their current state.
						results.Add(parameter2.Clone(_includeDefinitions) as Variable);
					}
				}

				// Null when every readable parameter was read, ERROR after a failed read, ABORT
				// after an abort; in all three cases results already holds one entry per selected
				// path.
				return error;
			}

			/// <summary>
			/// Only raises the flag; the loop sees it before its next read, and the method goes on
			/// to fill in the remaining entries.
			/// </summary>
			public void Abort()
			{
				_abortRequest = true;
			}
		}
		#endregion

		#region ReadIsapiDeviceCapRequest
		/// <summary>
		/// Helper class for reading the ISAPI DeviceCap from a device.
		/// </summary>
		private class ReadIsapiDeviceCapRequest
		{
			/// <summary>
			/// Driver whose client sends the request and which receives the parsed DeviceCap data.
			/// </summary>
			IsapiDriver _driver;
			/// <summary>
			/// Request being waited on; set just before the wait and cleared after a normal return,
			/// so Abort reaches it only while GetResponse is waiting.
			/// </summary>
			Isapi.Request _request;

			/// <summary>
			/// Stores the driver only; no request exists until GetResponse runs.
			/// </summary>
			public ReadIsapiDeviceCapRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			/// <summary>
			/// False when the response is null, is not a DeviceCap response, or anything throws;
			/// catchedException then holds whatever the request reported or the caught exception,
			/// and it can be null on a false return.
			/// </summary>
			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// A new request is built on every call, so one helper can be run again after a
					// failure.
					_request = new Isapi.Ipmd.DeviceCap.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					// If GetResponse throws, this line is skipped and the field keeps the request,
					// so a later Abort still reaches it.
					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.DeviceCap.GetRequest.Response deviceCap = response as Isapi.Ipmd.DeviceCap.GetRequest.Response;
						if (deviceCap != null)
						{
							// Runs before the dispose below; if it throws, control goes straight
							// to the catch, the response is not disposed and false is returned.
							_driver.ReceivedIsapiDeviceCap(deviceCap.Data, null, false);
							ret = true;
						}

						// Errors from Dispose are swallowed so a read whose data has already been
						// passed on still returns true.
						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					// Any exception from building, sending, casting or handing over the data ends
					// up here and gives a false result.
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				// Before GetResponse and after a normal return the field is null; the resulting
				// exception is swallowed, so Abort can be called at any time.
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiDeviceStatusRequest
		/// <summary>
		/// Helper class for reading the ISAPI DeviceStatus from a device.
		/// </summary>
		private class ReadIsapiDeviceStatusRequest
		{
			/// <summary>
			/// Driver whose client sends the request and which receives the DeviceStatus data.
			/// </summary>
			IsapiDriver _driver;
			/// <summary>
			/// Set only while the DeviceStatus request is being waited on; Abort reaches it through
			/// this field.
			/// </summary>
			Isapi.Request _request;

			public ReadIsapiDeviceStatusRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			/// <summary>
			/// Same flow as the DeviceCap helper: true only when a DeviceStatus response came back
			/// and its Data was passed to ReceivedIsapiDeviceStatus.
			/// </summary>
			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					_request = new Isapi.Ipmd.DeviceStatus.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					// Cleared so a later Abort acts on null instead of on a request that has
					// already completed.
					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.DeviceStatus.GetRequest.Response deviceStatus = response as Isapi.Ipmd.DeviceStatus.GetRequest.Response;
						if (deviceStatus != null)
						{
							// The helper keeps none of the data; all of it goes to the driver.
							_driver.ReceivedIsapiDeviceStatus(deviceStatus.Data, null, false);
							ret = true;
						}

						// Dispose errors do not change ret, which is already true at this point.
						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				// The null case, before or after the wait, is covered by the empty catch.
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion


		#region ReadIsapiTimeRequest
		/// <summary>
		/// Helper class for reading the ISAPI Time from a device.
		/// </summary>
		private class ReadIsapiTimeRequest
		{
			/// <summary>
			/// Driver that receives the Time data.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiTimeRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Time read with no extra key; the driver's client carries the connection.
					_request = new Isapi.Ipmd.Time.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					// Cleared so that Abort after completion touches nothing.
					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Time.GetRequest.Response time = response as Isapi.Ipmd.Time.GetRequest.Response;
						if (time != null)
						{
							// Passed on before the response is disposed, since the Data belongs to
							// the response object.
							_driver.ReceivedIsapiTime(time.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion


		#region ReadIsapiNtpServersRequest
		/// <summary>
		/// Helper class for reading the ISAPI NtpServers from a device.
		/// </summary>
		private class ReadIsapiNtpServersRequest
		{
			/// <summary>
			/// Driver that receives the NtpServers data.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiNtpServersRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Reads the whole NtpServers list in one request, with no id.
					_request = new Isapi.Ipmd.NtpServers.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.NtpServers.GetRequest.Response ntpServers = response as Isapi.Ipmd.NtpServers.GetRequest.Response;
						if (ntpServers != null)
						{
							// True is returned only after this call completes without throwing.
							_driver.ReceivedIsapiNtpServers(ntpServers.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion


		#region ReadIsapiNetworkCapRequest
		/// <summary>
		/// Helper class for reading the ISAPI NetworkCap from a device.
		/// </summary>
		private class ReadIsapiNetworkCapRequest
		{
			/// <summary>
			/// Driver that receives the NetworkCap data.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiNetworkCapRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// The request type sits under Ipmd.Network, unlike the device-level helpers
					// above.
					_request = new Isapi.Ipmd.Network.NetworkCap.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Network.NetworkCap.GetRequest.Response networkCap = response as Isapi.Ipmd.Network.NetworkCap.GetRequest.Response;
						if (networkCap != null)
						{
							// A response of another type leaves ret false without setting
							// catchedException.
							_driver.ReceivedIsapiNetworkCap(networkCap.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion


		#region ReadIsapiNetworkInterfacesRequest
		/// <summary>
		/// Helper class for reading the ISAPI NetworkInterfaces from a device.
		/// </summary>
		private class ReadIsapiNetworkInterfacesRequest
		{
			/// <summary>
			/// Driver that receives the NetworkInterfaces list.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiNetworkInterfacesRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Reads all interfaces at once; the single-interface helper below takes an id
					// instead.
					_request = new Isapi.Ipmd.Network.NetworkInterfaces.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Network.NetworkInterfaces.GetRequest.Response networkInterfaces = response as Isapi.Ipmd.Network.NetworkInterfaces.GetRequest.Response;
						if (networkInterfaces != null)
						{
							// List data is passed on whole; per-interface reads use
							// ReadIsapiNetworkInterfaceRequest.
							_driver.ReceivedIsapiNetworkInterfaces(networkInterfaces.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiNetworkInterfaceRequest
		/// <summary>
		/// Helper class for reading the ISAPI NetworkInterface from a device.
		/// </summary>
		private class ReadIsapiNetworkInterfaceRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// Interface id, used both to address the request and as the key handed to the driver
			/// with the data.
			/// </summary>
			string _networkId;
			Isapi.Request _request;

			/// <summary>
			/// The id is stored unchecked; an id the device rejects shows up as a false result from
			/// GetResponse.
			/// </summary>
			public ReadIsapiNetworkInterfaceRequest(IsapiDriver driver, string networkId)
			{
				_driver = driver;
				_networkId= networkId;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// The id becomes part of the request, so the device returns data for that one
					// interface.
					_request = new Isapi.Ipmd.Network.NetworkInterface.GetRequest(_driver.GetClient(), _networkId);
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Network.NetworkInterface.GetRequest.Response networkInterface = response as Isapi.Ipmd.Network.NetworkInterface.GetRequest.Response;
						if (networkInterface != null)
						{
							// The same id is passed back with the data, so the driver can file it
							// under the interface that was asked for.
							_driver.ReceivedIsapiNetworkInterface(_networkId, networkInterface.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion


		#region ReadIsapiWirelessAccessPointsRequest
		/// <summary>
		/// Helper class for reading the ISAPI WirelessAccessPoints from a device.
		/// </summary>
		private class ReadIsapiWirelessAccessPointsRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// Interface id whose wireless access points are read; it is also passed back to the
			/// driver with the data.
			/// </summary>
			string _networkId;
			Isapi.Request _request;

			public ReadIsapiWirelessAccessPointsRequest(IsapiDriver driver, string networkId)
			{
				_driver = driver;
				_networkId= networkId;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Request built for one interface id rather than for the whole device.
					_request = new Isapi.Ipmd.Network.WirelessAccessPoints.GetRequest(_driver.GetClient(), _networkId);
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Network.WirelessAccessPoints.GetRequest.Response wirelessAccessPoints = response as Isapi.Ipmd.Network.WirelessAccessPoints.GetRequest.Response;
						if (wirelessAccessPoints != null)
						{
							// The id comes first, ahead of the data, as in the other keyed
							// helpers.
							_driver.ReceivedIsapiWirelessAccessPoints(_networkId, wirelessAccessPoints.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion


		#region ReadIsapiDeviceInfoRequest
		/// <summary>
		/// Helper class for reading the ISAPI DeviceInfo from a device.
		/// </summary>
		private class ReadIsapiDeviceInfoRequest
		{
			/// <summary>
			/// Driver that also owns the hold-off state checked before each DeviceInfo read.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiDeviceInfoRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// While the driver reports a hold-off, no request is sent at all.
					if (!_driver.IsReadIsapiDeviceInfoHoldOff())
					{
						// The hold-off timer is started before sending, so the window begins even
						// if this request fails or throws.
						_driver.TriggerReadIsapiDeviceInfoHoldOffTimer();

						// Sent only outside the hold-off; inside it the else branch answers
						// without contacting the device.
						_request = new Isapi.Ipmd.DeviceInfo.GetRequest(_driver.GetClient());
						Isapi.Response response = _request.GetResponse(out catchedException);

						_request = null;

						if (response != null)
						{
							Isapi.Ipmd.DeviceInfo.GetRequest.Response deviceInfo = response as Isapi.Ipmd.DeviceInfo.GetRequest.Response;
							if (deviceInfo != null)
							{
								// Only this branch updates the driver's device info; the hold-off
								// branch leaves it unchanged.
								_driver.ReceivedIsapiDeviceInfo(deviceInfo.Data, null, false);
								ret = true;
							}

							try { response.Dispose(); }
							catch { }
						}
					}
					else
					{
						// Request hold off
						catchedException = null;
						// A held-off read counts as success with no exception, so callers such as
						// TestConnectionCaller cannot tell it from a real read.
						ret = true;
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				// During a hold-off no request is ever created, so this reaches null and the
				// exception is swallowed.
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion


		#region ReadIsapiIeee802_1xRequest
		/// <summary>
		/// Helper class for reading the ISAPI Ieee802_1x from a device.
		/// </summary>
		private class ReadIsapiIeee802_1xRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// Interface id for which the IEEE 802.1X settings are read.
			/// </summary>
			string _networkId;
			Isapi.Request _request;

			public ReadIsapiIeee802_1xRequest(IsapiDriver driver, string networkId)
			{
				_driver = driver;
				_networkId= networkId;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Keyed by the interface id, like the network interface helper.
					_request = new Isapi.Ipmd.Network.Ieee802_1x.GetRequest(_driver.GetClient(), _networkId);
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Network.Ieee802_1x.GetRequest.Response ieee802_1x = response as Isapi.Ipmd.Network.Ieee802_1x.GetRequest.Response;
						if (ieee802_1x != null)
						{
							// The id goes back to the driver with the data.
							_driver.ReceivedIsapiIeee802_1x(_networkId, ieee802_1x.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion


		#region ReadIsapiDdnssRequest
		/// <summary>
		/// Helper class for reading the ISAPI Ddnss from a device.
		/// </summary>
		private class ReadIsapiDdnssRequest
		{
			/// <summary>
			/// Driver that receives the Ddnss list.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiDdnssRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Reads the whole list; ReadIsapiDdnsRequest below reads a single entry by id.
					_request = new Isapi.Ipmd.Network.Ddnss.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Network.Ddnss.GetRequest.Response ddnss = response as Isapi.Ipmd.Network.Ddnss.GetRequest.Response;
						if (ddnss != null)
						{
							_driver.ReceivedIsapiDdnss(ddnss.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiDdnsRequest
		/// <summary>
		/// Helper class for reading the ISAPI Ddns from a device.
		/// </summary>
		private class ReadIsapiDdnsRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// Entry id, used for both the request and the driver callback.
			/// </summary>
			string _id;
			Isapi.Request _request;

			public ReadIsapiDdnsRequest(IsapiDriver driver, string id)
			{
				_driver = driver;
				_id= id;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// The id is passed as a string and left unparsed, unlike the streaming channel
					// helper.
					_request = new Isapi.Ipmd.Network.Ddns.GetRequest(_driver.GetClient(), _id);
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Network.Ddns.GetRequest.Response ddns = response as Isapi.Ipmd.Network.Ddns.GetRequest.Response;
						if (ddns != null)
						{
							// Keyed callback, so the data is stored under the id that was
							// requested.
							_driver.ReceivedIsapiDdns(_id, ddns.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiSnmpRequest
		/// <summary>
		/// Helper class for reading the ISAPI Snmp from a device.
		/// </summary>
		private class ReadIsapiSnmpRequest
		{
			/// <summary>
			/// Driver that receives the SNMP data.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiSnmpRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// A request without any id.
					_request = new Isapi.Ipmd.Network.Snmp.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Network.Snmp.GetRequest.Response snmp = response as Isapi.Ipmd.Network.Snmp.GetRequest.Response;
						if (snmp != null)
						{
							// Success depends on the response type matching, not on what the data
							// contains.
							_driver.ReceivedIsapiSnmp(snmp.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiVideoInputXRequest
		/// <summary>
		/// Helper class for reading the ISAPI VideoInputX from a device.
		/// </summary>
		private class ReadIsapiVideoInputXRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// Channel id kept as a string and passed unchanged to the request and to the driver.
			/// </summary>
			string _channelId;
			Isapi.Request _request;

			public ReadIsapiVideoInputXRequest(IsapiDriver driver, string channelId)
			{
				_driver = driver;
				_channelId= channelId;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// The video input channel is addressed by the string id given to the
					// constructor.
					_request = new Isapi.Ipmd.Video.Input.Channel.GetRequest(_driver.GetClient(), _channelId);
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Video.Input.Channel.GetRequest.Response videoInputX = response as Isapi.Ipmd.Video.Input.Channel.GetRequest.Response;
						if (videoInputX != null)
						{
							// The channel id goes back to the driver along with the data.
							_driver.ReceivedIsapiVideoInputX(_channelId, videoInputX.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiVideoInputXImageOverlayYRequest
		/// <summary>
		/// Helper class for reading the ISAPI VideoInputXImageOverlayY from a device.
		/// </summary>
		private class ReadIsapiVideoInputXImageOverlayYRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// Channel number as an int, used both in the request and in the driver callback.
			/// </summary>
			int _channelId;
			/// <summary>
			/// Image id used only to build the request; it is not passed to the driver with the
			/// data.
			/// </summary>
			string _imageId;
			Isapi.Request _request;

			public ReadIsapiVideoInputXImageOverlayYRequest(IsapiDriver driver, int channelId, string imageId)
			{
				_driver = driver;
				_channelId= channelId;
				_imageId= imageId;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Needs both the channel and the image id to address one overlay.
					_request = new Isapi.Ipmd.Video.Input.ImageOverlay.GetRequest(_driver.GetClient(), _channelId, _imageId);
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Video.Input.ImageOverlay.GetRequest.Response videoInputXImageOverlay = response as Isapi.Ipmd.Video.Input.ImageOverlay.GetRequest.Response;
						if (videoInputXImageOverlay != null)
						{
							// Only the channel id accompanies the data here, so the driver
							// receives no image id from this call.
							_driver.ReceivedIsapiVideoInputXImageOverlay(_channelId, videoInputXImageOverlay.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiImageModesRequest
		/// <summary>
		/// Helper class for reading the ISAPI ImageModes from a device.
		/// </summary>
		private class ReadIsapiImageModesRequest
		{
			/// <summary>
			/// Driver that receives the image modes.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiImageModesRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// The request type sits under Isapi.Image, outside the Ipmd group used by most
					// helpers here.
					_request = new Isapi.Image.ImageModes.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Image.ImageModes.GetRequest.Response imageModes = response as Isapi.Image.ImageModes.GetRequest.Response;
						if (imageModes != null)
						{
							// Passed on before disposal, like every other helper here.
							_driver.ReceivedIsapiImageModes(imageModes.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiAdminAccessesRequest
		/// <summary>
		/// Helper class for reading the ISAPI AdminAccesses from a device.
		/// </summary>
		private class ReadIsapiAdminAccessesRequest
		{
			/// <summary>
			/// Driver that receives the admin accesses list.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiAdminAccessesRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Reads the whole list; ReadIsapiAdminAccessRequest reads a single entry by
					// id.
					_request = new Isapi.Ipmd.Security.AdminAccesses.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Security.AdminAccesses.GetRequest.Response adminAccesses = response as Isapi.Ipmd.Security.AdminAccesses.GetRequest.Response;
						if (adminAccesses != null)
						{
							_driver.ReceivedIsapiAdminAccesses(adminAccesses.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiAdminAccessRequest
		/// <summary>
		/// Helper class for reading the ISAPI AdminAccess from a device.
		/// </summary>
		private class ReadIsapiAdminAccessRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// Entry id, used for both the request and the callback.
			/// </summary>
			string _id;
			Isapi.Request _request;

			public ReadIsapiAdminAccessRequest(IsapiDriver driver, string id)
			{
				_driver = driver;
				_id= id;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// The string id is passed as is to address one entry.
					_request = new Isapi.Ipmd.Security.AdminAccess.GetRequest(_driver.GetClient(), _id);
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Security.AdminAccess.GetRequest.Response adminAccess = response as Isapi.Ipmd.Security.AdminAccess.GetRequest.Response;
						if (adminAccess != null)
						{
							// The id goes back to the driver with the data.
							_driver.ReceivedIsapiAdminAccess(_id, adminAccess.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiStreamingChannelsRequest
		/// <summary>
		/// Helper class for reading the ISAPI StreamingChannels from a device.
		/// </summary>
		private class ReadIsapiStreamingChannelsRequest
		{
			/// <summary>
			/// Driver that receives the streaming channels list.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiStreamingChannelsRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Reads every streaming channel in one request.
					_request = new Isapi.Ipmd.Streaming.Channels.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Streaming.Channels.GetRequest.Response streamingChannels = response as Isapi.Ipmd.Streaming.Channels.GetRequest.Response;
						if (streamingChannels != null)
						{
							_driver.ReceivedIsapiStreamingChannels(streamingChannels.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiStreamingChannelRequest
		/// <summary>
		/// Helper class for reading the ISAPI StreamingChannel from a device.
		/// </summary>
		private class ReadIsapiStreamingChannelRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// Channel id held as a string; it is parsed to int only when the request is built.
			/// </summary>
			string _id;
			Isapi.Request _request;

			public ReadIsapiStreamingChannelRequest(IsapiDriver driver, string id)
			{
				_driver = driver;
				_id= id;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// A non-numeric or null id makes int.Parse throw before any request exists;
					// the catch turns that into a false result with the parse exception, and Abort
					// then reaches a null field. Example: "101" gives channel 101, while "1a"
					// gives a FormatException.
					_request = new Isapi.Ipmd.Streaming.Channel.GetRequest(_driver.GetClient(), int.Parse(_id));
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.Ipmd.Streaming.Channel.GetRequest.Response streamingChannel = response as Isapi.Ipmd.Streaming.Channel.GetRequest.Response;
						if (streamingChannel != null)
						{
							// The original string id, not the parsed number, is passed to the
							// driver with the data.
							_driver.ReceivedIsapiStreamingChannel(_id, streamingChannel.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiPtzCapabilitiesRequest
		/// <summary>
		/// Helper class for reading the ISAPI PtzCapabilities from a device.
		/// </summary>
		private class ReadIsapiPtzCapabilitiesRequest
		{
			/// <summary>
			/// Driver that receives the PTZ capabilities.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiPtzCapabilitiesRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// The request type sits under Isapi.PtzCtrl rather than Ipmd.
					_request = new Isapi.PtzCtrl.Capabilities.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.PtzCtrl.Capabilities.GetRequest.Response ptzCapabilities = response as Isapi.PtzCtrl.Capabilities.GetRequest.Response;
						if (ptzCapabilities != null)
						{
							// True is returned only after the driver has accepted the capabilities
							// without throwing.
							_driver.ReceivedIsapiPtzCapabilities(ptzCapabilities.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiPtzChannelsRequest
		/// <summary>
		/// Helper class for reading the ISAPI PtzChannels from a device.
		/// </summary>
		private class ReadIsapiPtzChannelsRequest
		{
			/// <summary>
			/// Driver that receives the PTZ channels list.
			/// </summary>
			IsapiDriver _driver;
			Isapi.Request _request;

			public ReadIsapiPtzChannelsRequest(IsapiDriver driver)
			{
				_driver = driver;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// Reads all PTZ channels; the helper below reads one by its int id.
					_request = new Isapi.PtzCtrl.Channels.GetRequest(_driver.GetClient());
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.PtzCtrl.Channels.GetRequest.Response ptzChannels = response as Isapi.PtzCtrl.Channels.GetRequest.Response;
						if (ptzChannels != null)
						{
							_driver.ReceivedIsapiPtzChannels(ptzChannels.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region ReadIsapiPtzChannelRequest
		/// <summary>
		/// Helper class for reading the ISAPI PtzChannel from a device.
		/// </summary>
		private class ReadIsapiPtzChannelRequest
		{
			IsapiDriver _driver;
			/// <summary>
			/// PTZ channel number, used both in the request and in the callback.
			/// </summary>
			int _id;
			Isapi.Request _request;

			public ReadIsapiPtzChannelRequest(IsapiDriver driver, int id)
			{
				_driver = driver;
				_id= id;
			}

			public bool GetResponse(out Exception catchedException)
			{
				bool ret = false;

				try
				{
					// The int id addresses a single PTZ channel.
					_request = new Isapi.PtzCtrl.Channel.GetRequest(_driver.GetClient(), _id );
					Isapi.Response response = _request.GetResponse(out catchedException);

					_request = null;

					if (response != null)
					{
						Isapi.PtzCtrl.Channel.GetRequest.Response ptzChannel = response as Isapi.PtzCtrl.Channel.GetRequest.Response;
						if (ptzChannel != null)
						{
							// The channel number goes back to the driver with the data.
							_driver.ReceivedIsapiPtzChannel(_id, ptzChannel.Data, null, false);
							ret = true;
						}

						try { response.Dispose(); }
						catch { }
					}
				}
				catch (Exception x)
				{
					catchedException = x;
				}

				return ret;
			}

			public void Abort()
			{
				try { _request.Abort(); }
				catch { }
			}
		}
		#endregion

		#region Try-connection caller

		/// <summary>
		/// Helper class for executing try-connect.
		/// </summary>
		class TestConnectionCaller : AsyncCommand.Caller
		{
			/// <summary>
			/// Driver used to create the DeviceInfo helper and to build the command response.
			/// </summary>
			IsapiDriver _driver;
			/// <summary>
			/// Helper in use during Call; cleared afterwards, so Abort reaches it only while Call
			/// is running.
			/// </summary>
			ReadIsapiDeviceInfoRequest _request;

			/// <summary>
			/// Passes null to the base Caller constructor and stores only the driver.
			/// </summary>
			public TestConnectionCaller(IsapiDriver driver)
				: base(null)
			{
				_driver = driver;
			}

			/// <summary>
			/// Each call creates a fresh DeviceInfo helper, so a connection test obeys the driver's
			/// DeviceInfo hold-off and succeeds without any network traffic while the hold-off is
			/// active.
			/// </summary>
			public override Response Call(Command command)
			{
				_request = new ReadIsapiDeviceInfoRequest(_driver);
				Exception catchedException;

				bool success = _request.GetResponse(out catchedException);

				// Cleared so a later Abort acts on null instead of on a finished helper.
				_request = null;

				if (!success)
				{
					Error error;

					if (catchedException != null)
					{
						// A captured exception is converted to the command error through
						// Error.GetExceptionError.
						error = Error.GetExceptionError(catchedException);
					}
					else
					{
						// A failure without an exception, such as a null response or one of
						// another type, is reported as TIMEOUT.
						error = new Error(Error.Codes.TIMEOUT, null);
					}

					return _driver.NewResponse(command, error, null);
				}

				// Success is a response with no error and no data.
				return _driver.NewResponse(command, null, null);
			}

			public override void Abort()
			{
				// Forwards to the helper, whose own Abort reaches the inner request; a null helper
				// raises an exception that the empty catch swallows.
				try { _request.Abort(); }
				catch { }
			}
		}

		#endregion
	}
}
