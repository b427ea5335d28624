/*
 * Drives a device over ISAPI by turning its responses into a flat store of path-addressed
 * parameters and sending changed values back. Read requests deliver device data to the Received*
 * methods, which flatten it into path/value pairs for ReceivedParamValues; that method stores each
 * pair in the shared Parameters tree and copies selected ones into DeviceInfo. Writes resolve
 * names to stored variables and call each variable's own writer; BeginWrite/EndWrite keep a
 * nesting counter so group writers such as WriteIsapiTime wait until the counter falls to zero and
 * WriteNow flushes them together. Start must succeed before GetDeviceInfo does any work, and the
 * full parameter read runs once per start because Stop clears the initialised flag.
 */
using System;
using NetUtils;
using Obnenex;

using _Driver = GARTETRO.Driver;

namespace GARTETRO
{
	public partial class IsapiDriver : Driver
	{
		//==========================================================

		private	static bool		ReadParam (Variable variable, out Exception catchedException)
		{
			// Any exception, such as a Root.Tag that is not an IsapiDriver (InvalidCastException)
			// or a null Root, becomes false with a null exception, so the caller cannot tell a
			// crash from a refused read.
			try
			{
				var		results = new System.Collections.Generic.List<Variable>();

				// Only this variable's full path is requested, without definitions; the exception
				// from the request comes back through catchedException.
				return Error.IsOK (((IsapiDriver) variable.Root.Tag).ReadParams ("ReadParam", new System.Collections.Generic.List<string>() { variable.GetPath() }, results, false, out catchedException));
			}
			catch
			{
				catchedException = null;

				return false;
			}
		}

		private	static bool		WriteParam (Variable variable, Value value, out Exception catchedException)
		{
			try
			{
				var		results = new System.Collections.Generic.List<Variable>();

				// A new Variable holds the path and the requested value, and WriteParams looks
				// that path up again by the new Variable's Name to find the stored parameter it
				// will write.
				return Error.IsOK (((IsapiDriver) variable.Root.Tag).WriteParams ("WriteParam", new System.Collections.Generic.List<Variable>() { new Variable (variable.GetPath (), value) }, results, out catchedException));
			}
			catch
			{
				catchedException = null;

				return false;
			}
		}

		//==========================================================

		private		Obnenex.Timer					_isapiDeviceInfoLastUpdateTimer		= new Obnenex.Timer();

		//==========================================================

		public IsapiDriver (Device device, _Driver.Details details = null) : base (device, details != null ? details : Manager.GetDefaultDriverDetails ("ISAPI"))
		{
			// Null details fall back to the defaults registered under "ISAPI". Each service maps
			// function names to handlers on this instance; TestConnection alone is a caller object
			// bound to the driver rather than a method group.
			SetServices (new Services()
			{
				new Service ("System", new System.Collections.Generic.List<Service.Function>()
				{
					new Service.Function ("TestConnection",				new TestConnectionCaller (this)),
					new Service.Function ("GetParameters",				SystemGetParameters),
					new Service.Function ("SetParameters",				SystemSetParameters),
					new Service.Function ("GetAllParameters",			SystemGetAllParameters),
					new Service.Function ("Reboot",						SystemReboot),
					new Service.Function ("FactoryDefaults",			SystemFactoryDefaults),
					new Service.Function ("GetNetworkSettings",			GetNetworkSettings),
					new Service.Function ("ChangeNetworkSettings",		ChangeNetworkSettings),
					new Service.Function ("CanBackupToFolder",			CanBackupToFolder),
					new Service.Function ("BackupToFolder",				BackupToFolder),
					new Service.Function ("RestoreFromFolder",			RestoreFromFolder),
					new Service.Function ("CanUpgradeFirmwareFromFile",	CanUpgradeFirmwareFromFile),
					new Service.Function ("CanUpgradeFirmwareFromFolder",CanUpgradeFirmwareFromFolder),
					new Service.Function ("UpgradeFirmwareFromFile",	UpgradeFirmwareFromFile),
					new Service.Function ("UpgradeFirmwareFromFolder",	UpgradeFirmwareFromFolder),
					new Service.Function ("GetProgress",				GetProgress)
				}),
				new Service ("Imaging", new System.Collections.Generic.List<Service.Function>()
				{
					new Service.Function ("GetVideoInputs",				GetVideoInputs),
					new Service.Function ("GetRtspUris",				GetVideoRtspUris),
					new Service.Function ("UploadPicture",				UploadPicture)
				}),
				new Service ("Ptz", new System.Collections.Generic.List<Service.Function>()
				{
					new Service.Function ("GetCapabilities",			PtzGetCapabilities),
					new Service.Function ("ContinuousMove",				PtzContinuousMove),
					new Service.Function ("AbsoluteMove",				PtzAbsoluteMove),
					new Service.Function ("GetStatus",					PtzGetStatus),
					new Service.Function ("GetPanPosition",				PtzGetPanPosition),
					new Service.Function ("GetTiltPosition",			PtzGetTiltPosition),
					new Service.Function ("GetZoomPosition",			PtzGetZoomPosition),
					new Service.Function ("SetPreset",					PtzSetPreset),
					new Service.Function ("GotoPreset",					PtzGotoPreset),
					new Service.Function ("ClearPreset",				PtzClearPreset),
					new Service.Function ("GotoHomePosition",			PtzGotoHomePosition),
					new Service.Function ("SetHomePosition",			PtzSetHomePosition)
				})
			});
		}

