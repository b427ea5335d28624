using System;
using System.Text;

namespace Obnenex
{
  /// <summary>
  /// Error object.
  /// </summary>
  public class Error : ICloneable
  {
    /// <summary>
    /// No error value.
    /// </summary>
    public const Error NoError = null;

    /// <summary>
    /// Error codes.
    /// </summary>
    public enum Codes
    {
      OK,
      Failed,
      Refused,
      Aborted,
      NotImplemented,
      ProgrammingError,
      ConnectError,
      ConnectTimeout,
      LoginError,
      Timeout,
      NoResponse,            
      InvalidResponse,            
      ProtocolError,
      PingTimeout,
      DriverError,
      TaskError,
      ServerUnavailable,
      NotSupported,
      Exception,
      DeviceNotFound,
      AlreadyStarted,
      ConflictError,
      DatabaseError,
      HttpError,
      FileError,
      IOError,
      BadParameter,

      // Other names of the codes above (they share the value, so they compare equal).
      Other = Failed, UnspecifiedError = Failed, Fail = Failed, UNKNOWN = Failed, Generic = Failed, General = Failed,
      General_Error = Failed, GeneralError = Failed, Error = Failed, ERROR = Failed, OperationFailed = Failed,
      MethodFailed = Failed, DeviceRequestFailed = Failed, GetFaultLog = Failed,
      ErrorProcessing = Exception, UnknownException = Exception, ContextInvalid = Exception,
      ProgramError = ProgrammingError, LogicError = ProgrammingError, Internal = ProgrammingError,
      InternalError = ProgrammingError, INTERNAL = ProgrammingError, INTERNAL_ERROR = ProgrammingError,
      OperationNotSupported = NotSupported, UnsupportedCommand = NotSupported, UnsupportedFunction = NotSupported,
      BadResponse = InvalidResponse, ResponseInvalid = InvalidResponse, INVALID_RESPONSE = InvalidResponse,
      UnexpectedResponse = InvalidResponse, UNEXPECTED_RESPONSE = InvalidResponse, UnexpectedReply = InvalidResponse,
      UnexpectedResult = InvalidResponse, IsapiInvalidResponse = InvalidResponse, INT_ISAPI_BAD_CONTENT = InvalidResponse,
      INVALID_FORMAT = InvalidResponse, BadFormat = InvalidResponse, FormatError = InvalidResponse,
      ReadError = InvalidResponse, DeviceMalfunction = InvalidResponse, InvalidMessage = InvalidResponse,
      ResponseNull = NoResponse, NO_RESPONSE = NoResponse, NoDeviceResponse = NoResponse,
      ABORTED = Aborted, ABORT = Aborted, USER_ABORT = Aborted, Terminated = Aborted, Canceled = Aborted, ThreadAborted = Aborted,
      TIMEOUT = Timeout, TimeoutError = Timeout,
      DeviceNotConnected = ConnectError, CommunicatioError = ConnectError,
      DeviceProtocol = ProtocolError, APIError = ProtocolError,
      LostAccess = Refused, SecurityError = Refused,
      Http = HttpError,
      FILE_READ_ERROR = FileError,
      IO = IOError,
      InvalidParameters = BadParameter, InvalidArguments = BadParameter, InvalidArgument = BadParameter,
      INVALID_ARG = BadParameter, ParameterInvalid = BadParameter, DataInvalid = BadParameter,
      InvalidObject = BadParameter, InvalidDeviceHandle = BadParameter,
      NotFound = DeviceNotFound
    }

    /// <summary>
    /// Exception wrapper for error object.
    /// </summary>
    public class Exception : System.Exception
    {      
      private Error _error;
      /// <summary>
      /// The error must not be null; the exception's Message is the error's Message, not
      /// GetMessageEx.
      /// </summary>
      public Exception(Error error)
          : base(error.Message, error.InnerException)
      {
        _error = error;
      }
      public Error Error { get { return _error; } }
    }

    /// <summary>
    /// Default messages for error codes.
    /// </summary>
    /// <param name="code">Error code.</param>
    public static string DefaultMessage(Codes code)
    {
      switch (code)
      {
        case Codes.OK: return "OK";
        case Codes.Failed: return "Failed";
        case Codes.Refused: return "Refused";
        case Codes.Aborted: return "Aborted";
        case Codes.NotImplemented: return "Not implemented";
        case Codes.ProgrammingError: return "Programming error";
        case Codes.ConnectError: return "Connect error";
        case Codes.ConnectTimeout: return "Connect timeout";
        case Codes.LoginError: return "Login error";
        case Codes.Timeout: return "Timeout";
        case Codes.NoResponse: return "No response";                
        case Codes.InvalidResponse: return "Invalid response";                
        case Codes.ProtocolError: return "Protocol error";
        case Codes.PingTimeout: return "Ping timeout";
        case Codes.DriverError: return "Driver error";
        case Codes.TaskError: return "Task error";        
        case Codes.ServerUnavailable: return "Server unavailable";        
        case Codes.NotSupported: return "Not supported";        
        case Codes.Exception: return "Exception";
        case Codes.DeviceNotFound: return "Device not found";
        case Codes.AlreadyStarted: return "Already started";
        case Codes.ConflictError: return "Conflict error";
        case Codes.DatabaseError: return "Database error";
        case Codes.HttpError: return "HTTP error";
        case Codes.FileError: return "File error";
        case Codes.IOError: return "I/O error";
        case Codes.BadParameter: return "Bad parameter";
        // Values outside the enum fall back to their number, e.g. (Codes)42 gives "Code 42".
        default: return String.Format("Code {0}", (int)code);
      }
    }

