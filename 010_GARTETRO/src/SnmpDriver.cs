/*
 * Drives a device over SNMP. Driver parameters are OID strings, and their values are read from the
 * device and stored as text. Start builds a version-specific manager from the driver details, and
 * Stop disposes it. The V1 and V2 managers open a UDP target and send requests with the read
 * community, and V2 walks subtrees with GetBulk. Reads go through GetParamsRequest and
 * GetSnmpParamsRequest, which call the manager's Get, GetNext or GetAll. HandleParamResponse then
 * stores each value under the parameter lock, adds it to the results and refreshes the device
 * description. The manager exists only between a successful Start and Stop, and every device read
 * in GetSnmpParamsRequest goes through it.
 */
using System;
using System.Collections.Generic;
using NetUtils;
using Obnenex;
using Snmp;

namespace GARTETRO
{
    public class SnmpDriver : Driver
	{
		/// <summary>
		/// Key used by the constructor to fetch default details from Driver.Manager, and the value
		/// returned by Name.
		/// </summary>
		public const string DriverName = "SNMP";
		/// <summary>
		/// Accepted values of the SnmpVersion detail. SnmpManager.New compares them exactly, so any
		/// other text, lower case included, gives no manager and Start fails.
		/// </summary>
		public const string SnmpV1 = "V1";
		public const string SnmpV2 = "V2";
		public const string SnmpV3 = "V3";

		/// <summary>
		/// Each detail name is paired with a default, which is passed as the fallback to
		/// GetStringDetail and also fills DefaultDetails.
		/// </summary>
		public const string DriverDetail_SnmpVersion = "SnmpVersion";
		public const string DefaultSnmpVersion = SnmpV2;

		public const string DriverDetail_ReadCommunity = "ReadCommunity";
		public const string DefaultReadCommunity = "public";

		public const string DriverDetail_ReadWriteCommunity = "ReadWriteCommunity";
		public const string DefaultReadWriteCommunity = "private";