		public override string		Name
		{
			get
			{
				return DriverName;
			}
		}

		/// <summary>
		/// The client is created and the hold-off timer is reset only when base.Start succeeds; if
		/// it fails, the driver is left untouched and false is returned.
		/// </summary>
		public override bool		Start (Network network)
		{
			bool	result	= false;

			if (base.Start (network))
			{
				ResetReadIsapiDeviceInfoHoldOffTimer ();
				// Called for its side effect of creating the client; the returned client is not
				// kept here, and later requests fetch it again through GetClient.
				GetClient ();
				result	= true;
			}

			return result;
		}

		/// <summary>
		/// Does nothing unless started. Any exception from Dispose is swallowed, and the finally
		/// block always clears the client and _parametersInitialized before base.Stop, so the next
		/// start reads all parameters again.
		/// </summary>
		public override void		Stop ()
		{
			if (IsStarted ())
			{
				try
				{
					_client.Dispose ();
				}
				catch
				{
				}
				finally
				{
					_client					= null;
					_parametersInitialized	= false;

					base.Stop ();
				}
			}
		}

		/// <summary>
		/// Returns null and logs when the driver is not started. The result is fetched before the
		/// reads; with noUpdate false, the first call after a start runs the full parameter read,
		/// and every such call refreshes the device info.
		/// </summary>
		public override DeviceInfo		GetDeviceInfo (bool noUpdate = false)
		{
			if (!IsStarted ())
			{
				SystemLog.Error ("IsapiDriver.GetDeviceInfo: driver is not started");

				return null;
			}

			var		result	= base.GetDeviceInfo ();

			if (!noUpdate)
			{
				InitializeParameters ();
				ReadIsapiDeviceInfo ();
			}

			return result;
		}

		/// <summary>
		/// Copies known parameter paths into the base DeviceInfo fields by exact string comparison,
		/// so a path must match its constant once ReceivedParamValues has trimmed it; unknown paths
		/// are ignored.
		/// </summary>
		private void		UpdateDeviceInfo (string parameterName, string parameterValue)
		{
			if (parameterName			== ParamPath_DeviceBrand)
			{
				base.GetDeviceInfo ().ManufacturerName	= parameterValue;
			}
			else if (parameterName		== ParamPath_DeviceName)
			{
				base.GetDeviceInfo ().FriendlyName		= parameterValue;
			}
			else if (parameterName		== ParamPath_FirmwareVersion)
			{
				base.GetDeviceInfo ().FirmwareVersion	= parameterValue;
			}
			else if (parameterName		== ParamPath_DeviceModel)
			{
				base.GetDeviceInfo ().ModelName			= parameterValue;
				// The model string fills ModelName as received and FirmwareModel after a round
				// trip through FirmwareModel's ToString.
				base.GetDeviceInfo ().FirmwareModel		= new FirmwareModel (parameterValue).ToString ();
			}
			else if (parameterName		== ParamPath_SerialNumber)
			{
				base.GetDeviceInfo ().SerialNumber		= parameterValue;
			}
			else if (parameterName		== ParamPath_MacAddress)
			{
				base.GetDeviceInfo ().MacAddress			= parameterValue;
			}
			else if (parameterName		== ParamPath_Dhcp)
			{
				// bool.Parse accepts only "True" or "False", in any letter case, with surrounding
				// whitespace allowed; a value such as "1" throws and leaves the field unchanged.
				// The two fields are parsed separately, so both always get the same outcome.
				try
				{
					base.GetDeviceInfo ().ActualDhcpEnabled	= bool.Parse (parameterValue);
				}
				catch
				{
				}

				try
				{
					base.GetDeviceInfo ().ConfigDhcpEnabled	= bool.Parse (parameterValue);
				}
				catch
				{
				}
			}
			else if (parameterName		== ParamPath_StaticIpAddress)
			{
				base.GetDeviceInfo ().ConfigIpAddress	= parameterValue;
			}
			else if (parameterName		== ParamPath_StaticSubnetMask)
			{
				base.GetDeviceInfo ().ConfigSubnetMask	= parameterValue;
			}
			else if (parameterName		== ParamPath_CurrentIpAddress)
			{
				base.GetDeviceInfo ().ActualIpAddress	= parameterValue;
			}
			else if (parameterName		== ParamPath_CurrentSubnetMask)
			{
				base.GetDeviceInfo ().ActualSubnetMask	= parameterValue;
			}
			else if (parameterName		== ParamPath_CurrentDefaultGateway)
			{
				base.GetDeviceInfo ().ActualDefaultGateway	= parameterValue;
			}
		}

