/*
 * Receives encoded commands from clients and executes each one whose sending connection holds the
 * right the command requires; other commands get a "Not allowed" response. ExecuteReceivedCommand
 * handles one item read from the server. Setting AutoExecuteReceivedCommandEnabled to true starts
 * a background MyThread whose callback calls ExecuteReceivedCommand and then sleeps 10 ms.
 * Stopping the server first disables that thread and then stops the base server.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;

namespace Obnenex
{
  /* RcCommandServer -----------------------------------------------------------
   */
  /// <summary>
  /// Server to execute commands
  /// </summary>
  public class RcCommandServer : RcServer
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
          "RcCommandServer( {0}, {1} )", this.Localaddr, this.Port );
      }
    }
    #endregion /* ToString */

    #region Initialization
    /// <summary>
    /// The field is non-null exactly while automatic execution is enabled, and the property getter
    /// derives that state from it.
    /// </summary>
    private MyThread        _commandReceiverThread = null;
    private bool            _disposed = false;

    public RcCommandServer( IPAddress localAddr, int port, Log log = null )
      : base( localAddr, port, new RcXmlConnectionFactory(), log ) {}
    
    public RcCommandServer
      ( IPAddress localAddr, int port
      , User.Manager userManager, Log log = null
      )
      : base( localAddr, port, new RcXmlConnectionFactory(), userManager, log ) {}
    #endregion /* Initialization */

    /* Dispose --------------------------------------------------------------
     */
    protected override void Dispose( bool disposing )
    {
      // The flag makes Stop run only on the first Dispose call, while base.Dispose is always
      // called.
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
    ~RcCommandServer()
    {
      // Reached only without a prior Dispose; it logs a warning and stops through the private
      // StopThis, bypassing any override of Stop.
      if( !_disposed )
      {
        SystemLog.Warning(
          String.Format( "Obnenex.~RcCommandServer: not disposed!" ) );
        StopThis();
      }
    }

    #region Start/Stop
    /* Stop ---------------------------------------------------------------
     */
    public override void Stop()
    {
      StopThis();
    }
    private void StopThis()
    {
      // The receiver thread is stopped and disposed before base.Stop runs.
      AutoExecuteReceivedCommandEnabled = false;
      base.Stop();
    }
    #endregion /* Start/Stop */

    #region AutoExecuteReceivedCommandEnabled
    /* ExecuteReceivedCommand -----------------------------------------------
     */
    public void ExecuteReceivedCommand()
    {
      // The read item is disposed at the end of the using block. Items that are not RcXmlData, or
      // that do not decode to a Command, are dropped without any reply.
      using( RcData data = this.Read() )
      {
        RcXmlData rcData = data as RcXmlData;
        if( rcData != null )
        {
          Command command = Message.Decode( rcData.Data ) as Command;
          if( command != null )
          {
            // Check the user rights
            if( rcData.Connection.HasRight( command.GetRequiredRight() ) )
            {
              // An allowed command executes itself on the server side, receiving this server, the
              // sending connection and the log, so any reply is written by the command itself.
              this.LogInfo( String.Format( "from {0}, execute {1}"
                , rcData.RemoteEndPointString, command ) );
              
              command.ServerSideExecute
                ( this, rcData.Connection as RcXmlConnection, this.Log );
            }
            else
            {
              this.LogWarning( String.Format( "from {0}, execute {1}: Not allowed"
                , rcData.RemoteEndPointString, command ) );
              
              // The refusal echoes the command's Service and Function with NotAllowed status,
              // which is the pair a client checks before accepting a response.
              Response response = new Response
                ( command.Service, command.Function, Response.Status.NotAllowed, "Not allowed" );
              response.Encode( this.Log );
              (rcData.Connection as RcXmlConnection).Write( response.Xml );
            }
          }
        }
      }
    }
    public bool AutoExecuteReceivedCommandEnabled
    {
      get { return _commandReceiverThread != null; }
      set
      {
        // Setting true while the thread is already running, or false while it is stopped, does
        // nothing. Errors from Stop and Dispose are ignored so that the field is always cleared.
        if( _commandReceiverThread == null && value )
        {
          _commandReceiverThread = new MyThread(
            "CommandReceiverThread"
            ,/* preStart */ null
            , CommandReceiverThread, /* finalize */ null );
          _commandReceiverThread.Start();
        }
        else if( _commandReceiverThread != null && !value )
        {
          try { _commandReceiverThread.Stop(); } catch( Exception ) {}
          try { _commandReceiverThread.Dispose(); } catch( Exception ) {}
          _commandReceiverThread = null;
        }
      }
    }
    private void CommandReceiverThread( MyThread thread )
    {
      ExecuteReceivedCommand();
      // Each pass of the callback pauses 10 ms after handling one item.
      Thread.Sleep( 10 );
    }
    #endregion /* ExecuteReceivedCommand */
  }
}
