/*
 * Drives a networked device over HTTP, exposing System, Imaging and Ptz command services and
 * mirroring device parameters into variable trees. Two parameter families are kept. The MAPI
 * family is read through "/params/get.cgi", written through "/params/set.cgi" and typed from
 * "/params/list.cgi" definitions cached in _varDefDB. The SPI family is read through
 * "/api/param.cgi", stored as strings in the separate _spiParameters tree and used by the
 * video-input and PTZ handlers. Reads build a URI, run an HttpGetRequest on the lazily created
 * client and split "name=value" lines, which are stored under a lock; each MAPI line also passes
 * through UpdateDeviceInfo. Start and Stop clear the cached definitions, Stop also drops the
 * client, and every command handler refuses work while the driver is not started.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Obnenex;

using DeviceIO;

namespace GARTETRO
{
    /// <summary>
    /// Holds two parameter stores: the base Parameters tree for MAPI values and _spiParameters for
    /// /api/param.cgi values; the commands registered in the constructor reach the device only
    /// through the request helpers nested below.
    /// </summary>
    public class MapiDriver : Driver
    {
        /// <summary>
        /// Wildcard read used by TestConnection; the test passes only when the reply yields at
        /// least one result, so an empty reply counts as NotFound.
        /// </summary>
        private const string TestConnection_ParamPath = "General.*";
        private const string ParamPath_UnitName = "General.UnitName";
        private const string ParamPath_UserLabel1 = "General.UserLabel1";
        private const string ParamPath_UserLabel2 = "General.UserLabel2";
        private const string ParamPath_ProductVersion = "General.ProductVersion";
        private const string ParamPath_ProductName = "General.ProductName";
        private const string ParamPath_ProductDescription = "General.ProductDescription";
        private const string ParamPath_SerialNumber = "General.SerialNumber";
        /// <summary>
        /// The Static paths hold the configured network settings and the Current ones the values in
        /// effect; UpdateDeviceInfo writes them to the Config* and Actual* fields of the device
        /// info respectively.
        /// </summary>
        private const string ParamPath_StaticDhcp = "General.DhcpEnable";
        private const string ParamPath_CurrentDhcp = "General.ActualDhcpState";
        private const string ParamPath_MacAddress = "General.MacAddress";
        private const string ParamPath_StaticIpAddress = "General.IpAddress";
        private const string ParamPath_StaticSubnetMask = "General.SubnetMask";
        private const string ParamPath_StaticDefaultGateway = "General.DefaultGateway";
        private const string ParamPath_CurrentIpAddress = "General.ActualIpAddress";
        private const string ParamPath_CurrentSubnetMask = "General.ActualSubnetMask";
        private const string ParamPath_CurrentDefaultGateway = "General.ActualGateway";
        private const string ParamPath_HostName = "General.HostName";
        private const string ParamPath_ActualHostName = "General.ActualHostName";

        /// <summary>
        /// Returned by Name and used as the key for Manager.GetDefaultDriverDetails when the
        /// constructor gets no details.
        /// </summary>
        public const string DriverName = "MAPI";

        public const string Default_ManufacturerName = "MIRAVIO Security Solutions";

        /// <summary>
        /// Reply keys that begin with this prefix report an error for the parameter named after it;
        /// both response handlers strip the prefix and drop entries whose value starts with "501".
        /// </summary>
        private const string ErrorPrefix = "#error.";

        /// <summary>
        /// Static and shared by every instance: a successful TestConnection copies whatever this
        /// holds into the device info's ManufacturerName.
        /// </summary>
        public static string ManufacturerName = Default_ManufacturerName;

        public const int DefaultSystemRebootTimeout = 5000;
        /// <summary>
        /// Static, so a change applies to every MapiDriver instance; it starts at
        /// DefaultSystemRebootTimeout.
        /// </summary>
        public static int SystemRebootTimeout = DefaultSystemRebootTimeout;

        /// <summary>
        /// Created on first use by GetHttpClient from the device's host, port and credentials and
        /// dropped by Stop, so device settings changed while running take effect only after a
        /// restart.
        /// </summary>
        private Obnenex.Http.Client _httpClient;

        /// <summary>
        /// Parameter definitions loaded from /params/list.cgi; null until LoadVarDefDB succeeds and
        /// reset by Start and Stop. Whether it is null decides how GetParamsRequest builds its
        /// results and whether HandleParamResponse can type and store values.
        /// </summary>
        private Variable.Definition.Database _varDefDB;

        /// <summary>
        /// Set by UpdateDeviceInfo when a unit name or user label arrives; GetDeviceInfo clears it
        /// before asking and tests it afterwards to choose the next naming source.
        /// </summary>
        private bool _deviceNameUpdated;


        /// <summary>
        /// Falls back to the default details registered under DriverName when none are passed. The
        /// service table maps each command name to its handler; TestConnection is served by a
        /// caller object whose Abort cancels the running read.
        /// </summary>
        public MapiDriver(
            Device device,
            Details details = null)
            : base(device, details != null ? details : Manager.GetDefaultDriverDetails(DriverName))
        {
            // set services and functions
            SetServices(new Services
            {
                new Service("System",
                    new List<Service.Function>
                    {
                        new Service.Function("TestConnection", new TestConnectionCaller(this)),
                        new Service.Function("GetParameters", SystemGetParameters),
                        new Service.Function("SetParameters", SystemSetParameters),
                        new Service.Function("GetAllParameters", SystemGetAllParameters),
                        new Service.Function("Reboot", SystemReboot),
                        new Service.Function("FactoryDefaults", SystemFactoryDefaults),
                    }
                ),
                new Service("Imaging",
                    new List<Service.Function>
                    {
                        new Service.Function("GetVideoInputs", GetVideoInputs),
                        new Service.Function("GetRtspUris", GetVideoRtspUris),
                    }
                ),
                new Service("Ptz",
                    new List<Service.Function>
                    {
                        new Service.Function("GetCapabilities", PtzGetCapabilities),
                        new Service.Function("ContinuousMove", PtzContinuousMove),
                        new Service.Function("SetPreset", PtzSetPreset),
                        new Service.Function("GotoPreset", PtzGotoPreset),
                    }
                ),
            });
        }

        public override string Name
        {
            get { return DriverName; }
        }

        /// <summary>
        /// Only a successful base start clears the cached definitions, so the next GetDeviceInfo
        /// lists them again from the device.
        /// </summary>
        public override bool Start(NetUtils.Network network)
        {
            bool ret = false;

            if (base.Start(network))
            {
                _varDefDB = null;
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Does nothing when not started. The definition cache and the client are cleared before
        /// base.Stop, so a later Start builds a fresh client from the current device settings.
        /// </summary>
        public override void Stop()
        {
            if (IsStarted())
            {
                _varDefDB = null;
                _httpClient = null;

                base.Stop();
            }
        }

        /// <summary>
        /// Returns null when the driver is not started; otherwise returns the base device info,
        /// first refreshing it from the device unless noUpdate is set. The refresh loads
        /// definitions, then reads a name source and any device info fields still missing, letting
        /// UpdateDeviceInfo fill the fields as each reply line is stored. Read errors are logged as
        /// warnings and don't change what is returned.
        /// </summary>
        public override Driver.DeviceInfo GetDeviceInfo(bool noUpdate = false)
        {
            // check started
            if (!IsStarted())
            {
                SystemLog.Error(string.Format("MapiDriver.GetDeviceInfo: driver is not started"));
                return null;
            }

            // get device info
            Driver.DeviceInfo di = base.GetDeviceInfo();
            // noUpdate skips every device request, including the definition load.
            if (noUpdate)
            {
                return di;
            }

            // load parameter definitions
            if (Error.IsError(LoadVarDefDB()))
            {
                SystemLog.Error(string.Format("MapiDriver.GetDeviceInfo: failed to load definitions"));
                // Without definitions the parameter reads are skipped and the info is returned as
                // it stood.
                return di;
            }

            // update device info from parameters
            List<Variable> results = new List<Variable>();
            List<string> paramNames = new List<string>();
            Error error = null;
            // allOk collects the outcome of up to three reads; a failing read doesn't stop the
            // later ones, it only triggers the warning at the end.
            bool allOk = true;

            // Cleared here because only UpdateDeviceInfo, called while GetParams stores reply
            // lines, can set it during the reads below.
            _deviceNameUpdated = false;

            // 1) try GeneralUnitName
            paramNames.Clear();
            paramNames.Add(ParamPath_UnitName);
            results.Clear();
            // The unit name is preferred: if its line arrives, UpdateDeviceInfo sets FriendlyName
            // and the user-label read below is skipped.
            error = GetParams("GetDeviceInfo", paramNames, results, false);
            allOk = allOk && Error.IsOK(error);

            // 2) try GeneralUserLabel1 + GeneralUserLabel2
            if (!_deviceNameUpdated)
            {
                // Fallback name built from both labels in one request; with UserLabel1 "Cam" and
                // UserLabel2 "01" the FriendlyName ends as "Cam01".
                paramNames.Clear();
                paramNames.Add(ParamPath_UserLabel1);
                paramNames.Add(ParamPath_UserLabel2);
                results.Clear();
                error = GetParams("GetDeviceInfo", paramNames, results, false);
                allOk = allOk && Error.IsOK(error);

                // Still unset means neither read delivered a name line, so FriendlyName keeps its
                // previous value.
                if (!_deviceNameUpdated)
                {
                    // both 1 & 2 failed: don't set device name
                    SystemLog.Warning(string.Format("MapiDriver.GetDeviceInfo: failed to update device name"));
                }
            }

            // 3) try the rest
            paramNames.Clear();

            // Only fields the device info lacks are requested, so once they are filled later calls
            // send a shorter query or none at all.
            if (!di.HasDescription())
            {
                paramNames.Add(ParamPath_ProductDescription);
            }

            if (!di.HasModelName())
            {
                paramNames.Add(ParamPath_ProductName);
            }

            // All eight network paths are requested if either the configured or the actual set is
            // incomplete, so both sets are refreshed together from one reply.
            if ((!di.HasConfigNetworkSettings())
             || (!di.HasActualNetworkSettings()))
            {
                paramNames.Add(ParamPath_StaticDhcp);
                paramNames.Add(ParamPath_StaticIpAddress);
                paramNames.Add(ParamPath_StaticSubnetMask);
                paramNames.Add(ParamPath_StaticDefaultGateway);
                paramNames.Add(ParamPath_CurrentDhcp);
                paramNames.Add(ParamPath_CurrentIpAddress);
                paramNames.Add(ParamPath_CurrentSubnetMask);
                paramNames.Add(ParamPath_CurrentDefaultGateway);
            }

            if (!di.HasMacAddress())
            {
                paramNames.Add(ParamPath_MacAddress);
            }

            // Skipped when nothing is missing; GetMapiParamsRequest would otherwise reject the
            // empty list with BadParameter.
            if (paramNames.Count > 0)
            {
                results.Clear();
                error = GetParams("GetDeviceInfo", paramNames, results, false);
                allOk = allOk && Error.IsOK(error);
            }

            // Reached with allOk false if any read above returned an error; the info is still
            // returned with whatever was updated.
            if (!allOk)
            {
                SystemLog.Warning(string.Format("MapiDriver.GetDeviceInfo: failed to update parameters"));
            }

            return di;
        }

        /// <summary>
        /// Returns null when definitions are already loaded or load now, otherwise the error. It
        /// lists every parameter, turns each named String, Integer, Real or Enum entry into a
        /// variable definition kept in _varDefDB, and adds a parameter holding that definition's
        /// default value. Read and write delegates are attached only when the entry grants that
        /// access at the Admin level; otherwise that delegate is null.
        /// </summary>
        private Error LoadVarDefDB()
        {
            if (_varDefDB != null)
            {
                return null;
            }

            Exception exception;
            // Requests /params/list.cgi?* with an empty function name, which is what appears in
            // the HTTP error logs.
            List<MapiParamDefinition> mapiParamDefs = ListMapiParams("", new List<string> { "*" }, out exception);
            if (exception != null)
            {
                // An Error.Exception already carries an Error and is unwrapped; any other
                // exception is wrapped under Error.Codes.Exception.
                if (exception is Error.Exception)
                {
                    return (exception as Error.Exception).Error;
                }
                else
                {
                    return new Error(Error.Codes.Exception, null, exception);
                }
            }

            // A null list without an exception is treated as a bad reply, and _varDefDB stays null
            // so the next call tries again.
            if (mapiParamDefs == null)
            {
                return new Error(Error.Codes.BadResponse);
            }

            // From here on LoadVarDefDB returns null at once on later calls, even when every entry
            // below is skipped.
            _varDefDB = new Variable.Definition.Database();
            foreach (MapiParamDefinition mapiParamDef in mapiParamDefs)
            {
                // Entries without a name can't be stored by path and are logged and skipped.
                if (mapiParamDef.HasName())
                {
                    Variable.Definition paramDef = null;
                    // Types outside these four leave paramDef null and the entry is skipped below.
                    switch (mapiParamDef.Type)
                    {
                        case MapiParamDefinition.Types.String:
                        {
                            // String definitions take a minimum and maximum length and always use
                            // the plain "{0}" format.
                            paramDef = new Variable.StringDefinition(
                                   mapiParamDef.HasReadAccess(MapiParamDefinition.AccessLevels.Admin) ? Read_Param : (Variable.ReadDelegate)null,
                                   mapiParamDef.HasWriteAccess(MapiParamDefinition.AccessLevels.Admin) ? Write_Param : (Variable.WriteDelegate)null,
                                   mapiParamDef.StringMinLength, mapiParamDef.StringMaxLength, "{0}",
                                   mapiParamDef.Unit
                               );
                        }
                        break;

                        case MapiParamDefinition.Types.Integer:
                        {
                            // Integer definitions take the range and a format chosen by radix, so
                            // a hexadecimal parameter displays 255 as "FF".
                            paramDef = new Variable.IntDefinition(
                                   mapiParamDef.HasReadAccess(MapiParamDefinition.AccessLevels.Admin) ? Read_Param : (Variable.ReadDelegate)null,
                                   mapiParamDef.HasWriteAccess(MapiParamDefinition.AccessLevels.Admin) ? Write_Param : (Variable.WriteDelegate)null,
                                   mapiParamDef.IntegerRangeMin, mapiParamDef.IntegerRangeMax, FormatFromRadix(mapiParamDef.IntegerRadix),
                                   mapiParamDef.Unit
                               );
                        }
                        break;

                        case MapiParamDefinition.Types.Real:
                        {
                            // Real definitions use the real range bounds with the plain format.
                            paramDef = new Variable.DoubleDefinition(
                                   mapiParamDef.HasReadAccess(MapiParamDefinition.AccessLevels.Admin) ? Read_Param : (Variable.ReadDelegate)null,
                                   mapiParamDef.HasWriteAccess(MapiParamDefinition.AccessLevels.Admin) ? Write_Param : (Variable.WriteDelegate)null,
                                   mapiParamDef.RealRangeMin, mapiParamDef.RealRangeMax, "{0}",
                                   mapiParamDef.Unit
                               );
                        }
                        break;

                        case MapiParamDefinition.Types.Enum:
                        {
                            // Enum definitions take their allowed values from EnumRange instead of
                            // a numeric range.
                            paramDef = new Variable.EnumStringDefinition(
                                    mapiParamDef.HasReadAccess(MapiParamDefinition.AccessLevels.Admin) ? Read_Param : (Variable.ReadDelegate)null,
                                    mapiParamDef.HasWriteAccess(MapiParamDefinition.AccessLevels.Admin) ? Write_Param : (Variable.WriteDelegate)null,
                                    mapiParamDef.EnumRange, "{0}", mapiParamDef.Unit
                                );
                        }
                        break;
                    }

                    // Each definition goes twice: into _varDefDB, from which NewDefinition later
                    // produces definitions by path, and, through Clone(), into the parameter tree.
                    if (paramDef != null)
                    {
                        _varDefDB.AddDefinition(mapiParamDef.Name, paramDef);

                        var parameter = AddParameter(
                                            mapiParamDef.Name, paramDef.DefaultValue,
                                            paramDef.Clone() as Variable.Definition
                                        );
                        // Marks the stored value with the Default status, since it came from the
                        // definition and not from the device.
                        parameter.SetValueStatus(Value.Statuses.Default, true);
                    }
                    else
                    {
                        SystemLog.Debug(string.Format("{0}.LoadVarDefDB: Skipping MAPI param {1}: no definition",
                                                       Device.GetNameAndIPAddress(), mapiParamDef));
                    }
                }
                else
                {
                    SystemLog.Debug(string.Format("{0}.LoadVarDefDB: Skipping MAPI param {1}: no name",
                                                   Device.GetNameAndIPAddress(), mapiParamDef));
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the radix to a composite format: Hexadecimal gives "{0:X}", Decimal and any other
        /// value give "{0}".
        /// </summary>
        private static string FormatFromRadix(MapiParamDefinition.IntegerRadixes radix)
        {
            switch (radix)
            {
                default:
                case MapiParamDefinition.IntegerRadixes.Decimal: return "{0}";
                case MapiParamDefinition.IntegerRadixes.Hexadecimal: return HexFormat;
            }
        }

        /// <summary>
        /// Uppercase hexadecimal without padding: 10 formats as "A" and 4096 as "1000".
        /// </summary>
        public const string HexFormat = "{0:X}";

        /// <summary>
        /// Copies one reply value into the matching device info field and ignores paths it doesn't
        /// know. HandleParamResponse calls it for every MAPI line it keeps, after storing the
        /// parameter, whether or not a definition exists.
        /// </summary>
        private void UpdateDeviceInfo(string mapiParamPath, string parameterValue)
        {
            if (mapiParamPath == ParamPath_ProductName)
            {
                base.GetDeviceInfo().ModelName = parameterValue;
                return;
            }
            if (mapiParamPath == ParamPath_ProductDescription)
            {
                base.GetDeviceInfo().Description = parameterValue;
                return;
            }
            // A unit name wins outright and marks the name as updated.
            if (mapiParamPath == ParamPath_UnitName)
            {
                base.GetDeviceInfo().FriendlyName = parameterValue;
                _deviceNameUpdated = true;
                return;
            }
            // The two labels arrive as separate lines, so each branch combines its own value with
            // the other label as currently stored, defaulting to empty. In a reply carrying both,
            // the UserLabel1 line yields "Cam" plus any UserLabel2 stored earlier, then the
            // UserLabel2 line yields "Cam01" because UserLabel1 was stored first. A label without
            // a definition is never stored and reads as empty here.
            if (mapiParamPath == ParamPath_UserLabel1)
            {
                string userLabel1 = parameterValue;
                string userLabel2 = ParamStringValue(ParamPath_UserLabel2, "");
                base.GetDeviceInfo().FriendlyName = userLabel1 + userLabel2;
                _deviceNameUpdated = true;
                return;
            }
            if (mapiParamPath == ParamPath_UserLabel2)
            {
                string userLabel1 = ParamStringValue(ParamPath_UserLabel1, "");
                string userLabel2 = parameterValue;
                base.GetDeviceInfo().FriendlyName = userLabel1 + userLabel2;
                _deviceNameUpdated = true;
                return;
            }
            if (mapiParamPath == ParamPath_MacAddress)
            {
                base.GetDeviceInfo().MacAddress = parameterValue;
                return;
            }
            // bool.Parse accepts only "true" or "false", ignoring case and surrounding white
            // space; anything else, such as "1", or a null value throws and leaves the flag false.
            if (mapiParamPath == ParamPath_StaticDhcp)
            {
                bool b = false;
                try
                {
                    b = bool.Parse(parameterValue);
                }
                catch (Exception)
                {
                }
                base.GetDeviceInfo().ConfigDhcpEnabled = b;
                return;
            }
            // Same parsing as the configured flag, written to the actual DHCP state.
            if (mapiParamPath == ParamPath_CurrentDhcp)
            {
                bool b = false;
                try
                {
                    b = bool.Parse(parameterValue);
                }
                catch (Exception)
                {
                }
                base.GetDeviceInfo().ActualDhcpEnabled = b;
                return;
            }
            if (mapiParamPath == ParamPath_StaticIpAddress)
            {
                base.GetDeviceInfo().ConfigIpAddress = parameterValue;
                return;
            }
            if (mapiParamPath == ParamPath_StaticSubnetMask)
            {
                base.GetDeviceInfo().ConfigSubnetMask = parameterValue;
                return;
            }
            if (mapiParamPath == ParamPath_StaticDefaultGateway)
            {
                base.GetDeviceInfo().ConfigDefaultGateway = parameterValue;
                return;
            }
            if (mapiParamPath == ParamPath_CurrentIpAddress)
            {
                base.GetDeviceInfo().ActualIpAddress = parameterValue;
                return;
            }
            if (mapiParamPath == ParamPath_CurrentSubnetMask)
            {
                base.GetDeviceInfo().ActualSubnetMask = parameterValue;
                return;
            }
            if (mapiParamPath == ParamPath_CurrentDefaultGateway)
            {
                base.GetDeviceInfo().ActualDefaultGateway = parameterValue;
                return;
            }
            if (mapiParamPath == ParamPath_ProductVersion)
            {
                base.GetDeviceInfo().FirmwareVersion = parameterValue;
                return;
            }

            if (mapiParamPath == ParamPath_SerialNumber)
            {
                base.GetDeviceInfo().SerialNumber = parameterValue;
                return;
            }

            return;
        }

        /// <summary>
        /// Produces a definition for a path from _varDefDB, or null before definitions are loaded;
        /// HandleParamResponse treats null as an untyped string that isn't stored.
        /// </summary>
        protected override Variable.Definition NewDefinition(string parameterPath)
        {
            Variable.Definition pd = null;

            if (_varDefDB != null)
            {
                pd = _varDefDB.NewDefinition(parameterPath);
            }

            return pd;
        }

        /// <summary>
        /// Base read hook; forwards to GetParams with its own caller name for the logs.
        /// </summary>
        protected override Error ReadParameters(List<string> parameterPaths, bool includeDefinitions, List<Variable> results)
        {
            return GetParams("ReadParameters", parameterPaths, results, includeDefinitions);
        }

        protected override Error WriteParameters(List<Variable> parameters, List<Variable> results)
        {
            return WriteParams("WriteParameters", parameters, results);
        }

        /// <summary>
        /// Reads every parameter with the "*" wildcard in a single get request.
        /// </summary>
        protected override Error ReadAllParameters(bool includeDefinitions, List<Variable> results)
        {
            return GetParams("ReadAllParameters", new List<string> { "*" }, results, includeDefinitions);
        }

        /// <summary>
        /// Read delegate given to definitions: finds the owning driver through the variable tree's
        /// root Tag and rereads the variable's dotted path from the device. The reply is stored by
        /// HandleParamResponse and the local results list is discarded; true means GetParams
        /// reported no error.
        /// </summary>
        private static bool Read_Param(Variable variable, out Exception catchedException)
        {
            bool ret = false;
            catchedException = null;

            MapiDriver driver = null;
            try
            {
                // A missing root throws and is swallowed, and a missing or foreign tag gives null
                // through "as"; either way the read returns false.
                driver = variable.Root.Tag as MapiDriver;
            }
            catch (Exception)
            {
            }

            if (driver != null)
            {
                List<Variable> results = new List<Variable>();
                ret = Error.IsOK(driver.GetParams("Read_Param", new List<string> { variable.GetPath('.') }, results, false,
                                                    out catchedException));
            }

            return ret;
        }

        /// <summary>
        /// Returns the stored MAPI value as a string, or defaultValue when the parameter is absent
        /// or the cast throws; with updateIfNotFound it first tries one read from the device.
        /// </summary>
        private string ParamStringValue(string mapiParamPath, string defaultValue = null, bool updateIfNotFound = false)
        {
            string ret = defaultValue;

            Variable param = GetParamByPath(mapiParamPath, updateIfNotFound);
            if (param != null)
            {
                try
                {
                    ret = param.Value.CastToString().Value;
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// Integer counterpart of ParamStringValue; -1 comes back when the parameter is missing or
        /// doesn't cast.
        /// </summary>
        private int ParamIntValue(string mapiParamPath, int defaultValue = -1, bool updateIfNotFound = false)
        {
            int ret = defaultValue;

            Variable param = GetParamByPath(mapiParamPath, updateIfNotFound);
            if (param != null)
            {
                try
                {
                    ret = param.Value.CastToInt().Value;
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// Looks in the stored tree first and, only when asked, fetches the single path and looks
        /// again; the second lookup finds it only if HandleParamResponse stored it, which needs a
        /// definition.
        /// </summary>
        private Variable GetParamByPath(string mapiParamPath, bool updateIfNotFound = false)
        {
            Variable ret = GetParameterByPath(mapiParamPath);

            List<Variable> results;
            if (ret == null && updateIfNotFound)
            {
                results = new List<Variable>();
                if (Error.IsOK(GetParams("Variable", new List<string> { mapiParamPath }, results, false)))
                {
                    ret = GetParameterByPath(mapiParamPath);
                }
            }

            return ret;
        }

        /// <summary>
        /// Public entry that discards the exception detail and returns only the Error.
        /// </summary>
        public Error GetParams(
            string caller,
            List<string> paramNames,
            List<Variable> results,
            bool includeDefinitions)
        {
            GetParamsRequest request = new GetParamsRequest(this, caller, paramNames, includeDefinitions);
            return request.GetResponse(results);
        }

        /// <summary>
        /// Overload that also hands back the caught exception, used by Read_Param.
        /// </summary>
        private Error GetParams(
            string caller,
            List<string> paramNames,
            List<Variable> results,
            bool includeDefinitions,
            out Exception catchedException)
        {
            GetParamsRequest request = new GetParamsRequest(this, caller, paramNames, includeDefinitions);
            return request.GetResponse(results, out catchedException);
        }

        /// <summary>
        /// Write delegate: like Read_Param it finds the driver through the root Tag, then sends one
        /// dotted path and value to /params/set.cgi. True means WriteParams returned true.
        /// </summary>
        private static bool Write_Param(Variable variable, Value value, out Exception catchedException)
        {
            bool ret = false;
            catchedException = null;

            MapiDriver driver = null;
            try
            {
                driver = variable.Root.Tag as MapiDriver;
            }
            catch (Exception)
            {
            }

            if (driver != null)
            {
                List<Variable> results = new List<Variable>();
                // The reply lines are processed by HandleParamResponse like a read reply, so the
                // echoed values are stored too.
                if (driver.WriteParams("Write_Param", new List<Variable> { new Variable(variable.GetPath('.'), value) }, results,
                                        out catchedException))
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Converts the bool result of the write into an Error: null on success, the carried Error
        /// for an Error.Exception, or Error.Codes.Exception wrapping anything else.
        /// </summary>
        private Error WriteParams(
            string caller,
            List<Variable> parameters,
            List<Variable> results)
        {
            Exception catchedException;
            if (!WriteParams(caller, parameters, results, out catchedException))
            {
                if (catchedException is Error.Exception)
                {
                    return (catchedException as Error.Exception).Error;
                }
                else
                {
                    return new Error(Error.Codes.Exception, null, catchedException);
                }
            }

            return null;
        }

        /// <summary>
        /// Sends the write, then feeds the returned name/value pairs to HandleParamResponse without
        /// collecting definitions. A send failure returns false with the exception set.
        /// </summary>
        private bool WriteParams(
            string caller,
            List<Variable> parameters,
            List<Variable> results,
            out Exception catchedException)
        {
            catchedException = null;

            List<KeyValuePair<string, string>> responses = WriteParams(caller, parameters, out catchedException);
            if (catchedException != null)
            {
                return false;
            }

            return HandleParamResponse(responses, results, false, out catchedException);
        }

        /// <summary>
        /// Stores each name/value pair of a MAPI reply under the Parameters lock and updates device
        /// info. Keys with ErrorPrefix lose the prefix, and those whose value starts with "501" are
        /// skipped. With a definition the text becomes a typed value, stored with AddParameter and
        /// added to results; without one it goes to results as a StringValue and isn't stored. A
        /// failing line is logged, its exception kept in catchedException and the loop moves on;
        /// true is returned once the loop ends.
        /// </summary>
        private bool HandleParamResponse(List<KeyValuePair<string, string>> response, List<Variable> results, bool includeDefinitions,
                                          out Exception catchedException)
        {
            catchedException = null;

            // An empty reply counts as success with nothing stored.
            if (response == null
             || response.Count == 0)
            {
                return true;
            }

            // Every exception inside is caught, so the Release below is reached once the lock is
            // taken.
            Parameters.Lock(string.Format("{0}.HandleParamResponse", this));
            try
            {
                foreach (var r in response)
                {
                    try
                    {
                        string name = r.Key;
                        string value = r.Value;

                        if (name.StartsWith(ErrorPrefix))
                        {
                            // "#error.General.X" becomes "General.X", so a kept error value is
                            // assigned to that parameter's definition; if Assign throws, the line
                            // is only logged.
                            name = name.Substring(ErrorPrefix.Length, name.Length - ErrorPrefix.Length);
                            if (value.StartsWith("501"))
                            {
                                continue;
                            }
                        }

                        Variable.Definition definition = NewDefinition(name);
                        if (definition != null)
                        {
                            Value v = definition.NewValue().Assign(value);
                            AddParameter(name, v, definition);

                            // results is null when GetParamsRequest rebuilds its results from the
                            // stored parameters itself.
                            if (results != null)
                            {
                                results.Add(new Variable(name, v, includeDefinitions ? definition : null));
                            }
                        }
                        else
                        {
                            if (results != null)
                            {
                                results.Add(new Variable(name, new StringValue(value)));
                            }
                        }

                        // Runs even for untyped names, so device info can be updated from values
                        // that aren't stored.
                        UpdateDeviceInfo(name, value);
                    }
                    catch (Exception e)
                    {
                        SystemLog.Debug(string.Format("{0}.HandleParamResponse: response line {1}={2}: exception: {3}",
                                                       this, r.Key, r.Value, e.Message));
                        catchedException = e;
                    }
                }
            }
            catch (Exception e)
            {
                SystemLog.Debug(string.Format("{0}.HandleParamResponse: exception: {1}", this, e.Message));
                catchedException = e;
            }
            Parameters.Release();

            return true;
        }

        /// <summary>
        /// Writes "Reboot" to General.Reset. A BadResponse error, raised when the reply is empty or
        /// has pairs but none for General.Reset, is not reported; any other error is returned,
        /// otherwise the response is OK.
        /// </summary>
        private Response SystemReboot(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.SystemReboot: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            Exception catchedException;
            WriteMapiParam("SystemReboot",
                           "General.Reset", "Reboot", out catchedException);

            if (catchedException != null)
            {
                Error error = Error.GetExceptionError(catchedException);
                if (Error.GetCode(error) != Error.Codes.BadResponse)
                {
                    return NewResponse(command, error);
                }
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// Resets through General.Reset with a value chosen by KeepNetworkSettings; errors are
        /// filtered as in SystemReboot, so BadResponse still yields OK.
        /// </summary>
        private Response SystemFactoryDefaults(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.SystemFactoryDefaults: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            SystemFactoryDefaultsCommand c = command as SystemFactoryDefaultsCommand;
            if (c == null)
            {
                const string reason = "Invalid command";
                SystemLog.Warning(string.Format("{0}.SystemFactoryDefaults: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            // KeepNetworkSettings true selects the value without network defaults, false the one
            // that also restores network defaults.
            string mapiParamValue = c.KeepNetworkSettings ?
                "User defaults + reboot" :
                "User and network defaults + reboot"
            ;
            mapiParamValue = mapiParamValue.Replace(" ", "%20");

            Exception catchedException;
            WriteMapiParam("FactoryDefaults",
                          "General.Reset", mapiParamValue, out catchedException);

            if (catchedException != null)
            {
                Error error = Error.GetExceptionError(catchedException);
                if (Error.GetCode(error) != Error.Codes.BadResponse)
                {
                    return NewResponse(command, error);
                }
            }

            return NewOkResponse(command);
        }

        private Response GetNetworkSettings(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.GetNetworkSettings: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            return NewResponse(command, (int)Error.Codes.NotImplemented, "Not implemented");
        }

        private Response ChangeNetworkSettings(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.ChangeNetworkSettings: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            return NewResponse(command, (int)Error.Codes.NotImplemented, "Not implemented");
        }

        /// <summary>
        /// Builds the video input list from cached SPI values, fetching any missing one from
        /// /api/param.cgi. Inputs are numbered from 1 to VideoInput.Capabilities.EntityCount; each
        /// input's comma-separated codec list gives its encoders, and each codec's StreamCount
        /// gives streams numbered from 1. Example: a count of 2 and codec list "H264,MJPEG" for
        /// input 1 give input "1" with two encoders. A count of 0 or a missing count yields a null
        /// list.
        /// </summary>
        private Response GetVideoInputs(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.GetVideoInputs: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            if (!(command is ImagingGetVideoInputsCommand))
            {
                const string reason = "Invalid command";
                SystemLog.Warning(string.Format("{0}.GetVideoInputs: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            List<VideoInput> videoInputs = null;
            // Default 0 covers both a missing parameter and a value that doesn't cast.
            int videoInputCount = SpiParamIntValue(SpiParamPath_VideoInputCount, 0, true);
            if (videoInputCount > 0)
            {
                videoInputs = new List<VideoInput>();
                for (int videoInputIndex = 1; videoInputIndex <= videoInputCount; videoInputIndex++)
                {
                    string token = videoInputIndex.ToString();
                    List<VideoInput.Encoder> encoders = null;
                    string codecList = SpiParamStringValue(string.Format(SpiParamPath_VideoInputXCodecList, videoInputIndex),
                                                             null, true);
                    // An empty or missing codec list leaves encoders null for this input rather
                    // than an empty list.
                    if (!string.IsNullOrEmpty(codecList))
                    {
                        encoders = new List<VideoInput.Encoder>();
                        string[] codecs = codecList.Split(',');
                        foreach (string codec in codecs)
                        {
                            List<VideoInput.Stream> streams = null;
                            // The template takes input index and codec: input 1 with codec H264
                            // gives "VideoInput.1.H264.Capabilities.StreamCount".
                            int streamCount = SpiParamIntValue(string.Format(SpiParamPath_VideoInputXYStreamCount, videoInputIndex, codec),
                                                                 0, true);
                            if (streamCount > 0)
                            {
                                streams = new List<VideoInput.Stream>();
                                for (int streamIndex = 1; streamIndex <= streamCount; streamIndex++)
                                {
                                    VideoInput.Stream stream = new VideoInput.Stream(streamIndex.ToString());
                                    streams.Add(stream);
                                }
                            }
                            VideoInput.Encoder encoder = new VideoInput.Encoder(codec, streams);
                            encoders.Add(encoder);
                        }
                    }
                    VideoInput videoInput = new VideoInput(token, encoders);
                    videoInputs.Add(videoInput);
                }
            }

            return new ImagingGetVideoInputsResponse(videoInputs);
        }

        /// <summary>
        /// Lists RTSP URIs for one video input, or for every input when VideoInput is 0 or less,
        /// optionally limited to the codecs in Codecs. Each stream's URI is assembled from its
        /// stored Rtsp.IpAddress, Rtsp.Port and Rtsp.AbsolutePath, with a fallback for each missing
        /// part.
        /// </summary>
        private Response GetVideoRtspUris(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.GetVideoRtspUris: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            ImagingGetRtspUrisCommand c = command as ImagingGetRtspUrisCommand;
            if (c == null)
            {
                const string reason = "Invalid command";
                SystemLog.Warning(string.Format("{0}.GetVideoRtspUris: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            int videoInput = c.VideoInput;
            List<string> codecs = c.Codecs;

            List<int> videoInputs = new List<int>();
            if (videoInput > 0)
            {
                videoInputs.Add(videoInput);
            }
            else
            {
                int videoInputCount = SpiParamIntValue(SpiParamPath_VideoInputCount, 0, true);
                for (int videoInputIndex = 1; videoInputIndex <= videoInputCount; videoInputIndex++)
                {
                    videoInputs.Add(videoInputIndex);
                }
            }

            List<string> rtspUris = new List<string>();
            foreach (int vi in videoInputs)
            {
                string codecList = SpiParamStringValue(string.Format(SpiParamPath_VideoInputXCodecList, vi),
                                                         null, true);
                if (!string.IsNullOrEmpty(codecList))
                {
                    string[] codecArray = codecList.Split(',');
                    for (int codecArrayIndex = 0; codecArrayIndex < codecArray.Length; codecArrayIndex++)
                    {
                        string codec = codecArray[codecArrayIndex];

                        // A null Codecs list keeps every codec; otherwise the match ignores case,
                        // so "h264" selects "H264".
                        if (codecs != null)
                        {
                            string cd = codecs.Find((x) => codec.ToLower() == x.ToLower());
                            if (cd == null)
                            {
                                continue;
                            }
                        }

                        // Streams are numbered from 1; a count of 0 or a missing count produces no
                        // URI for this codec.
                        int streamCount = SpiParamIntValue(string.Format(SpiParamPath_VideoInputXYStreamCount, vi, codec),
                                                             0, true);
                        for (int streamIndex = 1; streamIndex <= streamCount; streamIndex++)
                        {
                            // -1 marks a missing port, and any value not above 0 leaves the port
                            // out of the URI.
                            int port = SpiParamIntValue(string.Format(SpiParamPath_VideoInputXYZRtspPort, vi, codec, streamIndex),
                                                          -1, true);
                            string ipAddress = SpiParamStringValue(string.Format(SpiParamPath_VideoInputXYZRtspIpAddress, vi, codec,
                                                                                   streamIndex),
                                                                    null, true);
                            string absolutePath = SpiParamStringValue(string.Format(SpiParamPath_VideoInputXYZRtspAbsolutePath, vi, codec,
                                                                                      streamIndex),
                                                                       null, true);

                            StringBuilder rtspUriStringBuilder = new StringBuilder();
                            rtspUriStringBuilder.Append("rtsp://");
                            if (!string.IsNullOrEmpty(ipAddress))
                            {
                                rtspUriStringBuilder.Append(ipAddress);
                            }
                            else
                            {
                                // Without a stored address the device's own IP address is used.
                                rtspUriStringBuilder.Append(this.Device.IPAddress.ToString());
                            }
                            if (port > 0)
                            {
                                rtspUriStringBuilder.AppendFormat(":{0}", port);
                            }
                            if (!string.IsNullOrEmpty(absolutePath))
                            {
                                // A path without a leading slash gets one, so "live" becomes
                                // "/live".
                                if (!absolutePath.StartsWith("/"))
                                {
                                    absolutePath = "/" + absolutePath;
                                }
                                rtspUriStringBuilder.Append(absolutePath);
                            }
                            else
                            {
                                rtspUriStringBuilder.AppendFormat("/VideoInput/{0}/{1}/{2}", vi, codec, streamIndex);
                            }

                            rtspUris.Add(rtspUriStringBuilder.ToString());
                        }
                    }
                }
            }

            return new ImagingGetRtspUrisResponse(rtspUris);
        }

        /// <summary>
        /// Reports PTZ as supported when PTZ.Capabilities.EntityCount is above 0. Every other flag
        /// is also ANDed with HasService for the named Ptz function, so it depends on what the
        /// constructor registered under Ptz.
        /// </summary>
        private Response PtzGetCapabilities(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.PtzGetCapabilities: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            if (!(command is PtzGetCapabilitiesCommand))
            {
                const string reason = "Invalid command";
                SystemLog.Warning(string.Format("{0}.PtzGetCapabilities: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            PtzCapabilities ptzCapabilities = new PtzCapabilities();
            bool hasPtz = SpiParamIntValue(SpiParamPath_PtzCount, 0, true) > 0;
            ptzCapabilities.Supported = hasPtz;
            ptzCapabilities.ContinuousMoveSupported = hasPtz && HasService("Ptz", "ContinuousMove");
            ptzCapabilities.AbsoluteMoveSupported = hasPtz && HasService("Ptz", "AbsoluteMove");
            ptzCapabilities.RelativeMoveSupported = hasPtz && HasService("Ptz", "RelativeMove");
            ptzCapabilities.GetStatusSupported = hasPtz && HasService("Ptz", "GetStatus");
            ptzCapabilities.GetPanPositionSupported = hasPtz && HasService("Ptz", "GetPanPosition");
            ptzCapabilities.GetTiltPositionSupported = hasPtz && HasService("Ptz", "GetTiltPosition");
            ptzCapabilities.GetZoomPositionSupported = hasPtz && HasService("Ptz", "GetZoomPosition");
            ptzCapabilities.PresetsSupported = hasPtz && HasService("Ptz", "GotoPreset");
            ptzCapabilities.HomePositionSupported = hasPtz && HasService("Ptz", "GotoHomePosition");
            ptzCapabilities.FocusSupported = hasPtz && HasService("Ptz", "ControlFocus");
            ptzCapabilities.IrisSupported = hasPtz && HasService("Ptz", "ControlIris");
            ptzCapabilities.AuxSupported = hasPtz && HasService("Ptz", "ControlAux");

            return new PtzGetCapabilitiesResponse(ptzCapabilities);
        }

        /// <summary>
        /// Starts a continuous move on PTZ unit 1 through /api/ptz.cgi, sending only the speed axes
        /// the command carries. Each generic speed is converted to the device range by the SpiSpace
        /// converters and sent as a whole number.
        /// </summary>
        private Response PtzContinuousMove(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.PtzContinuousMove: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            PtzContinuousMoveCommand c = command as PtzContinuousMoveCommand;
            if (c == null)
            {
                const string reason = "Invalid command";
                SystemLog.Warning(string.Format("{0}.PtzContinuousMove: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            // Refuses before any HTTP call if the device reports no PTZ unit; the count is fetched
            // once and then read from _spiParameters.
            if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
            {
                const string reason = "PTZ is not supported";
                SystemLog.Warning(string.Format("{0}.PtzContinuousMove: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            // Always addresses PTZ unit 1.
            int num = 1;
            StringBuilder uriStringBuilder = new StringBuilder();
            uriStringBuilder.AppendFormat("/api/ptz.cgi?PTZNumber={0}", num);
            if (c.Speed.HasPanTilt)
            {
                if (c.Speed.PanTilt.HasX)
                {
                    double panSpeed = SpiSpace.Pan.Speed.ConvertFromGeneric(c.Speed.PanTilt.X);
                    // "F0" rounds to no decimals, so a converted 12.6 is sent as 13.
                    uriStringBuilder.AppendFormat("&PanSpeed={0:F0}", panSpeed);
                }

                if (c.Speed.PanTilt.HasY)
                {
                    double tiltSpeed = SpiSpace.Tilt.Speed.ConvertFromGeneric(c.Speed.PanTilt.Y);
                    uriStringBuilder.AppendFormat("&TiltSpeed={0:F0}", tiltSpeed);
                }
            }

            // Zoom is sent only when the zoom vector has an X value.
            if (c.Speed.HasZoom && c.Speed.Zoom.HasX)
            {
                double zoomSpeed = SpiSpace.Zoom.Speed.ConvertFromGeneric(c.Speed.Zoom.X);
                uriStringBuilder.AppendFormat("&ZoomSpeed={0:F0}", zoomSpeed);
            }

            // Null means the GET completed; an empty reply also counts as success.
            Response errorResponse = HttpGet(command, "PtzContinuousMove", uriStringBuilder.ToString());
            if (errorResponse != null)
            {
                return errorResponse;
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// Stores the current position as the given preset on PTZ unit 1, after the same started,
        /// command type and PTZ checks as the move.
        /// </summary>
        private Response PtzSetPreset(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.PtzSetPreset: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            PtzSetPresetCommand c = command as PtzSetPresetCommand;
            if (c == null)
            {
                const string reason = "Invalid command";
                SystemLog.Warning(string.Format("{0}.PtzSetPreset: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
            {
                const string reason = "PTZ is not supported";
                SystemLog.Warning(string.Format("{0}.PtzSetPreset: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            // A preset without a number can't be addressed, so the command is refused.
            if (c.Preset == null
             || !c.Preset.HasNumber)
            {
                const string reason = "Missing preset number";
                SystemLog.Warning(string.Format("{0}.PtzSetPreset: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            int num = 1;
            int presetNumber = c.Preset.Number;
            StringBuilder uriStringBuilder = new StringBuilder();
            // Preset 3 gives "/api/ptz.cgi?PTZNumber=1&SetPreset=3".
            uriStringBuilder.AppendFormat("/api/ptz.cgi?PTZNumber={0}&SetPreset={1}", num, presetNumber);

            Response errorResponse = HttpGet(command, "PtzSetPreset", uriStringBuilder.ToString());
            if (errorResponse != null)
            {
                return errorResponse;
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// Moves PTZ unit 1 to the numbered preset; same checks as PtzSetPreset, only the query key
        /// differs.
        /// </summary>
        private Response PtzGotoPreset(Command command)
        {
            if (!IsStarted())
            {
                const string reason = "Device is Offline";
                SystemLog.Warning(string.Format("{0}.PtzGotoPreset: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            PtzGotoPresetCommand c = command as PtzGotoPresetCommand;
            if (c == null)
            {
                const string reason = "Invalid command";
                SystemLog.Warning(string.Format("{0}.PtzGotoPreset: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            if (SpiParamIntValue(SpiParamPath_PtzCount, 0, true) == 0)
            {
                const string reason = "PTZ is not supported";
                SystemLog.Warning(string.Format("{0}.PtzGotoPreset: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            if (c.Preset == null
             || !c.Preset.HasNumber)
            {
                const string reason = "Missing preset number";
                SystemLog.Warning(string.Format("{0}.PtzGotoPreset: Refused: {1}", this, reason));
                return NewResponse(command, (int)Error.Codes.Refused, reason);
            }

            int num = 1;
            int presetNumber = c.Preset.Number;
            StringBuilder uriStringBuilder = new StringBuilder();
            uriStringBuilder.AppendFormat("/api/ptz.cgi?PTZNumber={0}&GotoPreset={1}", num, presetNumber);

            Response errorResponse = HttpGet(command, "PtzGotoPreset", uriStringBuilder.ToString());
            if (errorResponse != null)
            {
                return errorResponse;
            }

            return NewOkResponse(command);
        }

        /// <summary>
        /// SPI counterpart of ParamStringValue, reading from _spiParameters and fetching through
        /// /api/param.cgi when asked.
        /// </summary>
        private string SpiParamStringValue(string spiParamPath, string defaultValue = null, bool updateIfNotFound = false)
        {
            string ret = defaultValue;

            Variable param = GetSpiParamByPath(spiParamPath, updateIfNotFound);
            if (param != null)
            {
                try
                {
                    ret = param.Value.CastToString().Value;
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// SPI values are stored with a string definition, so this relies on CastToInt to convert
        /// the text and falls back to defaultValue when it throws.
        /// </summary>
        private int SpiParamIntValue(string spiParamPath, int defaultValue = -1, bool updateIfNotFound = false)
        {
            int ret = defaultValue;

            Variable param = GetSpiParamByPath(spiParamPath, updateIfNotFound);
            if (param != null)
            {
                try
                {
                    ret = param.Value.CastToInt().Value;
                }
                catch (Exception)
                {
                }
            }

            return ret;
        }

        /// <summary>
        /// Cache lookup first; with updateIfNotFound a single-path fetch stores the value and the
        /// lookup is repeated.
        /// </summary>
        private Variable GetSpiParamByPath(string spiParamPath, bool updateIfNotFound = false)
        {
            Variable ret = GetSpiParameterByPath(spiParamPath);

            List<Variable> results;
            if (ret == null && updateIfNotFound)
            {
                results = new List<Variable>();
                if (Error.IsOK(GetSpiParams("Variable", new List<string> { spiParamPath }, results, false)))
                {
                    ret = GetSpiParameterByPath(spiParamPath);
                }
            }

            return ret;
        }

        /// <summary>
        /// Drops the exception detail and returns only the Error.
        /// </summary>
        private Error GetSpiParams(
            string caller,
            List<string> paramNames,
            List<Variable> results,
            bool includeDefinitions)
        {
            GetSpiParamsRequest request = new GetSpiParamsRequest(this, caller, paramNames, includeDefinitions);
            Exception catchedException;
            return request.GetResponse(results, out catchedException);
        }

        private Error GetSpiParams(
            string caller,
            List<string> paramNames,
            List<Variable> results,
            bool includeDefinitions,
            out Exception catchedException)
        {
            GetSpiParamsRequest request = new GetSpiParamsRequest(this, caller, paramNames, includeDefinitions);
            return request.GetResponse(results, out catchedException);
        }

        /// <summary>
        /// Stores SPI reply lines under the _spiParameters lock and appends them to results. Each
        /// line is trimmed and split at its first '=', so "A.B=x=y" stores "x=y" under "A.B".
        /// Error-prefixed names are handled as in HandleParamResponse, and every value gets a
        /// string definition. A failing line is logged and skipped; null is returned in every case.
        /// </summary>
        private Error HandleSpiParamResponseLines(List<string> responseLines, List<Variable> results, bool includeDefinitions)
        {
            if (responseLines == null || responseLines.Count == 0)
            {
                return null;
            }

            // All exceptions inside are caught, so the Release below runs once the lock is taken.
            _spiParameters.Lock(string.Format("{0}.HandleSpiParamResponseLines", this));
            try
            {
                foreach (string responseLine in responseLines)
                {
                    try
                    {
                        string line = responseLine.Trim();

                        // Lines without '=' are logged and skipped; unlike the MAPI parser, an
                        // empty name before '=' is not rejected here.
                        int k = line.IndexOf('=');
                        if (k < 0)
                        {
                            SystemLog.Warning(string.Format("DcDriver.HandleSpiParamResponseLines: invalid response \"{0}\"", line));
                            continue;
                        }
                        string name = line.Substring(0, k);
                        k++;
                        string value = line.Substring(k, line.Length - k);

                        if (name.StartsWith(ErrorPrefix))
                        {
                            name = name.Substring(ErrorPrefix.Length, name.Length - ErrorPrefix.Length);
                            if (value.StartsWith("501"))
                            {
                                continue;
                            }
                        }

                        Variable.Definition definition = NewSpiParamDefinition(name);
                        Value v = definition.NewValue().Assign(value);
                        AddSpiParameter(name, v, definition);

                        results.Add(new Variable(name, v, includeDefinitions ? definition : null));
                    }
                    catch (Exception e)
                    {
                        SystemLog.Debug(string.Format("{0}.HandleSpiParamResponseLines: response line {1}: exception: {2}",
                                                       this, responseLine, e.Message));
                    }
                }
            }
            catch (Exception e)
            {
                SystemLog.Debug(string.Format("{0}.HandleSpiParamResponseLines: exception: {1}", this, e.Message));
            }
            _spiParameters.Release();

            return null;
        }

        /// <summary>
        /// Reads MAPI parameters into results. The raw reply always goes through
        /// HandleParamResponse; before definitions exist the results come straight from the reply
        /// lines, afterwards the values are stored first and results are rebuilt from stored
        /// parameters matching the requested names. The inner request is held while it runs so
        /// Abort can cancel it.
        /// </summary>
        private class GetParamsRequest
        {
            private MapiDriver _driver;
            private string _caller;
            private List<string> _paramNames;
            private bool _includeDefinitions;

            private GetMapiParamsRequest _request;


            public GetParamsRequest(
                MapiDriver driver,
                string caller,
                List<string> paramNames,
                bool includeDefinitions
                )
            {
                _driver = driver;
                _caller = caller;
                _paramNames = paramNames;
                _includeDefinitions = includeDefinitions;
            }

            public Error GetResponse(List<Variable> results)
            {
                Exception catchedException;
                return GetResponse(results, out catchedException);
            }

            public Error GetResponse(List<Variable> results, out Exception catchedException)
            {
                catchedException = null;

                // A new inner request per call, cleared once the reply arrives.
                _request = new GetMapiParamsRequest(_driver, _caller, _paramNames);

                List<KeyValuePair<string, string>> response = _request.GetResponse(out catchedException);
                _request = null;

                if (response != null)
                {
                    if (_driver._varDefDB == null)
                    {
                        if (!_driver.HandleParamResponse(response, results, _includeDefinitions, out catchedException))
                        {
                            response = null;
                        }
                    }
                    else
                    {
                        // With definitions, results are left out here and built below from the
                        // stored tree, so a wildcard such as General.* is answered from what
                        // SelectParameters matches.
                        if (!_driver.HandleParamResponse(response, null, false, out catchedException))
                        {
                            response = null;
                        }
                        else
                        {
                            // Each value passes through Clone() before being added, and the
                            // definition is included only when requested.
                            var varz = _driver.SelectParameters(_paramNames);
                            foreach (var v in varz)
                            {
                                results.Add(new Variable(v.GetPath('.'), v.Value.Clone() as Value,
                                                          _includeDefinitions ? v.GetDefinition() : null));
                            }
                        }
                    }
                }

                // A null reply turns into an Error: the one inside an Error.Exception, or
                // Error.Codes.Exception with the exception attached.
                if (response == null)
                {
                    if (catchedException is Error.Exception)
                    {
                        return (catchedException as Error.Exception).Error;
                    }
                    else
                    {
                        return new Error(Error.Codes.Exception, null, catchedException);
                    }
                }

                return null;
            }

            /// <summary>
            /// Cancels the inner request if one is running; with none, the null access throws and
            /// is swallowed.
            /// </summary>
            public void Abort()
            {
                try
                {
                    _request.Abort();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Asynchronous TestConnection handler. It reads General.* once, maps a read error through
        /// GetTestConnectionError, reports NotFound when nothing came back, and on success writes
        /// ManufacturerName into device info.
        /// </summary>
        private class TestConnectionCaller : AsyncCommand.Caller
        {
            private MapiDriver _driver;

            private GetParamsRequest _request;


            public TestConnectionCaller(MapiDriver driver)
                : base(null)
            {
                _driver = driver;
            }

            public override Response Call(Command command)
            {
                if (!_driver.IsStarted())
                {
                    string s = string.Format("MapiDriver.TestConnection: driver is not started");
                    SystemLog.Error(s);
                    return _driver.NewResponse(command, _driver.GetTestConnectionError(new Error(Error.Codes.BadParameter, s)));
                }

                List<Variable> results = new List<Variable>();
                // Kept in a field while the read runs so Abort can cancel it.
                _request = new GetParamsRequest(_driver, "TestConnection", new List<string> { TestConnection_ParamPath }, false);

                Error error = _request.GetResponse(results);
                _request = null;

                if (Error.IsError(error))
                {
                    return _driver.NewResponse(command, _driver.GetTestConnectionError(error));
                }
                else if (results.Count == 0)
                {
                    return _driver.NewResponse(command, new Error(Error.Codes.NotFound));
                }
                else
                {
                    // GetDeviceInfo() runs with noUpdate false here, so the device info is also
                    // refreshed from the device before the manufacturer name is set.
                    _driver.GetDeviceInfo().ManufacturerName = ManufacturerName;
                }

                return _driver.NewOkResponse(command);
            }

            /// <summary>
            /// Cancels any pending read before the base abort.
            /// </summary>
            public override void Abort()
            {
                try
                {
                    _request.Abort();
                }
                catch
                {
                }

                base.Abort();
            }
        }


        /// <summary>
        /// Builds one /api/param.cgi query with a "req=" entry per name, so ["A","B"] gives
        /// "/api/param.cgi?req=A&amp;req=B", runs it and hands the lines to
        /// HandleSpiParamResponseLines.
        /// </summary>
        private class GetSpiParamsRequest
        {
            private MapiDriver _driver;
            private string _caller;
            private List<string> _paramNames;
            private bool _includeDefinitions;

            private HttpGetRequest _request;


            public GetSpiParamsRequest(
                MapiDriver driver,
                string caller,
                List<string> paramNames,
                bool includeDefinitions)
            {
                _driver = driver;
                _caller = caller;
                _paramNames = paramNames;
                _includeDefinitions = includeDefinitions;
            }

            public Error GetResponse(List<Variable> results, out Exception catchedException)
            {
                StringBuilder uriStringBuilder = new StringBuilder();
                uriStringBuilder.Append("/api/param.cgi?");
                bool parameter = false;
                foreach (var paramName in _paramNames)
                {
                    if (parameter)
                    {
                        uriStringBuilder.Append("&");
                    }
                    uriStringBuilder.AppendFormat("req={0}", paramName);
                    parameter = true;
                }

                _request = new HttpGetRequest(_driver, _caller, _driver.GetHttpClient(), uriStringBuilder.ToString());

                List<string> responseLines = _request.GetResponse(out catchedException);
                _request = null;

                // A transport failure returns its Error without touching the stored SPI values.
                if (catchedException != null)
                {
                    return Error.GetExceptionError(catchedException);
                }

                return _driver.HandleSpiParamResponseLines(responseLines, results, _includeDefinitions);
            }

            public void Abort()
            {
                try
                {
                    _request.Abort();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sends one /params/get.cgi query and splits the reply into name/value pairs. Names are
        /// appended unchanged after '?' and '&amp;', so ["General.UnitName","General.UserLabel1"]
        /// gives "/params/get.cgi?General.UnitName&amp;General.UserLabel1". The timeout goes to the
        /// HTTP client as given, int.MinValue when none is passed.
        /// </summary>
        private class GetMapiParamsRequest
        {
            private MapiDriver _driver;
            private string _function;
            private List<string> _mapiParamNames;
            private int _timeout;

            private HttpGetRequest _request;


            public GetMapiParamsRequest(
                        MapiDriver driver,
                        string function,
                        List<string> mapiParamNames,
                        int timeout = int.MinValue
                        )
            {
                _driver = driver;
                _function = function;
                _mapiParamNames = mapiParamNames;
                _timeout = timeout;
            }

            public List<KeyValuePair<string, string>> GetResponse(out Exception catchedException)
            {
                catchedException = null;

                // An empty name list fails with BadParameter before any request.
                if (_mapiParamNames == null || _mapiParamNames.Count == 0)
                {
                    catchedException = new Error.Exception(new Error(Error.Codes.BadParameter));
                    return null;
                }

                StringBuilder uriStringBuilder = new StringBuilder();
                uriStringBuilder.AppendFormat("/params/get.cgi?{0}", _mapiParamNames[0]);
                for (int i = 1; i < _mapiParamNames.Count; i++)
                {
                    uriStringBuilder.AppendFormat("&{0}", _mapiParamNames[i]);
                }

                _request = new HttpGetRequest(_driver, _function, _driver.GetHttpClient(), uriStringBuilder.ToString(), _timeout);

                List<string> response = _request.GetResponse(out catchedException);
                _request = null;

                // A null or empty reply becomes BadResponse, replacing any exception from the
                // request.
                if (response == null || response.Count == 0)
                {
                    catchedException = new Error.Exception(new Error(Error.Codes.BadResponse));
                    return null;
                }

                var rlist = new List<KeyValuePair<string, string>>();

                foreach (var r in response)
                {
                    // Lines with no '=' or nothing before it are dropped. The name is trimmed, the
                    // value kept as is: " General.X =5" gives "General.X" and "5".
                    int k = r.IndexOf('=');
                    if (k <= 0)
                    {
                        continue;
                    }

                    string name = r.Substring(0, k);
                    name = name.Trim();
                    k++;
                    string value = r.Substring(k, r.Length - k);

                    rlist.Add(new KeyValuePair<string, string>(name, value));
                }

                return rlist;
            }

            public void Abort()
            {
                try
                {
                    _request.Abort();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads one MAPI value: fetches it, then takes the first pair whose key starts with the
        /// name, ignoring case. An empty name is BadParameter; no matching pair gives BadResponse.
        /// </summary>
        private string GetMapiParam(string function, string mapiParamName, out Exception catchedException,
                                     int timeout = int.MinValue)
        {
            catchedException = null;

            if (string.IsNullOrEmpty(mapiParamName))
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadParameter));
                return null;
            }

            List<KeyValuePair<string, string>> mapiResult = GetMapiParams(function, new List<string> { mapiParamName }, out catchedException, timeout);
            if (mapiResult == null || mapiResult.Count == 0)
            {
                return null;
            }

            // Find returns a default pair when nothing matches; its Value is null, which the check
            // below turns into BadResponse.
            var match = mapiResult.Find((x) => x.Key.ToLower().StartsWith(mapiParamName.ToLower()));

            string value = null;
            try
            {
                value = match.Value;
            }
            catch (Exception)
            {
            }
            if (value == null)
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadResponse));
                return null;
            }

            return value;
        }

        private List<KeyValuePair<string, string>> GetMapiParams(string function, List<string> mapiParamNames,
                                                                  out Exception catchedException,
                                                                  int timeout = int.MinValue)
        {
            GetMapiParamsRequest request = new GetMapiParamsRequest(this, function, mapiParamNames, timeout);
            return request.GetResponse(out catchedException);
        }


        /// <summary>
        /// Writes one value as a string and returns the value the device echoes for that name,
        /// matched like GetMapiParam. A reply with no pairs returns null and keeps whatever
        /// exception the write set.
        /// </summary>
        private string WriteMapiParam(string function, string mapiParamName, string mapiParamValue, out Exception catchedException,
                                       int timeout = int.MinValue)
        {
            catchedException = null;

            if (string.IsNullOrEmpty(mapiParamName))
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadParameter));
                return null;
            }

            List<KeyValuePair<string, string>> mapiResult = WriteParams(
                                                                        function,
                                                                        new List<Variable> { new Variable(mapiParamName, new StringValue(mapiParamValue)) },
                                                                        out catchedException, timeout
                                                                    );
            if (mapiResult == null || mapiResult.Count == 0)
            {
                return null;
            }

            var match = mapiResult.Find((x) => x.Key.ToLower().StartsWith(mapiParamName.ToLower()));

            string value = null;
            try
            {
                value = match.Value;
            }
            catch (Exception)
            {
            }
            if (value == null)
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadResponse));
                return null;
            }

            return value;
        }

        /// <summary>
        /// Sends all parameters in one /params/set.cgi request and parses the reply lines into
        /// pairs the same way as the get path.
        /// </summary>
        private List<KeyValuePair<string, string>> WriteParams(string function, List<Variable> parameters,
                                                                  out Exception catchedException,
                                                                  int timeout = int.MinValue)
        {
            catchedException = null;

            // Nothing to write is BadParameter, not a no-op.
            if (parameters == null || parameters.Count == 0)
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadParameter));
                return null;
            }

            StringBuilder uriStringBuilder = new StringBuilder();
            // The set request has the form "/params/set.cgi?A=1&B=2". Values are escaped, so a
            // value containing '&', '=' or a space reaches the device whole.
            uriStringBuilder.AppendFormat("/params/set.cgi?{0}={1}", parameters[0].GetPath('.'), Uri.EscapeDataString(parameters[0].Value.CastToString().Value ?? string.Empty));
            for (int i = 1; i < parameters.Count; i++)
            {
                uriStringBuilder.AppendFormat("&{0}={1}", parameters[i].GetPath('.'), Uri.EscapeDataString(parameters[i].Value.CastToString().Value ?? string.Empty));
            }

            // A null or empty reply becomes BadResponse, replacing any exception from the request.
            List<string> response = HttpGet(function, uriStringBuilder.ToString(), out catchedException, timeout);
            if (response == null || response.Count == 0)
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadResponse));
                return null;
            }

            var rlist = new List<KeyValuePair<string, string>>();

            foreach (var r in response)
            {
                int k = r.IndexOf('=');
                if (k > 0)
                {
                    string name = r.Substring(0, k);
                    name = name.Trim();
                    k++;
                    string value = r.Substring(k, r.Length - k);

                    rlist.Add(new KeyValuePair<string, string>(name, value));
                }
            }

            return rlist;
        }

        /// <summary>
        /// Lists one parameter and returns the definition whose name matches; none matching gives
        /// BadResponse.
        /// </summary>
        private MapiParamDefinition ListMapiParam(string function, string mapiParamName, out Exception catchedException, int timeout = int.MinValue)
        {
            catchedException = null;

            if (string.IsNullOrEmpty(mapiParamName))
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadParameter));
                return null;
            }

            List<MapiParamDefinition> mapiParamDefs = ListMapiParams(function, new List<string> { mapiParamName }, out catchedException, timeout);
            if (mapiParamDefs == null || mapiParamDefs.Count == 0)
            {
                return null;
            }

            var match = mapiParamDefs.Find((x) => x.HasName(mapiParamName));
            if (match == null)
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadResponse));
                return null;
            }

            return match;
        }

        /// <summary>
        /// Sends a /params/list.cgi query built like the get query and turns every reply line into
        /// a MapiParamDefinition; LoadVarDefDB later skips entries left without a name or a known
        /// type.
        /// </summary>
        private List<MapiParamDefinition> ListMapiParams(string function, List<string> mapiParamNames, out Exception catchedException,
                                                          int timeout = int.MinValue)
        {
            catchedException = null;

            if (mapiParamNames == null || mapiParamNames.Count == 0)
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadParameter));
                return null;
            }

            StringBuilder uriStringBuilder = new StringBuilder();
            uriStringBuilder.AppendFormat("/params/list.cgi?{0}", mapiParamNames[0]);
            for (int i = 1; i < mapiParamNames.Count; i++)
            {
                uriStringBuilder.AppendFormat("&{0}", mapiParamNames[i]);
            }

            List<string> response = HttpGet(function, uriStringBuilder.ToString(), out catchedException, timeout);
            if (response == null || response.Count == 0)
            {
                catchedException = new Error.Exception(new Error(Error.Codes.BadResponse));
                return null;
            }

            List<MapiParamDefinition> mapiParamDefinitions = new List<MapiParamDefinition>();

            foreach (string line in response)
            {
                mapiParamDefinitions.Add(new MapiParamDefinition(line));
            }

            return mapiParamDefinitions;
        }

        /// <summary>
        /// Command-level GET: returns null on success, otherwise a ready response, Exception with
        /// the message when the request threw and NoResponse when no list came back.
        /// </summary>
        private Response HttpGet(Command command, string function, string uri)
        {
            Exception catchedException;
            List<string> response = HttpGet(function, uri, out catchedException);

            if (catchedException != null)
            {
                string reason = string.Format("Exception: {0}", catchedException.Message);
                return command.NewResponse((int)Error.Codes.Exception, reason);
            }
            if (response == null)
            {
                const string reason = "No response";
                return command.NewResponse((int)Error.Codes.NoResponse, reason);
            }

            return null;
        }

        /// <summary>
        /// Wraps one HTTP GET. The request is created in the constructor, so Abort can cancel it
        /// while GetResponse waits; the reply is turned into a list of lines and disposed.
        /// </summary>
        private class HttpGetRequest
        {
            private MapiDriver _driver;
            private string _function;

            private Obnenex.Http.Request _request;


            public HttpGetRequest(MapiDriver driver, string function, Obnenex.Http.Client client, string uri,
                                   int timeout = int.MinValue)
            {
                _driver = driver;
                _function = function;
                _request = client.NewRequest(Obnenex.Http.Methods.Get, uri, null, timeout);
            }

            public List<string> GetResponse(out Exception catchedException)
            {
                List<string> ret = null;

                // using disposes the reply on every path and accepts a null reply.
                using (Obnenex.Http.Response httpResponse = _request.GetResponse(out catchedException))
                {
                    if (catchedException == null)
                    {
                        if (httpResponse == null)
                        {
                            SystemLog.Error(string.Format("MapiDriver( {0} ).{1}: No response", _driver.Device, _function));
                            catchedException = new Error.Exception(new Error(Error.Codes.NoResponse));
                        }
                        else
                        {
                            // A reply that can't be read as lines is BadResponse and a missing
                            // reply is NoResponse; both are logged with the device and function
                            // name.
                            ret = httpResponse.AsStringList();
                            if (ret == null)
                            {
                                SystemLog.Error(string.Format("MapiDriver( {0} ).{1}: Invalid response", _driver.Device, _function));
                                catchedException = new Error.Exception(new Error(Error.Codes.BadResponse));
                            }
                        }
                    }
                }

                return ret;
            }

            public void Abort()
            {
                try
                {
                    _request.Abort();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Runs a single GET on the shared client and returns its lines or null with the exception
        /// set.
        /// </summary>
        private List<string> HttpGet(string function, string uri, out Exception catchedException,
                                      int timeout = int.MinValue)
        {
            HttpGetRequest request = new HttpGetRequest(this, function, GetHttpClient(), uri, timeout);
            return request.GetResponse(out catchedException);
        }

        /// <summary>
        /// POST counterpart of HttpGet: returns the reply lines, setting NoResponse or BadResponse
        /// as HttpGetRequest does, then disposes the reply inside a try so a failed Dispose is
        /// swallowed.
        /// </summary>
        private List<string> HttpPost(string function, string uri, string content, out Exception catchedException,
                                       int timeout = int.MinValue)
        {
            catchedException = null;
            List<string> ret = null;
            Obnenex.Http.Response getResponse = null;

            getResponse = GetHttpClient().Post(uri, content, out catchedException, timeout);
            if (catchedException == null)
            {
                if (getResponse == null)
                {
                    SystemLog.Error(string.Format("SpiDriver( {0} ).{1}: No response", Device, function));
                    catchedException = new Error.Exception(new Error(Error.Codes.NoResponse));
                }
                else
                {
                    ret = getResponse.AsStringList();
                    if (ret == null)
                    {
                        SystemLog.Error(string.Format("SpiDriver( {0} ).{1}: Invalid response", Device, function));
                        catchedException = new Error.Exception(new Error(Error.Codes.BadResponse));
                    }
                }
            }

            try
            {
                getResponse.Dispose();
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Reused by every request until Stop clears it.
        /// </summary>
        private Obnenex.Http.Client GetHttpClient()
        {
            if (_httpClient == null)
            {
                _httpClient = new Obnenex.Http.Client(Device.Hostname, Device.Port, Device.Username, Device.Password);
            }

            return _httpClient;
        }


        /// <summary>
        /// SPI path templates: {0} is the video input index, {1} the codec and {2} the stream
        /// index, so input 1, H264, stream 2 gives "VideoInput.1.H264.2.Rtsp.Port".
        /// </summary>
        private const string SpiParamPath_VideoInputCount = "VideoInput.Capabilities.EntityCount";
        private const string SpiParamPath_VideoInputXCodecList = "VideoInput.{0}.Capabilities.CodecList";
        private const string SpiParamPath_VideoInputXYStreamCount = "VideoInput.{0}.{1}.Capabilities.StreamCount";
        private const string SpiParamPath_VideoInputXYZRtspPort = "VideoInput.{0}.{1}.{2}.Rtsp.Port";
        private const string SpiParamPath_VideoInputXYZRtspIpAddress = "VideoInput.{0}.{1}.{2}.Rtsp.IpAddress";
        private const string SpiParamPath_VideoInputXYZRtspAbsolutePath = "VideoInput.{0}.{1}.{2}.Rtsp.AbsolutePath";

        /// <summary>
        /// Number of PTZ units; the PTZ handlers treat 0 or a missing value as no PTZ.
        /// </summary>
        private const string SpiParamPath_PtzCount = "PTZ.Capabilities.EntityCount";

        /// <summary>
        /// Separate tree for SPI values, apart from the base Parameters; created in NewParameters,
        /// emptied by ResetParameters and disposed by DeleteParameters.
        /// </summary>
        private Variables _spiParameters;

        /// <summary>
        /// The root gets this driver as Tag so Read_Param and Write_Param, given an SPI variable,
        /// can find the driver.
        /// </summary>
        protected override void NewParameters()
        {
            base.NewParameters();

            _spiParameters = new Variables();
            _spiParameters.Root = new Variable(null, (Value)null, new RootDefinition());
            _spiParameters.Root.Tag = this;
        }

        /// <summary>
        /// Disposal errors, including a tree that was never created, are swallowed before the base
        /// cleanup.
        /// </summary>
        protected override void DeleteParameters()
        {
            try
            {
                _spiParameters.Dispose();
            }
            catch
            {
            }
            _spiParameters = null;

            base.DeleteParameters();
        }

        /// <summary>
        /// Dropping the children empties the SPI cache, so the next lookup with updateIfNotFound
        /// fetches from the device again.
        /// </summary>
        protected override void ResetParameters()
        {
            if (_spiParameters != null)
            {
                _spiParameters.Root.RemoveChildren();
            }

            base.ResetParameters();
        }

        /// <summary>
        /// Ignores the path: every SPI value is a string of any length with both read and write
        /// delegates attached.
        /// </summary>
        private Variable.Definition NewSpiParamDefinition(string parameterPath)
        {
            return new Variable.StringDefinition(Read_Param, Write_Param, 0, int.MaxValue, "{0}", "");
        }

        /// <summary>
        /// Splits the path on the separator and adds it under the SPI root;
        /// "PTZ.Capabilities.EntityCount" becomes three segments.
        /// </summary>
        protected Variable AddSpiParameter(string parameterPath, Value value, Variable.Definition definition,
                                            char pathSeparator = '.')
        {
            return _spiParameters.Root.AddChildByPath(parameterPath.Split(pathSeparator), value, NewParameterFactory(), definition);
        }

        /// <summary>
        /// Any exception during lookup, such as no tree yet, returns null, which callers treat as
        /// not cached.
        /// </summary>
        protected Variable GetSpiParameterByPath(string parameterPath)
        {
            Variable ret = null;

            try
            {
                ret = _spiParameters.Root.GetChildByPath(parameterPath, '.');
            }
            catch
            {
            }

            return ret;
        }
    }
}