		// oid numbers
		private const string Oid_base = "1.3.6.1";
		/// <summary>
		/// Each OID is built by appending to its parent's text, so every child path starts with its
		/// parent's path; for example Oid_sysDescr expands to 1.3.6.1.2.1.1.1.
		/// </summary>
		private const string Oid_directory = Oid_base + ".1";
		private const string Oid_mgmt = Oid_base + ".2";
		private const string Oid_system = Oid_mgmt + ".1.1";
		private const string Oid_sysDescr = Oid_system + ".1";
		private const string Oid_sysObjectID = Oid_system + ".2";
		private const string Oid_sysUpTime = Oid_system + ".3";
		private const string Oid_sysContact = Oid_system + ".4";
		private const string Oid_sysName = Oid_system + ".5";
		private const string Oid_sysLocation = Oid_system + ".6";
		private const string Oid_sysServices = Oid_system + ".7";
		private const string Oid_sysORLastChange = Oid_system + ".8";
		private const string Oid_sysORTable = Oid_system + ".9";
		/// <summary>
		/// Table columns append .1 for the entry and then the column number; instances returned by
		/// a device add an index after that.
		/// </summary>
		private const string Oid_sysORIndex = Oid_sysORTable + ".1.1";
		private const string Oid_sysORID = Oid_sysORTable + ".1.2";
		private const string Oid_sysORDescr = Oid_sysORTable + ".1.3";
		private const string Oid_sysORUpTime = Oid_sysORTable + ".1.4";
		private const string Oid_interfaces = Oid_mgmt + ".2";
		private const string Oid_ifNumber = Oid_interfaces + ".1";
		private const string Oid_ifTable = Oid_interfaces + ".2";
		private const string Oid_ifIndex = Oid_ifTable + ".1.1";
		private const string Oid_ifDescr = Oid_ifTable + ".1.2";
		private const string Oid_ifType = Oid_ifTable + ".1.3";
		private const string Oid_ifMtu = Oid_ifTable + ".1.4";
		private const string Oid_ifSpeed = Oid_ifTable + ".1.5";
		private const string Oid_ifPhysAddress = Oid_ifTable + ".1.6";
		private const string Oid_ifAdminStatus = Oid_ifTable + ".1.7";
		private const string Oid_ifOperStatus = Oid_ifTable + ".1.8";
		private const string Oid_ifLastChange = Oid_ifTable + ".1.9";
		private const string Oid_ifInOctets = Oid_ifTable + ".1.10";
		private const string Oid_ifInUcastPkts = Oid_ifTable + ".1.11";
		private const string Oid_ifInNUcastPkts = Oid_ifTable + ".1.12";
		private const string Oid_ifInDiscards = Oid_ifTable + ".1.13";
		private const string Oid_ifInErrors = Oid_ifTable + ".1.14";
		private const string Oid_ifInUnknownProtos = Oid_ifTable + ".1.15";
		private const string Oid_ifOutOctets = Oid_ifTable + ".1.16";
		private const string Oid_ifOutUcastPkts = Oid_ifTable + ".1.17";
		private const string Oid_ifOutNUcastPkts = Oid_ifTable + ".1.18";
		private const string Oid_ifOutDiscards = Oid_ifTable + ".1.19";
		private const string Oid_ifOutErrors = Oid_ifTable + ".1.20";
		private const string Oid_ifOutQLen = Oid_ifTable + ".1.21";
		private const string Oid_ifSpecific = Oid_ifTable + ".1.22";
		private const string Oid_snmp = Oid_mgmt + ".11";
		private const string Oid_ifMIB = Oid_mgmt + ".31";
		private const string Oid_ifMIBObjects = Oid_ifMIB + ".1";
		private const string Oid_ifXTable = Oid_ifMIBObjects + ".1";
		private const string Oid_ifName = Oid_ifXTable + ".1.1.1";
		private const string Oid_experimental = Oid_base + ".3";
		private const string Oid_private = Oid_base + ".4";
		private const string Oid_bratetra = Oid_private + ".1.17534";
		private const string Oid_optcReg = Oid_bratetra + ".1";
		private const string Oid_optcProducts = Oid_bratetra + ".2";
		private const string Oid_optcStatus = Oid_optcProducts + ".2.2";
		private const string Oid_optcVca = Oid_optcProducts + ".2.3";
		private const string Oid_optcDecoder = Oid_optcProducts + ".2.4";
		private const string Oid_optcDevice = Oid_optcStatus + ".1";
		private const string Oid_optcSysInfoTable = Oid_optcDevice + ".1";
		private const string Oid_optcDeviceIndex = Oid_optcSysInfoTable + ".1.1";
		private const string Oid_optcArticleCode = Oid_optcSysInfoTable + ".1.2";
		private const string Oid_optcModuleID = Oid_optcSysInfoTable + ".1.3";
		private const string Oid_optcProductName = Oid_optcSysInfoTable + ".1.4";
		private const string Oid_optcProductDescription = Oid_optcSysInfoTable + ".1.5";
		private const string Oid_optcSerialNumber = Oid_optcSysInfoTable + ".1.6";
		private const string Oid_optcProductVersion = Oid_optcSysInfoTable + ".1.7";
		private const string Oid_optcUserLabel1 = Oid_optcSysInfoTable + ".1.8";
		private const string Oid_optcUserLabel2 = Oid_optcSysInfoTable + ".1.9";
		private const string Oid_optcSoftwareArticleCode = Oid_optcSysInfoTable + ".1.10";
		private const string Oid_optcDeviceStatus = Oid_optcSysInfoTable + ".1.11";
		private const string Oid_optcDateTime = Oid_optcSysInfoTable + ".1.13";
		private const string Oid_optcDeviceUpTime = Oid_optcSysInfoTable + ".1.12";
		private const string Oid_optcDeviceControlTable = Oid_optcDevice + ".2";
		private const string Oid_optcDeviceReset = Oid_optcDeviceControlTable + ".1.1";
		private const string Oid_optcPhysicalEnvironment = Oid_optcDevice + ".3";
		private const string Oid_optcTemperatureTable = Oid_optcPhysicalEnvironment + ".1";
		private const string Oid_optcPowerSupplyTable = Oid_optcPhysicalEnvironment + ".2";
		private const string Oid_optcPowerSupplyAlarm = Oid_optcPhysicalEnvironment + ".3";
		private const string Oid_optcNetworkSettingsTable = Oid_optcDevice + ".4";
		private const string Oid_optcNetworkStatisticsTable = Oid_optcDevice + ".5";
		private const string Oid_optcDeviceNotifications = Oid_optcDevice + ".6";
		private const string Oid_optcExper = Oid_bratetra + ".3";

		// parameter paths
		public readonly string[] SnmpVersions = { SnmpV1, SnmpV2, SnmpV3 };
		/// <summary>
		/// TestConnectionCaller reads only this scalar, and the connection counts as working only
		/// if a value for it comes back.
		/// </summary>
		private const string TestConnection_ParamPath = Oid_sysDescr;
		/// <summary>
		/// A requested path ending in this marker is read by walking the subtree before it rather
		/// than by a single Get; see GetSnmpParamsRequest.GetResponse.
		/// </summary>
		private const string Wildcard = "*";

		// Default driver details for adding this driver to a site
		public static Driver.Details DefaultDetails =
			new Driver.Details( new List<Variable>{
				new Variable( DriverDetail_SnmpVersion, new StringValue( DefaultSnmpVersion ), null ),
				new Variable( DriverDetail_ReadCommunity, new StringValue( DefaultReadCommunity ), null ),
				new Variable( DriverDetail_ReadWriteCommunity, new StringValue( DefaultReadWriteCommunity ), null ),
			} );

		/// <summary>
		/// Set only by a successful Start and cleared by Stop or a failed Start, so it is null
		/// whenever the driver is not started.
		/// </summary>
		private SnmpDriver.SnmpManager _snmpManager;


		/// <summary>
		/// Create a SnmpDriver.
		/// </summary>
		/// <param name="device">the device attached to the driver</param>
		/// <param name="details">(optional) the driver details</param>
		public SnmpDriver( Device device, Driver.Details details = null )
		: base( device, details != null ? details : Driver.Manager.GetDefaultDriverDetails( DriverName ) )
		{
			// TestConnection gets a TestConnectionCaller bound to this driver, whose Abort can
			// reach the request that is in flight.
			SetServices( new Services{
				new Service( "System", new List<Service.Function>{
					new Service.Function( "TestConnection", new TestConnectionCaller( this ) ),
					new Service.Function( "GetParameters", SystemGetParameters ),
					new Service.Function( "SetParameters", SystemSetParameters ),
					new Service.Function( "GetAllParameters", SystemGetAllParameters ),
				} ),
			} );
		}

