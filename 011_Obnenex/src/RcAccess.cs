/*
 * Server-side command and response messages that read or set a directory's last-access and
 * last-write times, in local or UTC form, and that get or set the current directory reported by
 * LocalFileSystem. Each command has a static decoder that rebuilds it from an XML node and returns
 * null when decoding fails. Each command also has a ServerSideExecute that does the work through a
 * new LocalFileSystem, wraps the result or the caught exception in a response, encodes it, and
 * writes the response's Xml to the connection. GetRequiredRight tells the caller which right the
 * user must hold: the read-directory right for getters and the modify-directory right for setters.
 */
using System;

namespace Obnenex {
	#region FileSystem messages
	#region ...
	/// <summary>
	/// Get command for a directory's local last-access time; the path and the Function name live in
	/// the FileSystemGetTimeCommand base.
	/// </summary>
	public class FileSystemGetDirectoryLastAccessTimeCommand : FileSystemGetTimeCommand {
		#region Construction
		/// <summary>
		/// The literal passed to base becomes Function, which the executor copies into its response
		/// so the client can match the reply to this request.
		/// </summary>
		public FileSystemGetDirectoryLastAccessTimeCommand(FileSystem.Path path) : base("GetDirectoryLastAccessTime",path) { }
		#endregion Construction

		#region Decoding
		/// <summary>
		/// Path extraction is left to the shared base decoder; a false result yields null instead
		/// of an exception, so whoever dispatches decoders must treat null as a malformed command.
		/// </summary>
		public static Command DecodeFileSystemGetDirectoryLastAccessTimeCommand(MyXmlNode commandNode) {
			FileSystem.Path path;
			if( !DecodeFileSystemGetTimeCommand(commandNode,out path) ) return null;

			return new FileSystemGetDirectoryLastAccessTimeCommand(path);
		}
		#endregion Decoding

		#region Execution
		/// <summary>
		/// Any exception thrown inside the try is turned into a FileSystemExceptionResponse
		/// carrying the same Function, so the client gets an error reply instead of a dropped
		/// request. Encode and Write sit outside the try, so failures there still reach the caller.
		/// </summary>
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				// A fresh LocalFileSystem is built per execution with the caller's log; no
				// file-system state is kept between commands.
				FileSystem.DateTime lastAccessTime = new LocalFileSystem(log).GetDirectoryLastAccessTime(Path);
				response = new FileSystemGetTimeResponse(Function,lastAccessTime);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			// The return value of Encode is discarded; the response's Xml is read only after
			// encoding, so these two calls must stay in this order.
			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute

		#endregion Execution

