using System.IO;
using System.Threading;

namespace Obnenex {
  // MutexResource
  public class MutexResource: Resource {
    private Mutex  _mutex;
    private bool   _disposed        = false;

    public MutexResource() {
      _mutex = new Mutex();
    }

    public MutexResource(Mutex mutex) {
      _mutex = mutex;
    }

    /// <summary>
    /// Standard dispose pattern: the handle is only touched when called from Dispose, never from
    /// the finalizer, and a second call does nothing.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (!_disposed) {
        if (disposing) {
          // Errors while closing are swallowed so that disposal always reaches _disposed = true
          // and the base class.
          try {
            _mutex.Dispose();
          }
          catch {
          }
          _mutex = null;
        }
        _disposed = true;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// The finalizer only logs a missed Dispose; it never releases the mutex itself.
    /// </summary>
    ~MutexResource() {
      if (!_disposed) {
        SystemLog.Error(string.Format("Obnenex.~MutexResource: not disposed!"), false);
      }
    }

    #region Public methods
    /// <summary>
    /// Waits forever by default. Calling this after Dispose fails, because _mutex is null.
    /// </summary>
    public bool WaitOne(int millisecondsTimeout = Timeout.Infinite) {
      return _mutex.WaitOne(millisecondsTimeout);
    }

    /// <summary>
    /// Only the thread that owns the mutex may release it.
    /// </summary>
    public void ReleaseMutex() {
      _mutex.ReleaseMutex();
    }
    #endregion
  }

  // EventResource
  public class EventResource: Resource {
    private EventWaitHandle  _eventWaitHandle;
    private bool             _disposed = false;

    /// <summary>
    /// Defaults to a manual-reset event that starts unsignalled.
    /// </summary>
    public EventResource(bool initialState = false, EventResetMode mode = EventResetMode.ManualReset) {
      _eventWaitHandle = new EventWaitHandle(initialState, mode);
    }

    /// <summary>
    /// Takes ownership: disposing this wrapper disposes the handle that was passed in.
    /// </summary>
    public EventResource(EventWaitHandle eventWaitHandle) {
      _eventWaitHandle = eventWaitHandle;
    }

    protected override void Dispose(bool disposing) {
      if (!_disposed) {
        if (disposing) {
          try {
            _eventWaitHandle.Dispose();
          }
          catch {
          }
          _eventWaitHandle = null;
        }
        _disposed = true;
      }

      base.Dispose(disposing);
    }

    ~EventResource() {
      if (!_disposed) {
        SystemLog.Error(string.Format("Obnenex.~EventResource: not disposed!"), false);
      }
    }

    #region Public methods
    /// <summary>
    /// A timeout of -1 waits forever, the same as Timeout.Infinite.
    /// </summary>
    public bool WaitOne(int millisecondsTimeout = -1) {
      return _eventWaitHandle.WaitOne(millisecondsTimeout);
    }

    public bool Set() {
      return _eventWaitHandle.Set();
    }

    public bool Reset() {
      return _eventWaitHandle.Reset();
    }
    #endregion
  }

  // FileStreamResource
  public class FileStreamResource: Resource {
    private FileStream _fileStream;
    private bool       _disposed = false;

    /// <summary>
    /// Takes ownership of the stream; a null stream here makes Dispose fail silently inside its
    /// try.
    /// </summary>
    public FileStreamResource(FileStream fileStream) {
      _fileStream = fileStream;
    }

    protected override void Dispose(bool disposing) {
      if (!_disposed) {
        if (disposing) {
          try {
            _fileStream.Dispose();
          }
          catch {
          }
          _fileStream = null;
        }
        _disposed = true;
      }

      base.Dispose(disposing);
    }

    ~FileStreamResource() {
      if (!_disposed) {
        SystemLog.Error(string.Format("Obnenex.~FileStreamResource: not disposed!"), false);
      }
    }

    #region Public properties
    /// <summary>
    /// Returns null once the wrapper has been disposed.
    /// </summary>
    public FileStream FileStream {
      get {return _fileStream;}
    }
    #endregion
  }

  // StreamReaderResource
  public class StreamReaderResource: Resource {
    private StreamReader _streamReader;
    private bool         _disposed = false;

    /// <summary>
    /// Disposing this wrapper also closes the stream underneath the reader.
    /// </summary>
    public StreamReaderResource(StreamReader streamReader) {
      _streamReader = streamReader;
    }

    protected override void Dispose(bool disposing) {
      if (!_disposed) {
        if (disposing) {
          try {
            _streamReader.Dispose();
          }
          catch {
          }
          _streamReader = null;
        }
        _disposed = true;
      }

      base.Dispose(disposing);
    }

    ~StreamReaderResource() {
      if (!_disposed) {
        SystemLog.Error(string.Format("Obnenex.~StreamReaderResource: not disposed!"), false);
      }
    }

    #region Public properties
    public StreamReader StreamReader {
      get {return _streamReader;}
    }
    #endregion
  }
}