		private void		InitializeParameters ()
		{
			if (_parametersInitialized)
			{
				return;
			}

			// The flag is set before the read, so a read that fails or throws is not retried until
			// Stop clears the flag.
			_parametersInitialized	= true;

			ReadAllParameters ();
		}

		/// <summary>
		/// Runs every group read in a fixed order and discards each result, so an unsuccessful
		/// group does not stop the ones after it.
		/// </summary>
		private void		ReadAllParameters ()
		{
			ReadIsapiDeviceCap ();
			ReadIsapiDeviceStatus ();
			ReadIsapiTime ();
			ReadIsapiNtpServers ();
			ReadIsapiNetworkCap ();
			ReadIsapiNetworkInterfaces ();
			ReadNetwork1 ();
			ReadAllIsapiWirelessAccessPoints ();
			ReadAllIsapiDdnss ();
			ReadAllIsapiIeee802_1x ();
			ReadIsapiSnmp ();
			ReadIsapiVideoInputs ();
			ReadAllIsapiVideoInputImageOverlays ();
			ReadAllIsapiImageModes ();
			ReadIsapiAdminAccesses ();
			ReadIsapiStreamingChannels ();
			ReadIsapiPtzCapabilities ();
			ReadIsapiPtzChannels ();
		}

		protected override Variable.Definition	NewDefinition (string parameterPath)
		{
			// Paths are split on '.' to look up a known definition. An unknown path falls back to
			// a string definition that reads and writes through ReadParam and WriteParam, with
			// bounds 0 and int.MaxValue and format "{0}".
			Variable.Definition	definition	= VarDefDB.NewDefinition (parameterPath, '.');

			if (definition == null)
			{
				definition	= new Variable.StringDefinition (ReadParam, WriteParam, 0, int.MaxValue, "{0}");
			}

			return definition;
		}

		protected override Error	ReadParameters (System.Collections.Generic.List<string> parameterPaths, bool includeDefinitions, System.Collections.Generic.List<Variable> results)
		{
			return (ReadParams ("ReadParameters", parameterPaths, results, includeDefinitions));
		}

		protected override Error	WriteParameters (System.Collections.Generic.List<Variable> parameters, System.Collections.Generic.List<Variable> results)
		{
			return (WriteParams ("WriteParameters", parameters, results));
		}

		/// <summary>
		/// Unlike the parameterless private overload, which issues the ISAPI group reads, this
		/// override only defers to the base implementation.
		/// </summary>
		protected override Error	ReadAllParameters (bool includeDefinitions, System.Collections.Generic.List<Variable> results)
		{
			return (base.ReadAllParameters (includeDefinitions, results));
		}

		/// <summary>
		/// Any failure gives defaultValue: a missing parameter causes a null dereference, and a
		/// failed cast throws. Example: ParamStringValue("x") with no stored "x" and
		/// updateIfNotFound false returns null.
		/// </summary>
		private		string		ParamStringValue (string paramPath, string defaultValue = null, bool updateIfNotFound = false)
		{
			try
			{
				return (GetParamByPath (paramPath, updateIfNotFound).Value.CastToString ().Value);
			}
			catch
			{
				return (defaultValue);
			}
		}

		/// <summary>
		/// Example: with no stored parameter at paramPath, the default -1 is returned; with
		/// updateIfNotFound true, one read of that path is attempted first.
		/// </summary>
		private		int			ParamIntValue (string paramPath, int defaultValue = -1, bool updateIfNotFound = false)
		{
			try
			{
				return (GetParamByPath (paramPath, updateIfNotFound).Value.CastToInt ().Value);
			}
			catch
			{
				return (defaultValue);
			}
		}

