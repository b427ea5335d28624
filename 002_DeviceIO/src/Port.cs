/*
 * Manages the connections of one physical interface and a background thread that handles queued
 * requests. Open creates the receiver thread, and the existence of that thread is the only thing
 * marking the port as open. Other threads call AddRequest to queue work; the thread runs
 * ReceiveRequest, which takes one request at a time and acts on close requests. A mutex guards the
 * connection list. Close stops the thread and then removes every connection, and Dispose calls
 * Close before releasing the mutex.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obnenex;

namespace DeviceIO {

/**
 * Port: corresponds to a physical interface like one or more network connections (TCP/IP, ...),
 * or RS232, ...
 *
 * The Port has an external thread, 'requestReceiver', that receives Requests.
 */
public class Port : IDisposable {
/// <summary>
/// Static flag, so it switches debug logging for every port at once.
/// </summary>
public static bool Debug = false;

public class Request {
  public override string ToString() {
    return "Port.Request";
  }
}

/// <summary>
/// Closing through a queued request makes the receiver thread perform the close instead of the
/// caller's thread.
/// </summary>
public class CloseConnectionRequest : Request {
  Connection m_connection;

  public CloseConnectionRequest(Connection connection) {
    m_connection = connection;
  }

  public override string ToString() {
    return String.Format("Port.CloseConnectionRequest( {0} )", m_connection);
  }

