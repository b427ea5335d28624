/*
 * Loads a script file, compiles it through the base class's Compile, and runs it on a background
 * MyThread. OpenFile must succeed before StartRunning will start anything, and _isRunning and
 * _runningThread are the state shared by the start, stop and poll paths. The worker stores any
 * exception from Run in _runtimeError instead of letting it escape. The owner must keep calling
 * Poll so that a finished thread is noticed and torn down. StopRunning requests an abort, polls
 * until the timeout, and then forces the teardown itself.
 */
using System;
using static Obnenex.Log;
using static Obnenex.Error;
using System.IO;
using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;
using Exception = System.Exception;
using Obnenex;
using Scripting;

namespace GARTETRO
{
    public class Script : Scripting.Script
    {
        #region data members

        /// <summary>
        /// Set by every OpenFile call, even one that fails later, and used in the error messages.
        /// </summary>
        string _filename = null;
        string _text = null;

        Scripting.TokenReader _reader = null;

        /// <summary>
        /// True only once reading, reader creation and Compile have all succeeded, and StartRunning
        /// requires it.
        /// </summary>
        bool _compiled = false;
        bool _isRunning = false; // will be set to true after calling compiled script

        /// <summary>
        /// The worker thread, or null after a teardown in Poll or in the hard-abort path of
        /// StopRunning.
        /// </summary>
        MyThread _runningThread = null;
        /// <summary>
        /// Written from the worker thread when Run throws, and cleared on each start.
        /// </summary>
        Error _runtimeError = null;

        #endregion

        #region public methods

        /// <summary>
        /// Returns null on success, otherwise an Error naming the stage that failed (read, reader
        /// or compile) and wrapping its exception.
        /// </summary>
        public Error OpenFile(string filename)
        {
            // refuse if running
            if (_isRunning)
            {
                return new Error(Codes.Error, string.Format("OpenFile( {0} ): Script {1} is running.", filename, _filename), null);
            }

            // reset
            _filename = filename;

            // State is cleared before loading, so a failure at any stage leaves _compiled false
            // and StartRunning refuses the half-loaded script.
            _text = null;
            _reader = null;

            _compiled = false;
            _isRunning = false;

            _runningThread = null;

            try
            {
                _text = File.ReadAllText(filename);
            }
            catch (Exception exception)
            {
                return new Error(Codes.Error, string.Format("Failed to read script file {0}", _filename), exception);
            }

            try
            {
                _reader = new TokenReader(filename, new Scripting.String(_text), TokenReader.Flags.RegisterStrings);
            }
            catch (Exception exception)
            {
                return new Error(Codes.Error, string.Format("Failed to create reader for script file {0}", _filename), exception);
            }

            try
            {
                Compile(_reader, new Container());
            }
            catch (Exception exception)
            {
                return new Error(Codes.Error, string.Format("Failed to compile script file {0}", _filename), exception);
            }

            _compiled = true;

            return null;
        }

        /// <summary>
        /// Returns false with no side effects when a run is in progress or nothing has compiled.
        /// _compiled is never cleared here, so the same script can be started again once Poll has
        /// ended the previous run.
        /// </summary>
        public bool StartRunning()
        {
            bool started = false;

            if (!_isRunning && _compiled)
            {
                _runningThread = new MyThread("Script", null, RunScriptThreadFunction);
                _runtimeError = null;
                _runningThread.Start();

                _isRunning = true;

                started = true;
            }

            return started;
        }

        /// <summary>
        /// With waitForStopped false, this returns right after the abort request and the caller
        /// must keep calling Poll. Otherwise it sleeps 100 ms per loop, so the default 5000 ms
        /// allows about 50 Poll calls before a forced stop.
        /// </summary>
        public void StopRunning(bool waitForStopped = true, int abortAfterMilliseconds = 5000)
        {
            if (_isRunning)
            {
                AbortRequest();

                if (waitForStopped)
                {
                    DateTime end = DateTime.Now + TimeSpan.FromMilliseconds(abortAfterMilliseconds);

                    while (_isRunning && DateTime.Now < end)
                    {
                        System.Threading.Thread.Sleep(100);
                        Poll();
                    }

                    // Taking too long stopping - do a hard abort
                    if (_isRunning)
                    {
                        // The flag is cleared first, and each teardown step has its own try, so a
                        // failure in one step still lets the rest run.
                        _isRunning = false;

                        try
                        {
                            _runningThread.Abort();
                        }
                        catch (Exception) { }

                        try
                        {
                            _runningThread.Dispose();
                        }
                        catch (Exception) { }
                        _runningThread = null;

                        try
                        {
                            ResetAbort();
                        }
                        catch (Exception) { }

                        try
                        {
                            Cleanup();
                        }
                        catch (Exception) { }
                    }
                }
            }
        }

        public bool IsRunning()
        {
            return _isRunning;
        }

        /// <summary>
        /// Does nothing unless a run is active and its thread is no longer alive. It then stops and
        /// disposes the thread, resets a pending abort and calls Cleanup, swallowing errors from
        /// each step.
        /// </summary>
        public void Poll()
        {
            if (_isRunning && !_runningThread.IsAlive())
            {
                _isRunning = false;

                try
                {
                    _runningThread.Stop();
                }
                catch (Exception) { }

                try
                {
                    _runningThread.Dispose();
                }
                catch (Exception) { }

                _runningThread = null;

                if (IsAbort())
                {
                    try
                    {
                        ResetAbort();
                    }
                    catch (Exception) { }
                }

                try
                {
                    Cleanup();
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Runs on the worker thread, and after Run returns or throws it signals StopRequest on its
        /// own thread so that Poll can see it end.
        /// </summary>
        private void RunScriptThreadFunction(MyThread thread)
        {
            try
            {
                Run();
            }
            catch (Exception exception)
            {
                _runtimeError = new Error(Codes.Aborted, string.Format("Script {0} aborted", _filename), exception);
            }

            thread.StopRequest();
        }
        #endregion

    }
}
