namespace Obnenex
{
	/// <summary>
	/// Response for a command whose execution threw: code Error.Codes.Exception with the
	/// exception's message.
	/// </summary>
	public class ExceptionResponse : Response
	{
		public ExceptionResponse( string service, string function, System.Exception exception )
			: base( service, function, (int)Obnenex.Error.Codes.Exception, (exception != null) ? exception.Message : null, null )
		{
		}
	}
}
