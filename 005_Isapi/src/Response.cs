using System;

namespace Isapi
{
  /// <summary>
  /// Isapi Response.
  /// </summary>
  public class Response : IDisposable
  {
    private Obnenex.Error _error;

    public Response( Obnenex.Error error = null ) { _error = error; }

    #region IDisposable
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool disposing ) { /* Nothing to dispose */ }
    #endregion IDisposable

    #region Properties
    public Obnenex.Error Error { get { return _error; } }
    #endregion Properties

    #region Status
    public bool IsOK() { return IsOK( _error ); }
    /// <summary>
    /// The static forms let callers test a bare Obnenex.Error without wrapping it in a Response.
    /// </summary>
    public static bool IsOK( Obnenex.Error error ) { return Obnenex.Error.IsOK( error ); }
    public bool IsError() { return IsError( _error ); }
    public static bool IsError( Obnenex.Error error ) { return Obnenex.Error.IsError( error ); }
    #endregion Status

    #region Object override
    /// <summary>
    /// Output takes the form "Response( &lt;message&gt; )", with the message from
    /// Obnenex.Error.GetMessageEx.
    /// </summary>
    public override string ToString() { return string.Format( "Response( {0} )", Obnenex.Error.GetMessageEx( _error ) ); }
    #endregion Object override
  }
}
