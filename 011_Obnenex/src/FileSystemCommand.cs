using System;

namespace Obnenex {
	#region FileSystem commands
	/// <summary>
	/// Base of the "FileSystem" service's commands. A server (RcCommandServer) carries a command out
	/// on a new LocalFileSystem with the request's log and writes the response to the connection
	/// that sent it; an exception becomes a FileSystemExceptionResponse.
	/// </summary>
	public class FileSystemCommand : Command {
		#region Construction
		public FileSystemCommand(string function) : base(FileSystemMessage.Service,function) { }
		#endregion Construction

		#region Decoding
		/// <summary>
		/// Decoder of the service (see FileSystemMessage.RegisterService). Null for an unknown
		/// function or a node that does not hold the function's arguments.
		/// </summary>
		public static Command DecodeFileSystemCommand(MyXmlNode commandNode,string function) {
			return FileSystemMessage.DecodeCommand(commandNode,function);
		}
		#endregion Decoding

		#region Execution
		public override void ServerSideExecute(RcServer server,RcXmlConnection connection, Log log = null) {
			Response response;
			try {
				response = ExecuteOn(server,new LocalFileSystem(log));
			} catch( Exception exception ) {
				response = new FileSystemExceptionResponse(Function,exception);
			}

			response.Encode(log);
			connection.Write(response.Xml);
		} //ServerSideExecute

		/// <summary>
		/// Carries the command out on the server's file system and returns the response. The server
		/// keeps the files that are opened (see RegisterHandle). By default the function is not
		/// supported.
		/// </summary>
		protected virtual Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			return new FileSystemResponse(Function,(int)Error.Codes.NotSupported,"Not supported");
		}

		/// <summary>
		/// Registers the resource of a file opened on the server; the client gets its number.
		/// </summary>
		protected static FileSystem.Handle RegisterHandle(RcServer server,FileSystem.Handle handle) {
			LocalResourceHandle localHandle = handle as LocalResourceHandle;
			if( localHandle == null ) throw new Exception(String.Format("RegisterHandle: {0} is no local handle",handle));
			return new FileSystem.Handle(server.RegisterResource(localHandle.Resource));
		}

