/*
 * Samples a set of log tasks on a timer driven by an idle task and keeps the newest entries in
 * memory, optionally also writing them to a file. Start registers a nested IdleTask with
 * Device.Manager, and each time it runs, Idle checks whether the interval has passed. If it has,
 * Idle runs a snapshot of the tasks, swaps in a new Actuals set under its lock, and then writes
 * either an XML document or a text line depending on the file extension. Changing LogFile or
 * IntervalSeconds stops sampling, and Dispose stops it and disposes every registered task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Path = System.IO.Path;
using System.Text;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// You can run (multiple) log tasks by adding them to the Logging instance.
    /// Every interval (Logging.IntervalSeconds), the log tasks are run
    /// and the new LogEntries are stored in the Actuals property.
    /// If a LogFile is named, the actuals are written to the LogFile as well.
    /// </summary>
    public class Logging : IDisposable
    {
        public const string DefaultLogFile = "Logging.csv";
        public const int DefaultIntervalSeconds = 10;

        /// <summary>
        /// Guards _logTasks. Run is called on a copied list, so tasks can be added or removed while
        /// a sample is in progress.
        /// </summary>
        readonly object _logTasksObject = new object();
        readonly List<LogTask> _logTasks = new List<LogTask>();

        string _logFile;
        int _intervalSeconds;

        IdleTask _idleTask;
        DateTime _nextSampleTime;

        readonly object _actualsObject = new object();
        LogEntries _actuals;

        /// <summary>
        /// Accumulates every XML sample since Start; Stop disposes it and sets it to null, so the
        /// next XML write begins a fresh document.
        /// </summary>
        MyXml _xml;

        bool _disposed;

        public Logging(string logFile, int intervalSeconds)
        {
            // An empty or null file name means no file output, and a non-positive interval becomes
            // 1 second.
            _logFile = string.IsNullOrEmpty(logFile) ? "" : logFile;
            _intervalSeconds = (intervalSeconds > 0) ? intervalSeconds : 1;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Stop runs before RemoveAllLogTasks so the idle task is unregistered before the tasks it
        /// samples are disposed. Failures are swallowed so that disposal always completes and sets
        /// _disposed, which makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try { Stop(); } catch (Exception) { }
                    try { RemoveAllLogTasks(); } catch (Exception) { }
                }
                _disposed = true;
            }
        }
        /// <summary>
        /// The finalizer only reports that Dispose was skipped and releases nothing.
        /// </summary>
        ~Logging()
        {
            if (!_disposed)
            {
                SystemLog.Error(string.Format("GARTETRO.~Logging: not disposed!"), false);
            }
        }

        public string LogFile
        {
            get
            {
                if (string.IsNullOrEmpty(_logFile)) return "";
                return _logFile;
            }
            // Assigning a value stops sampling and does not restart it; the caller must set
            // Started to true again.
            set { Started = false; _logFile = value; }
        }

        public int IntervalSeconds
        {
            get
            {
                if (_intervalSeconds <= 0) return 1;
                return _intervalSeconds;
            }
            set { Started = false; _intervalSeconds = value; }
        }

        public bool Started
        {
            get { return IsStarted(); }
            set
            {
                // Starting an already started instance, or stopping a stopped one, does nothing.
                if (!IsStarted() && value)
                {
                    Start();
                }
                else if (IsStarted() && !value)
                {
                    Stop();
                }
            }
        }

        public LogEntries Actuals
        {
            get
            {
                LogEntries actuals = null;

                lock (_actualsObject)
                {
                    if (_actuals != null)
                    {
                        // Callers get a clone, so a later sample that replaces _actuals does not
                        // change what they hold.
                        actuals = _actuals.Clone() as LogEntries;
                    }
                }

                // Before the first sample, the entries are read straight from each task; a
                // parameter task that has read no value yet is skipped. The result is null when
                // there are no tasks.
                if (actuals == null && _logTasks != null && _logTasks.Count > 0)
                {
                    actuals = new LogEntries();
                    foreach (LogTask logTask in _logTasks)
                    {
                        LogEntry logEntry = logTask.GetLogEntry();
                        if (logEntry != null)
                        {
                            actuals.Add(logEntry);
                        }
                    }
                }

                return actuals;
            }
        }

        private bool Start()
        {
            bool result = false;

            if (!IsStarted())
            {
                // Setting the next sample time to now makes the first Idle call after registration
                // take a sample instead of waiting a full interval.
                Trigger();
                _idleTask = new IdleTask(this);
                // If the manager refuses the task, it is disposed and set to null so IsStarted
                // stays false and Start can be tried again.
                if (Device.Manager.AddIdleTask(_idleTask))
                {
                    result = true;
                }
                else
                {
                    try { _idleTask.Dispose(); }
                    catch (Exception) { }
                    _idleTask = null;
                }
            }

            return result;
        }
        private void Stop()
        {
            if (IsStarted())
            {
                Device.Manager.RemoveIdleTask(_idleTask);

                try { _idleTask.Dispose(); }
                catch (Exception) { }
                _idleTask = null;

                if (_xml != null)
                {
                    try { _xml.Dispose(); }
                    catch (Exception) { }
                    _xml = null;
                }
            }
        }

        private bool IsStarted()
        {
            return (_idleTask != null);
        }

        public bool AddLogTask(LogTask logTask)
        {
            bool result = false;

            lock (_logTasksObject)
            {
                // Duplicates are detected with CompareTo, not reference equality; adding an equal
                // task returns false and leaves the list unchanged.
                if (GetLogTasksIndexOf(logTask) < 0)
                {
                    _logTasks.Add(logTask);
                    result = true;
                }
            }

            return result;
        }
        /// <summary>
        /// Unlike RemoveAllLogTasks, this removes the task without disposing it, and it returns
        /// false once this instance is disposed or when no equal task is found.
        /// </summary>
        public bool RemoveLogTask(LogTask logTask)
        {
            bool result = false;

            if (!_disposed)
            {
                lock (_logTasksObject)
                {
                    int i = GetLogTasksIndexOf(logTask);
                    if (i >= 0)
                    {
                        _logTasks.RemoveAt(i);
                        result = true;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Linear scan that callers must run while holding _logTasksObject.
        /// </summary>
        private int GetLogTasksIndexOf(LogTask logTask)
        {
            for (int i = 0; i < _logTasks.Count; i++)
            {
                if (_logTasks[i].CompareTo(logTask) == 0) return i;
            }
            return -1;
        }
        private void RemoveAllLogTasks()
        {
            lock (_logTasksObject)
            {
                // Tasks are removed from the end and each one is disposed, and one failing Dispose
                // does not stop the rest from being removed.
                while (_logTasks.Count > 0)
                {
                    LogTask logTask = _logTasks[_logTasks.Count - 1];
                    _logTasks.RemoveAt(_logTasks.Count - 1);
                    try { logTask.Dispose(); }
                    catch (Exception) { }
                    logTask = null;
                }
            }
        }
        /// <summary>
        /// Removes only the first task the predicate matches. The break is needed because
        /// continuing the foreach after List.Remove would throw InvalidOperationException.
        /// </summary>
        public void RemoveLogTask(Predicate<LogTask> predicate)
        {
            if (!_disposed)
            {
                lock (_logTasksObject)
                {
                    foreach (LogTask logTask in _logTasks)
                    {
                        if (predicate(logTask))
                        {
                            _logTasks.Remove(logTask);
                            break;
                        }
                    }
                }
            }
        }

        public void Trigger()
        {
            _nextSampleTime = DateTime.Now;
        }
        public virtual void Idle()
        {
            // The next time is measured from this call, not from the previous schedule, so the
            // gaps drift. For example, with a 10 second interval, a call 0.5 s late schedules the
            // next sample 10 s after that late call.
            if (DateTime.Now > _nextSampleTime)
            {
                _nextSampleTime = DateTime.Now.AddSeconds(_intervalSeconds);

                if (IsStarted())
                {
                    // The tasks are copied under the lock so Run executes without holding it.
                    List<LogTask> logTasks = new List<LogTask>();
                    lock (_logTasksObject)
                    {
                        foreach (LogTask logTask in _logTasks)
                        {
                            logTasks.Add(logTask);
                        }
                    }

                    LogEntries actuals = new LogEntries();
                    foreach (LogTask logTask in logTasks)
                    {
                        // An exception from Run is swallowed, and that task's entry is still
                        // collected, unless it is a parameter task that has read no value yet.
                        try { logTask.Run(); }
                        catch (Exception) { }
                        LogEntry logEntry = logTask.GetLogEntry();
                        if (logEntry != null)
                        {
                            actuals.Add(logEntry);
                        }
                    }

                    lock (_actualsObject)
                    {
                        // The whole set is replaced in one locked step, so Actuals never sees a
                        // partly filled sample.
                        _actuals = actuals;
                    }

                    WriteActualsToLogFile();
                }
            }
        }
        private void WriteActualsToLogFile()
        {
            if (!string.IsNullOrEmpty(_logFile))
            {
                // The extension check ignores case, so ".XML" also selects XML; any other
                // extension, or none, gives the text format.
                if (Path.GetExtension(_logFile).ToLower() == ".xml")
                {
                    WriteActualsToLogFileXml();
                }
                else
                {
                    WriteActualsToLogFileTxt();
                }
            }
        }
        private void WriteActualsToLogFileXml()
        {
            MyXmlNode logEntriesXml = new MyXmlNode("LogEntries");

            MyXmlNode timeStampXml = new MyXmlNode("TimeStamp");
            timeStampXml.Value = new DateTimeValue(DateTime.Now).ToString();
            logEntriesXml.AddChild(timeStampXml);

            LogEntries actuals = Actuals;
            if (actuals != null)
            {
                foreach (LogEntry logEntry in actuals)
                {
                    MyXmlNode logEntryXml = new MyXmlNode("LogEntry");
                    logEntryXml.AddChild(new MyXmlNode("Name", logEntry.GetName()));
                    logEntryXml.AddChild(new MyXmlNode("Data", logEntry.GetData()));
                    logEntriesXml.AddChild(logEntryXml);
                }
            }

            if (_xml == null)
            {
                _xml = new MyXml("SDM2Logging");
            }
            // Each sample adds a LogEntries node to the same root, and the whole accumulated
            // document is passed to WriteFile every time, so it grows until Stop.
            _xml.Root.AddChild(logEntriesXml);

            if (!_xml.WriteFile(_logFile))
            {
                SystemLog.Error(string.Format("Logging.WriteActualsToLogFileXml: failed to write to file {0}", _logFile), false);
            }
        }
        private void WriteActualsToLogFileTxt()
        {
            StringBuilder line = new StringBuilder();

            string timeStamp = new DateTimeValue(DateTime.Now).ToString();
            line.Append(timeStamp);

            LogEntries actuals = Actuals;
            // Each entry with a non-empty name adds ;name;"data" to the line, and null data
            // becomes an empty string. For example, Temp = 21.5 and Level = null give
            // <timestamp>;Temp;"21.5";Level;"".
            foreach (LogEntry logEntry in actuals)
            {
                string name = logEntry.GetName();
                if (!string.IsNullOrEmpty(name))
                {
                    string data = logEntry.GetData();
                    if (data == null) data = "";
                    line.AppendFormat("{0}{1}{2}\"{3}\"", ';', name, ';', data);
                }
            }

            try
            {
                // AppendText creates the file if it is missing and adds one line per sample.
                // Errors are logged, not thrown, so Idle continues.
                using (StreamWriter outputFile = File.AppendText(_logFile))
                {
                    outputFile.WriteLine(line.ToString());
                }
            }
            catch (Exception ex)
            {
                SystemLog.Error(string.Format("Logging.WriteActualsToLogFileTxt: error writing to file {0}: {1}", _logFile, ex.Message), false);
            }
        }

        public override string ToString()
        {
            // For example, file "Logging.csv" with a 10 second interval gives Logging(
            // Logging.csv, 10 ).
            return string.Format("Logging( {0}, {1} )", _logFile, _intervalSeconds);
        }

        /// <summary>
        /// Idle task that invokes the Logging's Idle function.
        /// </summary>
        public class IdleTask : Task
        {
            readonly Logging _logging;
            public IdleTask(Logging logging)
            {
                _logging = logging;
            }

            /// <summary>
            /// Run only forwards to Idle, which does its own interval check, so Run can be called
            /// much more often than the interval.
            /// </summary>
            public override void Run()
            {
                _logging.Idle();
            }

            public override string ToString()
            {
                return string.Format("Logging.IdleTask( {0} )", _logging);
            }
        }
    }
}
