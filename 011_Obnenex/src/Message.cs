using System;

namespace Obnenex
{
	/// <summary>
	/// Base of commands and responses. On the wire a message is one XML document whose root
	/// element "Message" carries the attributes Service and Function; Command.Encode and
	/// Response.Encode add a "Command" or "Response" child below it.
	/// </summary>
	public class Message
	{
		public const string Tag = "Message";
		public const string AttrService = "Service";
		public const string AttrFunction = "Function";

		/// <summary>
		/// Error codes used by commands that are not served. The numbers are those of Error.Codes.
		/// </summary>
		public enum ErrorCode
		{
			OK = (int)Error.Codes.OK,
			NotAvailable = (int)Error.Codes.ServerUnavailable,
		}

		/// <summary>
		/// Response status codes; the numbers are those of Error.Codes.
		/// </summary>
		public static class Status
		{
			public const int Ok = (int)Error.Codes.OK;
			public const int Defective = (int)Error.Codes.Failed;
			public const int NotAllowed = (int)Error.Codes.Refused;
		}

		/// <summary>
		/// Pair of decoders for one function of a service, stored in the service's ObjectTree under
		/// the function name (see Command.Decode and Response.Decode).
		/// </summary>
		public class Decoder
		{
			private Func<MyXmlNode, Command> _decodeCommand;
			private Obnenex.DecodeResponse _decodeResponse;

			public Decoder( Func<MyXmlNode, Command> decodeCommand, Obnenex.DecodeResponse decodeResponse )
			{
				_decodeCommand = decodeCommand;
				_decodeResponse = decodeResponse;
			}

			/// <summary>
			/// Null when no command decoder is set or the node does not decode.
			/// </summary>
			public Command DecodeCommand( MyXmlNode commandNode )
			{
				return (_decodeCommand != null) ? _decodeCommand( commandNode ) : null;
			}

			public Response DecodeResponse( MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog )
			{
				return (_decodeResponse != null) ? _decodeResponse( responseNode, function, errorCode, errorMessage, responseLog ) : null;
			}
		}

		private string _service;
		private string _function;
		private MyXml _xml = null;

		public Message( string service, string function )
		{
			_service = service;
			_function = function;
		}

		public string Service
		{
			get { return _service; }
		}

		public string Function
		{
			get { return _function; }
		}

		/// <summary>
		/// The document built by the last Encode; null before the first Encode.
		/// </summary>
		public MyXml Xml
		{
			get { return _xml; }
		}

		/// <summary>
		/// Text of the arguments for logging; subclasses with arguments override it.
		/// </summary>
		public virtual string ArgumentsString
		{
			get { return null; }
		}

		public override string ToString()
		{
			string s = ArgumentsString;
			return string.IsNullOrEmpty( s )
				? string.Format( "Message( {0}, {1} )", _service, _function )
				: string.Format( "Message( {0}, {1}, {2} )", _service, _function, s );
		}

		/// <summary>
		/// Builds a new Xml with the root "Message" and returns the root node. The log is used by
		/// Response, which embeds it.
		/// </summary>
		public virtual MyXmlNode Encode( Log log = null )
		{
			_xml = new MyXml( Tag );
			_xml.Root.AddAttribute( AttrService, _service );
			_xml.Root.AddAttribute( AttrFunction, _function );
			return _xml.Root;
		}

		/// <summary>
		/// Decodes a received document to a Command or a Response, by the child under the root,
		/// through the decoders registered in ServiceManager. Null when the document is not a
		/// message.
		/// </summary>
		public static Message Decode( MyXml xml )
		{
			if( xml == null || xml.Root == null || xml.Root.Name != Tag )
			{
				return null;
			}

			string service, function;
			if( !xml.Root.TryGetStringAttribute( AttrService, out service ) || string.IsNullOrEmpty( service )
				|| !xml.Root.TryGetStringAttribute( AttrFunction, out function ) || string.IsNullOrEmpty( function ) )
			{
				return null;
			}

			MyXmlNode commandNode = xml.Root.GetChild( Command.Tag );
			if( commandNode != null )
			{
				return Command.DecodeCommand( commandNode, service, function );
			}

			MyXmlNode responseNode = xml.Root.GetChild( Response.Tag );
			if( responseNode != null )
			{
				return Response.DecodeResponse( responseNode, service, function );
			}

			return null;
		}
	}
}
