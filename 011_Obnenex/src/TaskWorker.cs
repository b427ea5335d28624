/*
 * Adapts a Task object to the Worker base type by forwarding each overridden property, query and
 * log call to the wrapped task. The wrapper keeps no state of its own beyond that reference, so
 * every read and write lands on the task itself.
 */
using System;

namespace Obnenex {
    public class TaskWorker : Worker
    {
        private Task _task;

        /// <summary>
        /// The task is stored without a null check, so a null argument only fails later, with a
        /// NullReferenceException on the first forwarded member.
        /// </summary>
        public TaskWorker(Task task)
        {
            _task = task;
        }

        #region Public properties
        /// <summary>
        /// Setters write straight through to the task, so a value set here is what the task itself
        /// reports afterwards.
        /// </summary>
        public override string Name
        {
            get { return _task.Name; }
            set { _task.Name = value; }
        }

        public override string Description
        {
            get { return _task.Description; }
            set { _task.Description = value; }
        }
        
        public override string Info
        {
            get { return _task.Info; }
            set { _task.Info = value; }
        }

        public override int Progress
        {
            get { return _task.Progress; }
            set { _task.Progress = value; }
        }

        public override bool ProgressEnabled
        {
            get { return _task.ProgressEnabled; }
            set { _task.ProgressEnabled = value; }
        }

        public override bool CancelEnabled
        {
            get { return _task.CancelEnabled; }
            set { _task.CancelEnabled = value; }
        }

        // Check if the task is being aborted.
        public override bool Aborting()
        {
            return _task.Aborting();
        }

        /// <summary>
        /// Passes the call on to the task with no extra bookkeeping in the wrapper.
        /// </summary>
        public override void Aborted()
        {
            _task.Aborted();
        }        
#endregion

        #region Public log properties
        public override Log Log
        {
            get { return _task.Log; }
            set { _task.Log = value; }
        }
        #endregion

        #region Public run function
        /// <summary>
        /// The wrapper adds no threading or error handling, so the task's Run decides how this call
        /// behaves.
        /// </summary>
        public override void Run()
        {
            _task.Run();
        }
        #endregion

        #region Public log functions

        /// <summary>
        /// Default arguments are bound from the static type at the call site, so a caller holding a
        /// Worker reference gets Worker's defaults, not this true.
        /// </summary>
        public override void LogWriteLine(string line, bool noTimeStamp = true)
        {
            _task.LogWriteLine(line, noTimeStamp);
        }

        /// <summary>
        /// Both arguments pass through unchanged, including the false default when called through a
        /// TaskWorker reference.
        /// </summary>
        public override void LogError(string line, bool noTimeStamp = false)
        {
            _task.LogError(line, noTimeStamp);
        }

        public override void LogWarning(string line, bool noTimeStamp = false)
        {
            _task.LogWarning(line, noTimeStamp);
        }

        public override void LogInfo(string line, bool noTimeStamp = false)
        {
            _task.LogInfo(line, noTimeStamp);
        }

        public override void LogDebug(string line, bool noTimeStamp = false)
        {
            _task.LogDebug(line, noTimeStamp);
        }

        /// <summary>
        /// These queries report only the task's own log state.
        /// </summary>
        public override bool IsLogWrittenTo()
        {
            return _task.IsLogWrittenTo();
        }

        public override bool IsLogErrorOccurred()
        {
            return _task.IsLogErrorOccurred();
        }

        public override bool IsLogWarningOccurred()
        {
            return _task.IsLogWarningOccurred();
        }

        public override string GetLogErrorOccurredString()
        {
            return _task.GetLogErrorOccurredString();
        }

        public override string GetLogWrittenString()
        {
            return _task.GetLogWrittenString();
        }

        #endregion

        #region Public error property
        public override Error Error
        {
            get { return _task.Error; }
            set { _task.Error = value; }
        }
        #endregion
    }
}