		public override string Name
		{
			get
			{
				return DriverName;
			}
		}

		private SnmpDriver.SnmpManager GetSnmpManager()
		{
			return _snmpManager;
		}

		public override bool Start( Network network )
		{
			// Starts the base driver first, then the manager; if the manager part fails, the base
			// start is undone so the driver is not left half started.
			bool isStarted = false;
			if ( base.Start( network ) )
			{

				// create the snmpManager
				_snmpManager = SnmpDriver.SnmpManager.New( this );
				if ( _snmpManager != null )
				{
					if ( _snmpManager.Start() ) // start the snmpManager
					{
						isStarted = true;
					}
					else
					{
						// Dispose runs the manager's Stop; any error is swallowed so the field is
						// still cleared and the base still stopped.
						try { _snmpManager.Dispose(); } catch { }
						_snmpManager = null;
						base.Stop();
					}
				}
				else
				{
					base.Stop();
				}
			}
			return isStarted;
		}

		public override void Stop()
		{
			// Only a started driver has a manager to dispose; dispose errors are swallowed so the
			// base stop always runs.
			if ( IsStarted() )
			{
				try { _snmpManager.Dispose(); } catch { }
				_snmpManager = null;
				base.Stop();
			}
		}

		public override DeviceInfo GetDeviceInfo( bool noUpdate = false )
		{
			if ( ! IsStarted() )
			{
				// When the driver is stopped, null is returned instead of the cached info.
				SystemLog.Error( string.Format( "SnmpDriver.GetDeviceInfo: driver is not started" ) );
				return null;
			}

			// get current DeviceInfo
			DeviceInfo deviceInfo = base.GetDeviceInfo( false );

			// check if we need to re-read the info and update the DeviceInfo
			if ( noUpdate ) return deviceInfo;

			// update device info
			var parameterPaths = new List<string>();
			// Reading these paths sends each answer through HandleParamResponse, whose
			// UpdateDeviceInfo call sets the description from sysDescr; the read's error and
			// values are discarded here.
			parameterPaths.Add( Oid_sysDescr );
			parameterPaths.Add( Oid_ifName );
			var parameters = new List<Variable>();
			GetParams( "GetDeviceInfo", parameterPaths, parameters, false );

			return deviceInfo;
		}

		/// <summary>
		/// Update the device info depending on the value of a received parameter
		/// </summary>
		/// <param name="paramPath"></param>
		/// <param name="valueString"></param>
		private void UpdateDeviceInfo( string paramPath, string valueString )
		{
			// Only a key equal to Oid_sysDescr changes the info, which is the form the .0 fallback
			// in GetSnmpParamsRequest produces; other keys are ignored.
			if ( string.IsNullOrEmpty( paramPath ) ) return;

			DeviceInfo deviceInfo = base.GetDeviceInfo( false );

			if ( paramPath == Oid_sysDescr )
			{
				deviceInfo.Description = valueString;
			}
		}


		protected override Variable.Definition NewDefinition( string parameterPath )
		{
			// Every path gets the same string-valued definition, so each SNMP value is kept as the
			// text of Vb.Value.ToString().
			return new Variable.Definition( new StringValue(), null, null, "{0}" );
		}

		/// <summary>
		/// Read one or more parameters from the driver.
		/// </summary>
		/// <param name="parameterPaths">the path of the parameters to read</param>
		/// <param name="includeDefinitions">if true include the definition in the <paramref name="results"/></param>
		/// <param name="results">the results of reading the parameters</param>
		protected override Error ReadParameters( List<string> parameterPaths, bool includeDefinitions, List<Variable> results )
		{
			return GetParams( "ReadParameters", parameterPaths, results, includeDefinitions );
		}

		/// <summary>
		/// Write one or more parameters of the driver.
		/// </summary>
		/// <param name="parameters">the parameters</param>
		/// <param name="results">the results of writing the parameters</param>
		protected override Error WriteParameters( List<Variable> parameters, List<Variable> results )
		{
			return WriteParams( "WriteParameters", parameters, results );
		}

		protected override Error ReadAllParameters( bool includeDefinitions, List<Variable> results )
		{
			// NOTE: the wildcard is an extension to the SNMP protocol
			return GetParams( "ReadAllParameters", new List<string>{ Wildcard }, results, includeDefinitions );
		}


		/// <summary>
		/// Returns the cached parameter. With updateIfNotFound, a missing one is read once from the
		/// device and looked up again, and it stays null if the read fails or yields no entry for
		/// that exact path.
		/// </summary>
		private Variable GetParamByPath( string paramPath, bool updateIfNotFound = false )
		{
			// get parameter
			var param = GetParameterByPath( paramPath );

			// check if found
			if ( param == null && updateIfNotFound )
			{
				// create list of parameter paths
				var parameterPaths = new List<string>();
				parameterPaths.Add( paramPath );

				// get the response
				var parameters = new List<Variable>();
				Error error = GetParams( "Variable", parameterPaths, parameters, false );

				// get parameter
				if ( Error.IsOK( error ) ) param = GetParameterByPath( paramPath );
			}
			return param;
		}

