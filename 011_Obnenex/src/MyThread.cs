/*
 * Runs a named worker thread that keeps calling an idle callback until asked to stop, with
 * optional callbacks when it starts, is stopping and has stopped. ThreadProc calls ThreadStarted,
 * then loops on a watchdog Trigger plus ThreadIdle while the stop flag is clear, then runs
 * ThreadStopping and sets the ready event. Stop sets that flag and waits on the event, falling
 * back to Thread.Abort, then runs ThreadStopped on the caller's thread. ThreadStarted registers
 * with MyThreadWatchdog and ThreadStopped unregisters.
 */
using System;
using System.Threading;

namespace Obnenex
{
	public class MyThread : IDisposable
	{
		public static bool Debug = false;

		public delegate void Callback( MyThread thread );

		private string _name;
		private Callback _startedCallback;
		private Callback _idleCallback;
		private Callback _stoppingCallback;
		private Callback _stoppedCallback;
		/// <summary>
		/// Passed to MyThreadWatchdog.Register: the default -1 means the watchdog never reports
		/// this thread Dead, 0 takes the watchdog's own timeout, and a positive value is the
		/// allowed gap in milliseconds between loop passes.
		/// </summary>
		private int _watchdogTimeoutTime;

		public MyThread( string name, Callback startedCallback, Callback idleCallback, Callback stoppingCallback = null, Callback stoppedCallback = null, int watchdogTimeoutTime = -1 )
		{
			_name = string.IsNullOrEmpty( name ) ? "NonameThread" : name;
			if( Debug ) SystemLog.Debug( string.Format( "MyThread.Constructor( {0} )", _name ), false );
			_startedCallback = startedCallback;
			_idleCallback = idleCallback;
			_stoppingCallback = stoppingCallback;
			_stoppedCallback = stoppedCallback;
			_watchdogTimeoutTime = watchdogTimeoutTime;
		}

		public override string ToString()
		{
			return ThisString;
		}

		public string ThisString
		{
			get
			{
				return string.Format( "MyThread( {0} )", _name );
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		Thread _thread = null;
		bool _stopRequest = false;
		/// <summary>
		/// Set only by ThreadProc after ThreadStopping returns, so it marks the end of the loop,
		/// not the start of the thread; Start resets it for each run.
		/// </summary>
		EventWaitHandle _readyEvent = new EventWaitHandle( false, EventResetMode.ManualReset );

		bool _disposed = false;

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
					// A timeout of -1 waits with no limit, so an idle callback that never returns
					// keeps Dispose blocked here.
					Stop( -1 );
					try
					{
						_readyEvent.Dispose();
					}
					catch( Exception ) { }
					_readyEvent = null;
				}
				_disposed = true;
			}
		}

		~MyThread()
		{
			if( !_disposed )
			{
				SystemLog.Error( string.Format( "Obnenex.~MyThread: not disposed!" ), false );
			}
		}

		public void Start()
		{
			if( Debug ) SystemLog.Debug( string.Format( "{0}.Start()", ThisString ), false );

			if( !IsStarted() )
			{
				_thread = new Thread( ThreadProc );
				_readyEvent.Reset();
				_stopRequest = false;

				MyThreadWatchdog.Trigger( this );

				_thread.Start();
			}
			else
			{
				SystemLog.Warning( string.Format( "{0}: already started", string.Format( "{0}.Start()", ThisString ) ), false );
			}
		}

		public bool WaitForReady( int millisecondsTimeout = -1 )
		{
			bool success = false;

			string log = string.Format( "{0}.WaitForReady( {1} )", ThisString, millisecondsTimeout );
			if( Debug ) SystemLog.Debug( log, false );

			if( IsStarted() )
			{
				try
				{
					// Gives true only once ThreadProc has left its loop and finished
					// ThreadStopping; false when not started or on timeout.
					success = _readyEvent.WaitOne( millisecondsTimeout );
				}
				catch( Exception ) { }
			}
			return success;
		}

