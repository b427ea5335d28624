/*
 * Rebuilds responses of the file system operation service from XML; any error code other than OK
 * yields a plain Response, whatever the function. With OK, each of the thirteen known functions
 * yields a FileSystemOperationResponse, and an unknown function yields null.
 * FileSystemOperationExceptionResponse wraps an exception raised during a command's Execute under
 * the same service name. DecodeFileSystemResponse is the decoder that FileSystemOperationMessage
 * registers with ServiceManager.
 */
using System;

namespace Obnenex
{
    /// <summary>
    /// Response on the Copy process carried out by the File Sytem Operation.
    /// </summary>
    public class FileSystemOperationResponse : Response
    {
        /// <summary>
        /// The service name is fixed here and the final base argument is always null.
        /// </summary>
        public FileSystemOperationResponse(string function, int errorCode, string errorMessage)
            : base(FileSystemOperationMessage.Service, function, errorCode, errorMessage, null)
        {
        }

        /// <summary>
        /// Decode a File System Response.
        /// </summary>
        /// <param name="responseNode">Xml Node holding the response.</param>
        /// <param name="function">Function of the response to decode.</param>
        /// <param name="errorCode">Error code of the response.</param>
        /// <param name="errorMessage">Possible error message of the response.</param>
        /// <param name="responseLog">Optional response Log for logging.</param>
        /// <returns>Decoded Response</returns>
        public static Response DecodeFileSystemResponse(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog = null)
        {
            // Errors are handled before the function is looked at, so an error response still
            // decodes even when its function name is unknown.
            if (errorCode != (int)Message.ErrorCode.OK)
            {
                return new Response(FileSystemOperationMessage.Service, function, errorCode, errorMessage);
            }

            // Every branch builds the same kind of object, so the chain serves only to accept the
            // known function names.
            if (function == FileSystemOperationMessage.DragFilesFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.CopyFileFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.CopyFileToFolderFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.CopyFilesFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.MoveFileFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.MoveFileToFolderFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.MoveFilesFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.DeleteFileFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.DeleteFilesFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.CreateFolderFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.DeleteFolderFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.CopyFolderFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }
            else if (function == FileSystemOperationMessage.MoveFolderFunction)
            {
                return new FileSystemOperationResponse(function, errorCode, errorMessage);
            }

            // An OK response naming an unknown function, for example "RenameFile", decodes to
            // null.
            return null;
        }
    }

    /// <summary>
    /// Subclasses catch exceptions from FileSystemOperation in Execute and return this type, tagged
    /// with the function that failed.
    /// </summary>
    public class FileSystemOperationExceptionResponse : ExceptionResponse
    {
        public FileSystemOperationExceptionResponse(string function, Exception exception)
            : base(FileSystemOperationMessage.Service, function, exception)
        {
        }
    }
}
