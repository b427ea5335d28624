using System;
using System.Collections.Generic;

namespace Obnenex {
	#region FileSystem responses
	/// <summary>
	/// Response of the "FileSystem" service; on its own it carries the status only (error code 0 on
	/// success).
	/// </summary>
	public class FileSystemResponse : Response {
		#region Construction
		/// <summary>
		/// The base gets a null log; only failed responses decoded by DecodeFileSystemResponse
		/// carry one.
		/// </summary>
		public FileSystemResponse(string function,int errorCode,string errorMessage = null) : base(FileSystemMessage.Service,function,errorCode,errorMessage,null) { }
		#endregion Construction

		#region Decoding
		/// <summary>
		/// Decoder of the service (see FileSystemMessage.RegisterService). A response that is not OK
		/// decodes to a plain Response with its code and message; a successful one to the response
		/// class of its function, null when its data is missing.
		/// </summary>
		public static Response DecodeFileSystemResponse(MyXmlNode responseNode,string function,int errorCode,string errorMessage,Log responseLog = null) {
			// Failures never reach the per-function decoders, so those decoders leave errorCode
			// unchecked and build responses with code 0. The response log is kept only on this
			// path.
			if( errorCode != 0 ) {
				return new Response(FileSystemMessage.Service,function,errorCode,errorMessage,responseLog);
			}
			return FileSystemMessage.DecodeResponse(responseNode,function,errorCode,errorMessage);
		}
		#endregion Decoding
	} //class FileSystemResponse

	/// <summary>
	/// An exception thrown while the server carried out a command.
	/// </summary>
	public class FileSystemExceptionResponse : ExceptionResponse {
		public FileSystemExceptionResponse(string function,Exception exception) : base(FileSystemMessage.Service,function,exception) { }
	} //class FileSystemExceptionResponse

	/// <summary>
	/// A time read by one of the get-time functions.
	/// </summary>
	public class FileSystemGetTimeResponse : FileSystemResponse {
		FileSystem.DateTime _dateTime;

		/// <summary>
		/// Every subclass constructor fixes error code 0 and a null message, so these classes only
		/// ever stand for successful responses.
		/// </summary>
		public FileSystemGetTimeResponse(string function,FileSystem.DateTime dateTime) : base(function,0,null) {
			_dateTime = dateTime;
		}

		public FileSystem.DateTime DateTime { get { return _dateTime; } }

		public override string ArgumentsString { get { return String.Format("dateTime = {0}",_dateTime); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			_dateTime.Encode(responseNode);
			return responseNode;
		}

		public static Response DecodeFileSystemGetTimeResponse(string function,MyXmlNode responseNode,int errorCode,string errorMessage) {
			FileSystem.DateTime dateTime = FileSystem.DateTime.Decode(responseNode);
			// A missing or undecodable time gives null, which DecodeResponse passes on instead of
			// a response without a time.
			if( dateTime == null ) return null;

			return new FileSystemGetTimeResponse(function,dateTime);
		}
	} //class FileSystemGetTimeResponse

	/// <summary>
	/// Answer of DirectoryExists and FileExists.
	/// </summary>
	public class FileSystemBoolResponse : FileSystemResponse {
		public const string ValueTag = "Value";

		bool _value;

		public FileSystemBoolResponse(string function,bool value) : base(function,0,null) {
			_value = value;
		}

		public bool Value { get { return _value; } }

		public override string ArgumentsString { get { return String.Format("value = {0}",_value); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			// bool.ToString writes "True" or "False", which Boolean.TryParse reads back without
			// regard to case.
			responseNode.AddChild(new MyXmlNode(ValueTag,_value.ToString()));
			return responseNode;
		}

		public static Response DecodeFileSystemBoolResponse(string function,MyXmlNode responseNode,int errorCode,string errorMessage) {
			MyXmlNode valueNode = responseNode.GetChild(ValueTag);
			bool value;
			// A missing or unparsable value gives null, not false, so the caller can tell a broken
			// answer from a negative one.
			if( valueNode == null || !Boolean.TryParse(valueNode.Value,out value) ) return null;

			return new FileSystemBoolResponse(function,value);
		}
	} //class FileSystemBoolResponse

	/// <summary>
	/// One path: answer of GetDirectoryRoot.
	/// </summary>
	public class FileSystemPathResponse : FileSystemResponse {
		FileSystem.Path _path;

		public FileSystemPathResponse(string function,FileSystem.Path path) : base(function,0,null) {
			_path = path;
		}

		public FileSystem.Path Path { get { return _path; } }

		public override string ArgumentsString { get { return String.Format("path = {0}",_path); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			_path.Encode(responseNode);
			return responseNode;
		}

		public static Response DecodeFileSystemPathResponse(MyXmlNode responseNode,int errorCode,string errorMessage) {
			FileSystem.Path path = FileSystem.Path.Decode(responseNode);
			if( path == null ) return null;

			// There is no function parameter: the response always names GetDirectoryRoot, so this
			// decoder must not be registered for another function.
			return new FileSystemPathResponse(FileSystemMessage.GetDirectoryRootFunction,path);
		}
	} //class FileSystemPathResponse