		private Error GetParams( string caller, List<string> paramPaths, List<Variable> results, bool includeDefinitions )
		{
			Exception catchedException;
			// This overload drops the caught exception, so callers see only the returned Error.
			return GetParams( caller, paramPaths, results, includeDefinitions, out catchedException );
		}

		private Error GetParams( string caller, List<string> paramPaths, List<Variable> results, bool includeDefinitions, out Exception catchedException )
		{
			// get the driver parameters
			var request = new GetParamsRequest( this, caller, paramPaths, includeDefinitions );
			// Returns null when the device read produced a response, even an empty one, and an
			// Error otherwise; see GetParamsRequest.GetResponse.
			return request.GetResponse( results, out catchedException );
		}

		private Error WriteParams( string caller, List<Variable> parameters, List<Variable> results )
		{
			// write the driver parameters
			Exception catchedException;
			if ( ! WriteParams( caller, parameters, results, out catchedException ) )
			{
				// An Obnenex error carried by the exception is unwrapped; any other exception is
				// reported as Internal with the exception attached.
				return catchedException is Obnenex.Error.Exception ? ( catchedException as Obnenex.Error.Exception ).Error : new Obnenex.Error( Obnenex.Error.Codes.Internal, null, catchedException );
			}
			// Null signals success here, as it does in GetParams.
			return null;
		}

		private bool WriteParams( string caller, List<Variable> parameters, List<Variable> results, out Exception catchedException )
		{
			catchedException = null;

			// write the driver parameters
			List<KeyValuePair<string, string>> response = WriteParams( caller, parameters, out catchedException );
			// A failed send skips response handling; the response is then stored without
			// definitions.
			if ( catchedException != null ) return false;

			// handle the response
			return HandleParamResponse( response, results, includeDefinitions: false, catchedException: out catchedException );
		}

		/// <summary>
		/// Send a request for the value of a list of drive parameters
		/// </summary>
		/// <param name="function">the function name</param>
		/// <param name="paramPaths">the driver parameter paths</param>
		/// <param name="catchedException">the thrown exception, or null no exception was thrown</param>
		/// <returns>the driver parameter values, or null if failed</returns>
		private List<KeyValuePair<string, string>> GetSnmpParams( string function, List<string> paramPaths, out Exception catchedException )
		{
			// send the get parameter request

			var request = new GetSnmpParamsRequest( this, function, paramPaths );
			return request.GetResponse( out catchedException );
		}

		/// <summary>
		/// Send the driver a request for writing the values a list of parameters.
		/// </summary>
		/// <param name="function">the function name</param>
		/// <param name="parameters">the driver parameters</param>
		/// <param name="catchedException">the thrown exception, or null no exception was thrown</param>
		/// <returns>the driver parameter values, or null if failed</returns>
		private List<KeyValuePair<string, string>> WriteParams( string function, List<Variable> parameters, out Exception catchedException )
		{
			catchedException = null;

			// A null or empty list is rejected with InvalidParameters before anything else
			// happens.
			if ( parameters == null || parameters.Count == 0 )
			{
				catchedException = new Error.Exception( new Error( Error.Codes.InvalidParameters ) );
				return null;
			}

			return new List<KeyValuePair<string, string>>();
		}

		/// <summary>
		/// Handle the driver parameters response
		/// </summary>
		/// <param name="response">the driver parameters response</param>
		/// <param name="results">the parameters to add to results (<see cref="NewDefinition"/> is used to create the definitions)</param>
		/// <param name="includeDefinitions">if true include the definitions in the <paramref name="results"/></param>
		/// <param name="catchedException">the thrown exception, or null no exception was thrown</param>
		private bool HandleParamResponse( List<KeyValuePair<string, string>> response, List<Variable> results, bool includeDefinitions, out Exception catchedException )
		{
			catchedException = null;
			// An empty response needs no storing, so the method returns success without taking the
			// lock.
			if ( response == null || response.Count == 0 ) return true;

			// The lock is held across all entries. The Release below is reached after any
			// exception inside, because both levels catch every exception.
			Parameters.Lock( string.Format( "{0}.HandleParamResponse", this ) );
			try
			{
				foreach ( var keyValuePair in response )
				{
					try
					{
						string paramPath = keyValuePair.Key;
						string valueString = keyValuePair.Value;
						// The definition converts the text, and if Assign throws, the entry is
						// neither stored nor added to the results.
						Variable.Definition definition = NewDefinition( paramPath );
						Value value = definition.NewValue().Assign( valueString );

						// add/update the parameter or add as unknown parameter
						AddParameter( paramPath, value, definition );

						// add the result
						results.Add( new Variable( paramPath, value, includeDefinitions ? definition : null ) );

						// check for updated read-only parameters
						UpdateDeviceInfo( paramPath, valueString );
					}
					catch ( Exception e )
					{
						// A bad entry is logged and skipped so later entries still load;
						// catchedException keeps only the last failure.
						SystemLog.Debug( string.Format( "{0}.HandleParamResponse: response line {1}={2}: exception: {3}", this, keyValuePair.Key, keyValuePair.Value, e.Message ) );
						catchedException = e;
					}
				}
			}
			catch ( Exception e )
			{
				SystemLog.Debug( string.Format( "{0}.HandleParamResponse: exception: {1}", this, e.Message ) );
				catchedException = e;
			}

			Parameters.Release();
			// The method always returns true, so callers treat any non-null response as success
			// even when some entries failed.
			return true;
		}