    /// <summary>
    /// Check if error object represents a success.
    /// </summary>
    /// <param name="error">Error object.</param>
    public static bool IsOK(Error error)
    {
      // A null error counts as success, so Error.NoError (null) can be passed: IsOK(null) is true
      // and IsError(null) is false.
      return (error == null || error.IsOK());
    }

    /// <summary>
    /// Check if error object represents an error.
    /// </summary>
    /// <param name="error">Error object.</param>
    public static bool IsError(Error error)
    {
      return (error != null && !error.IsOK());
    }

    /// <summary>
    /// Check if operation timed out or server did not respond.
    /// </summary>
    /// <param name="error">Error object.</param>
    public static bool IsTimeout(Error error)
    {
      // IsError comes first, so null or OK errors never count as timeouts.
      if (IsError(error))
      {
        switch (error.Code)
        {
          case Codes.ConnectTimeout:            
          case Codes.Timeout:
          case Codes.NoResponse:
          case Codes.PingTimeout:
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Get error object's code.
    /// </summary>
    /// <param name="error">Error object.</param>
    public static Codes GetCode(Error error)
    {
      // Null gives Codes.OK.
      return IsOK(error) ? Codes.OK : error.Code;
    }

    /// <summary>
    /// Get error object's code text.
    /// </summary>
    /// <param name="error">Error object.</param>
    public static string GetCodeText(Error error)
    {
      return DefaultMessage(GetCode(error));
    }

    /// <summary>
    /// Get error object's message.
    /// </summary>
    /// <param name="error">Error object.</param>
    public static string GetMessage(Error error)
    {
      // Null or an OK error gives "", even when an OK error carries a message.
      return IsOK(error) ? "" : error.Message;
    }

    /// <summary>
    /// Check if error object has message string.
    /// </summary>
    /// <param name="error">Error object.</param>
    public static bool HasMessage(Error error)
    {
      return error != null && error.HasMessage();
    }

    private Codes _code;
    private string _message;
    private System.Exception _innerException;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="code">Error code.</param>
    /// <param name="message">Error message.</param>
    /// <param name="innerException">Inner exception.</param>
    public Error(Codes code, string message = null, System.Exception innerException = null)
    {
      _code = code;
      // Null is stored as "", so Message never returns null.
      _message = String.IsNullOrEmpty(message) ? "" : message;
      _innerException = innerException;
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="error">Error to clone.</param>
    public Error(Error error)
    {
      _code = error._code;
      _message = error._message;
      // The inner exception is shared with the source, not copied.
      _innerException = error._innerException;
    }

    #region ICloneable Members

    /// <summary>
    /// Clone error object.
    /// </summary>
    /// <returns>Cloned error.</returns>
    public virtual object Clone()
    {
      return new Error(this);
    }

    #endregion

    /// <summary>
    /// Error code.
    /// </summary>
    public Codes Code { get { return _code; } }

    /// <summary>
    /// Error code text.
    /// </summary>
    public string CodeText { get { return DefaultMessage(_code); } }

    /// <summary>
    /// Check if error object represents success.
    /// </summary>
    public bool IsOK() { return _code == Codes.OK; }

    /// <summary>
    /// Message
    /// </summary>
    public string Message { get { return _message; } }

    /// <summary>
    /// Message defined?.
    /// </summary>
    public bool HasMessage() { return !String.IsNullOrEmpty(_message); }

    /// <summary>
    /// Inner exception.
    /// </summary>
    public System.Exception InnerException { get { return _innerException; } }

    /// <summary>
    /// Inner exception defined?.
    /// </summary>
    public bool HasInnerException() { return _innerException != null; }

    /// <summary>
    /// Get extended message string.
    /// </summary>
    public string GetMessageEx()
    {
      StringBuilder result = new StringBuilder();

      // An OK error shows only its message. A failed one joins code text, message and inner
      // message, e.g. Timeout with message "read" and inner message "x" gives "Timeout, read, x".
      if (IsOK())
      {
        if (!String.IsNullOrEmpty(Message))
        {          
          result.Append(Message);
        }
      }
      else
      {
        result.Append(CodeText);
        if (!String.IsNullOrEmpty(Message))
        {
          result.AppendFormat(", {0}", Message);
        }
        if (_innerException != null)
        {
          // An inner Error.Exception is expanded in turn, so a wrapped chain reads as one
          // comma-joined line.
          if (_innerException is Error.Exception)
          {
            result.AppendFormat(", {0}", (_innerException as Error.Exception).Error.GetMessageEx());
          }
          else
          {
            result.AppendFormat(", {0}", _innerException.Message);
          }
        }
      }

      return result.ToString();
    }

    /// <summary>
    /// Get extended message string from error object.
    /// </summary>
    /// <param name="error">Error object.</param>
    public static string GetMessageEx(Error error)
    {
      // Null prints "OK", the same text as DefaultMessage(Codes.OK).
      return (error == null ? "OK" : error.GetMessageEx());
    }

    /// <summary>
    /// Throw error object as an exception
    /// </summary>
    public void Throw()
    {
      throw new Error.Exception(this);
    }

    /// <summary>
    /// Get extended message string.
    /// </summary>
    public override string ToString()
    {
      return GetMessageEx();
    }

    /// <summary>
    /// Get error that caused an exception.
    /// </summary>
    /// <param name="exception">The exception.</param>
    public static Error GetExceptionError(System.Exception exception)
    {
      if (exception is Error.Exception)
      {
        // Returns the wrapped Error itself, not a copy. Any other exception becomes Failed with an
        // empty message, so GetMessageEx gives "Failed, " plus the exception message.
        return (exception as Error.Exception).Error;
      }
      else
      {
        return new Error(Codes.Failed, null, exception);
      }
    }
  }
}