		private		bool		ParamBoolValue (string paramPath, bool defaultValue = false, bool updateIfNotFound = false)
		{
			try
			{
				return (GetParamByPath (paramPath, updateIfNotFound).Value.CastToBool ().Value);
			}
			catch
			{
				return (defaultValue);
			}
		}

		/// <summary>
		/// Tries the local store first. When the parameter is missing and updateIfNotFound is set,
		/// one ReadParams for that path is made and, on success, the lookup is repeated; the result
		/// can still be null.
		/// </summary>
		private		Variable	GetParamByPath (string paramPath, bool updateIfNotFound = false)
		{
			Variable	parameter	= GetParameterByPath (paramPath);

			if (parameter == null && updateIfNotFound)
			{
				var	variables	= new System.Collections.Generic.List<Variable>();

				if (Error.IsOK (ReadParams ("Variable", new System.Collections.Generic.List<string>() { paramPath }, variables, false)))
				{
					parameter	= GetParameterByPath (paramPath);
				}
			}

			return (parameter);
		}

		/// <summary>
		/// This overload drops the request's exception; the other one passes it to the caller.
		/// </summary>
		private		Obnenex.Error	ReadParams (string caller, System.Collections.Generic.List<string> paramNames, System.Collections.Generic.List<Variable> results, bool includeDefinitions)
		{
			var		request		= new ReadParamsRequest (this, caller, paramNames, includeDefinitions);

			return (request.GetResponse (results, out var catchedException));
		}

		private		Obnenex.Error	ReadParams (string caller, System.Collections.Generic.List<string> paramNames, System.Collections.Generic.List<Variable> results, bool includeDefinitions, out Exception catchedException)
		{
			var		request		= new ReadParamsRequest (this, caller, paramNames, includeDefinitions);

			return (request.GetResponse (results, out catchedException));
		}

		private		Obnenex.Error	WriteParams (string caller, System.Collections.Generic.List<Variable> parameters, System.Collections.Generic.List<Variable> results)
		{
			return (WriteParams (caller, parameters, results, out var catchedException));
		}

		/// <summary>
		/// A null list returns InvalidArguments. Names not found in the local store are silently
		/// dropped, and an empty result returns null. Example: three names with one unknown leave
		/// two instructions, which go through WriteMultipleParams inside BeginWrite/EndWrite; a
		/// single instruction is written directly, with no counter change and no WriteNow flush.
		/// </summary>
		private		Obnenex.Error	WriteParams (string caller, System.Collections.Generic.List<Variable> parameters, System.Collections.Generic.List<Variable> results, out Exception catchedException)
		{
			catchedException					= null;

			if (parameters == null)
			{
				return (new Error (Obnenex.Error.Codes.InvalidArguments, "Invalid arguments"));
			}

			var		writeInstructions			= new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Variable, Value>>();

			foreach (Variable parameter in parameters)
			{
				var	variableToWrite			= GetParameterByPath (parameter.Name);

				if (variableToWrite != null)
				{
					writeInstructions.Add (new System.Collections.Generic.KeyValuePair<Variable, Value> (variableToWrite, parameter.Value));
				}
			}

			if (writeInstructions.Count == 0)
			{
				return (null);
			}

			if (writeInstructions.Count == 1)
			{
				return (WriteSingleParam (caller, writeInstructions[0], results, out catchedException));
			}

			return (WriteMultipleParams (caller, writeInstructions, results, out catchedException));
		}

		private		Error		WriteMultipleParams (string caller, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Variable, Value>> instructions, System.Collections.Generic.List<Variable> results, out Exception catchedException)
		{
			catchedException					= null;

			// A failed item does not stop the batch; the first item error is reported unless the
			// flush in EndWrite fails. catchedException keeps only the last item's exception.
			BeginWrite ();

			Error	itemError	= null;

			try
			{
				foreach (var instruction in instructions)
				{
					Error	singleError	= WriteSingleParam (caller, instruction, results, out catchedException);

					if (Error.IsError (singleError) && Error.IsOK (itemError)) { itemError = singleError; }
				}
			}
			catch (Exception e)
			{
				// On an exception the nesting level is still lowered before returning, so later
				// writes are not left deferred.
				EndWrite (results);

				return (new Error (Error.Codes.InternalError, string.Format ("{0}: WriteMultipleParams: Exception: {1}", caller, e.Message)));
			}

			Error	endError	= EndWrite (results);

			return (Error.IsError (endError) ? endError : itemError);
		}

