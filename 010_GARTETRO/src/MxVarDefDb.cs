/*
 * Loads the MX variable definitions once, on a background thread, and lets callers build variable
 * lists from them after loading ends. Start creates a manual-reset event and starts the thread.
 * The thread passes the result of ModulesTxtFile.Read to VariablesTxtFile.Read, stores the outcome
 * in _modules, logs the module count and load time, and then sets the event. NewVariables waits on
 * that event with an optional timeout and returns null on timeout or when nothing was loaded. Stop
 * aborts the thread and disposes the event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obnenex;

namespace GARTETRO
{
    public class MxVarDefDb
    {
        private static MxVarDefDb TheOne = new MxVarDefDb();

        private MxModules _modules = null;
        private MyThread _thread;
        private EventWaitHandle _initializedEvent = new EventWaitHandle( false, EventResetMode.ManualReset );

        private MxVarDefDb()
        {
        }

        public static void Start()
        {
            TheOne._Start();
        }

        private void _Start()
        {
            // Does nothing while a thread exists, so repeated Start calls load only once until
            // Stop clears it.
            if ( _thread == null )
            {
                // Stop disposes the event, so each start needs a fresh, unsignalled one.
                _initializedEvent = new EventWaitHandle( false, EventResetMode.ManualReset );
                _thread = new MyThread(
                    "MxVarDefDb.Read",
                    null,
                    ThreadProc,
                    null,
                    null,
                    -1
                    );
                _thread.Start();
            }
        }

        public static void Stop()
        {
            TheOne._Stop();
        }

        private void _Stop()
        {
            if ( _thread != null )
            {
                try
                {
                    _thread.Abort();
                }
                catch { }
                try
                {
                    _thread.Dispose();
                }
                catch { }
                _thread = null;

                try
                {
                    _initializedEvent.Dispose();
                }
                catch { }
            }
        }

        private void ThreadProc( MyThread thread )
        {
            Obnenex.Timer initTime = new Obnenex.Timer();
            try
            {
                MxModules modules = ModulesTxtFile.Read();
                _modules = VariablesTxtFile.Read( modules );
            }
            catch { }
            // Elapsed seconds are truncated by the int cast, e.g. 2.9 s is logged as 2.
            SystemLog.Info( String.Format( "MX variable definitions loaded: {0} modules, loading took {1} seconds", _modules == null ? "(null)" : _modules.Count.ToString(), (int)initTime.GetElapsedTime().TotalSeconds ) );

            try
            {
                // Set even after a failed read, so waiters wake up and see a null _modules instead
                // of waiting on.
                _initializedEvent.Set();
            }
            catch { }

            thread.StopRequest();
        }

        public static List<Variable> NewVariables( int modAddr, int mid, int millisecondsTimeout = -1 )
        {
            return TheOne._NewVariables( modAddr, mid, millisecondsTimeout );
        }

        private List<Variable> _NewVariables( int modAddr, int mid, int millisecondsTimeout = -1 )
        {
            if ( !WaitForInitialized( millisecondsTimeout ) )
                return null;

            if ( _modules == null )
                return null;
            else
                return _modules.NewVariables( modAddr, mid );
        }

        private bool WaitForInitialized( int millisecondsTimeout = -1 )
        {
            bool initialized = false;

            try
            {
                // A timeout of -1 waits without limit. After Stop has disposed the event, WaitOne
                // throws and the catch turns that into false.
                initialized = _initializedEvent.WaitOne( millisecondsTimeout );
            }
            catch { }

            return initialized;
        }
    }
}
