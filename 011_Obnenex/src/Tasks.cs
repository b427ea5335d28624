using System;
using System.Collections.Generic;
using System.Threading;

namespace Obnenex
{
    /// <summary>
    /// A class that holds a list of tasks which are executed when Run is called,
    /// either sequentially or in parallel by a scheduler.
    /// </summary>
    public class Tasks : Task
    {
        /// <summary>
        /// The default timeout used when the tasks are run by a scheduler.
        /// The <see cref="System.Threading.Timeout.Infinite"/> timeout makes the execution not time out.
        /// </summary>
        public const int DefaultMillisecondsTimeout = -1;

        /// <summary>
        /// The tasks will be executed sequentially.
        /// </summary>
        public Tasks()
            : base()
        {
        }

        /// <summary>
        /// The task will be executed.
        /// </summary>
        /// <param name="task">The task to be executed.</param>
        public Tasks(Task task)
        {
            AddTask(task);
        }

        /// <summary>
        /// The tasks will be executed sequentially.
        /// </summary>
        /// <param name="tasks">The tasks to be executed.</param>
        public Tasks(List<Task> tasks)
        {
            foreach (Task task in tasks)
            {
                AddTask(task);
            }
        }

        /// <summary>
        /// The tasks will be executed by the <see cref="Scheduler"/> sharing its execution resources.
        /// </summary>
        /// <param name="tasks">The tasks to be executed.</param>
        /// <param name="scheduler">The scheduler used to execute the tasks.</param>
        /// <param name="millisecondsTimeout">
        /// The timeout used to wait for all tasks to terminate.
        /// If some tasks still have not terminate after the timeout expires
        /// then its execution will be aborted.
        /// A value of -1 makes the execution not to time out.
        /// It is recommended to set a timeout on a server to avoid that a misbehaved task
        /// may stop the server from responding, forever.
        /// </param>
        public Tasks(List<Task> tasks, Scheduler scheduler, int millisecondsTimeout = DefaultMillisecondsTimeout)
            : this(tasks)
        {
            // A null scheduler makes Run perform the tasks one after another on the calling
            // thread. The timeout is only used in the scheduler case.
            _scheduler = scheduler;
            _millisecondsTimeout = millisecondsTimeout;
        }