	/// <summary>
	/// A list of paths: answer of GetDirectories, GetFiles, GetFileSystemEntries and
	/// GetLogicalDrives.
	/// </summary>
	public class FileSystemPathsResponse : FileSystemResponse {
		public const string PathsTag = "Paths";

		FileSystem.Path[] _paths;

		public FileSystemPathsResponse(string function,FileSystem.Path[] paths) : base(function,0,null) {
			_paths = paths;
		}

		public FileSystem.Path[] Paths { get { return _paths; } }

		/// <summary>
		/// Paths must not be null, because this property and Encode read _paths without a check. An
		/// empty array is fine.
		/// </summary>
		public override string ArgumentsString { get { return String.Format("paths.Length = {0}",_paths.Length); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			MyXmlNode pathsNode = new MyXmlNode(PathsTag,null);
			// The array order is kept in the Paths node, and the decoder reads the paths back in
			// the same order.
			foreach( FileSystem.Path path in _paths ) {
				path.Encode(pathsNode);
			}
			responseNode.AddChild(pathsNode);
			return responseNode;
		}

		/// <summary>
		/// The paths in the order they were encoded; an empty Paths node is an empty list.
		/// </summary>
		public static Response DecodeFileSystemPathsResponse(string function,MyXmlNode responseNode,int errorCode,string errorMessage) {
			MyXmlNode pathsNode = responseNode.GetChild(PathsTag);
			// No Paths node gives null; a Paths node with no children gives an empty array.
			if( pathsNode == null ) return null;
			List<FileSystem.Path> paths = new List<FileSystem.Path>();
			// Only children tagged FileSystem.Path.Tag count; any other children under Paths are
			// skipped.
			foreach( MyXmlNode pathNode in pathsNode.GetChildren(FileSystem.Path.Tag) ) {
				paths.Add(new FileSystem.Path(pathNode.Value));
			}

			return new FileSystemPathsResponse(function,paths.ToArray());
		}
	} //class FileSystemPathsResponse

	/// <summary>
	/// Directory information: answer of CreateDirectory, GetDirectoryInfo and GetParentDirectory.
	/// </summary>
	public class FileSystemDirectoryInfoResponse : FileSystemResponse {
		FileSystem.DirectoryInfo _directoryInfo;

		public FileSystemDirectoryInfoResponse(string function,FileSystem.DirectoryInfo directoryInfo) : base(function,0,null) {
			_directoryInfo = directoryInfo;
		}

		public FileSystem.DirectoryInfo DirectoryInfo { get { return _directoryInfo; } }

		public override string ArgumentsString { get { return String.Format("directoryInfo = {0}",_directoryInfo); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			_directoryInfo.Encode(responseNode);
			return responseNode;
		}

		public static Response DecodeFileSystemDirectoryInfoResponse(string function,MyXmlNode responseNode,int errorCode,string errorMessage) {
			FileSystem.DirectoryInfo directoryInfo = FileSystem.DirectoryInfo.Decode(responseNode);
			if( directoryInfo == null ) return null;

			return new FileSystemDirectoryInfoResponse(function,directoryInfo);
		}
	} //class FileSystemDirectoryInfoResponse

	/// <summary>
	/// File information: answer of GetFileInfo.
	/// </summary>
	public class FileSystemFileInfoResponse : FileSystemResponse {
		FileSystem.FileInfo _fileInfo;

		public FileSystemFileInfoResponse(string function,FileSystem.FileInfo fileInfo) : base(function,0,null) {
			_fileInfo = fileInfo;
		}

		public FileSystem.FileInfo FileInfo { get { return _fileInfo; } }

		public override string ArgumentsString { get { return String.Format("fileInfo = {0}",_fileInfo); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			_fileInfo.Encode(responseNode);
			return responseNode;
		}

		public static Response DecodeFileSystemFileInfoResponse(MyXmlNode responseNode,int errorCode,string errorMessage) {
			FileSystem.FileInfo fileInfo = FileSystem.FileInfo.Decode(responseNode);
			if( fileInfo == null ) return null;

			return new FileSystemFileInfoResponse(FileSystemMessage.GetFileInfoFunction,fileInfo);
		}
	} //class FileSystemFileInfoResponse

	/// <summary>
	/// File attributes: answer of GetFileAttributes.
	/// </summary>
	public class FileSystemAttributesResponse : FileSystemResponse {
		FileSystem.FileAttributes _fileAttributes;

		public FileSystemAttributesResponse(string function,FileSystem.FileAttributes fileAttributes) : base(function,0,null) {
			_fileAttributes = fileAttributes;
		}

		public FileSystem.FileAttributes FileAttributes { get { return _fileAttributes; } }

