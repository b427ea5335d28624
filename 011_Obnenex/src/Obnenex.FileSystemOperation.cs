/*
 * Runs copy, move, delete and folder operations on local and remote FileSystem objects in two
 * passes, with progress reporting. A public call made while nothing is running opens a Status and
 * then calls itself twice: first with Simulation on, which only counts steps and caches what
 * queries return, then with it off, which does the work and reports progress through the delegate.
 * Calls made while a Status exists take the nested branch, push a readable message and go through
 * the underscore wrappers, which check Simulation before touching the file system. End pops each
 * message, and when the stack is empty it drops the Status and clears every cache, so cached
 * answers last only for the two passes of one top-level call.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
//
namespace Obnenex
{
    /// <summary>
    /// One instance runs one top-level operation at a time. Any public method called on it while
    /// that operation runs, including the calls the methods make to each other, is treated as part
    /// of it.
    /// </summary>
    public class FileSystemOperation
    {
        /// <summary>
        /// These names go to Begin, but only the first Begin of a run creates the Status, so the
        /// delegate gets the outermost name throughout. For example, CopyFiles reports "Copy files"
        /// even while a nested CopyFile runs. Some constants share the same text, such as
        /// CopyFileToFolderOperation and CopyFileOperation.
        /// </summary>
        public const string CopyFileOperation = "Copy file";
        public const string CopyFileToFolderOperation = "Copy file";
        public const string CopyFilesOperation = "Copy files";
        public const string MoveFileOperation = "Move file";
        public const string MoveFileToFolderOperation = "Move file";
        public const string MoveFilesOperation = "Move files";
        public const string DeleteFileOperation = "Delete file";
        public const string DeleteFilesOperation = "Delete files";
        public const string CreateFolderOperation = "Create folder";
        public const string DeleteFolderOperation = "Delete folder";
        public const string CopyFolderOperation = "Copy folder";
        public const string MoveFolderOperation = "Move folder";
        /// <summary>
        /// 262144 bytes is 256 KiB, the most one read asks for in a copy between file systems. A
        /// 600000-byte file takes three reads: 262144, 262144 and 75712 bytes.
        /// </summary>
        public const Int32 DefaultBlockSize = 262144;
        /// <summary>
        /// Progress throws an Exception with this text when the delegate returns false, and the
        /// copy loop uses the same text.
        /// </summary>
        public const string CanceledExceptionMessage = "Canceled by user";
        /// <summary>
        /// Progress calls this while holding the status mutex. It passes the tag, the outermost
        /// operation name, the innermost pushed message, taken steps divided by total steps, and
        /// the time since the Status was created. Returning false cancels the run: Progress then
        /// throws with CanceledExceptionMessage.
        /// </summary>
        public delegate bool ProgressUpdateDelegate(object tag, string operation, string message, double progress, TimeSpan elapsedTime);
        /// <summary>
        /// May be null. Progress then still counts steps but never calls out and never cancels.
        /// </summary>
        ProgressUpdateDelegate _progressUpdate;
        object _tag;
        /// <summary>
        /// The read size for block copies. It is passed to _ReadFile unchanged, with no check here
        /// for zero or negative values.
        /// </summary>
        Int32 _blockSize;
        Log _log = null;
        /// <summary>
        /// Not null while an operation runs; IsRunning tests only this. Begin creates it and End
        /// drops it once its message stack is empty.
        /// </summary>
        Status _status = null;
        /// <summary>
        /// True during the first pass. Each underscore wrapper reads it to choose between counting
        /// a step and doing the real call.
        /// </summary>
        bool _simulation = false;
        /// <summary>
        /// Caches file info per (file system, path) pair. The simulation pass fills it, the real
        /// pass reads from it, and End clears it. _OpenFile also reads it during simulation to
        /// learn the length of a simulated file.
        /// </summary>
        Dictionary<KeyValuePair<FileSystem, FileSystem.Path>, FileSystem.FileInfo> _fileInfos = new Dictionary<KeyValuePair<FileSystem, FileSystem.Path>, FileSystem.FileInfo>();
        /// <summary>
        /// Caches FileExists answers from the simulation pass, so the real pass takes the same
        /// overwrite decision without asking again.
        /// </summary>
        Dictionary<KeyValuePair<FileSystem, FileSystem.Path>, bool> _fileExistss = new Dictionary<KeyValuePair<FileSystem, FileSystem.Path>, bool>();
        /// <summary>
        /// Stores directory listings from the simulation pass. The real pass finds them with a
        /// linear search over the four call arguments.
        /// </summary>
        List<GetDirectoriesCall> _getDirectoriesCalls = new List<GetDirectoriesCall>();
        List<GetFilesCall> _getFilesCalls = new List<GetFilesCall>();
        /// <summary>
        /// Holds one SimulatedFile for each handle opened during simulation. End disposes all of
        /// them once the run finishes.
        /// </summary>
        ResourceManager _simulatedFilesManager = new ResourceManager(1, Int32.MaxValue);
        /// <summary>
        /// Caches DirectoryExists answers from the simulation pass. This keeps the folder-or-file
        /// choice in CopyFiles, MoveFiles and DeleteFiles the same in both passes.
        /// </summary>
        Dictionary<KeyValuePair<FileSystem, FileSystem.Path>, bool> _directoryExistss = new Dictionary<KeyValuePair<FileSystem, FileSystem.Path>, bool>();
//
        ////////////////////////////////////////////////////////////////////////
        //
        public FileSystemOperation(ProgressUpdateDelegate progressUpdate, object tag, Int32 blockSize = DefaultBlockSize, Log log = null)
        {
            // progressUpdate may be null. The tag is returned unchanged on every delegate call.
            _progressUpdate = progressUpdate;
            _tag = tag;
            _blockSize = blockSize;
            _log = log;
        }
        /// <summary>
        /// The Log can be replaced at any time, because each wrapper below reads _log when it runs.
        /// </summary>
        public Log Log { get { return _log; } set { _log = value; } }
        /// <summary>
        /// Each log wrapper does nothing when no Log is set, so callers never need to test for
        /// null.
        /// </summary>
        public void LogDebug(string line) { if (_log != null) _log.Debug(line); }
        public void LogInfo(string line) { if (_log != null) _log.Info(line); }
        public void LogWarning(string line) { if (_log != null) _log.Warning(line); }
        public void LogError(string line) { if (_log != null) _log.Error(line); }
        public void LogLine(string line) { if (_log != null) _log.WriteLine(line); }
        public void LogLine(string line, bool noTimeStamp) { if (_log != null) _log.WriteLine(line, noTimeStamp); }
        /// <summary>
        /// Passes the call on to the Log's UpdateViews, with the same null check as the other
        /// wrappers.
        /// </summary>
        public void LogUpdate() { if (_log != null) _log.UpdateViews(); }
//
////////////////////////////////////////////////////////////////////////
//
        // status
        ////////////////////////////////////////////////////////////////////////
//
        class Status : IDisposable
        {
            /// <summary>
            /// Set once when the Status is created, so nested Begins with other operation names do
            /// not change it.
            /// </summary>
            string _operation;
            /// <summary>
            /// Used as a stack. Begin adds a line at the end and End removes the last one, so
            /// Message always shows the innermost operation.
            /// </summary>
            StringList _messages;
            DateTime _startTime;
            /// <summary>
            /// Both counters only ever grow. The simulation pass adds to the total, and the real
            /// pass mostly adds to the taken steps.
            /// </summary>
            int _totalSteps, _takenSteps;
            /// <summary>
            /// Created without an owner. Claim and Release bracket every read or write of the
            /// counters and messages from the outer class.
            /// </summary>
            System.Threading.Mutex _mutex = new System.Threading.Mutex();
            bool _disposed = false;
//
            public Status(string operation)
            {
                _operation = operation;
                _messages = new StringList();
                // ElapsedTime is measured from this moment, which is the first Begin of the
                // top-level call. Both passes are included.
                _startTime = DateTime.Now;
                _totalSteps = 0;
                _takenSteps = 0;
            }
            /// <summary>
            /// Standard dispose pattern. It is called once, from End, when the message stack is
            /// empty.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            protected virtual void Dispose(bool disposing)
            {
                if (!_disposed)
                {
                    if (disposing)
                    {
                        // Errors while disposing are ignored, and the field is set to null
                        // afterwards, so any later Claim would fail with a null reference.
                        try { _mutex.Dispose(); }
                        catch (Exception) { }
                        _mutex = null;
                    }
                    _disposed = true;
                }
            }
            /// <summary>
            /// Runs only if Dispose was never called. In that case it reports through
            /// SystemLog.Error and frees nothing itself.
            /// </summary>
            ~Status()
            {
                if (!_disposed) SystemLog.Error("Obnenex.FileSystemOperation.~Status: not disposed!");
            }
            /// <summary>
            /// The default of -1 waits without limit. A Mutex belongs to the thread that acquired
            /// it, so Release must run on that same thread.
            /// </summary>
            public bool Claim(int millisecondsTimeout = -1) { return _mutex.WaitOne(millisecondsTimeout); }
            public void Release() { _mutex.ReleaseMutex(); }
            public string Operation { get { return _operation; } }
            public bool HasMessage() { return _messages.Lines.Count > 0; }
            public void AddMessage(string message) { _messages.Lines.Add(message); }
            /// <summary>
            /// Does nothing on an empty stack, so an extra End call cannot throw here.
            /// </summary>
            public void RemoveMessage() { if (HasMessage()) _messages.Lines.RemoveAt(_messages.Lines.Count - 1); }
            /// <summary>
            /// Returns an empty string when no message has been pushed.
            /// </summary>
            public string Message { get { return HasMessage() ? _messages.Lines[_messages.Lines.Count - 1] : ""; } }
            public TimeSpan ElapsedTime { get { return DateTime.Now - _startTime; } }
            public void AddTotalSteps(int totalSteps) { _totalSteps += totalSteps; }
            public void AddTakenSteps(int takenSteps) { _takenSteps += takenSteps; }
            /// <summary>
            /// With 2 steps taken out of 12 this gives 0.1667. With no total steps yet it reports
            /// 1.0 instead of dividing by zero.
            /// </summary>
            public double Progress { get { return (_totalSteps > 0) ? ((double)_takenSteps / _totalSteps) : 1.0; } }
        }
        /// <summary>
        /// Pushes a message onto the status stack. Each call must be matched by one End call, and
        /// every caller does that in a finally block.
        /// </summary>
        void Begin(string operation, string message)
        {
            if (_status == null)
            {
                // Only the first Begin of a run gets here, so its operation name is the one
                // reported for the whole run.
                _status = new Status(operation);
            }
            _status.Claim();
            _status.AddMessage(message);
            _status.Release();
        }
        /// <summary>
        /// Pops the message pushed by the matching Begin. It does nothing when no run is active.
        /// </summary>
        void End()
        {
            if (_status != null)
            {
                _status.Claim();
                _status.RemoveMessage();
                bool hasMessage = _status.HasMessage();
                _status.Release();
                // The stack is empty only after the top-level Begin has been popped. That happens
                // after the real pass, so the caches are still available between the two passes.
                if (!hasMessage)
                {
                    try
                    {
                        _status.Dispose();
                    }
                    catch (System.Exception) { }
                    _status = null;
                    // Clearing every cache here means the next top-level call sees the current
                    // state of the file systems again.
                    _fileInfos.Clear();
                    _fileExistss.Clear();
                    _simulatedFilesManager.DisposeResources();
                    _directoryExistss.Clear();
                    _getDirectoriesCalls.Clear();
                    _getFilesCalls.Clear();
                }
            }
        }
        /// <summary>
        /// True from the first Begin until the last End. Every public method uses this to choose
        /// between its top-level branch and its nested branch.
        /// </summary>
        bool IsRunning()
        {
            return (_status != null);
        }
        /// <summary>
        /// Adds to the planned step count without calling the delegate. It does nothing when no run
        /// is active.
        /// </summary>
        void AddTotalSteps(int totalSteps)
        {
            if (_status != null)
            {
                _status.Claim();
                _status.AddTotalSteps(totalSteps);
                _status.Release();
            }
        }
        /// <summary>
        /// Adds takenSteps and asks the delegate whether to go on. Progress(0) only asks, without
        /// counting a step.
        /// </summary>
        bool Progress(int takenSteps = 1)
        {
            bool result = true;
            if (_status != null)
            {
                _status.Claim();
                _status.AddTakenSteps(takenSteps);
                if (_progressUpdate != null)
                {
                    // The delegate runs while the mutex is held, so it reads a consistent set of
                    // operation, message, fraction and time.
                    result = _progressUpdate(_tag, _status.Operation, _status.Message, _status.Progress, _status.ElapsedTime);
                }
                // The mutex is released before throwing. An exception that left the mutex held
                // would block the next Claim.
                _status.Release();
                if (!result)
                {
                    // Cancelling ends the current pass by throwing. The finally blocks in the
                    // callers then close handles and call End.
                    throw new Exception(CanceledExceptionMessage);
                }
            }
            // This always returns true, because a false answer from the delegate leaves through
            // the exception above.
            return result;
        }
        /// <summary>
        /// Set by the top-level branch of each public method and reset to false in its finally
        /// block, even when the simulation pass throws.
        /// </summary>
        bool Simulation { get { return _simulation; } set { _simulation = value; } }
//
        ////////////////////////////////////////////////////////////////////////
//
        public void CopyFile(FileSystem fromFileSystem, FileSystem.Path fromFilePath, FileSystem toFileSystem, FileSystem.Path toFilePath, bool overwrite)
        {
            // Copies one file. The copy is done by the file system itself when both sides are
            // local or are remote on the same host. Otherwise the file is streamed block by block
            // through two handles.
            string funcname = String.Format("CopyFile( {0}, {1}, {2}, {3}, {4} )", fromFileSystem, fromFilePath, toFileSystem, toFilePath, overwrite);
            // main function
            if (!IsRunning())
            {
                // Top-level branch: runs the whole call twice inside one Begin and End.
                LogDebug(funcname);
                // This Begin keeps _status set between the two recursive calls. Without it the
                // inner End would clear the caches after the simulation pass, and the real pass
                // would start from scratch.
                Begin(CopyFileOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        // The first pass finds problems before anything is written. A missing
                        // source, an existing target without overwrite, or equal paths all throw
                        // here, and then the real pass never runs.
                        CopyFile(fromFileSystem, fromFilePath, toFileSystem, toFilePath, overwrite);
                        // real run
                        Simulation = false;
                        // The second pass repeats the same calls. Queries are answered from the
                        // caches and do not count as steps again, and the writes now advance
                        // progress.
                        CopyFile(fromFileSystem, fromFilePath, toFileSystem, toFilePath, overwrite);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                // Builds the text shown to the delegate from which sides are local or remote. If
                // the source is neither local nor remote, this stays null.
                string message = null;
                if (fromFileSystem.IsLocal())
                {
                    if (toFileSystem.IsLocal())
                    {
                        message = String.Format("Copying file\r\n{0}\r\nto file\r\n{1}", fromFilePath, toFilePath);
                    }
                    else
                    {
                        message = String.Format("Uploading file\r\n{0}\r\nto {1}, remote file\r\n{2}", fromFilePath, toFileSystem, toFilePath);
                    }
                }
                else
                    if (fromFileSystem.IsRemote())
                    {
                        if (toFileSystem.IsLocal())
                        {
                            message = String.Format("Downloading file\r\n{0}\r\nfrom {1}, local file\r\n{2}", fromFilePath, fromFileSystem, toFilePath);
                        }
                        else
                        {
                            // Both file systems must be remote to reach this line, so both casts
                            // apply. HasHostname decides whether the copy stays on one host.
                            if (((RemoteFileSystem)fromFileSystem).Client.HasHostname(((RemoteFileSystem)toFileSystem).Client.Hostname))
                            {
                                message = String.Format("Remotely copying on {0}, file\r\n{1}\r\nto file\r\n{2}", fromFileSystem, fromFilePath, toFilePath);
                            }
                            else
                            {
                                message = String.Format("Copying file\r\n{0}\r\nfrom {1} to {2} file\r\n{3}", fromFilePath, fromFileSystem, toFileSystem, toFilePath);
                            }
                        }
                    }
                Begin(CopyFileOperation, message);
                // Starting as null lets the finally block close only the handles that were
                // actually opened.
                FileSystem.Handle fromHandle = null, toHandle = null;
                try
                {
                    try
                    {
                        // The && operators stop before either cast unless both sides have already
                        // passed IsRemote. Any pair that is not local and not remote on the same
                        // host goes to the streamed copy.
                        if ((fromFileSystem.IsLocal() && toFileSystem.IsLocal()) || (fromFileSystem.IsRemote() && toFileSystem.IsRemote() && ((RemoteFileSystem)fromFileSystem).Client.HasHostname(((RemoteFileSystem)toFileSystem).Client.Hostname)))
                        {
                            // Copying a file onto itself on the same system is rejected. In the
                            // simulation pass this throws before anything is done.
                            if (fromFilePath == toFilePath)
                            {
                                throw new Exception(String.Format("{0}: fromFilePath and toFilePath are the same", funcname));
                            }
                            _CopyFile(fromFileSystem, fromFilePath, toFilePath, overwrite);
                        }
                        else
                        {
                            // In the simulation pass this asks the file system and caches the
                            // answer. In the real pass the cached answer is used, so both passes
                            // see the same Exists and Length.
                            FileSystem.FileInfo fromInfo = _GetFileInfo(fromFileSystem, fromFilePath);
                            if (!fromInfo.Exists)
                            {
                                throw new Exception(String.Format("{0}: fromFile not found", funcname));
                            }
                            // During simulation this returns a handle to a SimulatedFile whose
                            // length comes from the info cached just above. That gives the read
                            // loop below the right number of blocks.
                            fromHandle = _OpenFile(fromFileSystem, fromFilePath);
                            // With overwrite off, an existing target stops the copy. The check
                            // runs in the simulation pass first, so the target is never opened for
                            // writing.
                            if (!overwrite)
                            {
                                bool toFileExists = _FileExists(toFileSystem, toFilePath);
                                if (toFileExists)
                                {
                                    throw new Exception(String.Format("{0}: toFile already exists", funcname));
                                }
                            }
                            // OpenOrCreate with write access. This code does not shorten an
                            // existing file that is longer than the source.
                            toHandle = _OpenFile(toFileSystem, toFilePath, new FileSystem.FileMode(FileMode.OpenOrCreate), new FileSystem.FileAccess(FileAccess.Write));
                            // The loop is driven by the length read before the copy started. A
                            // 0-byte file runs no loop and just opens and closes both handles.
                            Int64 size = fromInfo.Length;
                            Int64 copied = 0;
                            // A 600000-byte file copied across systems with overwrite off:
                            // simulation sets the total to 12 steps and the taken steps to 2 (info
                            // and existence checks). The real pass adds 10 more (two opens, three
                            // reads, three writes, two closes), ending at 12 of 12.
                            while (copied < size)
                            {
                                // Progress(0) lets the delegate cancel between blocks without
                                // counting a step. This happens in the simulation pass as well.
                                if (!Progress(0))
                                {
                                    throw new Exception(String.Format("{0}: {1}", funcname, CanceledExceptionMessage));
                                }
                                // Asks for at most _blockSize bytes. The loop counts the bytes
                                // actually returned, so a short read just takes an extra turn.
                                BinaryData readData = _ReadFile(fromFileSystem, fromHandle, _blockSize);
                                if (readData.Length > 0)
                                {
                                    _WriteFile(toFileSystem, toHandle, readData);
                                    copied += readData.Length;
                                }
                                else
                                {
                                    // An empty read before size is reached would otherwise loop
                                    // forever, so it ends the copy with an error.
                                    throw new Exception(String.Format("{0}: failed to read from file", funcname));
                                }
                            }
                            // Closed here after a full copy, so a failed final write of the target
                            // fails the copy instead of being ignored below.
                            _CloseFile(toFileSystem, toHandle);
                            // Cleared so the finally block does not close this handle a second
                            // time.
                            toHandle = null;
                        }
                    }
                    catch (Exception exc)
                    {
                        // Logged at each nested level. An error in a deep folder copy therefore
                        // appears once for every enclosing operation.
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        throw exc;
                    }
                }
                finally
                {
                    // clean up
                    if (toHandle != null) try { _CloseFile(toFileSystem, toHandle); } catch (Exception) { }
                    // Source and target are closed even after a failure or a cancel. Close errors
                    // here are ignored so they do not hide the original exception.
                    if (fromHandle != null) try { _CloseFile(fromFileSystem, fromHandle); } catch (Exception) { }
                    // Pops the message pushed for this copy. It drops the Status only if this was
                    // the outermost operation.
                    End();
                }
            }
        }
        public void CopyFileToFolder(FileSystem fromFileSystem, FileSystem.Path fromFilePath, FileSystem toFileSystem, FileSystem.Path toFolderPath, bool overwrite)
        {
            // Copies a file into a folder under its own name. The nested branch builds the target
            // on a copy of toFolderPath, adds fromFilePath.Name as the last item, and passes
            // everything on to CopyFile.
            string funcname = String.Format("CopyFileToFolder( {0}, {1}, {2}, {3}, {4} )", fromFileSystem, fromFilePath, toFileSystem, toFolderPath, overwrite);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(CopyFileOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        CopyFileToFolder(fromFileSystem, fromFilePath, toFileSystem, toFolderPath, overwrite);
                        // real run
                        Simulation = false;
                        CopyFileToFolder(fromFileSystem, fromFilePath, toFileSystem, toFolderPath, overwrite);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else CopyFile(fromFileSystem, fromFilePath, toFileSystem, new FileSystem.Path(toFolderPath) + fromFilePath.Name, overwrite);
        }
        public void CopyFiles(FileSystem fromFileSystem, List<FileSystem.Path> fromPaths, FileSystem toFileSystem, FileSystem.Path toFolderPath, bool overwrite)
        {
            // Copies a list of files and folders into toFolderPath. Each folder is copied as a
            // subfolder there, so this method and CopyFolder call each other to walk a whole tree.
            string funcname = String.Format("FileExplorer.CopyFiles( {0}, {1}, {2}, {3}, {4} )", fromFileSystem, fromPaths.Count, toFileSystem, toFolderPath, overwrite);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(CopyFilesOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        CopyFiles(fromFileSystem, fromPaths, toFileSystem, toFolderPath, overwrite);
                        // real run
                        Simulation = false;
                        CopyFiles(fromFileSystem, fromPaths, toFileSystem, toFolderPath, overwrite);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fromFileSystem.IsLocal())
                {
                    if (toFileSystem.IsLocal())
                    {
                        message = String.Format("Copying files to folder\r\n{0}", toFolderPath);
                    }
                    else
                    {
                        message = String.Format("Uploading files to {0}, remote folder\r\n{1}", toFileSystem, toFolderPath);
                    }
                }
                else
                    if (fromFileSystem.IsRemote())
                    {
                        if (toFileSystem.IsLocal())
                        {
                            message = String.Format("Downloading files from {0}, local folder\r\n{1}", fromFileSystem, toFolderPath);
                        }
                        else
                        {
                            if (((RemoteFileSystem)fromFileSystem).Client.HasHostname(((RemoteFileSystem)toFileSystem).Client.Hostname))
                            {
                                message = String.Format("Remotely copying on {0}, files to folder\r\n{1}", fromFileSystem, toFolderPath);
                            }
                            else
                            {
                                message = String.Format("Copying files from {0} to {1} folder\r\n{2}", fromFileSystem, toFileSystem, toFolderPath);
                            }
                        }
                    }
                // Sets the message shown while the items are copied. Each nested call pushes its
                // own message above this one.
                Begin(CopyFilesOperation, message);
                try
                {
                    try
                    {
                        // Items are handled in list order. If one throws, the items after it are
                        // not copied, and the items already done stay copied.
                        foreach (FileSystem.Path fromPath in fromPaths)
                        {
                            // This answer is cached in the simulation pass, so the real pass
                            // treats each item as a folder or a file the same way.
                            if (_DirectoryExists(fromFileSystem, fromPath))
                            {
                                // The destination is passed as the parent, so CopyFolder creates
                                // toFolderPath plus the folder's name and fills it.
                                CopyFolder(fromFileSystem, fromPath, toFileSystem, toFolderPath, overwrite);
                            }
                            else
                            {
                                CopyFileToFolder(fromFileSystem, fromPath, toFileSystem, toFolderPath, overwrite);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // report in log
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        // report as result
                        throw exc;
                    }
                }
                finally
                {
                    // clean up
                    End();
                }
            }
        }
        public void MoveFile(FileSystem fromFileSystem, FileSystem.Path fromFilePath, FileSystem toFileSystem, FileSystem.Path toFilePath, bool overwrite)
        {
            // Moves one file. On the same system the file system renames it directly; otherwise
            // the file is copied and then deleted.
            string funcname = String.Format("FileExplorer.MoveFile( {0}, {1}, {2}, {3} )", fromFileSystem, fromFilePath, toFileSystem, toFilePath);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(MoveFileOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        MoveFile(fromFileSystem, fromFilePath, toFileSystem, toFilePath, overwrite);
                        // real run
                        Simulation = false;
                        MoveFile(fromFileSystem, fromFilePath, toFileSystem, toFilePath, overwrite);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fromFileSystem.IsLocal())
                {
                    if (toFileSystem.IsLocal())
                    {
                        message = String.Format("Moving file\r\n{0}\r\nto file\r\n{1}", fromFilePath, toFilePath);
                    }
                    else
                    {
                        message = String.Format("Uploading file\r\n{0}\r\nto {1}, remote file\r\n{2}", fromFilePath, toFileSystem, toFilePath);
                    }
                }
                else
                    if (fromFileSystem.IsRemote())
                    {
                        if (toFileSystem.IsLocal())
                        {
                            message = String.Format("Downloading file\r\n{0}\r\nfrom {1}, local file\r\n{2}", fromFilePath, fromFileSystem, toFilePath);
                        }
                        else
                        {
                            // Host names are compared case-insensitively here. For two remote
                            // systems on different hosts no text is set, and null is pushed.
                            if (((RemoteFileSystem)fromFileSystem).Client.Hostname.ToLower() == ((RemoteFileSystem)toFileSystem).Client.Hostname.ToLower())
                            {
                                message = String.Format("Remotely moving on {0}, file\r\n{1}\r\nto file\r\n{2}", fromFileSystem, fromFilePath, toFilePath);
                            }
                        }
                    }
                Begin(MoveFileOperation, message);
                try
                {
                    try
                    {
                        // Uses the same test as CopyFile to decide whether one file system can
                        // handle the move by itself.
                        if ((fromFileSystem.IsLocal() && toFileSystem.IsLocal()) || (fromFileSystem.IsRemote() && toFileSystem.IsRemote() && ((RemoteFileSystem)fromFileSystem).Client.HasHostname(((RemoteFileSystem)toFileSystem).Client.Hostname)))
                        {
                            if (fromFilePath == toFilePath)
                            {
                                throw new Exception(String.Format("{0}: fromFilePath and toFilePath are the same", funcname));
                            }
                            // The direct move takes no overwrite flag. overwrite only has an
                            // effect on the copy-and-delete path.
                            _MoveFile(fromFileSystem, fromFilePath, toFilePath);
                        }
                        else
                        {
                            // Copies, overwriting only if asked, then deletes. If the copy
                            // throws, the delete is never reached and the source stays.
                            CopyFile(fromFileSystem, fromFilePath, toFileSystem, toFilePath, overwrite);
                            // DeleteFile runs in its nested branch here, so it pushes its own
                            // message and adds one step in each pass.
                            DeleteFile(fromFileSystem, fromFilePath);
                        }
                    }
                    catch (Exception exc)
                    {
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        throw exc;
                    }
                }
                finally
                {
                    End();
                }
            }
        }
        public void MoveFileToFolder(FileSystem fromFileSystem, FileSystem.Path fromFilePath, FileSystem toFileSystem, FileSystem.Path toFolderPath, bool overwrite)
        {
            // Moves a file into a folder under its own name. The nested branch adds
            // fromFilePath.Name to a copy of toFolderPath and calls MoveFile.
            string funcname = String.Format("FileExplorer.MoveFileToFolder( {0}, {1}, {2}, {3} )", fromFileSystem, fromFilePath, toFileSystem, toFolderPath);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(MoveFileOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        MoveFileToFolder(fromFileSystem, fromFilePath, toFileSystem, toFolderPath, overwrite);
                        // real run
                        Simulation = false;
                        MoveFileToFolder(fromFileSystem, fromFilePath, toFileSystem, toFolderPath, overwrite);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else MoveFile(fromFileSystem, fromFilePath, toFileSystem, new FileSystem.Path(toFolderPath) + fromFilePath.Name, overwrite);
        }
        /// <summary>
        /// Moves each path into the folder, choosing folder or file by checking the source.
        /// Overwrite reaches both folder and file moves.
        /// </summary>
        public void MoveFiles(FileSystem fromFileSystem, List<FileSystem.Path> fromPaths, FileSystem toFileSystem, FileSystem.Path toFolderPath, bool overwrite)
        {
            // Works like CopyFiles, but calls MoveFolder and MoveFileToFolder.
            string funcname = String.Format("FileExplorer.MoveFiles( {0}, {1}, {2}, {3}, {4} )", fromFileSystem, fromPaths.Count, toFileSystem, toFolderPath, overwrite);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(MoveFilesOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        MoveFiles(fromFileSystem, fromPaths, toFileSystem, toFolderPath, overwrite);
                        // real run
                        Simulation = false;
                        MoveFiles(fromFileSystem, fromPaths, toFileSystem, toFolderPath, overwrite);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fromFileSystem.IsLocal())
                {
                    if (toFileSystem.IsLocal())
                    {
                        message = String.Format("Moving files to folder\r\n{0}", toFolderPath);
                    }
                    else
                    {
                        message = String.Format("Uploading files to {0}, remote folder\r\n{1}", toFileSystem, toFolderPath);
                    }
                }
                else
                    if (fromFileSystem.IsRemote())
                    {
                        if (toFileSystem.IsLocal())
                        {
                            message = String.Format("Downloading files from {0}, local folder\r\n{1}", fromFileSystem, toFolderPath);
                        }
                        else
                        {
                            if (((RemoteFileSystem)fromFileSystem).Client.HasHostname(((RemoteFileSystem)toFileSystem).Client.Hostname))
                            {
                                message = String.Format("Remotely moving on {0}, files to folder\r\n{1}", fromFileSystem, toFolderPath);
                            }
                            else
                            {
                                message = String.Format("Moving files from {0} to {1} folder\r\n{2}", fromFileSystem, toFileSystem, toFolderPath);
                            }
                        }
                    }
                Begin(MoveFilesOperation, message);
                try
                {
                    try
                    {
                        foreach (FileSystem.Path fromPath in fromPaths)
                        {
                            // Uses the DirectoryExists answer cached during simulation, so a path
                            // is moved the same way in both passes.
                            if (_DirectoryExists(fromFileSystem, fromPath))
                            {
                                MoveFolder(fromFileSystem, fromPath, toFileSystem, toFolderPath, overwrite);
                            }
                            else
                            {
                                MoveFileToFolder(fromFileSystem, fromPath, toFileSystem, toFolderPath, overwrite);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // report in log
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        // report as result
                        throw exc;
                    }
                }
                finally
                {
                    End();
                }
            }
        }
//
        public void DeleteFile(FileSystem fileSystem, FileSystem.Path filePath)
        {
            // Deletes a single file. The simulation pass only adds one step, and the real pass
            // deletes the file and takes that step.
            string funcname = String.Format("FileExplorer.DeleteFile( {0}, {1} )", fileSystem, filePath);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(DeleteFileOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        DeleteFile(fileSystem, filePath);
                        // real run
                        Simulation = false;
                        DeleteFile(fileSystem, filePath);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fileSystem.IsLocal())
                {
                    message = String.Format("Deleting file\r\n{0}", filePath);
                }
                else
                {
                    message = String.Format("Deleting file\r\n{0}\r\non {1}", filePath, fileSystem);
                }
                Begin(DeleteFileOperation, message);
                try
                {
                    try
                    {
                        // Whether a missing file is an error is left to the file system's
                        // DeleteFile. It is not checked here first.
                        _DeleteFile(fileSystem, filePath);
                    }
                    catch (Exception exc)
                    {
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        throw exc;
                    }
                }
                finally
                {
                    // clean up
                    End();
                }
            }
        }
        public void DeleteFiles(FileSystem fileSystem, List<FileSystem.Path> paths)
        {
            // Deletes a list of paths on one file system. Folders are removed recursively and
            // other paths are deleted as files.
            string funcname = String.Format("FileExplorer.DeleteFiles( {0}, {1} )", fileSystem, paths.Count);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(DeleteFilesOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        DeleteFiles(fileSystem, paths);
                        // real run
                        Simulation = false;
                        DeleteFiles(fileSystem, paths);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fileSystem.IsLocal())
                {
                    message = String.Format("Deleting files");
                }
                else
                {
                    message = String.Format("Deleting files on {0}", fileSystem);
                }
                Begin(DeleteFilesOperation, message);
                try
                {
                    try
                    {
                        foreach (FileSystem.Path path in paths)
                        {
                            // Based on the cached DirectoryExists answer: a folder is deleted with
                            // all its contents, and anything else is passed to DeleteFile.
                            if (_DirectoryExists(fileSystem, path))
                            {
                                DeleteFolder(fileSystem, path, true);
                            }
                            else
                            {
                                DeleteFile(fileSystem, path);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // report in log
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        // report as result
                        throw exc;
                    }
                }
                finally
                {
                    // clean up
                    End();
                }
            }
        }
//
        public void CreateFolder(FileSystem fileSystem, FileSystem.Path folderPath, bool allPathItems = false)
        {
            // Creates a folder. With allPathItems it also creates each missing parent along the
            // way, checking every level first.
            string funcname = String.Format("FileExplorer.CreateFolder( {0}, {1}, {2} )", fileSystem, folderPath, allPathItems);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(CreateFolderOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        CreateFolder(fileSystem, folderPath, allPathItems);
                        // real run
                        Simulation = false;
                        CreateFolder(fileSystem, folderPath, allPathItems);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fileSystem.IsLocal())
                {
                    message = String.Format("Creating folder\r\n{0}", folderPath);
                }
                else
                {
                    message = String.Format("Creating folder\r\n{0}\r\non {1}", folderPath, fileSystem);
                }
                Begin(CreateFolderOperation, message);
                try
                {
                    try
                    {
                        // With items A, B and C, this checks A/B and then A/B/C and creates the
                        // ones that are missing. The first item is taken as given and never
                        // checked. A path with a single item creates nothing.
                        if (allPathItems)
                        {
                            FileSystem.Path path = new FileSystem.Path(folderPath.Items[0]);
                            for (Int32 nItem = 1; nItem < folderPath.Items.Count; ++nItem)
                            {
                                // Each level gets a new Path object. _DirectoryExists keeps the
                                // path as a cache key, so changing that object with AddItem later
                                // would change the key.
                                path = new FileSystem.Path(path);
                                path.AddItem(folderPath.Items[nItem]);
                                // In the simulation pass a missing level answers false and is only
                                // counted. The real pass then finds the same cached false and
                                // creates it.
                                if (!_DirectoryExists(fileSystem, path))
                                {
                                    _CreateDirectory(fileSystem, path);
                                }
                            }
                        }
                        else
                        {
                            // Without allPathItems the folder is created directly. What happens
                            // when it already exists or its parent is missing depends on the file
                            // system's CreateDirectory.
                            _CreateDirectory(fileSystem, folderPath);
                        }
                    }
                    catch (Exception exc)
                    {
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        throw exc;
                    }
                }
                finally
                {
                    End();
                }
            }
        }
        public void DeleteFolder(FileSystem fileSystem, FileSystem.Path folderPath, bool recursive)
        {
            // Deletes one folder. recursive is passed straight on to the file system's
            // DeleteDirectory.
            string funcname = String.Format("FileExplorer.DeleteFolder( {0}, {1}, {2} )", fileSystem, folderPath, recursive);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(DeleteFolderOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        DeleteFolder(fileSystem, folderPath, recursive);
                        // real run
                        Simulation = false;
                        DeleteFolder(fileSystem, folderPath, recursive);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fileSystem.IsLocal())
                {
                    message = String.Format("Deleting folder\r\n{0}", folderPath);
                }
                else
                {
                    message = String.Format("Deleting folder\r\n{0}\r\non {1}", folderPath, fileSystem);
                }
                Begin(DeleteFolderOperation, message);
                try
                {
                    try
                    {
                        // This is a single step, however many items the folder holds.
                        _DeleteDirectory(fileSystem, folderPath, recursive);
                    }
                    catch (Exception exc)
                    {
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        throw exc;
                    }
                }
                finally
                {
                    // clean up
                    End();
                }
            }
        }
//
        public void CopyFolder(FileSystem fromFileSystem, FileSystem.Path fromFolderPath, FileSystem toFileSystem, FileSystem.Path toParentFolderPath, bool overwrite)
        {
            // Copies a folder into toParentFolderPath under its own name. It creates the target
            // folder and then copies the folder's subfolders and files into it through CopyFiles.
            string funcname = String.Format("FileExplorer.CopyFolder( {0}, {1}, {2}, {3}, {4} )", fromFileSystem, fromFolderPath, toFileSystem, toParentFolderPath, overwrite);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(CopyFolderOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        CopyFolder(fromFileSystem, fromFolderPath, toFileSystem, toParentFolderPath, overwrite);
                        // real run
                        Simulation = false;
                        CopyFolder(fromFileSystem, fromFolderPath, toFileSystem, toParentFolderPath, overwrite);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fromFileSystem.IsLocal())
                {
                    if (toFileSystem.IsLocal())
                    {
                        message = String.Format("Copying folder\r\n{0}\r\nto parent folder\r\n{1}", fromFolderPath, toParentFolderPath);
                    }
                    else
                    {
                        message = String.Format("Uploading folder\r\n{0}\r\nto {1}, remote parent folder\r\n{2}", fromFolderPath, toFileSystem, toParentFolderPath);
                    }
                }
                else
                {
                    if (toFileSystem.IsLocal())
                    {
                        message = String.Format("Downloading folder\r\n{0}\r\nfrom {1}, local parent folder\r\n{2}", fromFolderPath, fromFileSystem, toParentFolderPath);
                    }
                    else
                    {
                        if (((RemoteFileSystem)fromFileSystem).Client.HasHostname(((RemoteFileSystem)toFileSystem).Client.Hostname))
                        {
                            message = String.Format("Remotely copying on {0}, folder\r\n{1}\r\nto parent folder\r\n{2}", fromFileSystem, fromFolderPath, toParentFolderPath);
                        }
                        else
                        {
                            message = String.Format("Copying folder\r\n{0}\r\nfrom {1} to {2} parent folder\r\n{3}", fromFolderPath, fromFileSystem, toFileSystem, toParentFolderPath);
                        }
                    }
                }
                Begin(CopyFolderOperation, message);
                try
                {
                    try
                    {
                        // The parent check applies only when one file system handles both sides.
                        // Across file systems the same parent path refers to a different place.
                        if ((fromFileSystem.IsLocal() && toFileSystem.IsLocal()) || (fromFileSystem.IsRemote() && toFileSystem.IsRemote() && ((RemoteFileSystem)fromFileSystem).Client.HasHostname(((RemoteFileSystem)toFileSystem).Client.Hostname)))
                        {
                            // Copying /p/x into /p again would target /p/x itself, so this case is
                            // rejected. It is caught in the simulation pass.
                            if (fromFolderPath.Parent == toParentFolderPath)
                            {
                                throw new Exception(String.Format("{0}: fromFolderPath.Parent and toParentFolderPath are the same", funcname));
                            }
                        }
                        // The target is built on a copy of toParentFolderPath with the folder's
                        // name added as the last item.
                        FileSystem.Path toFolderPath = new FileSystem.Path(toParentFolderPath) + fromFolderPath.Name;
                        // Calls CreateFolder in its nested branch without allPathItems, so
                        // toParentFolderPath must already exist on the target.
                        CreateFolder(toFileSystem, toFolderPath);
                        List<FileSystem.Path> pathsToCopy = new List<FileSystem.Path>();
                        // Subfolders go into the list first and files after them. CopyFiles keeps
                        // that order.
                        foreach (FileSystem.Path path in _GetDirectories(fromFileSystem, fromFolderPath))
                        {
                            pathsToCopy.Add(path);
                        }
                        // Both listings are stored during simulation and reused in the real pass,
                        // so both passes copy exactly the same set of items.
                        foreach (FileSystem.Path path in _GetFiles(fromFileSystem, fromFolderPath))
                        {
                            pathsToCopy.Add(path);
                        }
                        // Recurses through CopyFiles, which calls CopyFolder again for each
                        // subfolder. The depth of the tree is the depth of the recursion.
                        CopyFiles(fromFileSystem, pathsToCopy, toFileSystem, toFolderPath, overwrite);
                    }
                    catch (Exception exc)
                    {
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        throw exc;
                    }
                }
                finally
                {
                    // clean up
                    End();
                }
            }
        }
        public void MoveFolder(FileSystem fromFileSystem, FileSystem.Path fromFolderPath, FileSystem toFileSystem, FileSystem.Path toParentFolderPath, bool overwrite)
        {
            // Moves a folder into toParentFolderPath under its own name. On the same system the
            // file system moves it directly; otherwise the folder is copied and then deleted
            // recursively.
            string funcname = String.Format("FileExplorer.MoveFolder( {0}, {1}, {2}, {3}, {4} )", fromFileSystem, fromFolderPath, toFileSystem, toParentFolderPath, overwrite);
            // main function
            if (!IsRunning())
            {
                LogDebug(funcname);
                Begin(MoveFolderOperation, funcname);
                try
                {
                    try
                    {
                        // simulation run
                        Simulation = true;
                        MoveFolder(fromFileSystem, fromFolderPath, toFileSystem, toParentFolderPath, overwrite);
                        // real run
                        Simulation = false;
                        MoveFolder(fromFileSystem, fromFolderPath, toFileSystem, toParentFolderPath, overwrite);
                    }
                    catch (Exception exc) { throw exc; }
                }
                finally
                {
                    // reset
                    Simulation = false;
                    End();
                }
            }
            // status function
            else
            {
                string message = null;
                if (fromFileSystem.IsLocal())
                {
                    if (toFileSystem.IsLocal())
                    {
                        message = String.Format("Moving folder\r\n{0}\r\nto parent folder\r\n{1}", fromFolderPath, toParentFolderPath);
                    }
                    else
                    {
                        message = String.Format("Uploading folder\r\n{0}\r\nto {1}, remote parent folder\r\n{2}", fromFolderPath, toFileSystem, toParentFolderPath);
                    }
                }
                else
                {
                    if (toFileSystem.IsLocal())
                    {
                        message = String.Format("Downloading folder\r\n{0}\r\nfrom {1}, local parent folder\r\n{2}", fromFolderPath, fromFileSystem, toParentFolderPath);
                    }
                    else
                    {
                        if (((RemoteFileSystem)fromFileSystem).Client.Hostname.ToLower() == ((RemoteFileSystem)toFileSystem).Client.Hostname.ToLower())
                        {
                            message = String.Format("Remotely moving on {0}, folder\r\n{1}\r\nto parent folder\r\n{2}", fromFileSystem, fromFolderPath, toParentFolderPath);
                        }
                        else
                        {
                            message = String.Format("Moving folder\r\n{0}\r\nfrom {1} to {2} parent folder\r\n{3}", fromFolderPath, fromFileSystem, toFileSystem, toParentFolderPath);
                        }
                    }
                }
                Begin(MoveFolderOperation, message);
                try
                {
                    try
                    {
                        // Same test as in CopyFolder. Moving into the folder's current parent on
                        // the same system is rejected below.
                        if ((fromFileSystem.IsLocal() && toFileSystem.IsLocal()) || (fromFileSystem.IsRemote() && toFileSystem.IsRemote() && ((RemoteFileSystem)fromFileSystem).Client.HasHostname(((RemoteFileSystem)toFileSystem).Client.Hostname)))
                        {
                            if (fromFolderPath.Parent == toParentFolderPath)
                            {
                                throw new Exception(String.Format("{0}: fromFolderPath.Parent and toParentFolderPath are the same", funcname));
                            }
                            // A single step for the whole folder. overwrite is not used on this
                            // path.
                            _MoveDirectory(fromFileSystem, fromFolderPath, toParentFolderPath + fromFolderPath.Name);
                        }
                        else
                        {
                            // A failure anywhere in the copy throws before the delete below, so
                            // the source folder is left as it was.
                            CopyFolder(fromFileSystem, fromFolderPath, toFileSystem, toParentFolderPath, overwrite);
                            // Deletes recursively. It runs only after the whole tree has been
                            // copied without an exception.
                            DeleteFolder(fromFileSystem, fromFolderPath, true);
                        }
                    }
                    catch (Exception exc)
                    {
                        LogError(String.Format("{0}: Exception: {1}", funcname, exc.Message));
                        throw exc;
                    }
                }
                finally
                {
                    End();
                }
            }
        }
//
        ////////////////////////////////////////////////////////////////////////
//
        // file system wrappers
        void _CopyFile(FileSystem fileSystem, FileSystem.Path fromFilePath, FileSystem.Path toFilePath, bool overwrite)
        {
            // Each underscore wrapper follows the same rule. During simulation it only adds a
            // planned step and never changes anything. In the real pass it calls the file system
            // and takes the step.
            if (Simulation)
            {
                AddTotalSteps(1);
            }
            else
            {
                fileSystem.CopyFile(fromFilePath, toFilePath, overwrite);
                Progress();
            }
        }
        /// <summary>
        /// Tracks only a length and a read position. Simulated reads use it to produce the same
        /// number of blocks a real read would.
        /// </summary>
        class SimulatedFile : Resource
        {
            public SimulatedFile(Int64 length)
            {
                _length = length;
                _position = 0;
            }
            Int64 _length;
            public Int64 Length { get { return _length; } }
            Int64 _position;
            public Int64 Position { get { return _position; } set { _position = value; } }
        }
        /// <summary>
        /// During simulation this queries the file system, counts and takes one step, and caches
        /// the result. The real pass returns the cached result, and only asks again, at the cost of
        /// one more step, for a pair that was not cached.
        /// </summary>
        FileSystem.FileInfo _GetFileInfo(FileSystem fileSystem, FileSystem.Path path)
        {
            FileSystem.FileInfo result;
            if (Simulation)
            {
                AddTotalSteps(1);
                result = fileSystem.GetFileInfo(path);
                Progress();
                _fileInfos.Add(new KeyValuePair<FileSystem, FileSystem.Path>(fileSystem, path), result);
            }
            else
            {
                // A pair not seen during simulation is queried live. Both the total and the taken
                // steps grow by one, so the fraction stays consistent.
                if (!_fileInfos.TryGetValue(new KeyValuePair<FileSystem, FileSystem.Path>(fileSystem, path), out result))
                {
                    AddTotalSteps(1);
                    result = fileSystem.GetFileInfo(path);
                    Progress();
                }
            }
            return result;
        }
        /// <summary>
        /// Same caching rule as _GetFileInfo, applied to FileExists answers.
        /// </summary>
        bool _FileExists(FileSystem fileSystem, FileSystem.Path path)
        {
            bool result;
            if (Simulation)
            {
                AddTotalSteps(1);
                result = fileSystem.FileExists(path);
                Progress();
                _fileExistss.Add(new KeyValuePair<FileSystem, FileSystem.Path>(fileSystem, path), result);
            }
            else
            {
                if (!_fileExistss.TryGetValue(new KeyValuePair<FileSystem, FileSystem.Path>(fileSystem, path), out result))
                {
                    AddTotalSteps(1);
                    result = fileSystem.FileExists(path);
                    Progress();
                }
            }
            return result;
        }
        /// <summary>
        /// Stores one directory listing together with the arguments that produced it, so the real
        /// pass can reuse it.
        /// </summary>
        class GetDirectoriesCall
        {
            FileSystem _fileSystem;
            FileSystem.Path _path;
            string _searchPattern;
            FileSystem.SearchOption _searchOption;
            FileSystem.Path[] _paths;
//
            public GetDirectoriesCall(FileSystem fileSystem, FileSystem.Path path, string searchPattern, FileSystem.SearchOption searchOption, FileSystem.Path[] paths)
            {
                _fileSystem = fileSystem;
                _path = path;
                _searchPattern = searchPattern;
                _searchOption = searchOption;
                _paths = paths;
            }
//
            public bool HasFileSystem(FileSystem fileSystem) { return fileSystem == _fileSystem; }
            /// <summary>
            /// Paths are matched by Value. Two null paths match each other, and a null path never
            /// matches a non-null one.
            /// </summary>
            public bool HasPath(FileSystem.Path path) { return (path == null) ? (_path == null) : ((_path != null) && (path.Value == _path.Value)); }
            /// <summary>
            /// A null pattern and an empty pattern count as the same. Any other pattern must match
            /// exactly.
            /// </summary>
            public bool HasSearchPattern(string searchPattern) { return String.IsNullOrEmpty(searchPattern) ? String.IsNullOrEmpty(_searchPattern) : ((!String.IsNullOrEmpty(_searchPattern)) && (searchPattern == _searchPattern)); }
            /// <summary>
            /// Search options are matched by Value, and two nulls match each other.
            /// </summary>
            public bool HasSearchOption(FileSystem.SearchOption searchOption) { return (searchOption == null) ? (_searchOption == null) : ((_searchOption != null) && (searchOption.Value == _searchOption.Value)); }
            /// <summary>
            /// Matches only when all four arguments agree. A listing with another pattern or option
            /// is treated as a different call.
            /// </summary>
            public bool Equals(FileSystem fileSystem, FileSystem.Path path, string searchPattern, FileSystem.SearchOption searchOption) { return HasFileSystem(fileSystem) && HasPath(path) && HasSearchPattern(searchPattern) && HasSearchOption(searchOption); }
            public FileSystem.Path[] Paths { get { return _paths; } }
        }
        /// <summary>
        /// Returns the first stored match, or null. The search is linear over every listing made in
        /// the current run.
        /// </summary>
        GetDirectoriesCall FindGetDirectoriesCall(FileSystem fileSystem, FileSystem.Path path, string searchPattern, FileSystem.SearchOption searchOption)
        {
            foreach (var call in _getDirectoriesCalls)
            {
                if (call.Equals(fileSystem, path, searchPattern, searchOption))
                {
                    return call;
                }
            }
            return null;
        }
        /// <summary>
        /// No steps are counted here, unlike the other queries. A missing cache entry in the real
        /// pass just lists the directory again.
        /// </summary>
        FileSystem.Path[] _GetDirectories(FileSystem fileSystem, FileSystem.Path path, string searchPattern = null, FileSystem.SearchOption searchOption = null)
        {
            FileSystem.Path[] result = null;
            if (Simulation)
            {
                result = fileSystem.GetDirectories(path, searchPattern, searchOption);
                _getDirectoriesCalls.Add(new GetDirectoriesCall(fileSystem, path, searchPattern, searchOption, result));
            }
            else
            {
                GetDirectoriesCall call = FindGetDirectoriesCall(fileSystem, path, searchPattern, searchOption);
                if (call != null)
                {
                    result = call.Paths;
                }
                else
                {
                    result = fileSystem.GetDirectories(path, searchPattern, searchOption);
                }
            }
            return result;
        }
        /// <summary>
        /// Same as GetDirectoriesCall, but for file listings stored by _GetFiles.
        /// </summary>
        class GetFilesCall
        {
            FileSystem _fileSystem;
            FileSystem.Path _path;
            string _searchPattern;
            FileSystem.SearchOption _searchOption;
            FileSystem.Path[] _paths;
//
            public GetFilesCall(FileSystem fileSystem, FileSystem.Path path, string searchPattern, FileSystem.SearchOption searchOption, FileSystem.Path[] paths)
            {
                _fileSystem = fileSystem;
                _path = path;
                _searchPattern = searchPattern;
                _searchOption = searchOption;
                _paths = paths;
            }
//
            public bool HasFileSystem(FileSystem fileSystem) { return fileSystem == _fileSystem; }
            public bool HasPath(FileSystem.Path path) { return (path == null) ? (_path == null) : ((_path != null) && (path.Value == _path.Value)); }
            public bool HasSearchPattern(string searchPattern) { return String.IsNullOrEmpty(searchPattern) ? String.IsNullOrEmpty(_searchPattern) : ((!String.IsNullOrEmpty(_searchPattern)) && (searchPattern == _searchPattern)); }
            public bool HasSearchOption(FileSystem.SearchOption searchOption) { return (searchOption == null) ? (_searchOption == null) : ((_searchOption != null) && (searchOption.Value == _searchOption.Value)); }
            public bool Equals(FileSystem fileSystem, FileSystem.Path path, string searchPattern, FileSystem.SearchOption searchOption) { return HasFileSystem(fileSystem) && HasPath(path) && HasSearchPattern(searchPattern) && HasSearchOption(searchOption); }
            public FileSystem.Path[] Paths { get { return _paths; } }
        }
        /// <summary>
        /// Linear search for the first GetFilesCall whose four arguments match, or null.
        /// </summary>
        GetFilesCall FindGetFilesCall(FileSystem fileSystem, FileSystem.Path path, string searchPattern, FileSystem.SearchOption searchOption)
        {
            foreach (var call in _getFilesCalls)
            {
                if (call.Equals(fileSystem, path, searchPattern, searchOption))
                {
                    return call;
                }
            }
            return null;
        }
        /// <summary>
        /// Same pattern as _GetDirectories: stores the listing during simulation, reuses it in the
        /// real pass, and counts no steps.
        /// </summary>
        FileSystem.Path[] _GetFiles(FileSystem fileSystem, FileSystem.Path path, string searchPattern = null, FileSystem.SearchOption searchOption = null)
        {
            FileSystem.Path[] result = null;
            if (Simulation)
            {
                result = fileSystem.GetFiles(path, searchPattern, searchOption);
                _getFilesCalls.Add(new GetFilesCall(fileSystem, path, searchPattern, searchOption, result));
            }
            else
            {
                GetFilesCall call = FindGetFilesCall(fileSystem, path, searchPattern, searchOption);
                if (call != null)
                {
                    result = call.Paths;
                }
                else
                {
                    result = fileSystem.GetFiles(path, searchPattern, searchOption);
                }
            }
            return result;
        }
        /// <summary>
        /// In the real pass, a null mode or access is passed to the file system unchanged.
        /// </summary>
        FileSystem.Handle _OpenFile(FileSystem fileSystem, FileSystem.Path path, FileSystem.FileMode mode = null, FileSystem.FileAccess access = null)
        {
            FileSystem.Handle handle;
            if (Simulation)
            {
                Int64 length = 0;
                FileSystem.FileInfo fileInfo;
                // Only a path whose info was cached and exists gets its length. Any other path,
                // such as a copy target, opens as an empty simulated file.
                if (_fileInfos.TryGetValue(new KeyValuePair<FileSystem, FileSystem.Path>(fileSystem, path), out fileInfo))
                {
                    if (fileInfo.Exists)
                    {
                        length = fileInfo.Length;
                    }
                }
                // The id returned by Register becomes the handle value. _ReadFile and _CloseFile
                // look the file up again by that id.
                Int32 simulationHandle = _simulatedFilesManager.Register(new SimulatedFile(length));
                handle = new FileSystem.Handle(simulationHandle);
                AddTotalSteps(1);
            }
            else
            {
                // The real pass opens the file and takes the step that the simulation pass added.
                handle = fileSystem.OpenFile(path, mode, access);
                Progress();
            }
            return handle;
        }
        /// <summary>
        /// During simulation this unregisters the SimulatedFile. Any SimulatedFile left registered
        /// is disposed by End.
        /// </summary>
        void _CloseFile(FileSystem fileSystem, FileSystem.Handle handle)
        {
            if (Simulation)
            {
                _simulatedFilesManager.Unregister(handle.Value);
                AddTotalSteps(1);
            }
            else
            {
                fileSystem.CloseFile(handle);
                Progress();
            }
        }
        /// <summary>
        /// During simulation this returns data of the size a real read would give and moves the
        /// simulated position. An unknown handle throws.
        /// </summary>
        BinaryData _ReadFile(FileSystem fileSystem, FileSystem.Handle handle, Int32 count)
        {
            BinaryData result;
            if (Simulation)
            {
                SimulatedFile file = _simulatedFilesManager.Find(handle.Value) as SimulatedFile;
                if (file == null)
                {
                    throw new Exception("_ReadData: Invalid handle");
                }
                // Returns the smaller of count and the bytes left, and never less than 0. With a
                // length of 600000 and a count of 262144, the reads return 262144, 262144, 75712
                // and then 0.
                Int32 length = (Int32)Math.Max(Math.Min((Int64)count, file.Length - file.Position), (Int64)0);
                result = new BinaryData(length);
                file.Position = file.Position + length;
                AddTotalSteps(1);
            }
            else
            {
                // The real read may return fewer bytes than count. CopyFile adds up whatever comes
                // back.
                result = fileSystem.ReadFile(handle, count);
                Progress();
            }
            return result;
        }
        /// <summary>
        /// During simulation this only counts the write. The data passed in is not used.
        /// </summary>
        void _WriteFile(FileSystem fileSystem, FileSystem.Handle handle, BinaryData data)
        {
            if (Simulation)
            {
                AddTotalSteps(1);
            }
            else
            {
                fileSystem.WriteFile(handle, data);
                Progress();
            }
        }
        /// <summary>
        /// Same caching rule as _GetFileInfo, applied to DirectoryExists answers.
        /// </summary>
        bool _DirectoryExists(FileSystem fileSystem, FileSystem.Path path)
        {
            bool result;
            if (Simulation)
            {
                AddTotalSteps(1);
                result = fileSystem.DirectoryExists(path);
                Progress();
                _directoryExistss.Add(new KeyValuePair<FileSystem, FileSystem.Path>(fileSystem, path), result);
            }
            else
            {
                if (!_directoryExistss.TryGetValue(new KeyValuePair<FileSystem, FileSystem.Path>(fileSystem, path), out result))
                {
                    AddTotalSteps(1);
                    result = fileSystem.DirectoryExists(path);
                    Progress();
                }
            }
            return result;
        }
        /// <summary>
        /// Counts one step for the move during simulation, and moves the file in the real pass.
        /// </summary>
        void _MoveFile(FileSystem fileSystem, FileSystem.Path sourceFileName, FileSystem.Path destFileName)
        {
            if (Simulation)
            {
                AddTotalSteps(1);
            }
            else
            {
                fileSystem.MoveFile(sourceFileName, destFileName);
                Progress();
            }
        }
        /// <summary>
        /// Counts one step during simulation, and deletes the file in the real pass.
        /// </summary>
        void _DeleteFile(FileSystem fileSystem, FileSystem.Path path)
        {
            if (Simulation)
            {
                AddTotalSteps(1);
            }
            else
            {
                fileSystem.DeleteFile(path);
                Progress();
            }
        }
        /// <summary>
        /// During simulation this returns a made-up DirectoryInfo marked as existing and as a
        /// directory, with the current time. Nothing in this class reads that result.
        /// </summary>
        FileSystem.DirectoryInfo _CreateDirectory(FileSystem fileSystem, FileSystem.Path path, FileSystem.DirectorySecurity directorySecurity = null)
        {
            FileSystem.DirectoryInfo result;
            if (Simulation)
            {
                AddTotalSteps(1);
                result = new FileSystem.DirectoryInfo(path, true, new FileSystem.FileAttributes(FileAttributes.Directory), new FileSystem.TimeStamps(new FileSystem.DateTime(DateTime.Now)));
            }
            else
            {
                result = fileSystem.CreateDirectory(path, directorySecurity);
                Progress();
            }
            return result;
        }
        /// <summary>
        /// One step, whether or not the delete is recursive.
        /// </summary>
        void _DeleteDirectory(FileSystem fileSystem, FileSystem.Path path, bool recursive)
        {
            if (Simulation)
            {
                AddTotalSteps(1);
            }
            else
            {
                fileSystem.DeleteDirectory(path, recursive);
                Progress();
            }
        }
        /// <summary>
        /// Counts one step for the move during simulation, and calls the file system's
        /// MoveDirectory in the real pass.
        /// </summary>
        void _MoveDirectory(FileSystem fileSystem, FileSystem.Path sourceDirName, FileSystem.Path destDirName)
        {
            if (Simulation)
            {
                AddTotalSteps(1);
            }
            else
            {
                fileSystem.MoveDirectory(sourceDirName, destDirName);
                Progress();
            }
        }
    }
}