        /// <summary>
        /// Implements IDisposable interface and frees resources if disposing is true.
        /// </summary>
        /// <param name="disposing">True if this method is called from <see cref="IDisposable.Dispose"/>.
        /// False if this method called from a finalizer.
        /// </param>
        /// <remarks>
        /// Class providers should override this method to dispose managed resources
        /// if disposing == true.
        /// <pre>
        /// public class MyTask : Task
        /// {
        ///     private bool _disposed = false;
        ///     
        ///     protected override void Dispose(bool disposing);
        ///     {
        ///         if (!_disposed)
        ///         {
        ///             if (disposing)
        ///             {
        ///                 // Free managed resources here.
        ///
        ///                 // It is safe to call MyObject.Dispose() more than once.
        ///                 _myObject.Dispose();
        ///
        ///                 // But resetting the object makes the code more robust, because
        ///                 // it makes the code crash on trying to access the object instead
        ///                 // of  throwing exceptions for not being initialized:
        ///                 _myObject = null;
        ///             }
        ///             _disposed = true;
        ///         }
        /// 
        ///         base.Dispose(disposing);
        ///     }
        /// }
        /// </pre>
        /// </remarks>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        // The mutex is disposed only on the explicit dispose path; a finalizer
                        // must not touch other managed objects. After this, any lock attempt fails
                        // with a null reference.
                        _tasksMutex.Dispose();
                    }
                    catch (Exception)
                    {
                        // Ignore exception.
                    }
                    _tasksMutex = null;
                }
                // The flag keeps repeated Dispose calls from disposing the mutex twice, while the
                // base class still gets every call.
                _disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Add the task to be executed.
        /// </summary>
        /// <param name="task">The tasks to be added.</param>
        /// <returns>
        /// True if the task was added, false if it could not be added (i.e. it was already added).
        /// </returns>
        public bool AddTask(Task task)
        {
            bool taskAdded = false;
            if (task != null)
            {
                LockTasks($"{this}.AddTask( {task} )");
                // Tasks are compared by reference, so two distinct tasks that compare equal can
                // both be added, while the same instance is only added once.
                if (_tasks.Find(delegate (Task t) { return t == task; }) == null)
                {
                    _tasks.Add(task);
                    taskAdded = true;
                }
                else
                {
                    SystemLog.Warning($"Tasks.AddTask( {task} ): already added", false);
                }
                ReleaseTasks();
            }
            return taskAdded;
        }

        /// <summary>
        /// Removes the task.
        /// </summary>
        /// <param name="task">The task to remove.</param>
        public void RemoveTask(Task task)
        {
            if (task != null)
            {
                LockTasks($"{this}.RemoveTask( {task} )");
                // List.Remove uses Equals, unlike the reference check in AddTask, and only the
                // first match is removed. A task that is not in the list is ignored.
                _tasks.Remove(task);
                ReleaseTasks();
            }
        }

        /// <summary>
        /// Run the tasks.
        /// </summary>
        public override void Run()
        {
            // The list is copied under the mutex and the lock is released before any task runs, so
            // AddTask and RemoveTask from other threads do not block for the whole run and cannot
            // change the collection being walked. Changes made during Run take effect only on the
            // next Run.
            List<Task> tasks = new List<Task>();
            LockTasks($"{this}.Run");
            foreach (Task task in _tasks)
            {
                tasks.Add(task);
            }
            ReleaseTasks();

            ProgressEnabled = true;
            Progress = 0;
            CancelEnabled = true;

            if (_scheduler == null)
            {
                // Perform the tasks sequentially in this thread.
                int n = tasks.Count;
                int c = 0;
                foreach (Task task in tasks)
                {
                    Info = task.Info;
                    task.Run();
                    // Only the first failing task sets the error; later failures leave it as is,
                    // and the remaining tasks still run.
                    if (IsOK() && task.HasError())
                    {
                        // Report a general error to the owner, but continue with next task.
                        Error = new Obnenex.Error(Obnenex.Error.Codes.Failed);
                    }
                    c++;
                    // With n tasks each finished task adds 100/n; with 3 tasks progress goes 33,
                    // 66, 100. The division happens only inside the loop, so an empty list never
                    // divides by zero.
                    Progress = (int)((double)c / n * 100);
                }
                Progress = 100;
            }
            else
            {
                // While this list is non-null, Progress and Info are worked out from the running
                // tasks rather than the stored values, and setting Progress is ignored. It is set
                // back to null after waiting so the stored values take over again.
                _runningTasks = new List<Task>();
                foreach (Task task in tasks)
                {
                    // Perform the tasks in parallel with the scheduler.
                    if (_scheduler.RunRequest(task))
                    {
                        _runningTasks.Add(task);
                    }
                    else
                    {
                        Obnenex.Log.Error(Log, $"Run request failed for task {task}", false);
                    }
                }

                // If no request was accepted there is nothing to wait for, and no error is set
                // even though every request failed.
                if (_runningTasks.Count > 0)
                {
                    // Wait for all tasks to terminate or, if the timeout expires, abort the tasks.
                    List<WaitHandle> waitHandles = new List<WaitHandle>();
                    foreach (Task task in _runningTasks)
                    {
                        waitHandles.Add(task.ReadyEvent);
                    }

                    // On timeout no per-task error check is done; the Timeout error replaces any
                    // other outcome.
                    if (WaitAll(waitHandles.ToArray(), _millisecondsTimeout))
                    {
                        // Check for any errors.
                        foreach (Task task in _runningTasks)
                        {
                            if (task.HasError())
                            {
                                // Report a general error to the owner.
                                Error = new Obnenex.Error(Obnenex.Error.Codes.Failed);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Abort all tasks that hasn't terminated yet.
                        foreach (Task task in _runningTasks)
                        {
                            // Each task is handled in its own try blocks, so a task that throws
                            // from ToString, IsReady or StopRun does not keep the remaining tasks
                            // from being stopped.
                            try
                            {
                                if (!task.IsReady())
                                {
                                    // The string form is taken before StopRun so the log line can
                                    // still name the task if it changes after being stopped.
                                    string stringified = "";
                                    try
                                    {
                                        stringified = $"{task}";
                                    }
                                    catch (Exception)
                                    {
                                        // Ignore exception.
                                    }
                                    try
                                    {
                                        task.StopRun();
                                    }
                                    catch (Exception)
                                    {
                                        // Ignore exception.
                                    }
                                    Obnenex.Log.Error(Log, $"Task {stringified} aborted", false);
                                }
                            }
                            catch (Exception)
                            {
                                // Ignore exception.
                            }
                        }
                        Error = new Obnenex.Error(Obnenex.Error.Codes.Timeout);
                    }
                }
                _runningTasks = null;
            }

            // Ready is reached on every path through Run, including timeout, failure and an empty
            // list, so whoever waits on this object is always released.
            Ready(null);
        }

        /// <summary>
        /// <see cref="WaitHandle.WaitAll(WaitHandle[], int)"/> requires an array of at most 64 wait handles,
        /// so the handles are waited for in chunks sharing the remaining timeout.
        /// </summary>
        /// <param name="waitHandles">The array of wait handles to wait for.</param>
        /// <param name="millisecondsTimeout">
        /// Indicates the maximum time to wait in total.
        /// </param>
        /// <returns>True if not time out has occured.</returns>
        private bool WaitAll(WaitHandle[] waitHandles, int millisecondsTimeout)
        {
            // With no handles the loop never runs and the result is true.
            bool ok = true;
            int nWaitHandles = waitHandles.Length;
            int c = 0;
            while (ok && c < nWaitHandles)
            {
                // Only an infinite or still-positive budget starts another chunk; once the budget
                // reaches zero, remaining chunks are not waited on at all and the result is false.
                // So with 100 handles and a 1000 ms limit, if the first 64 take 1000 ms, the other
                // 36 count as timed out without a check.
                if ((millisecondsTimeout == Timeout.Infinite) || (millisecondsTimeout > 0))
                {
                    // WaitHandle.WaitAll takes at most 64 handles, so with 150 handles this waits
                    // on chunks of 64, 64 and 22 in turn.
                    int n = Math.Min(nWaitHandles - c, 64);
                    WaitHandle[] subset = new WaitHandle[n];
                    Array.Copy(waitHandles, c, subset, 0, n);
                    c += n;
                    DateTime before = DateTime.Now;
                    ok = WaitHandle.WaitAll(subset, millisecondsTimeout);
                    DateTime after = DateTime.Now;
                    if (millisecondsTimeout != Timeout.Infinite)
                    {
                        // The budget is cut by the wall-clock time of each chunk: with 1000 ms
                        // left and a chunk taking 400 ms, the next chunk gets 600 ms. It is
                        // clamped at 0 so a chunk that overran never gives a negative timeout,
                        // which WaitAll would reject unless it is -1.
                        int elapsed = (int)(after.Subtract(before).TotalMilliseconds);
                        // 'elapsed' may exceed 'millisecondsTimeout' due to
                        // inaccuration of underlying OS.
                        // Ensure required 'millisecondsTimeout' in next iteration.
                        millisecondsTimeout = Math.Max(millisecondsTimeout - elapsed, 0);
                    }
                }
                else
                {
                    ok = false;
                }
            }
            return ok;
        }

        /// <summary>
        /// Informative message of what is currently going on for the class.
        /// </summary>
        public override string Info
        {
            get
            {
                string message = null;
                // The message is that of the first task still running. A finished task's message
                // is cleared so that, once all are ready, the own Info is shown. Exceptions are
                // swallowed because this getter may be read from another thread while Run changes
                // the list.
                if (_runningTasks != null)
                {
                    try
                    {
                        // The list reference can be set to null by Run between the check and this
                        // read; the outer catch covers that case.
                        int nTasks = _runningTasks.Count;
                        for (int i = 0; i < nTasks; i++)
                        {
                            try
                            {
                                Task task = _runningTasks[i];
                                message = task.Info;
                                if (!task.IsReady())
                                {
                                    break;
                                }
                                message = null;
                            }
                            catch (Exception)
                            {
                                // Ignore exception.
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Ignore exception.
                    }
                }
                return String.IsNullOrEmpty(message)
                    ? base.Info
                    : message;
            }
            set
            {
                base.Info = value;
            }
        }

        public override int Progress
        {
            get
            {
                int p = 0;
                if (_runningTasks == null)
                {
                    p = base.Progress;
                }
                else
                {
                    try
                    {
                        int t = 0;
                        int nTasks = _runningTasks.Count;
                        for (int i = 0; i < nTasks; i++)
                        {
                            // A finished task, or one whose state cannot be read, counts as 100.
                            // With tasks at 100, 50 and 0 the result is (100+50+0)/3 = 50.
                            int p_i = 100;
                            try
                            {
                                Task task = _runningTasks[i];
                                if (!task.IsReady())
                                {
                                    p_i = task.Progress;
                                }
                            }
                            catch (Exception)
                            {
                                // Ignore exception.
                            }
                            t += p_i;
                        }
                        // An empty list divides by zero here, giving NaN, whose int cast is
                        // undefined; the list is never empty while it is shown to this getter,
                        // because Run only waits when it holds at least one task.
                        p = (int)((double)t / nTasks);
                    }
                    catch (Exception)
                    {
                        // Ignore exception.
                        p = 100;
                    }
                }
                return p;
            }
            set
            {
                // While tasks run in parallel, progress is derived from them, so a value set then
                // is dropped.
                if (_runningTasks == null)
                {
                    base.Progress = value;
                }
            }
        }

        /// <summary>
        /// Should be called by Run() to abort the current task.
        /// </summary>
        /// <returns>True if Abort() has been called, false otherwise.</returns>
        public override bool Aborting()
        {
            // Running tasks are stopped only when this object itself has been asked to abort.
            if (!base.Aborting())
            {
                return false;
            }

            if (_runningTasks != null)
            {
                try
                {
                    int nTasks = _runningTasks.Count;
                    for (int i = 0; i < nTasks; i++)
                    {
                        try
                        {
                            Task task = _runningTasks[i];
                            // Task may already have terminated, but the Ready() method
                            // has not yet been called (race condition that common
                            // scheduler is not responsible for). Ignore StopRun() in this case
                            // as it would only result in an exception being thrown by the
                            // call to StopRun() due to the task being ready.
                            if (!task.IsReady())
                            {
                                string stringified = "";
                                try
                                {
                                    stringified = $"{task}";
                                }
                                catch (Exception)
                                {
                                    // Ignore exception.
                                }
                                try
                                {
                                    task.StopRun();
                                }
                                catch (Exception)
                                {
                                    // Ignore exception.
                                }
                                Obnenex.Log.Error(Log, $"Task {stringified} aborted", false);
                            }
                        }
                        catch (Exception)
                        {
                            // Ignore exception.
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore exception.
                }
            }
            return true;
        }

        /// <summary>
        /// Locks the task list; logs an error if the lock is not obtained within the lock timeout
        /// and then keeps waiting for it.
        /// </summary>
        /// <param name="caller">The caller.</param>
        private void LockTasks(string caller = null)
        {
            // If the lock is not obtained in time, the error is logged and the wait goes on with
            // no limit, so every call still returns holding the mutex. This is what lets the
            // callers always call ReleaseTasks afterwards.
            if (!_tasksMutex.WaitOne(LockMillisecondsTimeout))
            {
                SystemLog.Error($"{this}.LockTasks{(String.IsNullOrEmpty(caller) ? "" : $"( {caller} )")}: "
                        + $"Timeout waiting for mutex.", false);
                _tasksMutex.WaitOne();
                // We still want to be able to re release the mutex when done with it.
            }
        }

        private void ReleaseTasks()
        {
            // Mutex ownership is tied to a thread, so this must run on the same thread that called
            // LockTasks, or it throws.
            _tasksMutex.ReleaseMutex();
        }

        /// <summary>
        /// The string for this class.
        /// </summary>
        /// <returns>The string for this class.</returns>
        public override string ToString()
        {
            return $"Tasks";
        }

        /// <summary>
        /// A list of tasks to be executed in the defined order when Run() is called.
        /// The tasks can themselves be instances of Tasks (hierarchies of Tasks).
        /// </summary>
        private Mutex _tasksMutex = new Mutex();
        private List<Task> _tasks = new List<Task>();

        private Scheduler _scheduler = null;
        private int _millisecondsTimeout = DefaultMillisecondsTimeout;
        private List<Task> _runningTasks = null;

        private bool _disposed = false;
    }
}
