using System;
using System.Collections.Generic;

namespace Obnenex {
	/// <summary>
	/// The "FileSystem" service: the operations of a FileSystem sent as commands to an
	/// RcCommandServer, which carries them out on its LocalFileSystem (see RemoteFileSystem). Holds
	/// the function names, the rights that the commands need, and the decoders of each function.
	/// </summary>
	public class FileSystemMessage {
		public const string Service = "FileSystem";

		#region Rights
		/// <summary>
		/// List directories and read their properties.
		/// </summary>
		public static readonly User.Right ReadDirectoryRight = new User.Right("FileSystem.ReadDirectory");
		/// <summary>
		/// Create, delete and move directories and change their properties.
		/// </summary>
		public static readonly User.Right ModifyDirectoryRight = new User.Right("FileSystem.ModifyDirectory");
		/// <summary>
		/// Read files and their properties.
		/// </summary>
		public static readonly User.Right ReadFileRight = new User.Right("FileSystem.ReadFile");
		/// <summary>
		/// Create, write, copy, move and delete files and change their properties.
		/// </summary>
		public static readonly User.Right ModifyFileRight = new User.Right("FileSystem.ModifyFile");
		#endregion Rights

		#region Functions
		/// <summary>
		/// These strings are the keys of both decoder tables. A command or response is decoded only
		/// when its function name matches one of them exactly, case included.
		/// </summary>
		public const string CreateDirectoryFunction = "CreateDirectory";
		public const string DeleteDirectoryFunction = "DeleteDirectory";
		public const string DirectoryExistsFunction = "DirectoryExists";
		public const string GetDirectoryInfoFunction = "GetDirectoryInfo";
		public const string GetDirectoryAccessControlFunction = "GetDirectoryAccessControl";
		public const string SetDirectoryAccessControlFunction = "SetDirectoryAccessControl";
		public const string GetCurrentDirectoryFunction = "GetCurrentDirectory";
		public const string SetCurrentDirectoryFunction = "SetCurrentDirectory";
		public const string GetDirectoriesFunction = "GetDirectories";
		public const string GetDirectoryRootFunction = "GetDirectoryRoot";
		public const string GetFilesFunction = "GetFiles";
		public const string GetFileSystemEntriesFunction = "GetFileSystemEntries";
		public const string GetFileInfoFunction = "GetFileInfo";
		public const string GetLogicalDrivesFunction = "GetLogicalDrives";
		public const string GetParentDirectoryFunction = "GetParentDirectory";
		public const string MoveDirectoryFunction = "MoveDirectory";
		public const string CopyFileFunction = "CopyFile";
		public const string MoveFileFunction = "MoveFile";
		public const string DeleteFileFunction = "DeleteFile";
		public const string FileExistsFunction = "FileExists";
		public const string GetFileAccessControlFunction = "GetFileAccessControl";
		public const string SetFileAccessControlFunction = "SetFileAccessControl";
		public const string GetFileAttributesFunction = "GetFileAttributes";
		public const string SetFileAttributesFunction = "SetFileAttributes";
		public const string CreateFileFunction = "CreateFile";
		public const string OpenFileFunction = "OpenFile";
		public const string OpenTextFileFunction = "OpenTextFile";
		public const string CloseFileFunction = "CloseFile";
		public const string ReadFileFunction = "ReadFile";
		public const string WriteFileFunction = "WriteFile";
		public const string ReadTextFileLineFunction = "ReadTextFileLine";
		public const string ReadTextFileToEndFunction = "ReadTextFileToEnd";

		/// <summary>
		/// The 24 time functions: Get/Set, Directory/File, CreationTime/LastAccessTime/LastWriteTime,
		/// local or Utc (for instance "GetDirectoryLastAccessTimeUtc").
		/// </summary>
		public static readonly string[] GetTimeFunctions = TimeFunctions("Get");
		/// <summary>
		/// Static initializers run in textual order. Both time arrays must stay declared above
		/// CommandDecoders and ResponseDecoders, whose builders iterate them; declared below, they
		/// would still be null there and the foreach would throw.
		/// </summary>
		public static readonly string[] SetTimeFunctions = TimeFunctions("Set");

		/// <summary>
		/// Twelve names per prefix, the Directory ones first, each time in local then Utc form:
		/// "GetDirectoryCreationTime", "GetDirectoryCreationTimeUtc", ...
		/// "GetFileLastWriteTimeUtc". Get and Set together give the 24.
		/// </summary>
		static string[] TimeFunctions(string getOrSet) {
			List<string> functions = new List<string>();
			foreach( string item in new string[] { "Directory", "File" } ) {
				foreach( string time in new string[] { "CreationTime", "LastAccessTime", "LastWriteTime" } ) {
					functions.Add(getOrSet + item + time);
					functions.Add(getOrSet + item + time + "Utc");
				}
			}
			return functions.ToArray();
		}
		#endregion Functions