		/// <summary>
		/// a driver class for an SNMP Manager
		/// </summary>
		private class SnmpManager : IDisposable
		{
			/// <summary>
			/// These texts are compared with Vb.Value.ToString(): EndValue ends a walk, and the two
			/// no-such texts make GetSingle report no value.
			/// </summary>
			protected const string EndValue = "SNMP End-of-MIB-View";
			public const string NoSuchObjectValue = "{SNMP No-Such-Object}";
			public const string NoSuchInstanceValue = "{SNMP No-Such-Instance}";

			private SnmpDriver _driver;
			private bool _disposed = false;

			public static SnmpManager New( SnmpDriver driver )
			{
				// The version is read once here, so changing the detail takes effect only on the
				// next Start. For example, "V2" gives a UdpSnmpV2Manager, while "v2" matches
				// nothing and null is returned.
				string snmpVersion = GARTETRO.Driver.Details.GetStringDetail( driver.GetDetails(), DriverDetail_SnmpVersion, DefaultSnmpVersion );
				if ( snmpVersion == SnmpV1 ) return new UdpSnmpV1Manager( driver );
				if ( snmpVersion == SnmpV2 ) return new UdpSnmpV2Manager( driver );
				if ( snmpVersion == SnmpV3 ) return new UdpSnmpV3Manager( driver );
				SystemLog.Error( string.Format( "SnmpManager.New( {0} ): invalid SNMP version", driver ) );
				return null;
			}

			public SnmpManager( SnmpDriver driver )
			{
				_driver = driver;
			}

			public void Dispose()
			{
				Dispose( true );
				GC.SuppressFinalize( this );
			}

			/// <summary>
			/// Guarded by _disposed, so repeated Dispose calls stop the manager only once; errors
			/// from Stop are ignored.
			/// </summary>
			protected virtual void Dispose( bool disposing )
			{
				if ( ! _disposed )
				{
					if ( disposing )
					{
						// Free managed objects
						try { Stop(); } catch ( Exception ) { }
					}
					_disposed = true;
				}
			}

			~SnmpManager()
			{
				// The finalizer only logs a missed Dispose; it does not call Stop.
				if ( ! _disposed )
				{
					SystemLog.Error( string.Format( "GARTETRO.SnmpDriver.~SnmpManager: not disposed!" ) );
				}
			}

			/// <summary>
			/// Base members either throw or return false, and each subclass overrides what its
			/// version supports; _Get reads this virtual property to build each request.
			/// </summary>
			public virtual SnmpVersion SnmpVersion
			{
				get { throw new Exception( string.Format( "{0}.SnmpVersion: should not be here", ThisString ) ); }
			}

			public SnmpDriver Driver
			{
				get { return _driver; }
			}

			protected string ReadCommunity
			{
				// Read from the details on every call, so a changed community is used by the next
				// request without a restart.
				get { return GARTETRO.Driver.Details.GetStringDetail( this.Driver.GetDetails(), DriverDetail_ReadCommunity, DefaultReadCommunity ); }
			}

			protected string ReadWriteCommunity
			{
				get { return GARTETRO.Driver.Details.GetStringDetail( this.Driver.GetDetails(), DriverDetail_ReadWriteCommunity, DefaultReadWriteCommunity ); }
			}

			public virtual Vb Get( Oid oid )
			{
				throw new Exception( string.Format( "{0}.Get( {1} ): should not be here", ThisString, oid ) );
			}

			public virtual Vb GetNext( Oid oid )
			{
				throw new Exception( string.Format( "{0}.GetNext( {1} ): should not be here", ThisString, oid ) );
			}

			public virtual List<Vb> GetBulk( Oid oid )
			{
				throw new Exception( string.Format( "{0}.GetBulk( {1} ): should not be here", ThisString, oid ) );
			}

			public virtual List<Vb> GetAll( Oid oid )
			{
				throw new Exception( string.Format( "{0}.GetAll( {1} ): should not be here", ThisString, oid ) );
			}

			/// <summary>
			/// Linear search that returns the first binding whose Oid equals the given one by ==,
			/// or null for a null list or no match.
			/// </summary>
			public static Vb FindVb( List<Vb> vbs, Oid oid )
			{
				if ( vbs != null )
				{
					foreach ( var vb in vbs )
					{
						if ( vb.Oid == oid ) return vb;
					}
				}
				return null;
			}

			/// <summary>
			/// The base manager cannot start, so a manager class that does not override Start makes
			/// SnmpDriver.Start fail.
			/// </summary>
			public virtual bool Start()
			{
				return false;
			}

			public virtual void Stop()
			{
			}

			public virtual bool IsStarted()
			{
				return false;
			}

			public override string ToString()
			{
				return ThisString;
			}

			/// <summary>
			/// Private, so code in each class uses its own ThisString: messages logged by methods
			/// of this class say SnmpManager even for a derived instance, while ToString is
			/// overridden in each class.
			/// </summary>
			private string ThisString
			{
				get { return string.Format( "SnmpManager( {0} )", ( Driver != null && Driver.Device != null ) ? Driver.Device.GetNameAndIPAddress() : "(null)" ); }
			}
		}