		/// <summary>
		/// A failed item is reported in the returned error and is not added to results.
		/// </summary>
		private		Obnenex.Error	WriteSingleParam (string caller, System.Collections.Generic.KeyValuePair<Variable, Value> instruction, System.Collections.Generic.List<Variable> results, out Exception catchedException)
		{
			// The error and the exception start empty so that a successful write returns null and
			// reports no exception.
			Error		error					= null;
			catchedException					= null;

			{
				Variable	parameter			= instruction.Key;
				Value		value				= instruction.Value;

				// CanWrite is checked before Write, so a read-only variable never reaches its
				// writer. The variable is passed as its own Write target together with the new
				// value.
				if (!parameter.CanWrite ())										{ error = new Error (Error.Codes.InternalError, string.Format ("{0}: WriteSingleParam( {1}, {2} ): Can't write", caller, parameter.GetPath (), value)); }
				else if (!parameter.Write (parameter, value, out catchedException))	{ error = new Error (Error.Codes.InternalError, string.Format ("{0}: WriteSingleParam( {1}, {2} ): Failed to write", caller, parameter.GetPath (), value)); }
			}

			// The reported result carries the requested value, not a value read back from the
			// device.
			if (error == null && results != null)
			{
				results.Add (new Variable (instruction.Key.GetPath (), instruction.Value));
			}

			return (error);
		}

		/// <summary>
		/// Stores each received pair under the Parameters lock, whose label includes this driver's
		/// ToString. Keys are trimmed but values are passed on as received. Each item has its own
		/// catch, so an item that fails to parse or store is skipped and the rest continue.
		/// </summary>
		private		void		ReceivedParamValues (System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> paramValues, System.Collections.Generic.List<Variable> results = null, bool includeDefinitions = false)
		{
			if (paramValues == null || paramValues.Count == 0)
			{
				return;
			}

			Parameters.Lock (string.Format ("{0}.ReceivedParamValues", this));

			try
			{
				foreach (System.Collections.Generic.KeyValuePair<string, string> item in paramValues)
				{
					try
					{
						string		paramPath		= item.Key.Trim ();
						string		paramValueStr	= item.Value;

						if (Debug)
						{
							SystemLog.Debug (string.Format ("ReceivedParamValues: {0} = {1}", paramPath, paramValueStr));
						}

						Variable.Definition		definition			= NewDefinition (paramPath);
						Value					paramValue			= definition.NewValue ().Assign (paramValueStr);

						// Stored values are marked unmodified, which keeps data received from the
						// device apart from pending local changes.
						AddParameter (paramPath, paramValue, definition).Modified = false;

						if (results != null)
						{
							results.Add (new Variable (paramPath, paramValue, (includeDefinitions ? definition : null)));
						}

						UpdateDeviceInfo (paramPath, paramValueStr);
					}
					catch
					{
					}
				}
			}
			catch
			{
			}

			// Release sits after the outer catch, so the lock is freed even when the loop throws.
			Parameters.Release ();
		}

		/// <summary>
		/// Example: two BeginWrite calls raise the level to 2; the first EndWrite lowers it to 1
		/// and returns null, and the second lowers it to 0 and runs WriteNow.
		/// </summary>
		private		void		BeginWrite ()
		{
			++_beginWriteLevel;
		}

		private		Obnenex.Error	EndWrite (System.Collections.Generic.List<Variable> results = null)
		{
			// A level at or below zero counts as not deferred, so an EndWrite with no matching
			// BeginWrite still flushes.
			if (--_beginWriteLevel <= 0)
			{
				return (WriteNow (results));
			}

			return (null);
		}

		private		bool		IsWriteBehind ()
		{
			return (_beginWriteLevel > 0);
		}

		/// <summary>
		/// All four group writers run even after one fails, and only the first error is kept; each
		/// writer sends only if its collector finds something to send.
		/// </summary>
		private		Obnenex.Error	WriteNow (System.Collections.Generic.List<Variable> results = null)
		{
			Obnenex.Error	result	= null;

			Obnenex.Error	_result;
			if (Error.IsError (_result = WriteIsapiTime (results)) && Error.IsOK (result)) { result = _result; }
			if (Error.IsError (_result = WriteIsapiDeviceInfo (results)) && Error.IsOK (result)) { result = _result; }
			if (Error.IsError (_result = WriteIsapiVideoInputs (results)) && Error.IsOK (result)) { result = _result; }
			if (Error.IsError (_result = WriteIsapiVideoInputsImageOverlays (results)) && Error.IsOK (result)) { result = _result; }

			return		result;
		}

		//==========================================================

		//============
		// DeviceCap
		//============