		#region Decoders
		/// <summary>
		/// Command decoder of each function.
		/// </summary>
		static readonly Dictionary<string,Func<MyXmlNode,Command>> CommandDecoders = NewCommandDecoders();
		/// <summary>
		/// Decoder of each function's successful response.
		/// </summary>
		static readonly Dictionary<string,Func<MyXmlNode,int,string,Response>> ResponseDecoders = NewResponseDecoders();

		/// <summary>
		/// This runs from a static field initializer. Add throws on a duplicate function name,
		/// which would surface as a TypeInitializationException the first time the class is used.
		/// Each name may be added with Add only once here.
		/// </summary>
		static Dictionary<string,Func<MyXmlNode,Command>> NewCommandDecoders() {
			var decoders = new Dictionary<string,Func<MyXmlNode,Command>>();

			decoders.Add(CreateDirectoryFunction,FileSystemCreateDirectoryCommand.DecodeFileSystemCreateDirectoryCommand);
			decoders.Add(DeleteDirectoryFunction,FileSystemDeleteDirectoryCommand.DecodeFileSystemDeleteDirectoryCommand);
			decoders.Add(GetDirectoryAccessControlFunction,node => FileSystemGetAccessControlCommand.DecodeFileSystemGetAccessControlCommand(GetDirectoryAccessControlFunction,node));
			decoders.Add(GetFileAccessControlFunction,node => FileSystemGetAccessControlCommand.DecodeFileSystemGetAccessControlCommand(GetFileAccessControlFunction,node));
			decoders.Add(SetDirectoryAccessControlFunction,node => FileSystemSetAccessControlCommand.DecodeFileSystemSetAccessControlCommand(SetDirectoryAccessControlFunction,node));
			decoders.Add(SetFileAccessControlFunction,node => FileSystemSetAccessControlCommand.DecodeFileSystemSetAccessControlCommand(SetFileAccessControlFunction,node));
			decoders.Add(GetCurrentDirectoryFunction,FileSystemGetCurrentDirectoryCommand.DecodeFileSystemGetCurrentDirectoryCommand);
			decoders.Add(SetCurrentDirectoryFunction,FileSystemSetCurrentDirectoryCommand.DecodeFileSystemSetCurrentDirectoryCommand);
			foreach( string function in new string[] { GetDirectoriesFunction,GetFilesFunction,GetFileSystemEntriesFunction } ) {
				// Copy of the loop variable, so that each lambda captures its own name. With a
				// shared loop variable (C# before 5), all three would decode as the last function.
				string searchFunction = function;
				decoders.Add(searchFunction,node => FileSystemSearchCommand.DecodeFileSystemSearchCommand(searchFunction,node));
			}
			foreach( string function in new string[] { DirectoryExistsFunction,GetDirectoryInfoFunction,GetDirectoryRootFunction,GetFileInfoFunction,GetParentDirectoryFunction,DeleteFileFunction,FileExistsFunction,GetFileAttributesFunction,OpenTextFileFunction } ) {
				string pathFunction = function;
				decoders.Add(pathFunction,node => FileSystemPathCommand.DecodeFileSystemPathCommand(pathFunction,node));
			}
			decoders.Add(GetLogicalDrivesFunction,FileSystemGetLogicalDrivesCommand.DecodeFileSystemGetLogicalDrivesCommand);
			decoders.Add(MoveDirectoryFunction,node => FileSystemMoveCommand.DecodeFileSystemMoveCommand(MoveDirectoryFunction,node));
			decoders.Add(MoveFileFunction,node => FileSystemMoveCommand.DecodeFileSystemMoveCommand(MoveFileFunction,node));
			decoders.Add(CopyFileFunction,FileSystemCopyFileCommand.DecodeFileSystemCopyFileCommand);
			decoders.Add(SetFileAttributesFunction,FileSystemSetFileAttributesCommand.DecodeFileSystemSetFileAttributesCommand);
			decoders.Add(CreateFileFunction,FileSystemCreateFileCommand.DecodeFileSystemCreateFileCommand);
			decoders.Add(OpenFileFunction,FileSystemOpenFileCommand.DecodeFileSystemOpenFileCommand);
			foreach( string function in new string[] { CloseFileFunction,ReadTextFileLineFunction,ReadTextFileToEndFunction } ) {
				string handleFunction = function;
				decoders.Add(handleFunction,node => FileSystemHandleCommand.DecodeFileSystemHandleCommand(handleFunction,node));
			}
			decoders.Add(ReadFileFunction,FileSystemReadFileCommand.DecodeFileSystemReadFileCommand);
			decoders.Add(WriteFileFunction,FileSystemWriteFileCommand.DecodeFileSystemWriteFileCommand);

			// Time functions: the ones with a command class of their own (RcAccess.cs) decode to it,
			// the others to the generic get/set time command.
			foreach( string function in GetTimeFunctions ) {
				string timeFunction = function;
				decoders.Add(timeFunction,node => FileSystemGetTimeCommand.DecodeFileSystemGetTimeCommand(timeFunction,node));
			}
			foreach( string function in SetTimeFunctions ) {
				string timeFunction = function;
				decoders.Add(timeFunction,node => FileSystemSetTimeCommand.DecodeFileSystemSetTimeCommand(timeFunction,node));
			}
			// The indexer replaces the generic entries that the loops above just added; Add would
			// throw here. If these lines came before the loops, the loops' Add would throw
			// instead. Only the directory LastAccessTime and LastWriteTime names are replaced;
			// creation times and all file times keep the generic decoders.
			decoders["GetDirectoryLastAccessTime"] = FileSystemGetDirectoryLastAccessTimeCommand.DecodeFileSystemGetDirectoryLastAccessTimeCommand;
			decoders["SetDirectoryLastAccessTime"] = FileSystemSetDirectoryLastAccessTimeCommand.DecodeFileSystemSetDirectoryLastAccessTimeCommand;
			decoders["GetDirectoryLastAccessTimeUtc"] = FileSystemGetDirectoryLastAccessTimeUtcCommand.DecodeFileSystemGetDirectoryLastAccessTimeUtcCommand;
			decoders["SetDirectoryLastAccessTimeUtc"] = FileSystemSetDirectoryLastAccessTimeUtcCommand.DecodeFileSystemSetDirectoryLastAccessTimeUtcCommand;
			decoders["GetDirectoryLastWriteTime"] = FileSystemGetDirectoryLastWriteTimeCommand.DecodeFileSystemGetDirectoryLastWriteTimeCommand;
			decoders["SetDirectoryLastWriteTime"] = FileSystemSetDirectoryLastWriteTimeCommand.DecodeFileSystemSetDirectoryLastWriteTimeCommand;
			decoders["GetDirectoryLastWriteTimeUtc"] = FileSystemGetDirectoryLastWriteTimeUtcCommand.DecodeFileSystemGetDirectoryLastWriteTimeUtcCommand;
			decoders["SetDirectoryLastWriteTimeUtc"] = FileSystemSetDirectoryLastWriteTimeUtcCommand.DecodeFileSystemSetDirectoryLastWriteTimeUtcCommand;

			return decoders;
		}