		private class UdpSnmpManager : SnmpManager
		{
			private UdpTarget _target;

			public UdpSnmpManager( SnmpDriver driver )
			: base( driver )
			{
			}

			protected UdpTarget Target
			{
				get { return _target; }
			}

			public override bool Start()
			{
				bool isStarted = false;
				// A second Start is refused and logged rather than replacing the live target.
				if ( ! IsThisStarted() )
				{
					// One target per started manager, addressed by the device hostname; Stop
					// disposes it.
					_target = new UdpTarget( new IpAddress( Driver.Device.Hostname ) );
						isStarted = true;
				}
				else
				{
					SystemLog.Error( string.Format( "{0}.Start: already started", ThisString ) );
				}
				return isStarted;
			}

			public override void Stop()
			{
				if ( IsThisStarted() )
				{
					// Dispose errors are ignored so _target is always cleared and IsStarted
					// becomes false.
					try { _target.Dispose(); } catch ( Exception ) { }
					_target = null;
				}
			}

			public override bool IsStarted()
			{
				return IsThisStarted();
			}

			private bool IsThisStarted()
			{
				return _target != null;
			}

			/// <summary>
			/// Sends one request for a single OID using the read community and returns every
			/// binding in the reply. If the manager is not started, there is no reply, the error
			/// status is nonzero or any exception is thrown, the result is null.
			/// </summary>
			protected List<Vb> _Get( Oid oid, PduType pduType )
			{
				if ( ! IsStarted() )
				{
					SystemLog.Error( string.Format( "{0}._Get: not started", ThisString ) );
					return null;
				}

				try
				{
					// Pdu class used for all requests
					Pdu pdu = new Pdu( pduType );

					// add the variable binding for the OID
					// the OID must be in n.n.n format, no leading . is allowed
					pdu.VbList.Add( new Oid( oid ) );

					// create the agent parameter object
					AgentParameters v = new AgentParameters( SnmpVersion, new OctetString( ReadCommunity ) );

					// Make SNMP request
					SnmpPacket response = Target.Request( pdu, v );

					// If result is null then agent didn't reply or we couldn't parse the reply.
					if ( response == null )
					{
						SystemLog.Error( string.Format( "{0}._Get( {1} ): received empty response", ThisString, oid ) );
						return null;
					}

					// If pdu.ErrorStatus is not zero, then the agent responded with an error.
					if ( response.Pdu.ErrorStatus != 0 )
					{
						// agent responded with an error.
						SystemLog.Error( string.Format( "{0}._Get( {1} ): Error: ErrorStatus {2} on index {3}", ThisString, oid, response.Pdu.ErrorStatus, response.Pdu.ErrorIndex ) );
						return null;
					}

					// Reply variables are returned in the same order as they were added to the VbList
					var vbs = new List<Vb>();
					foreach ( Vb vb in response.Pdu )
					{
						vbs.Add( vb );
					}
					return vbs;
				}
				catch ( Exception e )
				{
					SystemLog.Error( string.Format( "{0}._Get( {1} ): Exception: {2}", ThisString, oid, e.Message ) );
				}
				return null;
			}

			public override string ToString()
			{
				return ThisString;
			}

			private new string ThisString
			{
				get { return string.Format( "UdpSnmpManager( {0} )", ( Driver != null && Driver.Device != null ) ? Driver.Device.GetNameAndIPAddress() : "(null)" ); }
			}
		}

		private class UdpSnmpV1Manager : UdpSnmpManager
		{
			public UdpSnmpV1Manager( SnmpDriver driver )
			: base( driver )
			{
			}

			public override SnmpVersion SnmpVersion
			{
				get { return Snmp.SnmpVersion.Ver1; }
			}

			public override Vb Get( Oid oid )
			{
				return GetSingle( oid, PduType.Get );
			}

			public override Vb GetNext( Oid oid )
			{
				return GetSingle( oid, PduType.GetNext );
			}

			public override List<Vb> GetAll( Oid oid )
			{
				var vbs = new List<Vb>();
				// The trailing dot keeps sibling branches out. With oid 1.3.6.1.2.1.1 the subtree
				// text is "1.3.6.1.2.1.1.", so 1.3.6.1.2.1.1.5.0 stays in while 1.3.6.1.2.1.10.1
				// does not match.
				string subtree = oid.ToString() + ".";

				bool atEnd = false;
				// Each GetNext is one round trip, so a subtree of N objects takes N+1 requests,
				// and the last request finds the end.
				while ( ! atEnd )
				{
					Vb vb = GetNext( oid );
					if ( vb == null )
					{
						atEnd = true;
					}
					else if ( vb.Value.ToString() != EndValue && vb.Oid.ToString().StartsWith( subtree ) )
					{
						vbs.Add( vb );
						// Each GetNext starts from the OID just returned. The walk stops on a null
						// reply, which includes a failed request, when the value text equals
						// EndValue, or when the OID leaves the requested subtree.
						oid = vb.Oid;
					}
					else
					{
						atEnd = true;
					}
				}

				return vbs;
			}

