using System;
using System.Collections.Generic;
using System.Threading;

namespace Obnenex
{
	/// <summary>
	/// One command carried out by a Caller on a thread of its own, started at construction.
	/// GetResponse waits for it to end.
	/// </summary>
	public class AsyncCommand
	{
		public delegate Response CallDelegate( Command command );

		/// <summary>
		/// Carries out commands through a delegate, or through an override of Call. One caller
		/// may serve several commands at a time.
		/// </summary>
		public class Caller
		{
			private CallDelegate _call;
			private List<Thread> _callingThreads = new List<Thread>();

			public Caller( CallDelegate call )
			{
				_call = call;
			}

			/// <summary>
			/// Without a delegate the command is answered with NotImplemented, as Command.Execute
			/// does.
			/// </summary>
			public virtual Response Call( Command command )
			{
				if( _call == null )
				{
					return command.NewResponse( (int)Error.Codes.NotImplemented, null );
				}
				return _call( command );
			}

			/// <summary>
			/// Interrupts the threads that are in a call of this caller: a call waiting or
			/// sleeping there ends with an Aborted response. Overrides also stop their own
			/// pending requests.
			/// </summary>
			public virtual void Abort()
			{
				lock( _callingThreads )
				{
					foreach( Thread thread in _callingThreads )
					{
						try { thread.Interrupt(); }
						catch( Exception ) { }
					}
				}
			}

			internal Response CallOnThisThread( Command command )
			{
				lock( _callingThreads )
				{
					_callingThreads.Add( Thread.CurrentThread );
				}
				try
				{
					return Call( command );
				}
				finally
				{
					lock( _callingThreads )
					{
						_callingThreads.Remove( Thread.CurrentThread );
					}
				}
			}
		}

		private Command _command;
		private Caller _caller;
		private Response _response = null;
		private Thread _thread;

		public AsyncCommand( Command command, Caller caller )
		{
			_command = command;
			_caller = caller;
			_thread = new Thread( Run );
			_thread.Name = string.Format( "AsyncCommand( {0}.{1} )", command.Service, command.Function );
			_thread.IsBackground = true;
			_thread.Start();
		}

		private void Run()
		{
			Response response;
			try
			{
				response = _caller.CallOnThisThread( _command );
			}
			catch( ThreadInterruptedException )
			{
				response = _command.NewResponse( (int)Error.Codes.Aborted, null );
			}
			catch( Exception e )
			{
				SystemLog.Error( string.Format( "AsyncCommand( {0} ): Exception: {1}", _command, e.Message ) );
				response = new ExceptionResponse( _command.Service, _command.Function, e );
			}
			_response = response;
		}

		/// <summary>
		/// Waits until the command has been carried out and returns its response (null if the
		/// caller gave none).
		/// </summary>
		public Response GetResponse()
		{
			_thread.Join();
			return _response;
		}

		public override string ToString()
		{
			return string.Format( "AsyncCommand( {0} )", _command );
		}
	}
}
