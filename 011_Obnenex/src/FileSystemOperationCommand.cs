/*
 * Base for every command of the file system operation service: it keeps the service name fixed and
 * leaves the function string to each subclass. It turns an XML command node into the right
 * subclass by matching the function string against the known function constants. It also creates
 * the FileSystemOperation and the progress form that subclasses depend on. ExecuteOperation must
 * run before a subclass's Execute can do any work. It stores both objects in fields and wires the
 * operation's progress callbacks through ProgressUpdate to the form.
 */
using System;

namespace Obnenex
{
    /// <summary>
    /// Command to carry out File System Operations.
    /// </summary>
    public class FileSystemOperationCommand : Command
    {
        /// <summary>
        /// Both fields stay null until ExecuteOperation runs, and each call to it replaces both
        /// with new objects.
        /// </summary>
        private FileSystemOperation _fileSystemOperation = null;
        private FormFileSystemOperation _formFileSystemOperation = null;

        /// <summary>
        /// Every subclass passes its own function constant here, and the service is always
        /// FileSystemOperationMessage.Service, so encoded commands of this family share one service
        /// name.
        /// </summary>
        public FileSystemOperationCommand(string function)
            : base(FileSystemOperationMessage.Service, function)
        {
        }

        public bool HasFileSystemOperation()
        {
            // False until ExecuteOperation has run; subclass Execute methods check this and answer
            // NotAvailable instead of touching a null operation.
            return (_fileSystemOperation != null);
        }

        public FileSystemOperation FileSystemOperation
        {
            get { return _fileSystemOperation; }
        }

        public FormFileSystemOperation FormFileSystemOperation
        {
            get { return _formFileSystemOperation; }
        }

        /// <summary>
        /// Decode a File System Command.
        /// </summary>
        /// <param name="commandNode">Xml Node holding the command.</param>
        /// <param name="function">Function of the command to decode.</param>
        /// <returns>Decoded Command or null.</returns>
        public static Command DecodeFileSystemCommand(MyXmlNode commandNode, string function)
        {
            // Matching uses C# string equality, which is ordinal and case-sensitive, so "copyfile"
            // would not match CopyFileFunction and would fall through to null.
            if (function == FileSystemOperationMessage.DragFilesFunction)
            {
                return FileSystemOperationDragFilesCommand.DecodeFileSystemOperationDragFilesCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.CopyFileFunction)
            {
                return FileSystemOperationCopyFileCommand.DecodeFileSystemOperationCopyFileCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.CopyFileToFolderFunction)
            {
                return FileSystemOperationCopyFileToFolderCommand.DecodeFileSystemOperationCopyFileToFolderCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.CopyFilesFunction)
            {
                return FileSystemOperationCopyFilesCommand.DecodeFileSystemOperationCopyFilesCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.MoveFileFunction)
            {
                return FileSystemOperationMoveFileCommand.DecodeFileSystemOperationMoveFileCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.MoveFileToFolderFunction)
            {
                return FileSystemOperationMoveFileToFolderCommand.DecodeFileSystemOperationMoveFileToFolderCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.MoveFilesFunction)
            {
                return FileSystemOperationMoveFilesCommand.DecodeFileSystemOperationMoveFilesCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.DeleteFileFunction)
            {
                return FileSystemOperationDeleteFileCommand.DecodeFileSystemOperationDeleteFileCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.DeleteFilesFunction)
            {
                return FileSystemOperationDeleteFilesCommand.DecodeFileSystemOperationDeleteFilesCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.CreateFolderFunction)
            {
                return FileSystemOperationCreateFolderCommand.DecodeFileSystemOperationCreateFolderCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.DeleteFolderFunction)
            {
                return FileSystemOperationDeleteFolderCommand.DecodeFileSystemOperationDeleteFolderCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.CopyFolderFunction)
            {
                return FileSystemOperationCopyFolderCommand.DecodeFileSystemOperationCopyFolderCommand(commandNode);
            }
            else if (function == FileSystemOperationMessage.MoveFolderFunction)
            {
                return FileSystemOperationMoveFolderCommand.DecodeFileSystemOperationMoveFolderCommand(commandNode);
            }

            // A function with no branch here, for example "RenameFile", produces no command at all
            // rather than an error object.
            return null;
        }


        /// <summary>
        /// Execute the file system operation. Either modal or modeless, depending on input.
        /// </summary>
        /// <param name="modal">Select modal or modeless execution.</param>
        /// <param name="log">Optional Log for logging.</param>
        public void ExecuteOperation(bool modal, Log log = null)
        {
            // Progress is reported in steps of DefaultBlockSize (256 KiB), and every update is
            // routed through ProgressUpdate to the form created next.
            _fileSystemOperation = new FileSystemOperation(new FileSystemOperation.ProgressUpdateDelegate(ProgressUpdate), this, FileSystemOperation.DefaultBlockSize, log);

            // The operation is built first, but its callback ProgressUpdate reads
            // _formFileSystemOperation, so progress must not be reported before this line has
            // assigned the form.
            _formFileSystemOperation = new FormFileSystemOperation(this, log);
            // The modal path calls ShowDialog and the modeless path calls Show. In both cases the
            // operation and form stay in the fields, so later Execute calls and progress callbacks
            // can reach them.
            if (modal)
            {
                _formFileSystemOperation.ShowDialog();
            }
            else
            {
                _formFileSystemOperation.Show();
            }
        }

        // Update the progress of the file operation
        private bool ProgressUpdate(object tag, string operation, string message, double progress, TimeSpan elapsedTime)
        {
            // Forwards every argument unchanged to the form and hands the form's boolean result
            // straight back to FileSystemOperation.
            return _formFileSystemOperation.ProgressUpdate(tag, operation, message, progress, elapsedTime);
        }
    }
}
