namespace Obnenex
{
    /// <summary>
    /// Class that holds constants for updating the progress of a file system operation.
    /// </summary>
    public class FileSystemOperationMessage
    {
        // Service name 
        public const string Service = "FileSystemOperation";

        // Add file system operations here
        public const string DragFilesFunction = "DragFiles";
        /// <summary>
        /// Each function name here is matched exactly in both decoders, so renaming a value breaks
        /// decoding of messages already encoded with the old name.
        /// </summary>
        public const string CopyFileFunction = "CopyFile";
        public const string CopyFileToFolderFunction = "CopyFileToFolder";
        public const string CopyFilesFunction = "CopyFiles";
        public const string MoveFileFunction = "MoveFile";
        public const string MoveFileToFolderFunction = "MoveFileToFolder";
        public const string MoveFilesFunction = "MoveFiles";
        public const string DeleteFileFunction = "DeleteFile";
        public const string DeleteFilesFunction = "DeleteFiles";
        public const string CreateFolderFunction = "CreateFolder";
        public const string DeleteFolderFunction = "DeleteFolder";
        public const string CopyFolderFunction = "CopyFolder";
        public const string MoveFolderFunction = "MoveFolder";

        /// <summary>
        /// Register a service for File System Operations.
        /// </summary>
        /// <returns>True if service is registered successfully.</returns>
        public static bool RegisterService()
        {
            // Commands and responses of this service are decoded by the two dispatchers named
            // here; a function added above also needs a branch in each of them, or it decodes to
            // null.
            return (ServiceManager.RegisterService(Service, new DecodeCommand(FileSystemOperationCommand.DecodeFileSystemCommand), new DecodeResponse(FileSystemOperationResponse.DecodeFileSystemResponse)));
        }

        /// <summary>
        /// Unregister a service for File System Operations.
        /// </summary>
        public static void UnregisterService()
        {
            ServiceManager.UnregisterService(Service);
        }
    }
}