		public override string ArgumentsString { get { return String.Format("fileAttributes = {0}",_fileAttributes); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			_fileAttributes.Encode(responseNode);
			return responseNode;
		}

		public static Response DecodeFileSystemAttributesResponse(MyXmlNode responseNode,int errorCode,string errorMessage) {
			FileSystem.FileAttributes fileAttributes = FileSystem.FileAttributes.Decode(responseNode);
			if( fileAttributes == null ) return null;

			return new FileSystemAttributesResponse(FileSystemMessage.GetFileAttributesFunction,fileAttributes);
		}
	} //class FileSystemAttributesResponse

	/// <summary>
	/// An access control list in SDDL form: answer of GetDirectoryAccessControl and
	/// GetFileAccessControl.
	/// </summary>
	public class FileSystemSecurityResponse : FileSystemResponse {
		public const string SddlTag = "Sddl";

		string _sddl;

		public FileSystemSecurityResponse(string function,string sddl) : base(function,0,null) {
			_sddl = sddl;
		}

		public string Sddl { get { return _sddl; } }

		public override string ArgumentsString { get { return String.Format("sddl = {0}",_sddl); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			responseNode.AddChild(new MyXmlNode(SddlTag,_sddl));
			return responseNode;
		}

		public static Response DecodeFileSystemSecurityResponse(string function,MyXmlNode responseNode,int errorCode,string errorMessage) {
			MyXmlNode sddlNode = responseNode.GetChild(SddlTag);
			if( sddlNode == null ) return null;

			// A present but empty Sddl node gives "" rather than null; only a missing node fails
			// the decode.
			return new FileSystemSecurityResponse(function,sddlNode.Value ?? "");
		}
	} //class FileSystemSecurityResponse

	/// <summary>
	/// The handle of a file that the server keeps open: answer of CreateFile, OpenFile and
	/// OpenTextFile.
	/// </summary>
	public class FileSystemHandleResponse : FileSystemResponse {
		FileSystem.Handle _handle;

		public FileSystemHandleResponse(string function,FileSystem.Handle handle) : base(function,0,null) {
			_handle = handle;
		}

		public FileSystem.Handle Handle { get { return _handle; } }

		public override string ArgumentsString { get { return String.Format("handle = {0}",_handle); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			_handle.Encode(responseNode);
			return responseNode;
		}

		public static Response DecodeFileSystemHandleResponse(string function,MyXmlNode responseNode,int errorCode,string errorMessage) {
			FileSystem.Handle handle = FileSystem.Handle.Decode(responseNode);
			if( handle == null ) return null;

			return new FileSystemHandleResponse(function,handle);
		}
	} //class FileSystemHandleResponse

	/// <summary>
	/// Data read from a file: answer of ReadFile. No data (null) at the end of the file.
	/// </summary>
	public class FileSystemDataResponse : FileSystemResponse {
		BinaryData _data;

		public FileSystemDataResponse(string function,BinaryData data) : base(function,0,null) {
			_data = data;
		}

		public BinaryData Data { get { return _data; } }

		public override string ArgumentsString { get { return String.Format("data.Length = {0}",_data != null ? _data.Length : 0); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			// Null data writes no child. The decoder reads the missing child back as null, so end
			// of file survives the round trip.
			if( _data != null ) _data.Encode(responseNode);
			return responseNode;
		}

		public static Response DecodeFileSystemDataResponse(MyXmlNode responseNode,int errorCode,string errorMessage) {
			// The child is looked up by the literal "BinaryData", which must match the tag
			// BinaryData.Encode writes. Unlike the other decoders, this one never returns null,
			// because a missing child is a valid end-of-file answer.
			MyXmlNode dataNode = responseNode.GetChild("BinaryData");

			return new FileSystemDataResponse(FileSystemMessage.ReadFileFunction,dataNode != null ? BinaryData.Decode(dataNode) : null);
		}
	} //class FileSystemDataResponse

	/// <summary>
	/// Text read from a file: answer of ReadTextFileLine and ReadTextFileToEnd. No text (null) at
	/// the end of the file.
	/// </summary>
	public class FileSystemTextResponse : FileSystemResponse {
		public const string TextTag = "Text";

		string _text;

		public FileSystemTextResponse(string function,string text) : base(function,0,null) {
			_text = text;
		}

		public string Text { get { return _text; } }

		public override string ArgumentsString { get { return String.Format("text.Length = {0}",_text != null ? _text.Length : 0); } }

		public override MyXmlNode Encode(Log log = null) {
			MyXmlNode responseNode = base.Encode(log);
			// Null writes no Text node, while an empty string writes an empty one. The decoder
			// keeps the two apart, so an empty line ("") is not taken for end of file (null).
			if( _text != null ) responseNode.AddChild(new MyXmlNode(TextTag,_text));
			return responseNode;
		}

		public static Response DecodeFileSystemTextResponse(string function,MyXmlNode responseNode,int errorCode,string errorMessage) {
			MyXmlNode textNode = responseNode.GetChild(TextTag);

			// An empty Text node may come back with a null value; ?? maps it to "" so that it is
			// not mistaken for end of file.
			return new FileSystemTextResponse(function,textNode != null ? (textNode.Value ?? "") : null);
		}
	} //class FileSystemTextResponse
	#endregion FileSystem responses
} //namespace Obnenex