			/// <summary>
			/// Used for both Get and GetNext, so a GetNext that lands on a no-such value also
			/// yields null; only the first binding of the reply is returned.
			/// </summary>
			private Vb GetSingle( Oid oid, PduType pduType )
			{
				List<Vb> vbs = _Get( oid, pduType );
				if ( vbs == null || vbs.Count == 0 ) return null;
				// A v2c agent answers a Get on an object or instance it lacks with a no-such value
				// rather than an error status: that is no value, as in v1, so the ".0" fallback runs.
				string value = vbs[ 0 ].Value.ToString();
				if ( value == NoSuchObjectValue || value == NoSuchInstanceValue ) return null;
				return vbs[ 0 ];
			}

			public override string ToString()
			{
				return ThisString;
			}

			private new string ThisString
			{
				get { return string.Format( "UdpSnmpV1Manager( {0} )", ( Driver != null && Driver.Device != null ) ? Driver.Device.GetNameAndIPAddress() : "(null)" ); }
			}
		}

		private class UdpSnmpV2Manager : UdpSnmpV1Manager
		{
			public UdpSnmpV2Manager( SnmpDriver driver )
			: base( driver )
			{
			}

			public override SnmpVersion SnmpVersion
			{
				get { return Snmp.SnmpVersion.Ver2; }
			}

			public override List<Vb> GetBulk( Oid oid )
			{
				// Returns all bindings of one bulk reply, or null on any of the failures handled
				// by _Get.
				return _Get( oid, PduType.GetBulk );
			}

			public override List<Vb> GetAll( Oid oid )
			{
				var vbs = new List<Vb>();
				// Uses the same subtree rule as the V1 walk. For example, a reply with bindings
				// .1.0, .2.0 and .3.0 adds all three and starts the next GetBulk from .3.0.
				string subtree = oid.ToString() + ".";

				bool atEnd = false;
				while ( ! atEnd )
				{
					// One round trip returns several bindings, so a walk needs fewer requests than
					// the GetNext loop of the V1 manager.
					List<Vb> bulkVbs = GetBulk( oid );
					if ( bulkVbs == null || bulkVbs.Count == 0 )
					{
						atEnd = true;
					}
					else
					{
						int count = bulkVbs.Count;
						for ( int i = 0; i < count; i++ )
						{
							Vb vb = bulkVbs[ i ];
							// A binding with the end-of-view marker or outside the requested
							// subtree ends the walk. Only the last binding of each bulk reply
							// is used as the next starting OID.
							if ( vb.Value.ToString() == EndValue || ! vb.Oid.ToString().StartsWith( subtree ) )
							{
								atEnd = true;
								break;
							}
							if ( i < count - 1 ) // not at the end
							{
								vbs.Add( vb );
							}
							else // at the end
							{
								if ( vb.Value.ToString() != EndValue )
								{
									vbs.Add( vb );
									// The walk goes on from the last OID received, so each GetBulk
									// carries on where the previous reply stopped. The loop ends
									// only on an empty or failed reply, on the end marker or on
									// leaving the requested subtree.
									oid = vb.Oid;
								}
								else
								{
									atEnd = true;
								}
							}
						}
					}
				}

				return vbs;
			}

			public override string ToString()
			{
				return ThisString;
			}

			private new string ThisString
			{
				get { return string.Format( "UdpSnmpV2Manager( {0} )", ( Driver != null && Driver.Device != null ) ? Driver.Device.GetNameAndIPAddress() : "(null)" ); }
			}
		}

		/// <summary>
		/// Derives from SnmpManager, not UdpSnmpManager, so Start, Get, GetNext and GetAll are the
		/// base versions.
		/// </summary>
		private class UdpSnmpV3Manager : SnmpManager
		{
			public UdpSnmpV3Manager( SnmpDriver driver )
			: base( driver )
			{
			}

			public override SnmpVersion SnmpVersion
			{
				get { return Snmp.SnmpVersion.Ver3; }
			}

			public override string ToString()
			{
				return ThisString;
			}

			private new string ThisString
			{
				get { return string.Format( "UdpSnmpV3Manager( {0} )", ( Driver != null && Driver.Device != null ) ? Driver.Device.GetNameAndIPAddress() : "(null)" ); }
			}
		}


		private class GetParamsRequest
		{
			private SnmpDriver _driver;
			private string _caller;
			private List<string> _paramPaths;
			private bool _includeDefinitions;

			/// <summary>
			/// Holds the inner request only while GetResponse runs, so Abort can reach it; at other
			/// times the field is null and the empty catch in Abort absorbs the failed call.
			/// </summary>
			private GetSnmpParamsRequest _request;

			public GetParamsRequest( SnmpDriver driver, string caller, List<string> paramPaths, bool includeDefinitions )
			{
				_driver = driver;
				_caller = caller;
				_paramPaths = paramPaths;
				_includeDefinitions = includeDefinitions;
			}

			public Error GetResponse( List<Variable> results, out Exception catchedException )
			{
				catchedException = null;

				// A fresh inner request is made on each call from the paths and caller name given
				// to this object's constructor.
				_request = new GetSnmpParamsRequest( _driver, _caller, _paramPaths );
				List<KeyValuePair<string, string>> response = _request.GetResponse( out catchedException );
				_request = null;

				// handle the response
				if ( response != null && ! _driver.HandleParamResponse( response, results, _includeDefinitions, out catchedException ) )
				{
					response = null;
				}

				// A null response means GetSnmpParamsRequest failed and set catchedException. A
				// non-null response, even an empty one, is success and returns null.
				if ( response == null )
				{
					return catchedException is Obnenex.Error.Exception ? ( catchedException as Obnenex.Error.Exception ).Error : new Obnenex.Error( Obnenex.Error.Codes.Internal, null, catchedException );
				}
				return null;
			}