  public Connection GetConnection() { return m_connection; }
}

private string _name;
private CommunicationProcessFactory _communicationProcessFactory;
private Device _device = null; // associated device

private Mutex _connectionsMutex = new Mutex();
private List<Connection> _connections = new List<Connection>(); // opened connections

private ThreadSafeQueue<Request> _requestQueue = new ThreadSafeQueue<Request>();
private MyThread _requestReceiverThread = null;

private bool _disposed = false;

public Port(string name, CommunicationProcessFactory communicationProcessFactory) {
  if (Debug) SystemLog.Debug(string.Format("Port.Constructor( {0} )", communicationProcessFactory));
  _name = name;
  _communicationProcessFactory = communicationProcessFactory;
}

public override string ToString() {
  return ThisString;
}

private string ThisString {
  get {
    return string.Format("Port( {0} )", _communicationProcessFactory);
  }
}

public Device Device {
  get { return _device; }
  set { _device = value; }
}

public void Dispose() {
  Dispose(true);
  GC.SuppressFinalize(this);
}

/// <summary>
/// The _disposed flag makes repeated calls do nothing. Only the disposing path closes the port and
/// releases the mutex; the finalizer never calls this method.
/// </summary>
protected virtual void Dispose(bool disposing) {
  if (!_disposed) {
    if (disposing) {
      Close();
      // Free any other managed objects here.
      try {
        _connectionsMutex.Dispose();
      }
      catch (Exception) {}
      _connectionsMutex = null;
    }
    _disposed = true;
  }
}
/**
 * Destructor.
 */
~Port() {
  // Logs an error when Dispose was skipped, but does not release anything itself.
  if (!_disposed) {
    SystemLog.Error(string.Format("DeviceIO.~Port: not disposed!"));
  }
}

public string Name { get { return _name; }}

public CommunicationProcessFactory GetCommunicationProcessFactory() {
  return _communicationProcessFactory;
}

/**
 * Open port.
 *
 * Returns true if port was successfully opened.
 */
public virtual bool Open() {
  if (Debug) SystemLog.Debug(string.Format("{0}.Open()", ThisString));
  bool ok = false;
  // A second Open while the thread exists logs a warning and returns false.
  if (!IsOpened()) {
    // External request receiver:
    _requestReceiverThread = new MyThread(string.Format("{0}.InternalRequestReceiver", ThisString),
                                          null,
                                          ReceiveRequest,
                                          null,
                                          null,
                                          -1);
    _requestReceiverThread.Start();
    ok = true;
  }
  else {
    SystemLog.Warning(string.Format("{0}: already open", string.Format("{0}.Open()", ThisString)));
  }
  return ok;
}

/**
 * Close port and stop all activity (thread etc).
 */
public virtual void Close() {
  if (Debug) SystemLog.Debug(string.Format("{0}.Close()", ThisString));
  // Exceptions from stopping and disposing the thread are ignored, so the port still ends up
  // closed and its connections are still removed.
  if (IsOpened()) {
    try {
      _requestReceiverThread.Stop(-1);
    }
    catch (Exception) {}
    try {
      _requestReceiverThread.Dispose();
    }
    catch (Exception) {}
    // Clearing the reference is what marks the port as closed, so AddRequest rejects requests from
    // this point on.
    _requestReceiverThread = null;
    RemoveAllConnections();
  }
}

private bool IsOpened() {
  return _requestReceiverThread != null;
}

/**
 * Add connection 'connection' where messages can be sent.
 *
 * Return true if operation was successful, or false otherwise.
 */
public bool AddConnection(Connection connection) {
  if (Debug) SystemLog.Debug(string.Format("{0}.AddConnection( {1} )", ThisString, connection));
  // The connection is listed before it is started. The mutex is released before Start, so Start
  // does not run while holding the lock. If Start fails, the connection is closed and false is
  // returned.
  _connectionsMutex.WaitOne();
  _connections.Add(connection);
  _connectionsMutex.ReleaseMutex();
  if (!connection.Start(_communicationProcessFactory)) { // start threads in connection
    connection.Close(); // close and delete connection
    return false;
  }
  return true;
}

/**
 * Remove connection 'connection'.
 */
public void RemoveConnection(Connection connection) {
  _connectionsMutex.WaitOne();
  // IndexOf returns -1 for a connection that is not listed, so an unknown or already removed
  // connection is ignored. Stop, removal and Dispose all happen while the mutex is held.
  int index = _connections.IndexOf(connection);
  if (index >= 0 && index < _connections.Count) {
    connection.Stop();
    _connections.RemoveAt(index);
    connection.Dispose();
  }
  _connectionsMutex.ReleaseMutex();
}

/**
 * Remove all connections.
 */
protected void RemoveAllConnections() {
  // Iterates over a copy because RemoveConnection changes _connections, which would break
  // enumeration of the live list.
  List<Connection> list = new List<Connection>();
  _connectionsMutex.WaitOne();
  foreach (Connection connection in _connections) {
    list.Add(connection);
  }
  _connectionsMutex.ReleaseMutex();
  foreach (Connection connection in list) {
    connection.Close();
    RemoveConnection(connection);
  }
}

/**
 * Add request along with parameter data. Used by other threads.
 *
 * This methods does not block.
 */
public void AddRequest(Request request) {
  if (Debug) SystemLog.Debug(string.Format("{0}.AddRequest( {1} )", ThisString, request));
  // Requests that arrive while the port is closed are dropped with a warning, not kept for later.
  if (IsOpened()) {
    _requestQueue.Enqueue(request);
  }
  else {
    SystemLog.Warning(string.Format("{0}: not open", string.Format("{0}.AddRequest( {1} )", ThisString, request)));
  }
}

/**
 * Receive requests from external thread.
 */
private void ReceiveRequest(MyThread thread) {
  // Waits briefly for an item and returns if none arrives, so each call handles at most one
  // request. Request types other than CloseConnectionRequest are dequeued and then discarded.
  if (_requestQueue.WaitForNotEmpty(10)) {
    Request request = _requestQueue.Dequeue();
    if (Debug) SystemLog.Debug(string.Format("{0}: handle request {1}",
                                             string.Format("{0}.ReceiveRequest( {1} )", ThisString, thread),
                                             request));
    if (request is CloseConnectionRequest) {
      HandleCloseConnectionRequest(request as CloseConnectionRequest);
    }
  }
}

private void HandleCloseConnectionRequest(CloseConnectionRequest request) {
  // Only closes the connection; it is not removed from _connections here.
  request.GetConnection().Close();
}
}

}