		/// <summary>
		/// Successful responses only: FileSystemResponse.DecodeFileSystemResponse turns any
		/// non-zero error code into a plain Response before this table is consulted. Every function
		/// in CommandDecoders has an entry here. A function missing here would have every
		/// successful response decode to null.
		/// </summary>
		static Dictionary<string,Func<MyXmlNode,int,string,Response>> NewResponseDecoders() {
			var decoders = new Dictionary<string,Func<MyXmlNode,int,string,Response>>();

			// Functions that answer with the status only
			foreach( string function in new string[] { DeleteDirectoryFunction,SetDirectoryAccessControlFunction,SetCurrentDirectoryFunction,MoveDirectoryFunction,CopyFileFunction,MoveFileFunction,DeleteFileFunction,SetFileAccessControlFunction,SetFileAttributesFunction,CloseFileFunction,WriteFileFunction } ) {
				string statusFunction = function;
				// The node is ignored, since these functions carry nothing beyond the status.
				decoders.Add(statusFunction,(node,errorCode,errorMessage) => new FileSystemResponse(statusFunction,errorCode,errorMessage));
			}
			foreach( string function in SetTimeFunctions ) {
				string timeFunction = function;
				decoders.Add(timeFunction,(node,errorCode,errorMessage) => new FileSystemResponse(timeFunction,errorCode,errorMessage));
			}
			foreach( string function in GetTimeFunctions ) {
				string timeFunction = function;
				decoders.Add(timeFunction,(node,errorCode,errorMessage) => FileSystemGetTimeResponse.DecodeFileSystemGetTimeResponse(timeFunction,node,errorCode,errorMessage));
			}
			decoders.Add(GetCurrentDirectoryFunction,FileSystemGetCurrentDirectoryResponse.DecodeFileSystemGetCurrentDirectoryResponse);
			foreach( string function in new string[] { DirectoryExistsFunction,FileExistsFunction } ) {
				string boolFunction = function;
				decoders.Add(boolFunction,(node,errorCode,errorMessage) => FileSystemBoolResponse.DecodeFileSystemBoolResponse(boolFunction,node,errorCode,errorMessage));
			}
			// CreateDirectory also answers with directory information, hence the same decoder as
			// GetDirectoryInfo.
			foreach( string function in new string[] { CreateDirectoryFunction,GetDirectoryInfoFunction,GetParentDirectoryFunction } ) {
				string infoFunction = function;
				decoders.Add(infoFunction,(node,errorCode,errorMessage) => FileSystemDirectoryInfoResponse.DecodeFileSystemDirectoryInfoResponse(infoFunction,node,errorCode,errorMessage));
			}
			// Decoders without a function parameter write their own fixed function name into the
			// response. Each of them can therefore serve only the one function it is registered
			// for here.
			decoders.Add(GetFileInfoFunction,FileSystemFileInfoResponse.DecodeFileSystemFileInfoResponse);
			decoders.Add(GetDirectoryRootFunction,FileSystemPathResponse.DecodeFileSystemPathResponse);
			foreach( string function in new string[] { GetDirectoriesFunction,GetFilesFunction,GetFileSystemEntriesFunction,GetLogicalDrivesFunction } ) {
				string pathsFunction = function;
				decoders.Add(pathsFunction,(node,errorCode,errorMessage) => FileSystemPathsResponse.DecodeFileSystemPathsResponse(pathsFunction,node,errorCode,errorMessage));
			}
			foreach( string function in new string[] { GetDirectoryAccessControlFunction,GetFileAccessControlFunction } ) {
				string securityFunction = function;
				decoders.Add(securityFunction,(node,errorCode,errorMessage) => FileSystemSecurityResponse.DecodeFileSystemSecurityResponse(securityFunction,node,errorCode,errorMessage));
			}
			decoders.Add(GetFileAttributesFunction,FileSystemAttributesResponse.DecodeFileSystemAttributesResponse);
			foreach( string function in new string[] { CreateFileFunction,OpenFileFunction,OpenTextFileFunction } ) {
				string handleFunction = function;
				decoders.Add(handleFunction,(node,errorCode,errorMessage) => FileSystemHandleResponse.DecodeFileSystemHandleResponse(handleFunction,node,errorCode,errorMessage));
			}
			decoders.Add(ReadFileFunction,FileSystemDataResponse.DecodeFileSystemDataResponse);
			foreach( string function in new string[] { ReadTextFileLineFunction,ReadTextFileToEndFunction } ) {
				string textFunction = function;
				decoders.Add(textFunction,(node,errorCode,errorMessage) => FileSystemTextResponse.DecodeFileSystemTextResponse(textFunction,node,errorCode,errorMessage));
			}

			return decoders;
		}

