/*
 * A port that, when opened, creates one HttpClientConnection from the host, port number and
 * credentials given at construction and adds it to the base port. The connection field doubles as
 * the opened flag. If AddConnection fails, the connection is discarded and the base is closed
 * again, so Open returns false and the port stays closed. Close closes and drops the connection
 * before closing the base; opening twice logs a warning and returns false.
 */
using System;

using Obnenex;

namespace DeviceIO
{
  public class HttpClient : Port {
    public static bool Debug = false;

    private string m_hostname;
    private int m_httpPort;
    private string m_username;
    private string m_password;

    /// <summary>
    /// Non-null exactly while the port is open; IsOpened tests this field alone.
    /// </summary>
    private Connection m_connection = null;

    public HttpClient(string name, CommunicationProcessFactory communicationProcessFactory, string hostname, int httpPort, string username, string password) : base(name, communicationProcessFactory) {
      if (Debug) SystemLog.Debug(string.Format("HttpClient.Constructor( {0}, {1} )", hostname, httpPort), false);
      m_hostname = hostname;
      m_httpPort = httpPort;
      m_username = username;
      m_password = password;
    }

    public string Hostname => m_hostname;

    public int HttpPort => m_httpPort;

    public string Username => m_username;

    public string Password => m_password;

    public override string ToString() {
      return ThisString;
    }

    private string ThisString {
      get {
        return string.Format("HttpClient( {0}:{1} )", m_hostname, m_httpPort);
      }
    }

    public override bool Open() {
      bool ok = false;
      if (Debug) SystemLog.Debug(string.Format("{0}.Open()", ThisString), false);
      if (!IsOpened()) {
        if (base.Open()) {
          SystemLog.Info(string.Format("{0} is Opened", ThisString), false);
          // The connection is created only after base.Open succeeds.
          m_connection = new HttpClientConnection(this, m_hostname, m_httpPort, m_username, m_password);
          if (AddConnection(m_connection)) {
            ok = true;
          }
          else {
            // Rolls back a failed AddConnection so the port is left neither flagged open nor open
            // in the base.
            m_connection = null;
            base.Close();
          }
        }
      }
      else {
        SystemLog.Warning(string.Format("{0}: already opened", string.Format("{0}.Open()", ThisString)), false);
      }
      return ok;
    }

    public override void Close() {
      if (Debug) SystemLog.Debug(string.Format("{0}.Close()", ThisString), false);
      if (IsOpened()) {
        try {
          // Exceptions from closing the connection are ignored so that the field is still cleared
          // and base.Close still runs.
          m_connection.Close();
        }
        catch (Exception) {
        }
        m_connection = null;
        SystemLog.Info(string.Format("{0} is Closed", ThisString), false);
        base.Close();
      }
    }

    private bool IsOpened() {
      return m_connection != null;
    }

    /// <summary>
    /// Returns null while the port is not open.
    /// </summary>
    public Connection GetConnection() {
      return m_connection;
    }
  }
}
