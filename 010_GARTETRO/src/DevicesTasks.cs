/*
 * Runs single device operations as AppTask objects: each constructor only stores its arguments,
 * and the work happens in Run. Most Run methods resolve an int handle through
 * Program.MainForm.Document.GetDeviceByHandle, check a Can... capability on the Device, then call
 * the Device or a MainForm method. A false return goes to Failed(), an exception to Failed(ex), an
 * unknown handle to InvalidDeviceHandle() and an unsupported operation to an OperationNotSupported
 * Error. Each Run ends with base.Run() whatever the outcome, and results are exposed through
 * properties that are meant to be read after Run. ToString describes the task and is embedded in
 * the error messages.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace GARTETRO
{
  // 'Device' related primitive tasks

  public class DeleteDeviceTask : AppTask
  {
    /// <summary>
    /// Handle given by the caller; Run resolves it only when it executes, so a device removed
    /// before then is reported rather than acted on.
    /// </summary>
    int _deviceHandle;
    /// <summary>
    /// Set by Run from the handle and null before Run or when the handle is unknown. ToString
    /// passes both values to DeviceString, so messages built after the lookup can describe the
    /// device.
    /// </summary>
    Device _device;

    public DeleteDeviceTask( int deviceHandle )
    {
      _deviceHandle = deviceHandle;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        // An unknown handle here gets an InvalidObject error whose message embeds ToString;
        // _device is null at that point, so DeviceString has only the handle to show.
        if ( _device != null )
        {
          // MainForm.DeleteDevice does the removal; its false return becomes Failed() with no
          // exception attached, while exceptions it throws reach the catch below.
          if ( !Program.MainForm.DeleteDevice( _device ) )
            Failed();
        }
        else
          Error = new Obnenex.Error( Obnenex.Error.Codes.InvalidObject, string.Format( "{0} failed: this device is not in the device list", this ) );
      }
      catch ( Exception ex ) { Failed( ex ); }
      // Reached on every path, including after a caught exception or a refusal, so the base class
      // always sees the task finish.
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "DeleteDeviceTask( {0} )", DeviceString( _deviceHandle, _device ) );
    }
  }

  public class GetDevicesTask : AppTask
  {
    /// <summary>
    /// Replaced by a new list on each Run, so a second Run does not append to the first result;
    /// null until Run executes.
    /// </summary>
    List<int> _deviceHandles;

    public GetDevicesTask()
    {
    }

    /// <summary>
    /// Returns the same list instance Run filled, so callers should read it only after Run has
    /// finished.
    /// </summary>
    public List<int> DeviceHandles { get { return _deviceHandles; } }

    public override void Run()
    {
      try 
      {
        _deviceHandles = new List<int>();
        // Copies only each device's Handle, in the order Document.Devices enumerates them; an
        // empty document gives an empty list, not null. If enumeration throws, Failed(ex) is
        // called and the list keeps the handles added before the exception.
        foreach ( Device device in Program.MainForm.Document.Devices )
          _deviceHandles.Add( device.Handle );
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "GetDevicesTask()" );
    }
  }

  public class GetSelectedDevicesTask : AppTask
  {
    List<int> _deviceHandles;

    public GetSelectedDevicesTask()
    {
    }

    public List<int> DeviceHandles { get { return _deviceHandles; } }

    public override void Run()
    {
      try
      {
        _deviceHandles = new List<int>();
        // Same pattern as GetDevicesTask, but the source is MainForm.GetSelectedDevices, so the
        // result depends on what that method returns at the moment Run executes.
        foreach ( Device device in Program.MainForm.GetSelectedDevices() )
          _deviceHandles.Add( device.Handle );
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "GetSelectedDevicesTask()" );
    }
  }

  public class GetDeviceByIPAddressTask : AppTask
  {
    string _ipAddressString;
    int _deviceHandle;

    public GetDeviceByIPAddressTask( string ipAddressString )
    {
      // Trim lets a value with leading or trailing spaces find the same device as the bare text; a
      // null argument throws here in the constructor, before Run.
      _ipAddressString = ipAddressString.Trim();
    }

    /// <summary>
    /// 0 means no device matched; a miss sets no Error, so callers must test the handle itself.
    /// </summary>
    public int DeviceHandle { get { return _deviceHandle; } }

    public override void Run()
    {
      try
      {
        // Reset before the lookup so a rerun that finds nothing, or throws, reports 0 instead of
        // the previous run's handle.
        _deviceHandle = 0;
        // The trimmed text is passed as is; this task does no parsing, so the matching rules
        // belong to Document.GetDeviceByIPAddress.
        Device device = Program.MainForm.Document.GetDeviceByIPAddress( _ipAddressString );
        if ( device != null )
          _deviceHandle = device.Handle;
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "GetDeviceByIPAddressTask( {0} )", _ipAddressString );
    }
  }

  public class WaitForDeviceConnectedTask : AppTask
  {
    int _deviceHandle;
    /// <summary>
    /// Zero or negative means one check with no waiting.
    /// </summary>
    int _millisecondsTimeout;
    Device _device;
    /// <summary>
    /// The last state read from the device; a timeout leaves it false and is not reported as an
    /// error, so callers read IsDeviceConnected rather than the task's error state.
    /// </summary>
    bool _isDeviceConnected;

    public WaitForDeviceConnectedTask( int deviceHandle, int millisecondsTimeout )
    {
      _deviceHandle = deviceHandle;
      _millisecondsTimeout = millisecondsTimeout;
    }

    public bool IsDeviceConnected()
    {
      return _isDeviceConnected;
    }

    public override void Run()
    {
      try
      {
        // An unknown handle leaves _device null, so the first IsConnected call below throws and
        // the catch reports it through Failed(ex).
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );

        // The deadline uses DateTime.Now. With a timeout of 0 or less stopTime equals the start
        // time, so the loop makes exactly one check; with 250 the deadline is 250 ms ahead and the
        // device is checked about every 10 ms.
        DateTime stopTime = DateTime.Now;
        if ( _millisecondsTimeout > 0 )
          stopTime = stopTime.Add( TimeSpan.FromMilliseconds( _millisecondsTimeout ) );

        while ( true )
        {
          _isDeviceConnected = _device.IsConnected();
          // The state is read before the deadline is tested, so even a zero timeout gets one real
          // check and the final state is recorded.
          if ( _isDeviceConnected || DateTime.Now >= stopTime )
            break;
          // The sleep blocks the calling thread between polls; the loop can pass the deadline by
          // up to one sleep plus one IsConnected call.
          System.Threading.Thread.Sleep( 10 );
        }
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "WaitForDeviceConnectedTask( {0}, {1} )", DeviceString( _deviceHandle, _device ), _millisecondsTimeout );
    }
  }

  public class RebootDeviceTask : AppTask
  {
    int _deviceHandle;
    Device _device;

    public RebootDeviceTask( int deviceHandle )
    {
      _deviceHandle = deviceHandle;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          // The capability is checked first; a device that can't reboot gets an
          // OperationNotSupported error and Reboot is never called.
          if ( _device.CanReboot() )
          {
            // A false return from Reboot is Failed() without an exception, while an exception from
            // Reboot goes to the outer catch and becomes Failed(ex).
            if ( !_device.Reboot() )
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't Reboot", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "RebootDeviceTask( {0} )", DeviceString( _deviceHandle, _device ) );
    }
  }

  public class IdentifyDeviceTask : AppTask
  {
    int _deviceHandle;
    Device _device;

    public IdentifyDeviceTask( int deviceHandle )
    {
      _deviceHandle = deviceHandle;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          // Same flow as RebootDeviceTask: Identify is attempted only when CanIdentify is true,
          // and a false return becomes Failed().
          if ( _device.CanIdentify() )
          {
            if ( !_device.Identify() )
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't Identify", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "IdentifyDeviceTask( {0} )", DeviceString( _deviceHandle, _device ) );
    }
  }

  public class GetDeviceNetworkSettingsTask : AppTask
  {
    int _deviceHandle;
    Device _device;
    Device.NetworkSettings _deviceNetworkSettings;

    public GetDeviceNetworkSettingsTask( int deviceHandle )
    {
      _deviceHandle = deviceHandle;
    }

    /// <summary>
    /// Null when the handle is unknown, the device refuses, or Run has not executed yet.
    /// </summary>
    public Device.NetworkSettings DeviceNetworkSettings { get { return _deviceNetworkSettings; } }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          // The object from GetNetworkSettings is stored as returned; no Failed() call depends on
          // its value, so only an exception from the call counts as a failure.
          if ( _device.CanGetNetworkSettings() )
            _deviceNetworkSettings = _device.GetNetworkSettings();
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't report network settings", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "GetDeviceNetworkSettingsTask( {0} )", DeviceString( _deviceHandle, _device ) );
    }
  }

  public class ChangeDeviceNetworkSettingsTask : AppTask
  {
    int _deviceHandle;
    bool _dhcp;
    string _ipAddressString;
    System.Net.IPAddress _ipAddress;
    string _subnetMaskString;
    System.Net.IPAddress _subnetMask;
    string _defaultGatewayString;
    System.Net.IPAddress _defaultGateway;
    /// <summary>
    /// Set by the constructor when any address string fails to parse; Run checks it first and
    /// refuses without looking up or contacting the device.
    /// </summary>
    bool _invalidArguments;
    Device _device;

    public ChangeDeviceNetworkSettingsTask( int deviceHandle,
      bool dhcp,
      string ipAddressString,
      string subnetMaskString,
      string defaultGatewayString )
    {
      _deviceHandle = deviceHandle;
      _dhcp = dhcp;
      _ipAddressString = ipAddressString;
      try
      {
        // With DHCP none of the three addresses is parsed and all stay null, so the strings are
        // not validated. Without DHCP, IPAddress.Parse throws on null or malformed text, and the
        // exception only sets the flag. Each address has its own try, so one bad value does not
        // stop the others from being parsed.
        _ipAddress = _dhcp ? null : System.Net.IPAddress.Parse( _ipAddressString );
      }
      catch
      {
        _invalidArguments = true;
      }
      _subnetMaskString = subnetMaskString;
      try
      {
        _subnetMask = _dhcp ? null : System.Net.IPAddress.Parse( _subnetMaskString );
      }
      catch
      {
        _invalidArguments = true;
      }
      _defaultGatewayString = defaultGatewayString;
      try
      {
        _defaultGateway = _dhcp ? null : System.Net.IPAddress.Parse( _defaultGatewayString );
      }
      catch
      {
        _invalidArguments = true;
      }
    }

    public override void Run()
    {
      // Invalid arguments are refused without contacting the device; base.Run still completes the
      // task.
      if ( _invalidArguments )
      {
        Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: invalid arguments", this ) );
        base.Run();
        return;
      }
      try
      {
        // Looked up only after argument validation has passed, so a refusal for invalid arguments
        // leaves _device null and ToString shows only the handle.
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.CanChangeNetworkSettings() )
          {
            // get device info
            System.Net.IPAddress ipAddress = _device.IPAddress;
            // The info is read before the change because the old Device entry is removed
            // afterwards and the new one is built only from these copies. A null GetInfo result
            // gives null strings and port -1.
            Device.Info deviceInfo = _device.GetInfo();
            string deviceName = ( deviceInfo != null ) ? deviceInfo.Name : null;
            int devicePort = ( deviceInfo != null ) ? deviceInfo.Port : -1;
            string username = ( deviceInfo != null ) ? deviceInfo.Username : null;
            string password = ( deviceInfo != null ) ? deviceInfo.Password : null;
            string modelName = ( deviceInfo != null ) ? deviceInfo.ModelName : null;
            string productType = ( deviceInfo != null ) ? deviceInfo.ProductType : null;
            string serialNumber = ( deviceInfo != null ) ? deviceInfo.SerialNumber : null;
            string macAddress = ( deviceInfo != null ) ? deviceInfo.MacAddress : null;
            string firmwareVersion = ( deviceInfo != null ) ? deviceInfo.FirmwareVersion : null;
            deviceInfo = null;

            bool newDhcp = _dhcp;
            // With DHCP the new address is unknown, so the old address is kept for the new entry.
            System.Net.IPAddress newIPAddress = newDhcp ? ipAddress : _ipAddress;
            // Under DHCP the mask and gateway are null, because the constructor never parsed them.
            System.Net.IPAddress newSubnetMask = _subnetMask;
            System.Net.IPAddress newDefaultGateway = _defaultGateway;

            // The new entry is created passive exactly when DHCP is chosen.
            bool newPassive = newDhcp;

            // create new detectedDevice and device
            DeviceDetector.DetectedDevice detectedDevice = null;
            // For a device that came from detection, a clone of its DetectedDevice is updated with
            // the new settings and the copied info, and it later builds the new Device.
            if ( _device.HasDetectedDevice() )
            {
              detectedDevice = _device.DetectedDevice.Clone() as DeviceDetector.DetectedDevice;
              detectedDevice.Dhcp = newDhcp;
              detectedDevice.IPAddress = newIPAddress;
              detectedDevice.SubnetMask = newSubnetMask;
              detectedDevice.DefaultGateway = newDefaultGateway;
              detectedDevice.Name = deviceName;
              detectedDevice.Port = devicePort;
              detectedDevice.Username = username;
              detectedDevice.Password = password;
              detectedDevice.ModelName = modelName;
              detectedDevice.ProductType = productType;
              detectedDevice.SerialNumber = serialNumber;
              detectedDevice.MacAddress = macAddress;
              detectedDevice.FirmwareVersion = firmwareVersion;
            }
            // The device receives the requested values as given, so under DHCP it gets null
            // addresses. newIPAddress, which keeps the old address under DHCP, is used only for
            // the new document entry.
            var newNetworkSettings = new Device.NetworkSettings( _device, _dhcp, _ipAddress, _subnetMask, _defaultGateway );
            // The document changes only when the device accepts the settings. The old entry is
            // removed before the new one is added, and the task keeps no reference to the new
            // Device, so it exposes no handle for it.
            if ( _device.ChangeNetworkSettings( newNetworkSettings ) )
            {
              Program.MainForm.Document.RemoveDevice( _device, true );
              // A detected device is rebuilt from the updated clone; any other device goes through
              // the long constructor, with the address passed as text and null for the last two
              // arguments.
              Device newDevice = ( detectedDevice != null ? new Device( detectedDevice, newPassive ) :
                new Device( deviceName, newIPAddress.ToString(), devicePort, username, password, newPassive, modelName, productType, serialNumber, macAddress, newSubnetMask, newDefaultGateway, firmwareVersion, null, null ) );
              Program.MainForm.Document.AddDevice( newDevice, true );
            }
            else
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't change network settings", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      // Shows the raw argument strings rather than parsed addresses, so invalid input appears
      // exactly as typed in the refusal message.
      return string.Format( "ChangeDeviceNetworkSettingsTask( {0}, {1} )", DeviceString( _deviceHandle, _device ), string.Format( "{0}, {1}, {2}, {3}", _dhcp, _ipAddressString, _subnetMaskString, _defaultGatewayString ) );
    }
  }

  public class ChangeDevicePasswordTask : AppTask
  {
    int _deviceHandle;
    string _newPassword;
    Device _device;

    public ChangeDevicePasswordTask( int deviceHandle, string newPassword )
    {
      _deviceHandle = deviceHandle;
      _newPassword = newPassword;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.CanChangePassword() )
          {
            // The capability is checked on the Device, but the change itself goes through
            // MainForm.ChangeDevicePassword, whose false return becomes Failed().
            if ( !Program.MainForm.ChangeDevicePassword( _device, _newPassword ) )
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't change password", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      // The password is replaced by "****", so error messages built from this task through
      // ToString do not contain it.
      return string.Format( "ChangeDevicePasswordTask( {0}, {1} )", DeviceString( _deviceHandle, _device ), "****" );
    }
  }

  public class GetDeviceParametersTask : AppTask
  {
    int _deviceHandle;
    string _paramsPath;
    bool _update;
    bool _includeDefinitions;
    Device _device;
    List<Obnenex.Variable> _variables;
    /// <summary>
    /// The text form of the result: one "path=value" line per variable, each ending in \n, with
    /// paths from GetPath('.').
    /// </summary>
    string _deviceParameters;

    public GetDeviceParametersTask( int deviceHandle, string paramsPath, bool update = false, bool includeDefinitions = false )
    {
      _deviceHandle = deviceHandle;
      _paramsPath = paramsPath;
      _update = update;
      _includeDefinitions = includeDefinitions;
    }

    public List<Obnenex.Variable> Variables { get { return _variables; } }
    public string DeviceParameters { get { return _deviceParameters; } }

    public override void Run()
    {
      try
      {
        // Both results are cleared first, so a refused or failed rerun does not leave the previous
        // run's data in the properties.
        _variables = null;
        _deviceParameters = null;

        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.CanGetParameters() )
          {
            try
            {
              // Exceptions from GetParameters are swallowed here, so a throwing call and a null
              // return both end in the same Failed() below, with no exception passed on.
              _variables = _device.GetParameters( new List<string> { _paramsPath }, _update, _includeDefinitions );
            }
            catch ( Exception )
            { }
            if ( _variables != null )
            {
              System.Text.StringBuilder sb = new System.Text.StringBuilder();
              // For example, variables whose GetPath('.') gives "A.B" and "A.C", with values 1 and
              // 2, produce "A.B=1\nA.C=2\n". An empty list gives an empty string and is not
              // treated as a failure.
              foreach ( Obnenex.Variable v in _variables )
                sb.AppendFormat( "{0}={1}\n", v.GetPath( '.' ), v.Value.CastToString().Value );
              _deviceParameters = sb.ToString();
            }
            else
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't get parameters", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "GetDeviceParametersTask( {0}, {1} )", DeviceString( _deviceHandle, _device ), _paramsPath );
    }
  }

  public class GetDeviceParameterTask : AppTask
  {
    int _deviceHandle;
    string _paramPath;
    bool _update;
    bool _includeDefinitions;
    Device _device;
    List<Obnenex.Variable> _variables;
    string _valueString;

    public GetDeviceParameterTask( int deviceHandle, string paramPath, bool update = false, bool includeDefinitions = false )
    {
      _deviceHandle = deviceHandle;
      _paramPath = paramPath;
      _update = update;
      _includeDefinitions = includeDefinitions;
    }

    public List<Obnenex.Variable> Variables { get { return _variables; } }
    public string ValueString { get { return _valueString; } }

    public override void Run()
    {
      try
      {
        _variables = null;
        _valueString = null;

        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.CanGetParameters() )
          {
            try
            {
              // The single path is wrapped in a one-element list; the flags go to GetParameters
              // unchanged.
              _variables = _device.GetParameters( new List<string> { _paramPath }, _update, _includeDefinitions );
            }
            catch ( Exception )
            { }
            if ( _variables != null )
            {
              // Succeeds only with exactly one variable whose dotted path equals the request after
              // ToLower. Asking for "Image.Contrast" and getting back "image.contrast" succeeds,
              // while zero results, extra results or a different path call Failed() and leave
              // ValueString null.
              if ( ( _variables.Count == 1 ) && ( _variables[0].GetPath( '.' ).ToLower() == _paramPath.ToLower() ) )
                _valueString = _variables[0].Value.CastToString().Value;
              else
                Failed();
            }
            else
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't get parameters", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "GetDeviceParameterTask( {0}, {1} )", DeviceString( _deviceHandle, _device ), _paramPath );
    }
  }

  public class WriteDeviceParameterTask : AppTask
  {
    int _deviceHandle;
    string _paramPath;
    string _value;
    Device _device;
    List<Obnenex.Variable> _variables;
    string _valueString;

    public WriteDeviceParameterTask( int deviceHandle, string paramPath, string value )
    {
      _deviceHandle = deviceHandle;
      _paramPath = paramPath;
      _value = value;
    }

    public List<Obnenex.Variable> Variables { get { return _variables; } }
    public string ValueString { get { return _valueString; } }

    public override void Run()
    {
      try
      {
        _variables = null;
        _valueString = null;

        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.CanWriteParameters() )
          {
            try
            {
              // The value is wrapped as a StringValue whatever the parameter's type, so any
              // conversion is left to WriteParameters.
              _variables = _device.WriteParameters( new List<Obnenex.Variable> { new Obnenex.Variable( _paramPath, new Obnenex.StringValue( _value ) ) } );
            }
            catch ( Exception )
            { }
            // Exceptions from WriteParameters were swallowed above, so they arrive here as a null
            // list and end in Failed() without the exception.
            if ( _variables != null )
            {
              // Checked the same way as GetDeviceParameterTask; ValueString comes from the
              // returned variable, not from the text that was sent.
              if ( ( _variables.Count == 1 ) && ( _variables[0].GetPath( '.' ).ToLower() == _paramPath.ToLower() ) )
                _valueString = _variables[0].Value.CastToString().Value;
              else
                Failed();
            }
            else
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't write parameters", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "WriteDeviceParameterTask( {0}, {1} )", DeviceString( _deviceHandle, _device ), _paramPath );
    }
  }

  public class AddDeviceParameterToLoggingTask : AppTask
  {
    int _deviceHandle;
    string _paramPath;
    Device _device;

    public AddDeviceParameterToLoggingTask( int deviceHandle, string paramPath )
    {
      _deviceHandle = deviceHandle;
      _paramPath = paramPath;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          // The logging change is handled by MainForm.AddDeviceParameterToLogging; this task only
          // checks the handle and turns a false return into Failed().
          if ( !Program.MainForm.AddDeviceParameterToLogging( _device, _paramPath ) )
            Failed();
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "AddDeviceParameterToLoggingTask( {0}, {1} )", DeviceString( _deviceHandle, _device ), _paramPath );
    }
  }

  public class RemoveDeviceParameterFromLoggingTask : AppTask
  {
    int _deviceHandle;
    string _paramPath;
    Device _device;

    public RemoveDeviceParameterFromLoggingTask( int deviceHandle, string paramPath )
    {
      _deviceHandle = deviceHandle;
      _paramPath = paramPath;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          // Mirrors AddDeviceParameterToLoggingTask: MainForm does the work and a false return
          // becomes Failed().
          if ( !Program.MainForm.RemoveDeviceParameterFromLogging( _device, _paramPath ) )
            Failed();
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "RemoveDeviceParameterFromLoggingTask( {0}, {1} )", DeviceString( _deviceHandle, _device ), _paramPath );
    }
  }

  public class StartParameterLoggingTask : AppTask
  {
    string _filename;
    int _loggingInterval;

    public StartParameterLoggingTask( string filename, int loggingInterval )
    {
      _filename = filename;
      _loggingInterval = loggingInterval;
    }

    public override void Run()
    {
      try
      {
        // The file name and interval are passed to MainForm.StartParameterLogging without any
        // checks, so their units and validation belong there.
        if ( !Program.MainForm.StartParameterLogging( _filename, _loggingInterval ) )
          Failed();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "StartParameterLoggingTask( {0}, {1} )", _filename, _loggingInterval );
    }
  }

  public class StopParameterLoggingTask : AppTask
  {
    public StopParameterLoggingTask()
    {
    }

    public override void Run()
    {
      try
      {
        // Takes no arguments; a false return from MainForm.StopParameterLogging becomes Failed().
        if ( !Program.MainForm.StopParameterLogging() )
          Failed();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "StopParameterLoggingTask()" );
    }
  }

  public class ShowDeviceVideoTask : AppTask
  {
    int _deviceHandle;
    /// <summary>
    /// Optional; when null or empty, Run asks the device for a URI instead.
    /// </summary>
    string _rtspUri;
    Device _device;

    public ShowDeviceVideoTask( int deviceHandle, string rtspUri = null )
    {
      _deviceHandle = deviceHandle;
      _rtspUri = rtspUri;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          // A URI from the caller skips IsVideoSupported and CanGetRtspUris and goes straight to
          // ShowVideo.
          string chosenRtspUri = _rtspUri;
          if ( string.IsNullOrEmpty( chosenRtspUri ) )
          {
            if ( _device.IsVideoSupported() )
            {
              if ( _device.CanGetRtspUris() )
              {
                List<string> deviceVideoRtspUris = null;
                try
                {
                  // The first URI returned for the listed format names is chosen. Exceptions while
                  // listing are swallowed, so they end in the "no MPEG RTSP URI's" refusal rather
                  // than Failed(ex).
                  deviceVideoRtspUris = _device.GetVideoRtspUris( -1, new List<string> { "h264", "h.264", "mpeg4", "mpeg-4", "mpeg2", "mpeg-2" } );
                }
                catch ( Exception )
                { }
                if ( ( deviceVideoRtspUris != null ) && ( deviceVideoRtspUris.Count > 0 ) )
                  chosenRtspUri = deviceVideoRtspUris[0];
                else
                  Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device has no MPEG RTSP URI's", this ) );
              }
              else
                Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't get RTSP URI's", this ) );
            }
            else
              Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't show video", this ) );
          }

          // Every refusal above leaves chosenRtspUri null or empty, so this check is what skips
          // ShowVideo once an Error has been set.
          if ( !string.IsNullOrEmpty( chosenRtspUri ) )
          {
            // Only a false return from ShowVideo counts as Failed(); exceptions from it reach the
            // outer catch.
            if ( !Program.MainForm.ShowVideo( _device, chosenRtspUri, true ) )
              Failed();
          }
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "ShowDeviceVideoTask( {0} )", DeviceString( _deviceHandle, _device ) );
    }
  }

  public class GetDeviceVideoRtspUrisTask : AppTask
  {
    int _deviceHandle;
    Device _device;
    List<string> _deviceVideoRtspUris;

    public GetDeviceVideoRtspUrisTask( int deviceHandle )
    {
      _deviceHandle = deviceHandle;
    }

    public List<string> DeviceVideoRtspUris { get { return _deviceVideoRtspUris; } }

    public override void Run()
    {
      try
      {
        // Cleared first so the property is null when the handle is unknown or the device refuses.
        _deviceVideoRtspUris = null;
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.IsVideoSupported() )
          {
            if ( _device.CanGetRtspUris() )
            {
              try
              {
                // No format names are passed here, unlike the single-URI tasks, so the whole list
                // GetVideoRtspUris returns is kept.
                _deviceVideoRtspUris = _device.GetVideoRtspUris( -1 );
              }
              catch ( Exception )
              { }
              // A swallowed exception and an empty list both end in Failed(); after an empty list
              // the property still returns that empty list rather than null.
              if ( ( _deviceVideoRtspUris == null ) || ( _deviceVideoRtspUris.Count <= 0) )
                Failed();
            }
            else
              Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't get RTSP URI's", this ) );
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't show video", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "GetDeviceVideoRtspUrisTask( {0} )", DeviceString( _deviceHandle, _device ) );
    }
  }

  public class GetDeviceVideoRtspUriTask : AppTask
  {
    int _deviceHandle;
    Device _device;
    string _deviceVideoRtspUri;

    public GetDeviceVideoRtspUriTask( int deviceHandle )
    {
      _deviceHandle = deviceHandle;
    }

    public string DeviceVideoRtspUri { get { return _deviceVideoRtspUri; } }

    public override void Run()
    {
      try
      {
        _deviceVideoRtspUri = null;
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.IsVideoSupported() )
          {
            if ( _device.CanGetRtspUris() )
            {
              // Same format names as ShowDeviceVideoTask, with the first result taken, so this
              // reports the URI that task would show when given no URI.
              List<string> supportedVideoFormats = new List<string> { "h264", "h.264", "mpeg4", "mpeg-4", "mpeg2", "mpeg-2" };
              List <string> deviceVideoRtspUris = null;
              try
              {
                deviceVideoRtspUris = _device.GetVideoRtspUris( -1, supportedVideoFormats );
              }
              catch ( Exception )
              { }
              // An empty or null list, including one caused by a swallowed exception, leaves the
              // property null and calls Failed().
              if ( ( deviceVideoRtspUris != null ) && ( deviceVideoRtspUris.Count > 0 ) )
                _deviceVideoRtspUri = deviceVideoRtspUris[0];
              else
                Failed();
            }
            else
              Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't get RTSP URI's", this ) );
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't show video", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "GetDeviceVideoRtspUriTask( {0} )", DeviceString( _deviceHandle, _device ) );
    }
  }

  public class PtzContinuousMoveTask : AppTask
  {
    int _deviceHandle;
    /// <summary>
    /// Speeds arrive as text; a null or empty string leaves that part of the command out.
    /// </summary>
    string _panSpeed;
    string _tiltSpeed;
    string _zoomSpeed;
    Device _device;

    public PtzContinuousMoveTask( int deviceHandle,
      string panSpeed,
      string tiltSpeed,
      string zoomSpeed )
    {
      _deviceHandle = deviceHandle;
      _panSpeed = panSpeed;
      _tiltSpeed = tiltSpeed;
      _zoomSpeed = zoomSpeed;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.CanPtzContinuousMove() )
          {
            Obnenex.Vector2D panTiltVelocity = null;
            // Pan and tilt form one vector, built when either string is given. The success flag of
            // TryToDouble is ignored, so a missing or unparsable component takes whatever value
            // TryToDouble leaves in its out argument.
            if ( ( !string.IsNullOrEmpty( _panSpeed ) ) || ( !string.IsNullOrEmpty( _tiltSpeed ) ) )
            {
              double panVelocity = 0.0;
              new Obnenex.ValueString( _panSpeed ).TryToDouble( out panVelocity );
              double tiltVelocity = 0.0;
              new Obnenex.ValueString( _tiltSpeed ).TryToDouble( out tiltVelocity );
              // Each speed goes through the GuiSpace ConvertToGeneric converter for its axis
              // before the vector is built, so callers supply values in the units those converters
              // take.
              panVelocity = Obnenex.GuiSpace.Pan.Speed.ConvertToGeneric( panVelocity );
              tiltVelocity = Obnenex.GuiSpace.Tilt.Speed.ConvertToGeneric( tiltVelocity );
              panTiltVelocity = new Obnenex.Vector2D( panVelocity, tiltVelocity );
            }

            Obnenex.Vector1D zoomVelocity = null;
            // Zoom does not depend on pan and tilt; with an empty zoom string the vector stays
            // null and PtzSpeed receives null for it.
            if ( !string.IsNullOrEmpty( _zoomSpeed ) )
            {
              double z = 0.0;
              new Obnenex.ValueString( _zoomSpeed ).TryToDouble( out z );
              z = Obnenex.GuiSpace.Zoom.Speed.ConvertToGeneric( z );
              zoomVelocity = new Obnenex.Vector1D( z );
            }

            // Either part of PtzSpeed may be null; with all three strings empty, both parts are
            // null and the move is still sent.
            Obnenex.PtzSpeed ptzSpeed = new Obnenex.PtzSpeed( panTiltVelocity, zoomVelocity );
            if ( !_device.PtzContinuousMove( ptzSpeed ) )
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't PtzContinuousMove", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "PtzContinuousMoveTask( {0}, {1}, {2}, {3} )", DeviceString( _deviceHandle, _device ), _panSpeed, _tiltSpeed, _zoomSpeed );
    }
  }

  public class PtzAbsoluteMoveTask : AppTask
  {
    int _deviceHandle;
    string _panPosition;
    string _tiltPosition;
    string _zoomPosition;
    Device _device;

    public PtzAbsoluteMoveTask( int deviceHandle, 
      string panPosition,
      string tiltPosition,
      string zoomPosition )
    {
      _deviceHandle = deviceHandle;
      _panPosition = panPosition;
      _tiltPosition = tiltPosition;
      _zoomPosition = zoomPosition;
    }

    public override void Run()
    {
      try
      {
        _device = Program.MainForm.Document.GetDeviceByHandle( _deviceHandle );
        if ( _device != null )
        {
          if ( _device.CanPtzAbsoluteMove() )
          {
            Obnenex.Vector2D panTiltDirection = null;
            // Built as in PtzContinuousMoveTask: one pan/tilt vector when either string is given,
            // with the TryToDouble result flags ignored.
            if ( ( !string.IsNullOrEmpty( _panPosition ) ) || ( !string.IsNullOrEmpty( _tiltPosition ) ) )
            {
              double panDirection = 0.0;
              new Obnenex.ValueString( _panPosition ).TryToDouble( out panDirection );
              double tiltDirection = 0.0;
              new Obnenex.ValueString( _tiltPosition ).TryToDouble( out tiltDirection );
              // The pan and tilt position converters take an extra false argument, and the zoom
              // converter below takes none.
              panDirection = Obnenex.GuiSpace.Pan.Position.ConvertToGeneric( panDirection, false );
              tiltDirection = Obnenex.GuiSpace.Tilt.Position.ConvertToGeneric( tiltDirection, false );
              panTiltDirection = new Obnenex.Vector2D( panDirection, tiltDirection );
            }

            Obnenex.Vector1D zoomDirection = null;
            if ( !string.IsNullOrEmpty( _zoomPosition ) )
            {
              double z = 0.0;
              new Obnenex.ValueString( _zoomPosition ).TryToDouble( out z );
              z = Obnenex.GuiSpace.Zoom.Position.ConvertToGeneric( z );
              zoomDirection = new Obnenex.Vector1D( z );
            }

            Obnenex.PtzVector ptzPosition = new Obnenex.PtzVector( panTiltDirection, zoomDirection );
            // Stays null, so every absolute move is sent without a speed.
            Obnenex.PtzSpeed ptzSpeed = null;
            if ( !_device.PtzAbsoluteMove( ptzPosition, ptzSpeed ) )
              Failed();
          }
          else
            Error = new Obnenex.Error( Obnenex.Error.Codes.OperationNotSupported, string.Format( "{0} refused: this device can't PtzAbsoluteMove", this ) );
        }
        else
          InvalidDeviceHandle();
      }
      catch ( Exception ex ) { Failed( ex ); }
      base.Run();
    }

    public override string ToString()
    {
      return string.Format( "PtzAbsoluteMoveTask( {0}, {1}, {2}, {3} )", DeviceString( _deviceHandle, _device ), _panPosition, _tiltPosition, _zoomPosition );
    }
  }
}