		private		static bool		ReadIsapiDeviceCap (Variable variable, out Exception catchedException)
		{
			// Each group has the same set of static readers: a variable-based reader that skips
			// the request unless the variable is invalidated, a driver-only form that discards the
			// exception, and a form that returns it. A plain instance wrapper serves
			// ReadAllParameters.
			catchedException				= null;

			if (!variable.Invalidated)
			{
				return true;
			}

			// With `as`, a Root.Tag of another type gives a null driver instead of an
			// InvalidCastException.
			return ReadIsapiDeviceCap (variable.Root.Tag as IsapiDriver, out catchedException);
		}

		private		static bool		ReadIsapiDeviceCap (IsapiDriver driver)
		{
			return		ReadIsapiDeviceCap (driver, out var catchedException);
		}

		private		static bool		ReadIsapiDeviceCap (IsapiDriver driver, out Exception catchedException)
		{
			return		new ReadIsapiDeviceCapRequest (driver).GetResponse (out catchedException);
		}

		/// <summary>
		/// Only isSupportDst, when its has-flag is set, becomes a parameter, stored as
		/// bool.ToString ("True" or "False"); the pairs go to ReceivedParamValues only when there
		/// is at least one.
		/// </summary>
		private		void		ReceivedIsapiDeviceCap (Isapi.Ipmd.DeviceCap isapiDeviceCap, System.Collections.Generic.List<Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiDeviceCap == null)
			{
				return;
			}

			var		paramValues		= new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

			if (isapiDeviceCap.sysCap != null)
			{
				if (isapiDeviceCap.sysCap.hasIsSupportDst)
				{
					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (ParamPath_IsSupportDst, isapiDeviceCap.sysCap.isSupportDst.ToString ()));
				}

				if (isapiDeviceCap.sysCap.networkCap != null)
				{
				}

				if (isapiDeviceCap.sysCap.ioCap != null)
				{
				}

				if (isapiDeviceCap.sysCap.serialCap != null)
				{
				}

				if (isapiDeviceCap.sysCap.videoCap != null)
				{
				}

				if (isapiDeviceCap.sysCap.audioCap != null)
				{
				}
			}

			if (isapiDeviceCap.hasVoicetalkNums)
			{
			}

			if (isapiDeviceCap.hasIsSupportSnapshot)
			{
			}

			if (isapiDeviceCap.securityCap != null)
			{
			}

			if (isapiDeviceCap.eventCap != null)
			{
			}

			if (isapiDeviceCap.imageCap != null)
			{
			}

			if (isapiDeviceCap.racmCap != null)
			{
			}

			if (isapiDeviceCap.smartCap != null)
			{
			}

			if (isapiDeviceCap.wlAlarmCap != null)
			{
			}

