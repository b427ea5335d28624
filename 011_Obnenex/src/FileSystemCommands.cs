using System;
using System.Globalization;

namespace Obnenex {
	#region FileSystem commands
	/// <summary>
	/// Operations on one path: DirectoryExists, GetDirectoryInfo, GetDirectoryRoot,
	/// GetParentDirectory, GetFileInfo, FileExists, GetFileAttributes, DeleteFile and OpenTextFile.
	/// </summary>
	public class FileSystemPathCommand : FileSystemCommand {
		FileSystem.Path _path;

		#region Construction
		public FileSystemPathCommand(string function,FileSystem.Path path) : base(function) {
			_path = path;
		}
		#endregion Construction

		#region Properties
		public FileSystem.Path Path { get { return _path; } }
		#endregion Properties

		#region Overridables
		public override string ArgumentsString { get { return String.Format("path = {0}",_path); } }
		#endregion Overridables

		#region Encoding
		/// <summary>
		/// The path is written under the default tag that FileSystem.Path.Decode reads back.
		/// </summary>
		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			return commandNode;
		}
		#endregion Encoding

		#region Decoding
		public static Command DecodeFileSystemPathCommand(string function,MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			// A command without a decodable path is rejected as a whole.
			if( path == null ) return null;

			return new FileSystemPathCommand(function,path);
		}
		#endregion Decoding