		public bool Stop( int millisecondsTimeout = -1 )
		{
			bool success = false;

			string log = string.Format( "{0}.Stop( {1} )", ThisString, millisecondsTimeout );
			if( Debug ) SystemLog.Debug( log, false );

			if( IsStarted() )
			{
				if( _thread.IsAlive )
				{
					if( Debug ) SystemLog.Debug( string.Format( "{0}: waiting for thread to stop", log ), false );

					_stopRequest = true;

					try
					{
						success = _readyEvent.WaitOne( millisecondsTimeout );
					}
					catch( Exception ) { }

					// After a timeout the thread is aborted, so ThreadStopping may not have run,
					// yet ThreadStopped still runs below.
					if( !success )
					{
						try
						{
							SystemLog.Info( string.Format( "{0}: aborting thread", log ), false );
							_thread.Abort();
						}
						catch( Exception e )
						{
							SystemLog.Error( string.Format( "{0}: exception aborting thread: {1}", log, e.Message ), false );
						}
					}

					// Runs on the calling thread, not the worker, and unregisters from the
					// watchdog before _thread is cleared.
					ThreadStopped();

					_thread = null;
				}
				else
				{
					if( Debug ) SystemLog.Debug( string.Format( "{0}: thread no longer alive", log ), false );
					// A thread that already left its loop, for example after StopRequest, still
					// gets ThreadStopped and its watchdog unregistration here.
					ThreadStopped();
					_thread = null;
					success = true;
				}
			}
			return success;
		}

		public void StopRequest()
		{
			if( Debug ) SystemLog.Debug( string.Format( "{0}.StopRequest()", ThisString ), false );

			if( IsStarted() )
			{
				_stopRequest = true;
			}
		}

		public bool IsStopRequest()
		{
			return IsStarted() ? _stopRequest : false;
		}

		public bool IsStarted()
		{
			return _thread != null;
		}

		public bool IsAlive()
		{
			return IsStarted() ? _thread.IsAlive : false;
		}

		public void ThreadProc()
		{
			ThreadStarted();

			// The flag is read once per pass, so a stop takes effect only after the current
			// ThreadIdle returns.
			while( !_stopRequest )
			{
				MyThreadWatchdog.Trigger( this );

				ThreadIdle();
			}

			ThreadStopping();

			_readyEvent.Set();
		}

		public virtual void ThreadStarted()
		{
			if( Debug ) SystemLog.Debug( string.Format( "{0}.ThreadStarted()", ThisString ), false );

			MyThreadWatchdog.Register( this, _watchdogTimeoutTime );

			if( _startedCallback != null )
			{
				_startedCallback( this );
			}
		}

		public virtual void ThreadIdle()
		{
			if( _idleCallback != null )
			{
				_idleCallback( this );
			}
			else
			{
				// Without an idle callback each pass sleeps 1 ms instead of spinning the CPU.
				Thread.Sleep( 1 );
			}
		}

		public virtual void ThreadStopping()
		{
			if( Debug ) SystemLog.Debug( string.Format( "{0}.ThreadStopping()", ThisString ), false );

			if( _stoppingCallback != null )
			{
				_stoppingCallback( this );
			}
		}

		public virtual void ThreadStopped()
		{
			if( Debug ) SystemLog.Debug( string.Format( "{0}.ThreadStopped()", ThisString ), false );

			MyThreadWatchdog.Unregister( this );

			if( _stoppedCallback != null )
			{
				_stoppedCallback( this );
			}
		}

		public void Abort()
		{
			if( Debug ) SystemLog.Debug( string.Format( "{0}.Abort()", ThisString ), false );

			if( IsStarted() )
			{
				// ThreadStopped runs only for a live thread; one that already finished is cleared
				// without unregistering from the watchdog.
				if( _thread.IsAlive )
				{
					_thread.Abort();
					ThreadStopped();
				}
				_thread = null;
			}
		}

	}
}