			if (paramValues.Count > 0)
			{
				ReceivedParamValues (paramValues, results, includeDefinitions);
			}
		}

		private		void		ReadIsapiDeviceCap ()
		{
			ReadIsapiDeviceCap (this, out var catchedException);
		}

		//==================
		// DeviceStatus
		//==================

		private		static bool		ReadIsapiDeviceStatus (Variable variable, out Exception catchedException)
		{
			catchedException				= null;

			if (!variable.Invalidated)
			{
				return true;
			}

			return ReadIsapiDeviceStatus (variable.Root.Tag as IsapiDriver, out catchedException);
		}

		private		static bool		ReadIsapiDeviceStatus (IsapiDriver driver)
		{
			return		ReadIsapiDeviceStatus (driver, out var catchedException);
		}

		private		static bool		ReadIsapiDeviceStatus (IsapiDriver driver, out Exception catchedException)
		{
			return		new ReadIsapiDeviceStatusRequest (driver).GetResponse (out catchedException);
		}

		/// <summary>
		/// Flattens the status into pairs. Up time is always added, current time only when its
		/// has-flag is set. List entries are numbered from 1 through the path templates: the second
		/// fan, i = 1, fills index 2 into the FanList description and speed paths. Each memory
		/// entry gives three pairs and every other list entry two.
		/// </summary>
		private		void		ReceivedIsapiDeviceStatus (Isapi.Ipmd.DeviceStatus isapiDeviceStatus, System.Collections.Generic.List<Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiDeviceStatus == null)
			{
				return;
			}

			var		paramValues	= new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

			if (isapiDeviceStatus.hasCurrentDeviceTime)
			{
				paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (ParamPath_CurrentDeviceTime, isapiDeviceStatus.currentDeviceTime.ToString ()));
			}

			paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (ParamPath_DeviceUpTime, isapiDeviceStatus.deviceUpTime.ToString ()));

			if (isapiDeviceStatus.TemperatureList != null)
			{
				var		count	= isapiDeviceStatus.TemperatureList.Count;

				for (int i = 0; i < count; i++)
				{
					var		index			= i + 1;
					var		temperature		= isapiDeviceStatus.TemperatureList[i];

					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_TemperatureListXTempSensorDescription, index), temperature.tempSensorDescription));
					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_TemperatureListXTemperature, index), temperature.temperature.ToString ()));
				}
			}

			if (isapiDeviceStatus.FanList != null)
			{
				var		count	= isapiDeviceStatus.FanList.Count;

				for (int i = 0; i < count; i++)
				{
					var		fan				= isapiDeviceStatus.FanList[i];
					var		index			= i + 1;

					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_FanListXFanDescription, index), fan.fanDescription));
					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_FanListXSpeed, index), fan.speed.ToString ()));
				}
			}

			if (isapiDeviceStatus.PressureList != null)
			{
				var		count	= isapiDeviceStatus.PressureList.Count;

				for (int i = 0; i < count; i++)
				{
					var		pressure		= isapiDeviceStatus.PressureList[i];
					var		index			= i + 1;

					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_PressureListXPressureSensorDescription, index), pressure.pressureSensorDescription));
					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_PressureListXPressure, index), pressure.pressure.ToString ()));
				}
			}

			if (isapiDeviceStatus.TamperList != null)
			{
				var		count	= isapiDeviceStatus.TamperList.Count;

				for (int i = 0; i < count; i++)
				{
					var		tamper			= isapiDeviceStatus.TamperList[i];
					var		index			= i + 1;

					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_TamperListXTamperSensorDescription, index), tamper.tamperSensorDescription));
					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_TamperListXTamper, index), tamper.tamper.ToString ()));
				}
			}

			if (isapiDeviceStatus.CpuList != null)
			{
				var		count	= isapiDeviceStatus.CpuList.Count;

				for (int i = 0; i < count; i++)
				{
					var		cpu				= isapiDeviceStatus.CpuList[i];
					var		index			= i + 1;

					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_CpuListXCpuDescription, index), cpu.cpuDescription));
					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_CpuListXCpuUtilization, index), cpu.cpuUtilization.ToString ()));
				}
			}

			if (isapiDeviceStatus.MemoryList != null)
			{
				var		count	= isapiDeviceStatus.MemoryList.Count;

				for (int i = 0; i < count; i++)
				{
					var		memory			= isapiDeviceStatus.MemoryList[i];
					var		index			= i + 1;

					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_MemoryListXMemoryDescription, index), memory.memoryDescription));
					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_MemoryListXMemoryUsage, index), memory.memoryUsage.ToString ()));
					paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (string.Format (ParamPath_MemoryListXMemoryAvailable, index), memory.memoryAvailable.ToString ()));
				}
			}

			if (paramValues.Count > 0)
			{
				ReceivedParamValues (paramValues, results, includeDefinitions);
			}
		}

		private		void		ReadIsapiDeviceStatus ()
		{
			ReadIsapiDeviceStatus (this, out var catchedException);
		}

		//=========
		// Time
		//=========

		private		static bool		ReadIsapiTime (Variable variable, out Exception catchedException)
		{
			catchedException				= null;

			if (!variable.Invalidated)
			{
				return true;
			}

			return ReadIsapiTime (variable.Root.Tag as IsapiDriver, out catchedException);
		}

		private		static bool		ReadIsapiTime (IsapiDriver driver)
		{
			return		ReadIsapiTime (driver, out var catchedException);
		}

		private		static bool		ReadIsapiTime (IsapiDriver driver, out Exception catchedException)
		{
			return		new ReadIsapiTimeRequest (driver).GetResponse (out catchedException);
		}

		/// <summary>
		/// All three time fields are always added, so the Count check always passes here. localTime
		/// uses DateTime.ToString in the current culture, the same culture DateTime.Parse uses when
		/// CollectIsapiTime reads it back.
		/// </summary>
		private		void		ReceivedIsapiTime (Isapi.Ipmd.Time isapiTime, System.Collections.Generic.List<Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiTime == null)
			{
				return;
			}

			var		paramValues	= new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

			paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (ParamPath_TimeMode, isapiTime.timeMode));
			paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (ParamPath_LocalTime, isapiTime.localTime.ToString ()));
			paramValues.Add (new System.Collections.Generic.KeyValuePair<string, string> (ParamPath_TimeZone, isapiTime.timeZone));

			if (paramValues.Count > 0)
			{
				ReceivedParamValues (paramValues, results, includeDefinitions);
			}
		}

		private		void		ReadIsapiTime ()
		{
			ReadIsapiTime (this, out var catchedException);
		}

		/// <summary>
		/// Stores the new value in the variable first, then sends the whole time group. Any
		/// exception is returned through catchedException with a false result.
		/// </summary>
		private		static bool		WriteIsapiTime (Variable variable, Value value, out Exception catchedException)
		{
			bool	result	= false;

			try
			{
				variable.Value.Assign (value);

				result		= Error.IsOK (((IsapiDriver) variable.Root.Tag).WriteIsapiTime (out catchedException));
			}
			catch (Exception e)
			{
				catchedException	= e;
			}

			return result;
		}

		private		Obnenex.Error	WriteIsapiTime (System.Collections.Generic.List<Variable> results = null)
		{
			return		WriteIsapiTime (out var catchedException, results);
		}

		/// <summary>
		/// While writes are deferred, nothing is sent and null is returned, leaving the change for
		/// the WriteNow call at the final EndWrite. Otherwise only modified fields are collected
		/// and their modified state cleared; if none changed, no request is sent and null is
		/// returned. The result is the response's Error, the response is disposed with any dispose
		/// failure ignored, and an exception becomes InternalError with no message.
		/// </summary>
		private		Obnenex.Error	WriteIsapiTime (out Exception catchedException, System.Collections.Generic.List<Variable> results = null)
		{
			Obnenex.Error	result	= null;

			catchedException		= null;

			try
			{
				if (!IsWriteBehind ())
				{
					Isapi.Ipmd.Time	isapiTime	= CollectIsapiTime (true, true, results);

					if (isapiTime != null)
					{
						Isapi.Response	response	= new Isapi.Ipmd.Time.WriteRequest (GetClient (), isapiTime).GetResponse (out catchedException);

						if (response != null)
						{
							result	= response.Error;

							try
							{
								response.Dispose ();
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
				catchedException	= e;
				result				= new Error (Error.Codes.InternalError, null);
			}

			return			result;
		}

		/// <summary>
		/// Each field is collected in its own try, so a missing or unparsable variable leaves that
		/// field at its default without stopping the others. The modified flags from all fields
		/// combine through ref; with modifiedOnly set, the object is returned only if at least one
		/// field was modified, otherwise null.
		/// </summary>
		private		Isapi.Ipmd.Time		CollectIsapiTime (bool modifiedOnly, bool clearModified, System.Collections.Generic.List<Variable> results = null)
		{
			Isapi.Ipmd.Time		isapiTime		= new Isapi.Ipmd.Time ();
			bool				modified		= false;

			{
				bool	localModified	= false;

				try { isapiTime.timeMode			= CollectVariable (ParamPath_TimeMode, ref modified, ref localModified, modifiedOnly, clearModified, results).CastToString ().Value; }
				catch { }

				try { isapiTime.localTime			= DateTime.Parse (CollectVariable (ParamPath_LocalTime, ref modified, ref localModified, modifiedOnly, clearModified, results).CastToString ().Value); }
				catch { }

				try { isapiTime.timeZone			= CollectVariable (ParamPath_TimeZone, ref modified, ref localModified, modifiedOnly, clearModified, results).CastToString ().Value; }
				catch { }
			}

			return (modifiedOnly
					? (modified
					   ? isapiTime
					   : null)
					: isapiTime);
		}

		//===============
		// NtpServers
		//===============

		private		static bool		ReadIsapiNtpServers (Variable variable, out Exception catchedException)
		{
			catchedException				= null;

			if (!variable.Invalidated)
			{
				return true;
			}

			return ReadIsapiNtpServers (variable.Root.Tag as IsapiDriver, out catchedException);
		}

		private		static bool		ReadIsapiNtpServers (IsapiDriver driver)
		{
			return		ReadIsapiNtpServers (driver, out var catchedException);
		}

		private		static bool		ReadIsapiNtpServers (IsapiDriver driver, out Exception catchedException)
		{
			return		new ReadIsapiNtpServersRequest (driver).GetResponse (out catchedException);
		}

		/// <summary>
		/// Each server is handed on one at a time with the same results list and definition flag;
		/// an empty collection adds nothing.
		/// </summary>
		private		void		ReceivedIsapiNtpServers (Isapi.Ipmd.NtpServers isapiNtpServers, System.Collections.Generic.List<Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiNtpServers == null)
			{
				return;
			}

			foreach (Isapi.Ipmd.NtpServer item in isapiNtpServers)
			{
				ReceivedIsapiNtpServer (item, results, includeDefinitions);
			}
		}
	}
}