		#region Execution
		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			switch( Function ) {
				case FileSystemMessage.DirectoryExistsFunction: return new FileSystemBoolResponse(Function,fileSystem.DirectoryExists(_path));
				case FileSystemMessage.GetDirectoryInfoFunction: return new FileSystemDirectoryInfoResponse(Function,fileSystem.GetDirectoryInfo(_path));
				case FileSystemMessage.GetDirectoryRootFunction: return new FileSystemPathResponse(Function,fileSystem.GetDirectoryRoot(_path));
				case FileSystemMessage.GetParentDirectoryFunction: return new FileSystemDirectoryInfoResponse(Function,fileSystem.GetParentDirectory(_path));
				case FileSystemMessage.GetFileInfoFunction: return new FileSystemFileInfoResponse(Function,fileSystem.GetFileInfo(_path));
				case FileSystemMessage.FileExistsFunction: return new FileSystemBoolResponse(Function,fileSystem.FileExists(_path));
				case FileSystemMessage.GetFileAttributesFunction: return new FileSystemAttributesResponse(Function,fileSystem.GetFileAttributes(_path));
				// DeleteFile has no result, so success is reported as a plain response with code
				// 0.
				case FileSystemMessage.DeleteFileFunction: fileSystem.DeleteFile(_path); return new FileSystemResponse(Function,0);
				// The text file stays open on the server; the response carries only the handle
				// registered for it.
				case FileSystemMessage.OpenTextFileFunction: return new FileSystemHandleResponse(Function,RegisterHandle(server,fileSystem.OpenTextFile(_path)));
			}
			// A function not listed above is passed to the base class.
			return base.ExecuteOn(server,fileSystem);
		}
		#endregion Execution

		#region Authorization
		public override User.Right GetRequiredRight() {
			switch( Function ) {
				case FileSystemMessage.DirectoryExistsFunction:
				case FileSystemMessage.GetDirectoryInfoFunction:
				case FileSystemMessage.GetDirectoryRootFunction:
				case FileSystemMessage.GetParentDirectoryFunction: return FileSystemMessage.ReadDirectoryRight;
				case FileSystemMessage.DeleteFileFunction: return FileSystemMessage.ModifyFileRight;
				// The default covers GetFileInfo, FileExists, GetFileAttributes and OpenTextFile,
				// and any function not named here also gets the read-file right.
				default: return FileSystemMessage.ReadFileRight;
			}
		}
		#endregion Authorization
	} //class FileSystemPathCommand

	/// <summary>
	/// Creates a directory (and its missing parents), optionally with an access control list.
	/// </summary>
	public class FileSystemCreateDirectoryCommand : FileSystemCommand {
		public const string SddlTag = "Sddl";

		FileSystem.Path _path;
		FileSystem.DirectorySecurity _directorySecurity;

		public FileSystemCreateDirectoryCommand(FileSystem.Path path,FileSystem.DirectorySecurity directorySecurity = null) : base(FileSystemMessage.CreateDirectoryFunction) {
			_path = path;
			_directorySecurity = directorySecurity;
		}

		public FileSystem.Path Path { get { return _path; } }
		public FileSystem.DirectorySecurity DirectorySecurity { get { return _directorySecurity; } }

		public override string ArgumentsString { get { return String.Format("path = {0}, directorySecurity = {1}",_path,_directorySecurity); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			// No access control list: the directory gets the default one.
			if( _directorySecurity != null ) commandNode.AddChild(new MyXmlNode(SddlTag,_directorySecurity.Sddl));
			return commandNode;
		}

		public static Command DecodeFileSystemCreateDirectoryCommand(MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			if( path == null ) return null;
			MyXmlNode sddlNode = commandNode.GetChild(SddlTag);

			// Without an Sddl child the directory security stays null, the same as when the sender
			// passed none.
			return new FileSystemCreateDirectoryCommand(path,sddlNode != null ? new FileSystem.DirectorySecurity(sddlNode.Value) : null);
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			return new FileSystemDirectoryInfoResponse(Function,fileSystem.CreateDirectory(_path,_directorySecurity));
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyDirectoryRight; }
	} //class FileSystemCreateDirectoryCommand

	/// <summary>
	/// Deletes a directory; recursive deletes its contents too.
	/// </summary>
	public class FileSystemDeleteDirectoryCommand : FileSystemCommand {
		public const string RecursiveTag = "Recursive";

		FileSystem.Path _path;
		bool _recursive;

		public FileSystemDeleteDirectoryCommand(FileSystem.Path path,bool recursive) : base(FileSystemMessage.DeleteDirectoryFunction) {
			_path = path;
			_recursive = recursive;
		}

		public FileSystem.Path Path { get { return _path; } }
		public bool Recursive { get { return _recursive; } }

		public override string ArgumentsString { get { return String.Format("path = {0}, recursive = {1}",_path,_recursive); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			commandNode.AddChild(new MyXmlNode(RecursiveTag,_recursive.ToString()));
			return commandNode;
		}

		public static Command DecodeFileSystemDeleteDirectoryCommand(MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			if( path == null ) return null;
			MyXmlNode recursiveNode = commandNode.GetChild(RecursiveTag);
			bool recursive;
			// The Recursive child is required. A missing or unparsable value rejects the command
			// instead of defaulting to false. bool.ToString writes "True"/"False", which
			// Boolean.TryParse reads back without regard to case.
			if( recursiveNode == null || !Boolean.TryParse(recursiveNode.Value,out recursive) ) return null;

			return new FileSystemDeleteDirectoryCommand(path,recursive);
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			fileSystem.DeleteDirectory(_path,_recursive);
			return new FileSystemResponse(Function,0);
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyDirectoryRight; }
	} //class FileSystemDeleteDirectoryCommand

	/// <summary>
	/// Reads the access control list of a directory (GetDirectoryAccessControl) or a file
	/// (GetFileAccessControl), all sections or the given ones.
	/// </summary>
	public class FileSystemGetAccessControlCommand : FileSystemCommand {
		FileSystem.Path _path;
		FileSystem.AccessControlSections _includeSections;

		public FileSystemGetAccessControlCommand(string function,FileSystem.Path path,FileSystem.AccessControlSections includeSections = null) : base(function) {
			_path = path;
			_includeSections = includeSections;
		}

		public FileSystem.Path Path { get { return _path; } }
		public FileSystem.AccessControlSections IncludeSections { get { return _includeSections; } }

		public override string ArgumentsString { get { return String.Format("path = {0}, includeSections = {1}",_path,_includeSections); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			// The sections are written only when given. Decoding hands on whatever
			// AccessControlSections.Decode returns for this node.
			if( _includeSections != null ) _includeSections.Encode(commandNode);
			return commandNode;
		}

		public static Command DecodeFileSystemGetAccessControlCommand(string function,MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			if( path == null ) return null;

			return new FileSystemGetAccessControlCommand(function,path,FileSystem.AccessControlSections.Decode(commandNode));
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			// Any function other than GetDirectoryAccessControl is handled as a file request. The
			// right chosen in GetRequiredRight follows the same split.
			if( Function == FileSystemMessage.GetDirectoryAccessControlFunction ) {
				return new FileSystemSecurityResponse(Function,fileSystem.GetDirectoryAccessControl(_path,_includeSections).Sddl);
			}
			return new FileSystemSecurityResponse(Function,fileSystem.GetFileAccessControl(_path,_includeSections).Sddl);
		}

		public override User.Right GetRequiredRight() {
			return Function == FileSystemMessage.GetDirectoryAccessControlFunction ? FileSystemMessage.ReadDirectoryRight : FileSystemMessage.ReadFileRight;
		}
	} //class FileSystemGetAccessControlCommand

	/// <summary>
	/// Applies an access control list (SDDL form) to a directory (SetDirectoryAccessControl) or a
	/// file (SetFileAccessControl).
	/// </summary>
	public class FileSystemSetAccessControlCommand : FileSystemCommand {
		public const string SddlTag = "Sddl";

		FileSystem.Path _path;
		string _sddl;

		public FileSystemSetAccessControlCommand(string function,FileSystem.Path path,string sddl) : base(function) {
			_path = path;
			_sddl = sddl;
		}

		public FileSystem.Path Path { get { return _path; } }
		public string Sddl { get { return _sddl; } }

		public override string ArgumentsString { get { return String.Format("path = {0}, sddl = {1}",_path,_sddl); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			commandNode.AddChild(new MyXmlNode(SddlTag,_sddl));
			return commandNode;
		}

		public static Command DecodeFileSystemSetAccessControlCommand(string function,MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			MyXmlNode sddlNode = commandNode.GetChild(SddlTag);
			// Both the path and the Sddl child are decoded before either is checked, and a missing
			// one makes the whole command undecodable.
			if( path == null || sddlNode == null ) return null;

			// A missing Sddl child rejects the command, but an Sddl child with no value is kept as
			// an empty string rather than null.
			return new FileSystemSetAccessControlCommand(function,path,sddlNode.Value ?? "");
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			// Any function other than SetDirectoryAccessControl sets a file's access control. The
			// required right below follows the same split.
			if( Function == FileSystemMessage.SetDirectoryAccessControlFunction ) {
				fileSystem.SetDirectoryAccessControl(_path,new FileSystem.DirectorySecurity(_sddl));
			} else {
				fileSystem.SetFileAccessControl(_path,new FileSystem.FileSecurity(_sddl));
			}
			return new FileSystemResponse(Function,0);
		}

		public override User.Right GetRequiredRight() {
			return Function == FileSystemMessage.SetDirectoryAccessControlFunction ? FileSystemMessage.ModifyDirectoryRight : FileSystemMessage.ModifyFileRight;
		}
	} //class FileSystemSetAccessControlCommand

	/// <summary>
	/// Lists the directories (GetDirectories), files (GetFiles) or both (GetFileSystemEntries) of a
	/// directory. Without a pattern all entries of the directory itself are listed.
	/// </summary>
	public class FileSystemSearchCommand : FileSystemCommand {
		public const string SearchPatternTag = "SearchPattern";

		FileSystem.Path _path;
		string _searchPattern;
		FileSystem.SearchOption _searchOption;

		public FileSystemSearchCommand(string function,FileSystem.Path path,string searchPattern = null,FileSystem.SearchOption searchOption = null) : base(function) {
			_path = path;
			_searchPattern = searchPattern;
			_searchOption = searchOption;
		}

		public FileSystem.Path Path { get { return _path; } }
		public string SearchPattern { get { return _searchPattern; } }
		public FileSystem.SearchOption SearchOption { get { return _searchOption; } }

		public override string ArgumentsString { get { return String.Format("path = {0}, searchPattern = {1}, searchOption = {2}",_path,_searchPattern,_searchOption); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			if( _searchPattern != null ) commandNode.AddChild(new MyXmlNode(SearchPatternTag,_searchPattern));
			if( _searchOption != null ) _searchOption.Encode(commandNode);
			return commandNode;
		}

		public static Command DecodeFileSystemSearchCommand(string function,MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			if( path == null ) return null;
			MyXmlNode searchPatternNode = commandNode.GetChild(SearchPatternTag);

			// The pattern has three states: absent (null), present but without a value (empty
			// string), or the given text. The encoder writes the child only when the pattern is
			// not null, so null survives a round trip.
			return new FileSystemSearchCommand(function,path,searchPatternNode != null ? (searchPatternNode.Value ?? "") : null,FileSystem.SearchOption.Decode(commandNode));
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			switch( Function ) {
				case FileSystemMessage.GetDirectoriesFunction: return new FileSystemPathsResponse(Function,fileSystem.GetDirectories(_path,_searchPattern,_searchOption));
				case FileSystemMessage.GetFilesFunction: return new FileSystemPathsResponse(Function,fileSystem.GetFiles(_path,_searchPattern,_searchOption));
				case FileSystemMessage.GetFileSystemEntriesFunction: return new FileSystemPathsResponse(Function,fileSystem.GetFileSystemEntries(_path,_searchPattern,_searchOption));
			}
			// An unknown function falls through to the base class, while GetRequiredRight still
			// asks only for the read-directory right.
			return base.ExecuteOn(server,fileSystem);
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadDirectoryRight; }
	} //class FileSystemSearchCommand

	/// <summary>
	/// Lists the drives (roots) of the file system.
	/// </summary>
	public class FileSystemGetLogicalDrivesCommand : FileSystemCommand {
		public FileSystemGetLogicalDrivesCommand() : base(FileSystemMessage.GetLogicalDrivesFunction) { }

		/// <summary>
		/// This command has no arguments to show.
		/// </summary>
		public override string ArgumentsString { get { return null; } }

		/// <summary>
		/// The node carries nothing beyond the function, so its content is not read.
		/// </summary>
		public static Command DecodeFileSystemGetLogicalDrivesCommand(MyXmlNode commandNode) {
			return new FileSystemGetLogicalDrivesCommand();
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			return new FileSystemPathsResponse(Function,fileSystem.GetLogicalDrives());
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadDirectoryRight; }
	} //class FileSystemGetLogicalDrivesCommand

	/// <summary>
	/// Moves (renames) a directory (MoveDirectory) or a file (MoveFile).
	/// </summary>
	public class FileSystemMoveCommand : FileSystemCommand {
		public const string SourcePathTag = "SourcePath";
		public const string DestinationPathTag = "DestinationPath";

		FileSystem.Path _sourcePath;
		FileSystem.Path _destinationPath;

		public FileSystemMoveCommand(string function,FileSystem.Path sourcePath,FileSystem.Path destinationPath) : base(function) {
			_sourcePath = sourcePath;
			_destinationPath = destinationPath;
		}

		public FileSystem.Path SourcePath { get { return _sourcePath; } }
		public FileSystem.Path DestinationPath { get { return _destinationPath; } }

		public override string ArgumentsString { get { return String.Format("sourcePath = {0}, destinationPath = {1}",_sourcePath,_destinationPath); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			// Source and destination use separate tags so both paths fit in one command node. The
			// decoder must read them with the same tags.
			_sourcePath.Encode(commandNode,SourcePathTag);
			_destinationPath.Encode(commandNode,DestinationPathTag);
			return commandNode;
		}

		public static Command DecodeFileSystemMoveCommand(string function,MyXmlNode commandNode) {
			// Both paths are decoded before either is checked, and either one missing rejects the
			// command.
			FileSystem.Path sourcePath = FileSystem.Path.DecodePath(commandNode,SourcePathTag);
			FileSystem.Path destinationPath = FileSystem.Path.DecodePath(commandNode,DestinationPathTag);
			if( sourcePath == null || destinationPath == null ) return null;

			return new FileSystemMoveCommand(function,sourcePath,destinationPath);
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			// Any function other than MoveDirectory moves a file. GetRequiredRight uses the same
			// test, so the right always matches the operation performed.
			if( Function == FileSystemMessage.MoveDirectoryFunction ) {
				fileSystem.MoveDirectory(_sourcePath,_destinationPath);
			} else {
				fileSystem.MoveFile(_sourcePath,_destinationPath);
			}
			return new FileSystemResponse(Function,0);
		}

		public override User.Right GetRequiredRight() {
			return Function == FileSystemMessage.MoveDirectoryFunction ? FileSystemMessage.ModifyDirectoryRight : FileSystemMessage.ModifyFileRight;
		}
	} //class FileSystemMoveCommand

	/// <summary>
	/// Copies a file on the server's file system.
	/// </summary>
	public class FileSystemCopyFileCommand : FileSystemCommand {
		public const string SourcePathTag = "SourcePath";
		public const string DestinationPathTag = "DestinationPath";
		public const string OverwriteTag = "Overwrite";

		FileSystem.Path _sourcePath;
		FileSystem.Path _destinationPath;
		bool _overwrite;

		public FileSystemCopyFileCommand(FileSystem.Path sourcePath,FileSystem.Path destinationPath,bool overwrite) : base(FileSystemMessage.CopyFileFunction) {
			_sourcePath = sourcePath;
			_destinationPath = destinationPath;
			_overwrite = overwrite;
		}

		public FileSystem.Path SourcePath { get { return _sourcePath; } }
		public FileSystem.Path DestinationPath { get { return _destinationPath; } }
		public bool Overwrite { get { return _overwrite; } }

		public override string ArgumentsString { get { return String.Format("sourcePath = {0}, destinationPath = {1}, overwrite = {2}",_sourcePath,_destinationPath,_overwrite); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_sourcePath.Encode(commandNode,SourcePathTag);
			_destinationPath.Encode(commandNode,DestinationPathTag);
			commandNode.AddChild(new MyXmlNode(OverwriteTag,_overwrite.ToString()));
			return commandNode;
		}

		public static Command DecodeFileSystemCopyFileCommand(MyXmlNode commandNode) {
			FileSystem.Path sourcePath = FileSystem.Path.DecodePath(commandNode,SourcePathTag);
			FileSystem.Path destinationPath = FileSystem.Path.DecodePath(commandNode,DestinationPathTag);
			MyXmlNode overwriteNode = commandNode.GetChild(OverwriteTag);
			bool overwrite;
			// All four values are required, and an absent or malformed Overwrite rejects the
			// command rather than meaning false.
			if( sourcePath == null || destinationPath == null || overwriteNode == null || !Boolean.TryParse(overwriteNode.Value,out overwrite) ) return null;

			return new FileSystemCopyFileCommand(sourcePath,destinationPath,overwrite);
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			fileSystem.CopyFile(_sourcePath,_destinationPath,_overwrite);
			return new FileSystemResponse(Function,0);
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyFileRight; }
	} //class FileSystemCopyFileCommand

	/// <summary>
	/// Replaces the attributes of a file.
	/// </summary>
	public class FileSystemSetFileAttributesCommand : FileSystemCommand {
		FileSystem.Path _path;
		FileSystem.FileAttributes _fileAttributes;

		public FileSystemSetFileAttributesCommand(FileSystem.Path path,FileSystem.FileAttributes fileAttributes) : base(FileSystemMessage.SetFileAttributesFunction) {
			_path = path;
			_fileAttributes = fileAttributes;
		}

		public FileSystem.Path Path { get { return _path; } }
		public FileSystem.FileAttributes FileAttributes { get { return _fileAttributes; } }

		public override string ArgumentsString { get { return String.Format("path = {0}, fileAttributes = {1}",_path,_fileAttributes); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			// The attributes are always written, so the decoder can treat a missing attributes
			// node as an error.
			_fileAttributes.Encode(commandNode);
			return commandNode;
		}

		public static Command DecodeFileSystemSetFileAttributesCommand(MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			// Path and attributes are both required; the command is rejected if either fails to
			// decode.
			FileSystem.FileAttributes fileAttributes = FileSystem.FileAttributes.Decode(commandNode);
			if( path == null || fileAttributes == null ) return null;

			return new FileSystemSetFileAttributesCommand(path,fileAttributes);
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			fileSystem.SetFileAttributes(_path,_fileAttributes);
			return new FileSystemResponse(Function,0);
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyFileRight; }
	} //class FileSystemSetFileAttributesCommand

	/// <summary>
	/// Creates or overwrites a file and keeps it open on the server; answered with its handle.
	/// </summary>
	public class FileSystemCreateFileCommand : FileSystemCommand {
		public const string BufferSizeTag = "BufferSize";

		FileSystem.Path _path;
		int _bufferSize;
		FileSystem.FileOptions _fileOptions;

		/// <summary>
		/// Both the buffer size and the options are passed unchanged to LocalFileSystem.CreateFile,
		/// and null options are allowed.
		/// </summary>
		public FileSystemCreateFileCommand(FileSystem.Path path,int bufferSize = 1024,FileSystem.FileOptions fileOptions = null) : base(FileSystemMessage.CreateFileFunction) {
			_path = path;
			_bufferSize = bufferSize;
			_fileOptions = fileOptions;
		}

		public FileSystem.Path Path { get { return _path; } }
		public int BufferSize { get { return _bufferSize; } }
		public FileSystem.FileOptions FileOptions { get { return _fileOptions; } }

		public override string ArgumentsString { get { return String.Format("path = {0}, bufferSize = {1}, fileOptions = {2}",_path,_bufferSize,_fileOptions); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			// Written with the invariant culture so the decoder, which parses with the invariant
			// culture, reads the same number whatever the server's locale.
			commandNode.AddChild(new MyXmlNode(BufferSizeTag,_bufferSize.ToString(CultureInfo.InvariantCulture)));
			if( _fileOptions != null ) _fileOptions.Encode(commandNode);
			return commandNode;
		}

		public static Command DecodeFileSystemCreateFileCommand(MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			MyXmlNode bufferSizeNode = commandNode.GetChild(BufferSizeTag);
			int bufferSize;
			// The buffer size is required on the wire even though the constructor has a default of
			// 1024. A missing or non-integer value rejects the command.
			if( path == null || bufferSizeNode == null || !Int32.TryParse(bufferSizeNode.Value,NumberStyles.Integer,CultureInfo.InvariantCulture,out bufferSize) ) return null;

			return new FileSystemCreateFileCommand(path,bufferSize,FileSystem.FileOptions.Decode(commandNode));
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			// Like OpenFile, the created file stays open, and the caller gets only a handle to it.
			return new FileSystemHandleResponse(Function,RegisterHandle(server,fileSystem.CreateFile(_path,_bufferSize,_fileOptions)));
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyFileRight; }
	} //class FileSystemCreateFileCommand

	/// <summary>
	/// Opens a file and keeps it open on the server; answered with its handle. Without mode and
	/// access an existing file is opened for reading.
	/// </summary>
	public class FileSystemOpenFileCommand : FileSystemCommand {
		FileSystem.Path _path;
		FileSystem.FileMode _mode;
		FileSystem.FileAccess _access;

		public FileSystemOpenFileCommand(FileSystem.Path path,FileSystem.FileMode mode = null,FileSystem.FileAccess access = null) : base(FileSystemMessage.OpenFileFunction) {
			_path = path;
			_mode = mode;
			_access = access;
		}

		public FileSystem.Path Path { get { return _path; } }
		public FileSystem.FileMode Mode { get { return _mode; } }
		public FileSystem.FileAccess Access { get { return _access; } }

		public override string ArgumentsString { get { return String.Format("path = {0}, mode = {1}, access = {2}",_path,_mode,_access); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_path.Encode(commandNode);
			// Mode and access are written only when set. Decoding hands whatever FileMode.Decode
			// and FileAccess.Decode return to the constructor, and a null mode or access stays as
			// the constructor received it.
			if( _mode != null ) _mode.Encode(commandNode);
			if( _access != null ) _access.Encode(commandNode);
			return commandNode;
		}

		public static Command DecodeFileSystemOpenFileCommand(MyXmlNode commandNode) {
			FileSystem.Path path = FileSystem.Path.Decode(commandNode);
			if( path == null ) return null;

			return new FileSystemOpenFileCommand(path,FileSystem.FileMode.Decode(commandNode),FileSystem.FileAccess.Decode(commandNode));
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			// The opened resource is registered with the server, and only the handle returned by
			// RegisterHandle goes back to the caller. Later read, write and close commands find
			// the file by that handle.
			return new FileSystemHandleResponse(Function,RegisterHandle(server,fileSystem.OpenFile(_path,_mode,_access)));
		}

		/// <summary>
		/// Opening for writing, or in a mode that may create or cut the file, modifies it.
		/// </summary>
		public override User.Right GetRequiredRight() {
			// A missing access counts as read-only. Any mode other than Open counts as modifying
			// even with read access, because it can create or truncate the file. For example,
			// OpenOrCreate with Read needs ModifyFileRight, while Open with Read needs
			// ReadFileRight.
			bool writes = _access != null && (_access.Value & System.IO.FileAccess.Write) != 0;
			// A null mode is treated like Open and does not by itself require the modify right.
			bool creates = _mode != null && _mode.Value != System.IO.FileMode.Open;
			return (writes || creates) ? FileSystemMessage.ModifyFileRight : FileSystemMessage.ReadFileRight;
		}
	} //class FileSystemOpenFileCommand

	/// <summary>
	/// Operations on a file that the server keeps open: CloseFile, ReadTextFileLine and
	/// ReadTextFileToEnd.
	/// </summary>
	public class FileSystemHandleCommand : FileSystemCommand {
		FileSystem.Handle _handle;

		public FileSystemHandleCommand(string function,FileSystem.Handle handle) : base(function) {
			_handle = handle;
		}

		public FileSystem.Handle Handle { get { return _handle; } }

		public override string ArgumentsString { get { return String.Format("handle = {0}",_handle); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_handle.Encode(commandNode);
			return commandNode;
		}

		public static Command DecodeFileSystemHandleCommand(string function,MyXmlNode commandNode) {
			FileSystem.Handle handle = FileSystem.Handle.Decode(commandNode);
			if( handle == null ) return null;

			return new FileSystemHandleCommand(function,handle);
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			// The handle is looked up once, before the function is known, and the same lookup
			// serves every case below.
			LocalResourceHandle handle = FindHandle(server,_handle);
			switch( Function ) {
				case FileSystemMessage.CloseFileFunction:
					// The file is closed and its handle is no longer valid on the server.
					fileSystem.CloseFile(handle);
					// The handle is unregistered right after the file system closes the file, so
					// no later command can find it. Dispose runs last, and any exception it throws
					// is swallowed so the close still gets its success response.
					server.UnregisterResource(handle.Value);
					try { handle.Resource.Dispose(); } catch( Exception ) { }
					return new FileSystemResponse(Function,0);
				case FileSystemMessage.ReadTextFileLineFunction: return new FileSystemTextResponse(Function,fileSystem.ReadTextFileLine(handle));
				case FileSystemMessage.ReadTextFileToEndFunction: return new FileSystemTextResponse(Function,fileSystem.ReadTextFileToEnd(handle));
			}
			// An unknown function is passed on after the handle lookup above has already run.
			return base.ExecuteOn(server,fileSystem);
		}

		/// <summary>
		/// Every function here, CloseFile included, needs only the read right.
		/// </summary>
		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadFileRight; }
	} //class FileSystemHandleCommand

	/// <summary>
	/// Reads up to count bytes from a file that the server keeps open.
	/// </summary>
	public class FileSystemReadFileCommand : FileSystemCommand {
		public const string CountTag = "Count";

		FileSystem.Handle _handle;
		int _count;

		public FileSystemReadFileCommand(FileSystem.Handle handle,int count) : base(FileSystemMessage.ReadFileFunction) {
			_handle = handle;
			_count = count;
		}

		public FileSystem.Handle Handle { get { return _handle; } }
		public int Count { get { return _count; } }

		public override string ArgumentsString { get { return String.Format("handle = {0}, count = {1}",_handle,_count); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_handle.Encode(commandNode);
			// Invariant culture keeps the number readable by the decoder on any locale.
			commandNode.AddChild(new MyXmlNode(CountTag,_count.ToString(CultureInfo.InvariantCulture)));
			return commandNode;
		}

		public static Command DecodeFileSystemReadFileCommand(MyXmlNode commandNode) {
			FileSystem.Handle handle = FileSystem.Handle.Decode(commandNode);
			MyXmlNode countNode = commandNode.GetChild(CountTag);
			int count;
			// The count is required and parsed with the invariant culture to match Encode.
			if( handle == null || countNode == null || !Int32.TryParse(countNode.Value,NumberStyles.Integer,CultureInfo.InvariantCulture,out count) ) return null;

			return new FileSystemReadFileCommand(handle,count);
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			return new FileSystemDataResponse(Function,fileSystem.ReadFile(FindHandle(server,_handle),_count));
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ReadFileRight; }
	} //class FileSystemReadFileCommand

	/// <summary>
	/// Writes data to a file that the server keeps open.
	/// </summary>
	public class FileSystemWriteFileCommand : FileSystemCommand {
		FileSystem.Handle _handle;
		BinaryData _data;

		public FileSystemWriteFileCommand(FileSystem.Handle handle,BinaryData data) : base(FileSystemMessage.WriteFileFunction) {
			_handle = handle;
			_data = data;
		}

		public FileSystem.Handle Handle { get { return _handle; } }
		public BinaryData Data { get { return _data; } }

		/// <summary>
		/// Only the length of the data is shown.
		/// </summary>
		public override string ArgumentsString { get { return String.Format("handle = {0}, data.Length = {1}",_handle,_data.Length); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode commandNode = base.Encode(log);
			_handle.Encode(commandNode);
			_data.Encode(commandNode);
			return commandNode;
		}

		public static Command DecodeFileSystemWriteFileCommand(MyXmlNode commandNode) {
			FileSystem.Handle handle = FileSystem.Handle.Decode(commandNode);
			// Decoding requires a BinaryData child, and a child that BinaryData.Decode cannot read
			// also rejects the command.
			MyXmlNode dataNode = commandNode.GetChild("BinaryData");
			if( handle == null || dataNode == null ) return null;
			BinaryData data = BinaryData.Decode(dataNode);
			if( data == null ) return null;

			return new FileSystemWriteFileCommand(handle,data);
		}

		protected override Response ExecuteOn(RcServer server,LocalFileSystem fileSystem) {
			fileSystem.WriteFile(FindHandle(server,_handle),_data);
			return new FileSystemResponse(Function,0);
		}

		public override User.Right GetRequiredRight() { return FileSystemMessage.ModifyFileRight; }
	} //class FileSystemWriteFileCommand
	#endregion FileSystem commands
} //namespace Obnenex
