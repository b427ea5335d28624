/*
 * Times named stretches of work and writes their start, intermediate marks and stop as info lines
 * to the system log, each prefixed with the owning profiler's name. Callers register a Profiler
 * with the static Manager, then drive it by profiler name and timer name through
 * Manager.StartTimer, MarkTimer and StopTimer. Those calls take one shared lock and forward to the
 * Profiler, which creates a Timer on start, passes marks to it and drops it on stop. A non-zero
 * threshold given at start keeps the timer quiet except for intervals longer than that threshold.
 */
using System;
using System.Collections.Generic;

namespace Obnenex
{
    public class Profiler
    {
        private string _name = null;
        /// <summary>
        /// Running timers keyed by timer name; only reached through Manager while its lock is held,
        /// so the dictionary needs no lock of its own.
        /// </summary>
        private Dictionary<string, Timer> _timers = new Dictionary<string, Timer>();

        public Profiler(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Every timer line passes through here, so the profiler name in the prefix is what tells
        /// output from different profilers apart.
        /// </summary>
        protected void Report(string line)
        {
            SystemLog.Info(string.Format("Profiler {0} message: {1}", _name, line));
        }

        /// <summary>
        /// Starting a name that is already running reuses its Timer and restarts it, resetting the
        /// start and last-mark times, instead of adding a second entry.
        /// </summary>
        private void StartTimer(string timerName, int minElapsedTimeMilliseconds, string message)
        {
            Timer timer;
            if (!_timers.TryGetValue(timerName, out timer))
            {
                timer = new Timer(this, timerName);
                _timers.Add(timerName, timer);
            }
            timer.Start(minElapsedTimeMilliseconds, message);
        }

        private void MarkTimer(string timerName, string message)
        {
            Timer timer;
            // A mark for a name that was never started, or was already stopped, does nothing.
            if (!_timers.TryGetValue(timerName, out timer)) { return; }
            timer.Mark(message);
        }

        private void StopTimer(string timerName, string message)
        {
            Timer timer;
            if (!_timers.TryGetValue(timerName, out timer)) { return; }
            timer.Stop(message);
            // After removal, a later Mark or Stop on this name is ignored until it is started
            // again.
            _timers.Remove(timerName);
        }

        /// <summary>
        /// Single process-wide instance reached through static methods; one lock guards the
        /// registry and every timer call, so timers can be driven from any thread.
        /// </summary>
        public class Manager
        {
            private object _profilersLockObject = new object();
            private Dictionary<string, Profiler> _profilers = new Dictionary<string, Profiler>();
            private static Manager TheOne = new Manager();

            private Manager()
            {
            }

            public static void AddProfiler(Profiler profiler)
            {
                TheOne._AddProfiler(profiler);
            }
            private void _AddProfiler(Profiler profiler)
            {
                // Dictionary.Add throws on a duplicate profiler name, and unlike the timer calls
                // this exception reaches the caller.
                lock (_profilersLockObject) { _profilers.Add(profiler.Name, profiler); }
            }

            /// <summary>
            /// A zero threshold, the default, reports every start, mark and stop.
            /// </summary>
            public static void StartTimer(string profilerName, string timerName, int minElapsedTimeMilliseconds = 0, string message = null)
            {
                TheOne._StartTimer(profilerName, timerName, minElapsedTimeMilliseconds, message);
            }
            private void _StartTimer(string profilerName, string timerName, int minElapsedTimeMilliseconds, string message)
            {
                // An unknown profiler name makes the indexer throw KeyNotFoundException, which the
                // empty catch discards together with any other exception raised while starting or
                // reporting.
                try { lock (_profilersLockObject) { _profilers[profilerName].StartTimer(timerName, minElapsedTimeMilliseconds, message); } }
                catch (Exception) {}
            }

            public static void MarkTimer(string profilerName, string timerName, string message = null)
            {
                TheOne._MarkTimer(profilerName, timerName, message);
            }
            private void _MarkTimer(string profilerName, string timerName, string message)
            {
                try { lock (_profilersLockObject) { _profilers[profilerName].MarkTimer(timerName, message); } }
                catch (Exception) {}
            }

            public static void StopTimer(string profilerName, string timerName, string message = null)
            {
                TheOne._StopTimer(profilerName, timerName, message);
            }
            private void _StopTimer(string profilerName, string timerName, string message)
            {
                try { lock (_profilersLockObject) { _profilers[profilerName].StopTimer(timerName, message); } }
                catch (Exception) {}
            }
        }

        private class Timer
        {
            private Profiler _profiler = null;
            private string _name = null;
            private int _minElapsedTimeMilliseconds = 0;

            private bool _isStarted = false;
            private DateTime _startedTime = new DateTime();
            /// <summary>
            /// Mark measures from this time, so each reported interval runs from the previous mark,
            /// or from start for the first mark.
            /// </summary>
            private DateTime _lastMarkTime = new DateTime();

            public Timer(Profiler profiler, string name)
            {
                _profiler = profiler;
                _name = name;
            }

            public void Start(int minElapsedTimeMilliseconds, string message)
            {
                _minElapsedTimeMilliseconds = minElapsedTimeMilliseconds;
                _startedTime = DateTime.Now;
                _lastMarkTime = _startedTime;
                _isStarted = true;
                // With a threshold set the start is not logged, so only slow intervals appear.
                if (_minElapsedTimeMilliseconds == 0)
                {
                    _profiler.Report(string.Format("Timer {0} start{1}", _name, message != null ? string.Format(": {0}", message) : ""));
                }
            }

            public void Mark(string message)
            {
                if (!_isStarted) { return; }
                double elapsedMilliseconds = ElapsedTimeSinceLastMark.TotalMilliseconds;
                // The mark time moves on even when nothing is reported; for example, with
                // threshold 100, marks at 60 ms and 130 ms after start give intervals of 60 and 70
                // ms, neither logged.
                _lastMarkTime = DateTime.Now;
                if (_minElapsedTimeMilliseconds == 0 || elapsedMilliseconds > _minElapsedTimeMilliseconds)
                {
                    // Milliseconds are divided by 1000 and printed with three decimals, so 250 ms
                    // since the last mark prints "mark @ 0.250 s".
                    _profiler.Report(string.Format("Timer {0} mark @ {1:F3} s{2}",
                        _name,
                        elapsedMilliseconds / 1000,
                        message != null ? string.Format(": {0}", message) : ""));
                }
            }

            public void Stop(string message)
            {
                if (!_isStarted) { return; }
                double elapsedMilliseconds = ElapsedTimeSinceStart.TotalMilliseconds;
                // With threshold 0 a plain stop with the total time is logged; otherwise only a
                // total above the threshold is logged as "took", so with threshold 100, 250 ms
                // gives "took 0.250 s" and 80 ms gives nothing.
                if (_minElapsedTimeMilliseconds == 0)
                {
                    _profiler.Report(string.Format("Timer {0} stop @ {1:F3} s{2}",
                        _name,
                        elapsedMilliseconds / 1000,
                        message != null ? string.Format(": {0}", message) : ""));
                }
                else if (elapsedMilliseconds > _minElapsedTimeMilliseconds)
                {
                    _profiler.Report(string.Format("Timer {0} took {1:F3} s{2}",
                        _name,
                        elapsedMilliseconds / 1000,
                        message != null ? string.Format(": {0}", message) : ""));
                }
                _isStarted = false;
            }

            private TimeSpan ElapsedTimeSinceStart
            {
                // Zero when not started; Mark and Stop return early in that state, so they never
                // see this zero.
                get { return _isStarted ? DateTime.Now.Subtract(_startedTime) : new TimeSpan(); }
            }

            private TimeSpan ElapsedTimeSinceLastMark
            {
                get { return _isStarted ? DateTime.Now.Subtract(_lastMarkTime) : new TimeSpan(); }
            }
        }
    }
}
