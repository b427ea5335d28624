/*
 * Sends one command to a remote server over an XML connection and returns the server's matching
 * response. If the client is not already started, ExecuteRemoteCommand starts it for this one
 * call, waits PreStopDelay milliseconds after the exchange, and then stops it again. A client the
 * caller started beforehand is left running. The write and read happen together under a lock on
 * the instance. Errors are logged, and then thrown unless a subclass overrides ThrowErrorResponses
 * to return false.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Obnenex
{
  /* RcCommandClient -----------------------------------------------------------
   */
  /// <summary>
  /// Client to execute command
  /// </summary>
  public class RcCommandClient : RcClient
  {
    #region ToString
    public override string ToString()
    {
      return ThisString;
    }
    private string ThisString
    {
      get
      {
        return String.Format(
          "RcCommandClient( {0}, {1} )", this.Hostname, this.Port );
      }
    }
    #endregion /* ToString */

    #region Initialization
    private bool _disposed = false;
    private int  _preStopDelay;
    public  const int DefaultPreStopDelay = 500;

    /// <summary>
    /// preStopDelay is the number of milliseconds slept before stopping a connection that
    /// ExecuteRemoteCommand opened itself.
    /// </summary>
    public RcCommandClient
      ( string hostname, int port, int preStopDelay = RcCommandClient.DefaultPreStopDelay, Log log = null )
      : base( hostname, port, new RcXmlConnectionFactory(), log )
    {
      _preStopDelay = preStopDelay;
    }
    #endregion /* Initialization */
    
    /* Dispose --------------------------------------------------------------
     */    
    protected override void Dispose( bool disposing )
    {
      // The flag makes Stop run only on the first Dispose call, while base.Dispose is still called
      // every time.
      if( !_disposed )
      {
        if( disposing )
          Stop();
      
        _disposed = true;
      }
      base.Dispose( disposing );
    }
    /* Destructor -----------------------------------------------------------
     */
    ~RcCommandClient()
    {
      // Reached only when Dispose was never called, so this logs a warning and stops through the
      // private StopThis instead of the virtual Stop.
      if( !_disposed )
      {
        SystemLog.Warning(
          String.Format( "Obnenex.~RcCommandClient: not disposed!" ) );
        StopThis();
      }
    }
    ///<summary>Delay between receiving the response
    /// and stopping the connection (default: 500ms)
    /// </summary>
    public int PreStopDelay
    {
      get { return _preStopDelay; }
    }
    
    #region Start/Stop
    public override void Stop()
    {
      // Stop forwards to the non-virtual StopThis, which lets the finalizer stop the connection
      // without invoking a derived class's override.
      StopThis();
    }
    private void StopThis()
    {
      base.Stop();
    }
    #endregion /* Start/Stop */

    /* ExecuteRemoteCommand -------------------------------------------------
     * returns the result
     */
    public Response ExecuteRemoteCommand
      ( Command command, int responseTimeout = -1 )
    {
      string ID = String.Format( "{0}.ExecuteRemoteCommand( Command( {1}, {2} ), {3} )"
        , this, command.Service, command.Function, responseTimeout );
      LogDebug( ID );
      // wasStarted records whether the caller started the client; only when it was false does this
      // call start it and stop it at the end. A failed start is logged and returns null without
      // throwing.
      bool wasStarted = this.IsStarted();
      if( !wasStarted )
      {
        if( !Start() )
        {
          LogError(
            String.Format( "{0}: failed to start", ID ) );
          return null;
        }
      }
      
      Response response = null;
      string errorString = null;
      if( HasConnection() )
      {
        command.Encode();
        RcXmlData commandResponse = null;
        // Locking over both Write and Read pairs each written command with the next read on this
        // instance. Any exception is swallowed and leaves commandResponse null, which is then
        // reported as "no response".
        lock( this )
        {
          try
          {
            using( RcXmlData commandData = new RcXmlData( null, command.Xml ) )
            {
              Write( commandData );
    
              // A timeout of 0 only sends the command; the checks after the lock are skipped too,
              // so the call returns null with no error.
              if( responseTimeout != 0 )
              {
                commandResponse = Read( responseTimeout ) as RcXmlData;
              }
            }
          }
          catch {}
        }
        if( responseTimeout != 0 )
        {
          if( commandResponse != null )
          {
            response = Message.Decode( commandResponse.Data ) as Response;
            // A reply is accepted only if it decodes as a Response that echoes the command's
            // Service and Function; for example, a reply for another function is logged as invalid
            // and null is returned. A matching reply that is not OK is still returned, but its
            // text becomes the error.
            if(   response != null
              && response.Service  == command.Service
              && response.Function == command.Function )
            {
              if( !response.IsOK() )
                errorString = response.ToString();
            }
            else
            {
              string responseString = commandResponse.Data.WriteText( false );
              errorString =
                String.Format( "{0}: invalid response {1}", ID, responseString );
              response = null;
            }
            // Only the decoded Response is kept, so the raw data is disposed here and any error
            // from disposing it is ignored.
            try { commandResponse.Dispose(); } catch {}
            commandResponse = null;
          }
          else
          {
            errorString = String.Format( "{0}: no response", ID );
          }
        }
      }
      else
      {
        errorString = String.Format( "{0}: no connection", ID );
      }
      if( !String.IsNullOrEmpty( errorString ) )
        LogError( errorString );

      // Give the server a chance to receive the response from the module.
      if( !wasStarted )
      {
        System.Threading.Thread.Sleep( _preStopDelay );
        Stop();
      }
    
      // The exception is thrown after the self-started connection has been stopped. When
      // ThrowErrorResponses is false, the caller gets null or a non-OK Response instead.
      if( !String.IsNullOrEmpty( errorString ) && ThrowErrorResponses() )
        throw new Exception( errorString );

      return response;
    }
    /* ThrowErrorResponses --------------------------------------------------
     * If an error response is received, override this function to
     * specify if it must be thrown as an exception.
     */
    protected virtual bool ThrowErrorResponses()
    {
      // Returning true makes failed starts after connection, missing, invalid and non-OK responses
      // all surface as exceptions.
      return true;
    }
  }
}