		#region Authorization
		/// <summary>
		/// Reading a timestamp only needs the read-directory right, the same as every other getter
		/// here.
		/// </summary>
		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadDirectoryRight; }
		#endregion Authorization
	} //class FileSystemGetDirectoryLastAccessTimeCommand
	#endregion ...

	#region ...
	/// <summary>
	/// Set command for a directory's local last-access time; the new time is kept by the
	/// FileSystemSetTimeCommand base alongside the path.
	/// </summary>
	public class FileSystemSetDirectoryLastAccessTimeCommand : FileSystemSetTimeCommand {

		#region Construction
		public FileSystemSetDirectoryLastAccessTimeCommand(FileSystem.Path path,FileSystem.DateTime lastAccessTime) : base("SetDirectoryLastAccessTime",path,lastAccessTime) { }
		#endregion Construction

		#region Decoding
		public static Command DecodeFileSystemSetDirectoryLastAccessTimeCommand(MyXmlNode commandNode) {
			FileSystem.Path path;
			FileSystem.DateTime lastAccessTime;
			// Both the path and the time must decode; if either fails the base returns false and
			// no command is created.
			if( !DecodeFileSystemSetTimeCommand(commandNode,out path,out lastAccessTime) ) return null;

			return new FileSystemSetDirectoryLastAccessTimeCommand(path,lastAccessTime);
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				// DateTime here names an inherited value member, not the System.DateTime type,
				// since it is passed as an argument; it holds the time given at construction or
				// decoded.
				new LocalFileSystem(log).SetDirectoryLastAccessTime(Path,DateTime);
				// Setters reply with a plain FileSystemResponse that carries no time, unlike the
				// getters' FileSystemGetTimeResponse.
				response = new FileSystemResponse(Function,0);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute
		#endregion Execution

		#region Authorization
		/// <summary>
		/// Changing a timestamp requires the modify-directory right, as with every setter in this
		/// group.
		/// </summary>
		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyDirectoryRight; }
		#endregion Authorization
	} //class FileSystemSetDirectoryLastAccessTimeCommand
	#endregion ...

	#region ...
	/// <summary>
	/// UTC counterpart of the last-access getter; only the Function name and the LocalFileSystem
	/// method differ.
	/// </summary>
	public class FileSystemGetDirectoryLastAccessTimeUtcCommand : FileSystemGetTimeCommand {
		#region Construction
		public FileSystemGetDirectoryLastAccessTimeUtcCommand(FileSystem.Path path) : base("GetDirectoryLastAccessTimeUtc",path) { }
		#endregion Construction

		#region Decoding
		public static Command DecodeFileSystemGetDirectoryLastAccessTimeUtcCommand(MyXmlNode commandNode) {
			FileSystem.Path path;
			if( !DecodeFileSystemGetTimeCommand(commandNode,out path) ) return null;

			return new FileSystemGetDirectoryLastAccessTimeUtcCommand(path);
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				// The reply type is the same as for the local variant, so the client can tell UTC
				// from local only by the Function name in the response.
				FileSystem.DateTime lastAccessTime = new LocalFileSystem(log).GetDirectoryLastAccessTimeUtc(Path);
				response = new FileSystemGetTimeResponse(Function,lastAccessTime);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute

		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadDirectoryRight; }
		#endregion Authorization
	} //class FileSystemGetDirectoryLastAccessTimeUtcCommand
	#endregion ...

	#region ...
	/// <summary>
	/// UTC counterpart of the last-access setter; the supplied time is handed unchanged to
	/// SetDirectoryLastAccessTimeUtc.
	/// </summary>
	public class FileSystemSetDirectoryLastAccessTimeUtcCommand : FileSystemSetTimeCommand {

		#region Construction
		public FileSystemSetDirectoryLastAccessTimeUtcCommand(FileSystem.Path path,FileSystem.DateTime lastAccessTime) : base("SetDirectoryLastAccessTimeUtc",path,lastAccessTime) { }
		#endregion Construction

		#region Decoding
		public static Command DecodeFileSystemSetDirectoryLastAccessTimeUtcCommand(MyXmlNode commandNode) {
			FileSystem.Path path;
			FileSystem.DateTime lastAccessTime;
			if( !DecodeFileSystemSetTimeCommand(commandNode,out path,out lastAccessTime) ) return null;

			return new FileSystemSetDirectoryLastAccessTimeUtcCommand(path,lastAccessTime);
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				// Whether the value is interpreted as UTC is decided by the Utc method called, not
				// by anything stored in the command.
				new LocalFileSystem(log).SetDirectoryLastAccessTimeUtc(Path,DateTime);
				response = new FileSystemResponse(Function,0);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute
		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyDirectoryRight; }
		#endregion Authorization
	} //class FileSystemSetDirectoryLastAccessTimeUtcCommand
	#endregion ...

	#region ...
	/// <summary>
	/// Get command for a directory's local last-write time, built the same way as the last-access
	/// getter.
	/// </summary>
	public class FileSystemGetDirectoryLastWriteTimeCommand : FileSystemGetTimeCommand {
		#region Construction
		public FileSystemGetDirectoryLastWriteTimeCommand(FileSystem.Path path) : base("GetDirectoryLastWriteTime",path) { }
		#endregion Construction

		#region Decoding
		public static Command DecodeFileSystemGetDirectoryLastWriteTimeCommand(MyXmlNode commandNode) {
			FileSystem.Path path;
			if( !DecodeFileSystemGetTimeCommand(commandNode,out path) ) return null;

			return new FileSystemGetDirectoryLastWriteTimeCommand(path);
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				// Only the LocalFileSystem call and the Function name separate this from the
				// last-access getter; the response shape is shared.
				FileSystem.DateTime lastWriteTime = new LocalFileSystem(log).GetDirectoryLastWriteTime(Path);
				response = new FileSystemGetTimeResponse(Function,lastWriteTime);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute

		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadDirectoryRight; }
		#endregion Authorization
	} //class FileSystemGetDirectoryLastWriteTimeCommand
	#endregion ...

	#region ...
	/// <summary>
	/// Set command for a directory's local last-write time, decoded through the same base helper as
	/// the other setters.
	/// </summary>
	public class FileSystemSetDirectoryLastWriteTimeCommand : FileSystemSetTimeCommand {

		#region Construction
		public FileSystemSetDirectoryLastWriteTimeCommand(FileSystem.Path path,FileSystem.DateTime lastWriteTime) : base("SetDirectoryLastWriteTime",path,lastWriteTime) { }
		#endregion Construction

		#region Decoding
		public static Command DecodeFileSystemSetDirectoryLastWriteTimeCommand(MyXmlNode commandNode) {
			FileSystem.Path path;
			FileSystem.DateTime lastWriteTime;
			if( !DecodeFileSystemSetTimeCommand(commandNode,out path,out lastWriteTime) ) return null;

			return new FileSystemSetDirectoryLastWriteTimeCommand(path,lastWriteTime);
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				// Success is reported only after the call returns; an exception from the file
				// system produces the exception response instead.
				new LocalFileSystem(log).SetDirectoryLastWriteTime(Path,DateTime);
				response = new FileSystemResponse(Function,0);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute
		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyDirectoryRight; }
		#endregion Authorization
	} //class FileSystemSetDirectoryLastWriteTimeCommand
	#endregion ...

	#region ...
	/// <summary>
	/// UTC counterpart of the last-write getter.
	/// </summary>
	public class FileSystemGetDirectoryLastWriteTimeUtcCommand : FileSystemGetTimeCommand {
		#region Construction
		public FileSystemGetDirectoryLastWriteTimeUtcCommand(FileSystem.Path path) : base("GetDirectoryLastWriteTimeUtc",path) { }
		#endregion Construction

		#region Decoding
		public static Command DecodeFileSystemGetDirectoryLastWriteTimeUtcCommand(MyXmlNode commandNode) {
			FileSystem.Path path;
			if( !DecodeFileSystemGetTimeCommand(commandNode,out path) ) return null;

			return new FileSystemGetDirectoryLastWriteTimeUtcCommand(path);
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				FileSystem.DateTime lastWriteTime = new LocalFileSystem(log).GetDirectoryLastWriteTimeUtc(Path);
				response = new FileSystemGetTimeResponse(Function,lastWriteTime);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute

		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadDirectoryRight; }
		#endregion Authorization
	} //class FileSystemGetDirectoryLastWriteTimeUtcCommand
	#endregion ...

	#region ...
	/// <summary>
	/// UTC counterpart of the last-write setter.
	/// </summary>
	public class FileSystemSetDirectoryLastWriteTimeUtcCommand : FileSystemSetTimeCommand {

		#region Construction
		public FileSystemSetDirectoryLastWriteTimeUtcCommand(FileSystem.Path path,FileSystem.DateTime lastWriteTime) : base("SetDirectoryLastWriteTimeUtc",path,lastWriteTime) { }
		#endregion Construction

		#region Decoding
		public static Command DecodeFileSystemSetDirectoryLastWriteTimeUtcCommand(MyXmlNode commandNode) {
			FileSystem.Path path;
			FileSystem.DateTime lastWriteTime;
			if( !DecodeFileSystemSetTimeCommand(commandNode,out path,out lastWriteTime) ) return null;

			return new FileSystemSetDirectoryLastWriteTimeUtcCommand(path,lastWriteTime);
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				new LocalFileSystem(log).SetDirectoryLastWriteTimeUtc(Path,DateTime);
				response = new FileSystemResponse(Function,0);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute
		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyDirectoryRight; }
		#endregion Authorization
	} //class FileSystemSetDirectoryLastWriteTimeUtcCommand
	#endregion ...

	#region ...
	/// <summary>
	/// Command that asks for the current directory; unlike the time commands it takes no path and
	/// derives directly from FileSystemCommand.
	/// </summary>
	public class FileSystemGetCurrentDirectoryCommand : FileSystemCommand {
		#region Construction
		public FileSystemGetCurrentDirectoryCommand() : base("GetCurrentDirectory") { }
		#endregion Construction

		#region Overridables

		/// <summary>
		/// Returning null marks that this command has no arguments to show.
		/// </summary>
		public override string ArgumentsString {
			get {
				return null;
			}
		}
		#endregion Overridables

		#region Encoding
		/// <summary>
		/// Nothing is added to the base node because the command carries no payload.
		/// </summary>
		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			return commandNode;
		}
		#endregion Encoding

		#region Decoding
		/// <summary>
		/// The node is ignored and a new command is always returned, so this decoder never reports
		/// failure with null.
		/// </summary>
		public static Command DecodeFileSystemGetCurrentDirectoryCommand(MyXmlNode commandNode) {
			return new FileSystemGetCurrentDirectoryCommand();
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				FileSystem.Path path = new LocalFileSystem(log).GetCurrentDirectory();
				// The response fixes its Function to "GetCurrentDirectory" in its own constructor
				// rather than taking this command's Function; both strings match today, and
				// changing one alone would break request-reply matching.
				response = new FileSystemGetCurrentDirectoryResponse(path);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute
		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadDirectoryRight; }
		#endregion Authorization
	} //class FileSystemGetCurrentDirectoryCommand
	#endregion ...

	#region ...
	/// <summary>
	/// Reply to GetCurrentDirectory; it adds the directory path to the base response's XML.
	/// </summary>
	public class FileSystemGetCurrentDirectoryResponse : FileSystemResponse {
		FileSystem.Path _currentDirectory;

		#region Construction
		/// <summary>
		/// The base receives 0 and null, so every instance, including one decoded from the wire,
		/// carries those fixed values.
		/// </summary>
		public FileSystemGetCurrentDirectoryResponse(FileSystem.Path currentDirectory) : base("GetCurrentDirectory",0,null) {
			_currentDirectory = currentDirectory;
		}

		#endregion Construction

		#region Properties
		public FileSystem.Path CurrentDirectory { get { return _currentDirectory; } }
		#endregion Properties

		#region Overridables
		public override string ArgumentsString {
			get {
				return String.Format("currentDirectory = {0}",_currentDirectory);
			}
		}
		#endregion Overridables

		#region Encoding

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			// The path is written into the same node the base produced; the decoder below reads it
			// back from that node.
			_currentDirectory.Encode(responseNode);

			return responseNode;
		}
		#endregion Encoding

		#region Decoding

		/// <summary>
		/// errorCode and errorMessage are accepted to fit the shared decoder signature but are not
		/// used; the rebuilt response always takes the constructor's fixed values.
		/// </summary>
		public static Response DecodeFileSystemGetCurrentDirectoryResponse(MyXmlNode responseNode,int errorCode,string errorMessage) {
			FileSystem.Path currentDirectory = FileSystem.Path.Decode(responseNode);
			// A node without a decodable path yields null, which the caller must treat as a
			// malformed response.
			if( currentDirectory == null ) return null;

			return new FileSystemGetCurrentDirectoryResponse(currentDirectory);
		}
		#endregion Decoding
	} //class FileSystemGetCurrentDirectoryResponse
	#endregion ...

	#region ...
	/// <summary>
	/// Command that changes the current directory to the path it carries in its own field, not in a
	/// base Path property.
	/// </summary>
	public class FileSystemSetCurrentDirectoryCommand : FileSystemCommand {
		FileSystem.Path _currentDirectory;

		#region Construction
		public FileSystemSetCurrentDirectoryCommand(FileSystem.Path currentDirectory) : base("SetCurrentDirectory") {
			_currentDirectory = currentDirectory;
		}
		#endregion Construction

		#region Properties
		public FileSystem.Path CurrentDirectory { get { return _currentDirectory; } }
		#endregion Properties

		#region Overridables
		public override string ArgumentsString {
			get {
				return String.Format("currentDirectory = {0}",_currentDirectory);
			}
		}
		#endregion Overridables

		#region Encoding
		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			// The path is appended to the base command node;
			// DecodeFileSystemSetCurrentDirectoryCommand reads it back with FileSystem.Path.Decode
			// on that node.
			_currentDirectory.Encode(commandNode);
			return commandNode;
		}
		#endregion Encoding

		#region Decoding
		public static Command DecodeFileSystemSetCurrentDirectoryCommand(MyXmlNode commandNode) {
			FileSystem.Path currentDirectory = FileSystem.Path.Decode(commandNode);
			// A command is only built when a path decodes; a missing path makes the decoder return
			// null.
			if( currentDirectory == null ) return null;

			return new FileSystemSetCurrentDirectoryCommand(currentDirectory);
		}
		#endregion Decoding

		#region Execution

		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				// The stored field is used directly; no existence check is done here, so a bad
				// path surfaces as an exception caught below.
				new LocalFileSystem(log).SetCurrentDirectory(_currentDirectory);
				// The success reply uses the literal "SetCurrentDirectory" instead of Function;
				// the two must stay identical for the client to pair request and reply.
				response = new FileSystemResponse("SetCurrentDirectory",0);
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute

		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyDirectoryRight; }
		#endregion Authorization
	} //class FileSystemSetCurrentDirectoryCommand
	#endregion ...

	#endregion FileSystem messages
} //namespace Obnenex