		/// <summary>
		/// The local handle of a file opened on the server, from the number the client sent.
		/// </summary>
		protected static LocalResourceHandle FindHandle(RcServer server,FileSystem.Handle handle) {
			Resource resource = (handle != null) ? server.FindResource(handle.Value) : null;
			if( resource == null ) throw new Exception(String.Format("Invalid handle {0}",handle));
			return new LocalResourceHandle(resource,handle.Value);
		}
		#endregion Execution
	} //class FileSystemCommand

	/// <summary>
	/// Reads one of the times of a directory or a file: the function names which one (see
	/// FileSystemMessage.GetTimeFunctions). Answered with a FileSystemGetTimeResponse.
	/// </summary>
	public class FileSystemGetTimeCommand : FileSystemCommand {
		FileSystem.Path _path;

		#region Construction
		public FileSystemGetTimeCommand(string function,FileSystem.Path path) : base(function) {
			_path = path;
		}
		#endregion Construction

		#region Properties
		public FileSystem.Path Path { get { return _path; } }
		#endregion Properties

		#region Overridables
		public override string ArgumentsString {
			get {
				return String.Format("path = {0}",_path);
			}
		}
		#endregion Overridables

		#region Encoding
		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			return commandNode;
		}
		#endregion Encoding

		#region Decoding
		/// <summary>
		/// False when the node holds no path.
		/// </summary>
		protected static bool DecodeFileSystemGetTimeCommand(MyXmlNode commandNode,out FileSystem.Path path) {
			path = FileSystem.Path.Decode(commandNode);
			return path != null;
		}

		public static Command DecodeFileSystemGetTimeCommand(string function,MyXmlNode commandNode) {
			FileSystem.Path path;
			if( !DecodeFileSystemGetTimeCommand(commandNode,out path) ) return null;

			return new FileSystemGetTimeCommand(function,path);
		}
		#endregion Decoding

		#region Execution
		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			return new FileSystemGetTimeResponse(Function,GetTime(fileSystem,Function,_path));
		}

		/// <summary>
		/// Calls the file system's getter that the function names.
		/// </summary>
		public static FileSystem.DateTime GetTime(FileSystem fileSystem,string function,FileSystem.Path path) {
			switch( function ) {
				case "GetDirectoryCreationTime": return fileSystem.GetDirectoryCreationTime(path);
				case "GetDirectoryCreationTimeUtc": return fileSystem.GetDirectoryCreationTimeUtc(path);
				case "GetDirectoryLastAccessTime": return fileSystem.GetDirectoryLastAccessTime(path);
				case "GetDirectoryLastAccessTimeUtc": return fileSystem.GetDirectoryLastAccessTimeUtc(path);
				case "GetDirectoryLastWriteTime": return fileSystem.GetDirectoryLastWriteTime(path);
				case "GetDirectoryLastWriteTimeUtc": return fileSystem.GetDirectoryLastWriteTimeUtc(path);
				case "GetFileCreationTime": return fileSystem.GetFileCreationTime(path);
				case "GetFileCreationTimeUtc": return fileSystem.GetFileCreationTimeUtc(path);
				case "GetFileLastAccessTime": return fileSystem.GetFileLastAccessTime(path);
				case "GetFileLastAccessTimeUtc": return fileSystem.GetFileLastAccessTimeUtc(path);
				case "GetFileLastWriteTime": return fileSystem.GetFileLastWriteTime(path);
				case "GetFileLastWriteTimeUtc": return fileSystem.GetFileLastWriteTimeUtc(path);
			}
			throw new Exception(String.Format("{0}: no time function",function));
		}
		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() {
			return Function.Contains("Directory") ? FileSystemMessage.ReadDirectoryRight : FileSystemMessage.ReadFileRight;
		}
		#endregion Authorization
	} //class FileSystemGetTimeCommand

	/// <summary>
	/// Sets one of the times of a directory or a file: the function names which one (see
	/// FileSystemMessage.SetTimeFunctions). Answered with the status only.
	/// </summary>
	public class FileSystemSetTimeCommand : FileSystemCommand {
		FileSystem.Path _path;
		FileSystem.DateTime _dateTime;

		#region Construction
		public FileSystemSetTimeCommand(string function,FileSystem.Path path,FileSystem.DateTime dateTime) : base(function) {
			_path = path;
			_dateTime = dateTime;
		}
		#endregion Construction

		#region Properties
		public FileSystem.Path Path { get { return _path; } }
		public FileSystem.DateTime DateTime { get { return _dateTime; } }
		#endregion Properties

		#region Overridables
		public override string ArgumentsString {
			get {
				return String.Format("path = {0}, dateTime = {1}",_path,_dateTime);
			}
		}
		#endregion Overridables

		#region Encoding
		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			_dateTime.Encode(commandNode);
			return commandNode;
		}
		#endregion Encoding

		#region Decoding
		/// <summary>
		/// False when the node lacks the path or the time.
		/// </summary>
		protected static bool DecodeFileSystemSetTimeCommand(MyXmlNode commandNode,out FileSystem.Path path,out FileSystem.DateTime dateTime) {
			path = FileSystem.Path.Decode(commandNode);
			dateTime = FileSystem.DateTime.Decode(commandNode);
			return path != null && dateTime != null;
		}

		public static Command DecodeFileSystemSetTimeCommand(string function,MyXmlNode commandNode) {
			FileSystem.Path path;
			FileSystem.DateTime dateTime;
			if( !DecodeFileSystemSetTimeCommand(commandNode,out path,out dateTime) ) return null;

			return new FileSystemSetTimeCommand(function,path,dateTime);
		}
		#endregion Decoding

		#region Execution
		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			SetTime(fileSystem,Function,_path,_dateTime);
			return new FileSystemResponse(Function,0);
		}

		/// <summary>
		/// Calls the file system's setter that the function names.
		/// </summary>
		public static void SetTime(FileSystem fileSystem,string function,FileSystem.Path path,FileSystem.DateTime dateTime) {
			switch( function ) {
				case "SetDirectoryCreationTime": fileSystem.SetDirectoryCreationTime(path,dateTime); return;
				case "SetDirectoryCreationTimeUtc": fileSystem.SetDirectoryCreationTimeUtc(path,dateTime); return;
				case "SetDirectoryLastAccessTime": fileSystem.SetDirectoryLastAccessTime(path,dateTime); return;
				case "SetDirectoryLastAccessTimeUtc": fileSystem.SetDirectoryLastAccessTimeUtc(path,dateTime); return;
				case "SetDirectoryLastWriteTime": fileSystem.SetDirectoryLastWriteTime(path,dateTime); return;
				case "SetDirectoryLastWriteTimeUtc": fileSystem.SetDirectoryLastWriteTimeUtc(path,dateTime); return;
				case "SetFileCreationTime": fileSystem.SetFileCreationTime(path,dateTime); return;
				case "SetFileCreationTimeUtc": fileSystem.SetFileCreationTimeUtc(path,dateTime); return;
				case "SetFileLastAccessTime": fileSystem.SetFileLastAccessTime(path,dateTime); return;
				case "SetFileLastAccessTimeUtc": fileSystem.SetFileLastAccessTimeUtc(path,dateTime); return;
				case "SetFileLastWriteTime": fileSystem.SetFileLastWriteTime(path,dateTime); return;
				case "SetFileLastWriteTimeUtc": fileSystem.SetFileLastWriteTimeUtc(path,dateTime); return;
			}
			throw new Exception(String.Format("{0}: no time function",function));
		}
		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() {
			return Function.Contains("Directory") ? FileSystemMessage.ModifyDirectoryRight : FileSystemMessage.ModifyFileRight;
		}
		#endregion Authorization
	} //class FileSystemSetTimeCommand
	#endregion FileSystem commands
} //namespace Obnenex
