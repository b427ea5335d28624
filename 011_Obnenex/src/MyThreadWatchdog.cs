/*
 * Keeps one process-wide registry of MyThread instances, each with a reference count and the time
 * of its last Trigger, guarded by a mutex. MyThread calls Register when its loop starts, Trigger
 * on each pass and Unregister once stopped. GetThreadState and AreAllThreadsRunning compare the
 * time since the last Trigger with each thread's timeout. The watchdog's own background thread
 * only polls its stop flag every 250 ms, so stalls are found only when a caller asks. Stop ends
 * that thread, then stops every registered thread through _StopAllThreads.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Obnenex
{
	/// <summary>
	/// Single process-wide instance. While it is not started, registration and triggers are
	/// ignored, GetThreadState gives Unknown, GetMyThreads gives null and AreAllThreadsRunning
	/// gives true.
	/// </summary>
	public class MyThreadWatchdog : IDisposable
	{
		/// <summary>
		/// Set by Start and cleared by Stop; each static entry point does nothing, or returns its
		/// fallback, while it is null.
		/// </summary>
		private static MyThreadWatchdog TheOne = null;

		public const int DefaultTimeoutMilliseconds = 5000;

		public static void Start()
		{
			if( TheOne == null )
			{
				TheOne = new MyThreadWatchdog();
				TheOne._Start();
			}
		}

		public static void Stop()
		{
			if( TheOne != null )
			{
				TheOne._Stop();
				TheOne.Dispose();
				TheOne = null;
			}
		}

		/// <summary>
		/// Reads give 5000 before Start and writes before Start are dropped; a new value only
		/// affects threads registered later with a timeout of 0.
		/// </summary>
		public static int TimeoutMilliseconds
		{
			get
			{
				return TheOne != null ? TheOne._TimeoutMilliseconds : DefaultTimeoutMilliseconds;
			}
			set
			{
				if( TheOne != null ) TheOne._TimeoutMilliseconds = value;
			}
		}

		// Called by ThreadStarted() to register with MyThreadWatchdog
		public static void Register( MyThread myThread, int watchdogTimeoutTime = 0 )
		{
			if( TheOne != null )
			{
				TheOne._Register( myThread, watchdogTimeoutTime );
			}
		}

		// Called by ThreadStopped() to unregister from MyThreadWatchdog
		public static void Unregister( MyThread myThread )
		{
			if( TheOne != null )
			{
				TheOne._Unregister( myThread );
			}
		}

		// Called by ThreadProc() to tell MyThreadWatchdog that the thread is still alive
		public static void Trigger( MyThread myThread )
		{
			if( TheOne != null )
			{
				TheOne._Trigger( myThread );
			}
		}

		public static List<MyThread> GetMyThreads()
		{
			return TheOne != null ? TheOne._GetMyThreads() : null;
		}

		public enum ThreadStates
		{
			Unknown,
			Stopped,
			Finished,
			Running,
			Dead
		};

		public static ThreadStates GetThreadState( MyThread myThread )
		{
			return TheOne != null ? TheOne._GetThreadState( myThread ) : ThreadStates.Unknown;
		}

		public static bool AreAllThreadsRunning()
		{
			return TheOne != null ? TheOne._AreAllThreadsRunning() : true;
		}

		public static void StopAllThreads( int millisecondsTimeout = 1000 )
		{
			if( TheOne != null )
			{
				TheOne._StopAllThreads( millisecondsTimeout );
			}
		}

		private class RegisteredThread
		{
			private MyThread _thread;
			private int _watchdogTimeoutTime;
			private int _refCount;
			private DateTime _triggerTime;

			public RegisteredThread( MyThread thread, int watchdogTimeoutTime = DefaultTimeoutMilliseconds )
			{
				_thread = thread;
				_watchdogTimeoutTime = watchdogTimeoutTime;
				_refCount = 0;
				_triggerTime = DateTime.Now;
			}

			public MyThread Thread
			{
				get { return _thread; }
			}
			private bool HasWatchdogTimeoutTime
			{
				get { return _watchdogTimeoutTime > 0; }
			}
			private int WatchdogTimeoutTime
			{
				get { return _watchdogTimeoutTime; }
			}

			public void AddReference()
			{
				++_refCount;
			}

			public bool RemoveReference()
			{
				// Example: two Register calls give a count of 2; the first Unregister leaves 1 and
				// returns true, the second reaches 0, returns false and _Unregister removes the
				// entry.
				return --_refCount > 0;
			}

			public void Trigger()
			{
				_triggerTime = DateTime.Now;
			}

			private double GetTimeout()
			{
				return (DateTime.Now - _triggerTime).TotalMilliseconds;
			}

			public bool IsDead()
			{
				// A timeout of 0 or below turns the check off, so such a thread is never Dead;
				// with 5000, a thread last triggered 6000 ms ago is Dead.
				return HasWatchdogTimeoutTime && GetTimeout() > WatchdogTimeoutTime;
			}
		}

		private int m_timeoutMilliseconds = DefaultTimeoutMilliseconds;
		/// <summary>
		/// Unnamed, so it only orders threads of this process; each method touching
		/// m_registeredThreads pairs Lock with Release.
		/// </summary>
		private Mutex m_mutex = new Mutex();
		private List<RegisteredThread> m_registeredThreads = new List<RegisteredThread>();

		Thread _thread = null;
		bool m_threadStopRequest = false;
		EventWaitHandle m_threadStoppedEvent = new EventWaitHandle( false, EventResetMode.ManualReset );

		bool _disposed = false;

		private MyThreadWatchdog()
		{
			// Start calls _Start again after construction; that second call sees _thread set and
			// does nothing.
			_Start();
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool disposing )
		{
			if( !_disposed )
			{
				if( disposing )
				{
					_Stop();
					try
					{
						m_threadStoppedEvent.Dispose();
					}
					catch( Exception ) { }
					m_threadStoppedEvent = null;

					try
					{
						m_mutex.Dispose();
					}
					catch( Exception ) { }
					m_mutex = null;
				}
				_disposed = true;
			}
		}

		~MyThreadWatchdog()
		{
			if( !_disposed )
			{
				SystemLog.Error( string.Format( "Obnenex.~MyThreadWatchdog: not disposed!" ), false );
			}
		}

		public int _TimeoutMilliseconds
		{
			get
			{
				return m_timeoutMilliseconds;
			}
			set
			{
				m_timeoutMilliseconds = value;
			}
		}

		private void _Start()
		{
			if( _thread == null )
			{
				_thread = new Thread( ThreadProc );
				m_threadStoppedEvent.Reset();
				m_threadStopRequest = false;
				_thread.Start();
			}
		}

		private void _Stop()
		{
			if( _thread != null )
			{
				m_threadStopRequest = true;
				try
				{
					m_threadStoppedEvent.WaitOne();
				}
				catch( Exception ) { }
				_thread = null;
			}
			// Stop calls _Stop and then Dispose calls it again; with _thread already null, that
			// second pass only repeats _StopAllThreads on whatever is still registered.
			_StopAllThreads( 1000 );
		}

		public void ThreadProc()
		{
			while( !m_threadStopRequest )
			{
				Thread.Sleep( 250 );
			}

			m_threadStoppedEvent.Set();
		}

		private void _Register( MyThread thread, int watchdogTimeoutTime = 0 )
		{
			Lock();

			bool found = false;
			for( int i = 0; !found && i < m_registeredThreads.Count; ++i )
			{
				if( m_registeredThreads[ i ].Thread == thread )
				{
					m_registeredThreads[ i ].AddReference();
					// Re-registering also resets the trigger time, so a restarted thread is not
					// judged by when its previous run last triggered.
					m_registeredThreads[ i ].Trigger();
					found = true;
				}
			}
			if( !found )
			{
				// Only 0 picks the current default; a negative value is stored as given and turns
				// the dead check off.
				if( watchdogTimeoutTime == 0 )
				{
					watchdogTimeoutTime = _TimeoutMilliseconds;
				}
				RegisteredThread registeredThread = new RegisteredThread( thread, watchdogTimeoutTime );
				m_registeredThreads.Add( registeredThread );
				registeredThread.AddReference();
				found = true;
			}

			Release();
		}

		private void _Unregister( MyThread thread )
		{
			Lock();

			bool found = false;
			for( int i = 0; !found && i < m_registeredThreads.Count; ++i )
			{
				if( m_registeredThreads[ i ].Thread == thread )
				{
					// The entry is removed only when its count reaches zero; unregistering an
					// unknown thread changes nothing.
					if( !m_registeredThreads[ i ].RemoveReference() )
					{
						m_registeredThreads.RemoveAt( i );
					}
					found = true;
				}
			}

			Release();
		}

		private void _Trigger( MyThread thread )
		{
			Lock();

			bool found = false;
			for( int i = 0; !found && i < m_registeredThreads.Count; ++i )
			{
				if( m_registeredThreads[ i ].Thread == thread )
				{
					m_registeredThreads[ i ].Trigger();
					found = true;
				}
			}

			Release();
		}

		private List<MyThread> _GetMyThreads()
		{
			Lock();

			List<MyThread> threads = new List<MyThread>();
			for( int i = 0; i < m_registeredThreads.Count; ++i )
			{
				threads.Add( m_registeredThreads[ i ].Thread );
			}

			Release();

			return threads;
		}

		public ThreadStates _GetThreadState( MyThread myThread )
		{
			RegisteredThread registeredThread = null;

			Lock();
			for( int i = 0; i < m_registeredThreads.Count; ++i )
			{
				if( m_registeredThreads[ i ].Thread == myThread )
				{
					registeredThread = m_registeredThreads[ i ];
				}
			}
			Release();

			// A thread not in the list counts as Stopped, which is also what it reports once
			// ThreadStopped has unregistered it.
			if( registeredThread == null )
			{
				return ThreadStates.Stopped;
			}

			// Dead is checked before liveness, so a live thread whose loop has stalled past its
			// timeout reports Dead rather than Running.
			if( registeredThread.IsDead() )
			{
				return ThreadStates.Dead;
			}

			if( registeredThread.Thread.IsAlive() )
			{
				return ThreadStates.Running;
			}

			return ThreadStates.Finished;
		}

		private bool _AreAllThreadsRunning()
		{
			bool result = true;

			Lock();

			for( int i = 0; result && i < m_registeredThreads.Count; ++i )
			{
				// Any entry whose MyThread is not started, or has gone stale, makes the result
				// false; an empty list or a started but finished thread keeps it true.
				if( !m_registeredThreads[ i ].Thread.IsStarted() || m_registeredThreads[ i ].IsDead() )
				{
					result = false;
				}
			}

			Release();

			return result;
		}

		private void Lock()
		{
			m_mutex.WaitOne();
		}

		private void Release()
		{
			m_mutex.ReleaseMutex();
		}

		private void _StopAllThreads( int millisecondsTimeout = 1 * 1000 )
		{
			// Works on a copy, because Stop unregisters threads and changes m_registeredThreads
			// while this loop runs.
			List<MyThread> threads = _GetMyThreads();
			for( int i = 0; i < threads.Count; ++i )
			{
				ThreadStates state = _GetThreadState( threads[ i ] );

				// Running threads get a graceful Stop with the given timeout; the state is re-read
				// so later checks catch one still registered afterwards.
				if( state == ThreadStates.Running )
				{
					threads[ i ].Stop( millisecondsTimeout );
					state = _GetThreadState( threads[ i ] );
				}

				if( state == ThreadStates.Finished )
				{
					// A Finished thread has left its loop, so Stop with no timeout takes its
					// not-alive path and only runs ThreadStopped.
					threads[ i ].Stop();
					state = _GetThreadState( threads[ i ] );
				}

				if( state == ThreadStates.Dead )
				{
					// A stalled thread is aborted without waiting; Abort runs ThreadStopped only
					// if the thread is still alive.
					threads[ i ].Abort();
				}
			}
		}
	}
}
