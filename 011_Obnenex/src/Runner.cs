/*
 * Runs the overridable OnRun on a separate MyThread, blocks the caller until WaitForReady returns
 * or its timeout passes, then tears the thread down and returns OnRun's result, or null when the
 * wait fails.
 */
using System;

namespace Obnenex
{
    public class Runner
    {
        private MyThread _thread = null;
        private Object   _result = null;

        private bool _disposed = false;

        public Runner()
        {
            _disposed = false;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Abort();
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Only logs; the finalizer does not abort the thread, so a Runner has to be disposed
        /// explicitly.
        /// </summary>
        ~Runner()
        {
            if (!_disposed)
            {
                SystemLog.Error(string.Format("Obnenex.~Runner: not disposed!"));
            }
        }

        public Object Run(int timeoutMilliseconds = -1)
        {
            _thread = new MyThread("Runner", null, ThreadIdleCallback);
            _thread.Start();
            var ok = _thread.WaitForReady(timeoutMilliseconds);
            // The thread is aborted and disposed whether or not the wait succeeded, so each Run
            // builds a fresh thread.
            Abort();
            return ok ? _result : null;
        }

        private void ThreadIdleCallback(MyThread thread)
        {
            // The result is stored before the stop request, on the worker thread, and Run reads it
            // only after the wait.
            _result = OnRun(this);
            thread.StopRequest();
        }

        protected virtual Object OnRun(Runner runner)
        {
            return null;
        }

        public virtual void Abort()
        {
            // Each step swallows its own exception, so Abort does no harm before Run or after an
            // earlier Abort has set _thread to null.
            try { _thread.Abort(); } catch {}
            try { _thread.Dispose(); } catch {}
            _thread = null;
        }
    }
}