		/// <summary>
		/// Null for an unknown function or a command that does not decode.
		/// </summary>
		public static Command DecodeCommand(MyXmlNode commandNode,string function) {
			Func<MyXmlNode,Command> decoder;
			// TryGetValue throws ArgumentNullException on a null key, hence the explicit null
			// check.
			if( function == null || !CommandDecoders.TryGetValue(function,out decoder) ) return null;
			// A null returned by the decoder is passed on as is.
			return decoder(commandNode);
		}

		/// <summary>
		/// Null for an unknown function or a successful response that does not decode.
		/// </summary>
		public static Response DecodeResponse(MyXmlNode responseNode,string function,int errorCode,string errorMessage) {
			Func<MyXmlNode,int,string,Response> decoder;
			if( function == null || !ResponseDecoders.TryGetValue(function,out decoder) ) return null;
			return decoder(responseNode,errorCode,errorMessage);
		}
		#endregion Decoders

		#region Registration
		public static bool RegisterService() {
			// Failed responses are handled by DecodeFileSystemResponse before the per-function
			// table is reached.
			return ServiceManager.RegisterService(Service,new DecodeCommand(FileSystemCommand.DecodeFileSystemCommand),new DecodeResponse(FileSystemResponse.DecodeFileSystemResponse));
		}
		public static void UnregisterService() {
			ServiceManager.UnregisterService(Service);
		}
		#endregion Registration
	} //class FileSystemMessage
} //namespace Obnenex
