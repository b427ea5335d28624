/*
 * Holds a device's address, port and credentials, and builds requests for the Obnenex HTTP client
 * from them. Requests made without an explicit client share one client that is created on first
 * use, while NewHttpClient returns a new one on every call. GetStatusResponse sends a request,
 * decodes the body into a ResponseStatus, and returns either a StatusResponse or a Response
 * carrying an APIError.
 */
using System;
using System.Net;

namespace Isapi
{
  public class Client : IDisposable
  {
    private IPAddress _ipAddress;
    private int _httpPort;
    private string _username;
    private string _password;

    #region Constructors
    public Client(IPAddress ipAddress, int httpPort, string username, string password)
    {
      _ipAddress = ipAddress;
      _httpPort = httpPort;
      _username = username;
      _password = password;
    }
    #endregion Constructors

    #region IDisposable
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool disposing )
    {
    }
    #endregion IDisposable

    #region Properties
    public IPAddress Address { get { return _ipAddress; } }
    public int HttpPort { get { return _httpPort; } }
    public string Username { get { return _username; } }
    public string Password { get { return _password; } }
    #endregion Properties

    #region Isapi HTTP Request
    /// <summary>
    /// Stays null until the first NewHttpRequest call without a client, then is reused by every
    /// later such call.
    /// </summary>
    Obnenex.Http.Client _httpClient = null;

    public Obnenex.Http.Request NewHttpRequest( Obnenex.Http.Methods method, string uri, Obnenex.Http.Client.Content content = null )
    {
      return NewHttpRequest( GetHttpClient(), method, uri, content );
    }
    public Obnenex.Http.Request NewHttpRequest( Obnenex.Http.Client httpClient, Obnenex.Http.Methods method, string uri, Obnenex.Http.Client.Content content )
    {
      return httpClient.NewRequest( method, uri, content );
    }

    private Obnenex.Http.Client GetHttpClient()
    {
      if( _httpClient == null ) { _httpClient = NewHttpClient(); }
      return _httpClient;
    }

    public Obnenex.Http.Client NewHttpClient()
    {
      return new Obnenex.Http.Client( _ipAddress.ToString(), _httpPort, _username, _password );
    }
    #endregion Isapi HTTP Request

    #region Status
    public static Response GetStatusResponse( Obnenex.Http.Request httpRequest )
    {
      Exception exception;
      using( Obnenex.Http.Response httpResponse = httpRequest.GetResponse( out exception ) )
      {
        // Clears only the local parameter; the caller's reference to the request is unchanged.
        httpRequest = null;
        if ( httpResponse != null )
        {
          // Decode status from response body
          ResponseStatus status = ResponseStatus.Decode( httpResponse.AsString() );
          // A null from Decode falls through to the "Invalid response" error.
          if ( status != null ) { return new StatusResponse( status ); }

          return new Response( new Obnenex.Error( Obnenex.Error.Codes.APIError, "Invalid response", null ) );
        }
        else { return new Response( new Obnenex.Error( Obnenex.Error.Codes.APIError, null, exception ) ); }
      }
    }
    #endregion Status
  }
}
