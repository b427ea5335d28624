using System.Data;

namespace Obnenex
{
	/// <summary>
	/// Base for commands. Overrides supply execution; otherwise the server answers "Not supported".
	/// </summary>
	public class Command : Message
	{
		public const string Tag = "Command";

		public Command( string service, string function ) : base( service, function )
		{
		}

		public override string ToString()
		{
			// Log level Debug gives the full base description. Below it, a short
			// "ServiceFunctionCommand( args )" form is used, with empty parentheses dropped when
			// there are no arguments.
			if( SystemLog.LogLevel >= SystemLog.LogLevels.Debug )
			{
				return string.Format( "Command()::{0}", base.ToString() );
			}
			else
			{
				string s = ArgumentsString;
				return string.Format( string.IsNullOrEmpty( s ) ? "{0}.{1}Command()" : "{0}.{1}Command( {2} )", Service, Function, s );
			}
		}

		/// <summary>
		/// Returns the new "Command" child, not the node from base.Encode, so subclasses add their
		/// arguments under it.
		/// </summary>
		public override MyXmlNode Encode( Log log = null )
		{
			MyXmlNode node = base.Encode( log );
			MyXmlNode commandNode = new MyXmlNode( Tag, null );
			node.AddChild( commandNode );
			return commandNode;
		}

		public static Command DecodeCommand( MyXmlNode commandNode, string service, string function )
		{
			return ServiceManager.DecodeServiceCommand( commandNode, service, function );
		}
		
		public static Command Decode( ObjectTree decoders, MyXmlNode commandNode, string function )
		{
			var decoder = decoders.GetValue( function ) as Message.Decoder;
			// Null when no decoder is stored for the function or the stored value is not a
			// Message.Decoder.
			return (decoder != null) ? decoder.DecodeCommand( commandNode ) : null;
		}

		public virtual User.Right GetRequiredRight()
		{
			return null;
		}

		/// <summary>
		/// Called by RcServer to process a command that has been received and decoded. The resulting Response must be sent to the connection that sent this Command. By default a "Not supported" response is sent.
		/// </summary>
		/// <param name="server">The calling server.</param>
		/// <param name="serverConnection">Calling server-side RcConnection at which the response must be sent.</param>
		/// <param name="log">Command execution log to be sent to the client.</param>
		public virtual void ServerSideExecute( RcServer server, RcXmlConnection serverConnection, Log log = null )
		{
			// Encoded with the execution log before its Xml is written to the requesting
			// connection.
			var response = new Response( Service, Function, (int)Error.Codes.NotSupported, "Not supported", null );
			response.Encode( log );
			serverConnection.Write( response.Xml );
		}

		/// <summary>
		/// Carries out the requested command.
		/// </summary>
		/// <param name="log">Command execution log to be sent to the client.</param>
		/// <returns>The response corresponding to the command.</returns>
		public virtual Response Execute( Log log = null )
		{
			return new Response( Service, Function, (int)Error.Codes.NotImplemented, null, null );
		}

		public virtual Response NewResponse( int errorCode, string errorMessage )
		{
			return new Response( Service, Function, errorCode, errorMessage, null );
		}
	}
}