			public void Abort()
			{
				try { _request.Abort(); } catch { }
			}
		}

		private class GetSnmpParamsRequest
		{
			private SnmpDriver _driver;
			private string _function;
			private List<string> _paramPaths;

			public GetSnmpParamsRequest( SnmpDriver driver, string function, List<string> paramPaths )
			{
				_driver = driver;
				_function = function;
				_paramPaths = paramPaths;
			}

			public List<KeyValuePair<string, string>> GetResponse( out Exception catchedException )
			{
				catchedException = null;

				// An empty path list is an error, unlike a device that returns nothing, which
				// gives an empty list.
				if ( _paramPaths == null || _paramPaths.Count == 0 )
				{
					catchedException = new Error.Exception( new Error( Error.Codes.InvalidParameters ) );
					return null;
				}

				var response = new List<KeyValuePair<string, string>>();
				foreach ( var paramPath in _paramPaths )
				{
					// check if wildcard
					if ( paramPath.EndsWith( Wildcard ) )
					{
						// For example, "1.3.6.1.2.1.1.*" gives the base 1.3.6.1.2.1.1, while "*"
						// alone leaves an empty base, which becomes Oid_base and walks everything
						// under 1.3.6.1.
						string paramBase = paramPath.Substring( 0, paramPath.Length - Wildcard.Length );
						if ( paramBase.EndsWith( "." ) ) paramBase = paramBase.Substring( 0, paramBase.Length - 1 );
						if ( paramBase.Length == 0 ) paramBase = Oid_base;
						Oid oid = new Oid( paramBase );
						// Each binding is stored under its own instance OID; a walk that returns
						// nothing adds no entries and is not reported as an error.
						List<Vb> vbs = _driver.GetSnmpManager().GetAll( oid );
						if ( vbs != null )
						foreach ( var vb in vbs )
						{
							response.Add( new KeyValuePair<string, string>( vb.Oid.ToString(), vb.Value.ToString() ) );
						}
					}
					else
					{
						Oid oid = new Oid( paramPath );

						// A direct hit is keyed by the OID the agent returned.
						Vb vb = _driver.GetSnmpManager().Get( oid );
						if ( vb != null )
						{
							response.Add( new KeyValuePair<string, string>( vb.Oid.ToString(), vb.Value.ToString() ) );
						}
						else
						{
							// Fallback for a scalar requested without its .0 instance. A GetNext
							// from 1.3.6.1.2.1.1.1 returns 1.3.6.1.2.1.1.1.0, which matches, so
							// the value is keyed by the requested path 1.3.6.1.2.1.1.1. Any other
							// next OID adds nothing.
							vb = _driver.GetSnmpManager().GetNext( oid );
							if ( vb != null && vb.Oid.ToString() == oid.ToString() + ".0" )
							{
								response.Add( new KeyValuePair<string, string>( oid.ToString(), vb.Value.ToString() ) );
							}
						}
					}
				}

				// Paths that got no value are simply missing from the list, so callers detect them
				// by counting results.
				return response;
			}

			public void Abort()
			{
			}
		}


		private class TestConnectionCaller : AsyncCommand.Caller
		{
			private SnmpDriver _driver;

			private GetParamsRequest _request;

			public TestConnectionCaller( SnmpDriver driver )
			: base( null )
			{
				_driver = driver;
			}

			public override Response Call( Command command )
			{
				// A stopped driver is reported through GetTestConnectionError as
				// InvalidParameters, without any network traffic.
				if ( ! _driver.IsStarted() )
				{
					SystemLog.Error( string.Format( "SnmpDriver.TestConnection: driver is not started" ) );
					return _driver.NewResponse( command, _driver.GetTestConnectionError( new Error( Error.Codes.InvalidParameters ) ) );
				}

				// create parameters
				List<string> parameterPaths = new List<string>();
				parameterPaths.Add( TestConnection_ParamPath );

				List<Variable> parameters = new List<Variable>();
				// Kept in _request while the read runs, so Abort can reach it.
				_request = new GetParamsRequest( _driver, "SnmpDriver.TestConnection", parameterPaths, includeDefinitions: false );
				Exception catchedException;
				Error error = _request.GetResponse( parameters, out catchedException );
				_request = null;

				if ( Error.IsError( error ) )
				{
					return _driver.NewResponse( command, _driver.GetTestConnectionError( error ) );
				}
				// A device that does not answer still gets success from GetResponse with an empty
				// list, so an empty result is the no-reply case and is reported as IO.
				if ( parameters.Count == 0 )
				{
					return _driver.NewResponse( command, new Error( Error.Codes.IO ) );
				}

				return _driver.NewOkResponse( command );
			}

			public override void Abort()
			{
				// _request is null outside Call, and the empty catch absorbs that case; the base
				// Abort always runs.
				try { _request.Abort(); } catch { }
				base.Abort();
			}
		}
	}
}
