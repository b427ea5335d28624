using System.Globalization;

namespace Obnenex
{
	/// <summary>
	/// Answer to a Command: the command's service and function with an error code (the numbers of
	/// Error.Codes, 0 is OK), an optional error message and an optional log. Subclasses add their
	/// data under the node returned by Encode.
	/// Inside this class the name Error is the constant below; the error class is Obnenex.Error.
	/// </summary>
	public class Response : Message
	{
		public const string Tag = "Response";
		public const string TagErrorCode = "ErrorCode";
		public const string TagErrorMessage = "ErrorMessage";

		#region Codes (the numbers of Error.Codes)

		public const int Ok = (int)Obnenex.Error.Codes.OK;
		public const int OK = (int)Obnenex.Error.Codes.OK;
		public const int Error = (int)Obnenex.Error.Codes.Failed;
		public const int NoResponse = (int)Obnenex.Error.Codes.NoResponse;
		public const int FailedPhysically = (int)Obnenex.Error.Codes.Failed;

		public static class ErrorCodes
		{
			public const int GeneralFailure = (int)Obnenex.Error.Codes.Failed;
			public const int DeviceFailure = (int)Obnenex.Error.Codes.NoResponse;
		}

		public static class ErrorLevels
		{
			public const int Error = (int)Obnenex.Error.Codes.Refused;
		}

		public static class CommandResultCodes
		{
			public const int Refused = (int)Obnenex.Error.Codes.Refused;
			public const int Fail = (int)Obnenex.Error.Codes.Failed;
			public const int NotSupported = (int)Obnenex.Error.Codes.NotSupported;
		}

		public static class ResultCodes
		{
			public const int Offline = (int)Obnenex.Error.Codes.Refused;
			public const int SystemError = (int)Obnenex.Error.Codes.Failed;
			public const int NotSupported = (int)Obnenex.Error.Codes.NotSupported;
		}

		#endregion

		private int _errorCode;
		private string _errorMessage;
		private Log _responseLog = null;

		/// <summary>
		/// The lines of the response log are copied, since callers often dispose it right after.
		/// </summary>
		public Response( string service, string function, int errorCode, string errorMessage, Log responseLog = null )
			: base( service, function )
		{
			_errorCode = errorCode;
			_errorMessage = errorMessage;
			if( responseLog != null )
			{
				_responseLog = new Log();
				Log.Append( _responseLog, responseLog );
			}
		}

		/// <summary>
		/// A null error gives an OK response.
		/// </summary>
		public Response( string service, string function, Obnenex.Error error, Log responseLog )
			: this( service, function, error != null ? (int)error.Code : Ok, GetErrorMessage( error ), responseLog )
		{
		}

		/// <summary>
		/// The error's message followed by the message of its inner exception, if any.
		/// </summary>
		private static string GetErrorMessage( Obnenex.Error error )
		{
			if( error == null )
			{
				return null;
			}
			if( !error.HasInnerException() )
			{
				return error.Message;
			}
			string inner = (error.InnerException is Obnenex.Error.Exception)
				? (error.InnerException as Obnenex.Error.Exception).Error.GetMessageEx()
				: error.InnerException.Message;
			return error.HasMessage() ? string.Format( "{0}, {1}", error.Message, inner ) : inner;
		}

		public new int ErrorCode
		{
			get { return _errorCode; }
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
		}

		/// <summary>
		/// Text of the code, followed by the error message if there is one, e.g. "Refused, Not allowed".
		/// </summary>
		public string StatusString
		{
			get
			{
				string codeText = Obnenex.Error.DefaultMessage( (Obnenex.Error.Codes)_errorCode );
				return HasErrorMessage() ? string.Format( "{0}, {1}", codeText, _errorMessage ) : codeText;
			}
		}

		public bool IsOK()
		{
			return _errorCode == Ok;
		}

		public bool IsError()
		{
			return !IsOK();
		}

		public bool HasErrorMessage()
		{
			return !string.IsNullOrEmpty( _errorMessage );
		}

		/// <summary>
		/// True when the response carries data besides its status, which subclasses show in
		/// ArgumentsString.
		/// </summary>
		public virtual bool HasData()
		{
			return !string.IsNullOrEmpty( ArgumentsString );
		}

		public override string ToString()
		{
			// Like Command: the full base description from log level Debug, else a short form.
			if( SystemLog.LogLevel >= SystemLog.LogLevels.Debug )
			{
				return string.Format( "Response( {0} )::{1}", StatusString, base.ToString() );
			}
			else
			{
				string s = ArgumentsString;
				return string.Format( string.IsNullOrEmpty( s ) ? "{0}.{1}Response( {2} )" : "{0}.{1}Response( {2}, {3} )", Service, Function, StatusString, s );
			}
		}

		/// <summary>
		/// Returns the new "Response" child, holding the error code, the error message and the
		/// response log (or, without one, the given execution log), so subclasses add their data
		/// under it.
		/// </summary>
		public override MyXmlNode Encode( Log log = null )
		{
			MyXmlNode node = base.Encode( log );
			MyXmlNode responseNode = new MyXmlNode( Tag, null );
			responseNode.AddChild( new MyXmlNode( TagErrorCode, _errorCode.ToString( CultureInfo.InvariantCulture ) ) );
			if( HasErrorMessage() )
			{
				responseNode.AddChild( new MyXmlNode( TagErrorMessage, _errorMessage ) );
			}
			Log embeddedLog = (_responseLog != null) ? _responseLog : log;
			if( embeddedLog != null )
			{
				embeddedLog.EncodeXml( responseNode );
			}
			node.AddChild( responseNode );
			return responseNode;
		}

		/// <summary>
		/// Reads the status and log from a received "Response" node and has the service's
		/// registered decoder build the response (ServiceManager falls back to a plain Response).
		/// A missing or unreadable error code gives InvalidResponse.
		/// </summary>
		public static Response DecodeResponse( MyXmlNode responseNode, string service, string function )
		{
			int errorCode;
			MyXmlNode errorCodeNode = responseNode.GetChild( TagErrorCode );
			if( errorCodeNode == null || !int.TryParse( errorCodeNode.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out errorCode ) )
			{
				errorCode = (int)Obnenex.Error.Codes.InvalidResponse;
			}

			MyXmlNode errorMessageNode = responseNode.GetChild( TagErrorMessage );
			string errorMessage = (errorMessageNode != null) ? errorMessageNode.Value : null;

			Log responseLog = DecodeLog( responseNode.GetChild( Log.Tag ) );

			return ServiceManager.DecodeServiceResponse( responseNode, service, function, errorCode, errorMessage, responseLog );
		}

		/// <summary>
		/// Rebuilds a log from the "Log" node written by Log.EncodeXml; the lines keep their time
		/// stamps. Null without a node.
		/// </summary>
		private static Log DecodeLog( MyXmlNode logNode )
		{
			if( logNode == null )
			{
				return null;
			}
			Log log = new Log();
			foreach( MyXmlNode lineNode in logNode.GetChildren( Log.TagLine ) )
			{
				log.WriteLine( lineNode.Value, true );
			}
			return log;
		}

		/// <summary>
		/// Looks the function's decoder up in the service's decoders; null when none is stored.
		/// </summary>
		public static Response Decode( string service, ObjectTree decoders, MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog )
		{
			var decoder = decoders.GetValue( function ) as Message.Decoder;
			return (decoder != null) ? decoder.DecodeResponse( responseNode, function, errorCode, errorMessage, responseLog ) : null;
		}
	}
}
