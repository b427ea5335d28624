using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Obnenex
{
	// ==============================================================
	//
	// class SystemLog
	//
	// ==============================================================


	/// <summary>
    /// The SystemLog class encapsulates logging functionality. Every logged line
    /// can be filtered by log level. The SystemLog can write a log
    /// entry to a log file and/or to a LogView control. It can also send log
    /// entries to the RC. There can be more than one log view. The SystemLog class is a singleton.
    /// </summary>
	public class SystemLog : IDisposable
	{
		// ==============================================================
		//
		// SystemLog
		//
		// ==============================================================

        /// <summary>
        /// Default log server host name.
        /// </summary>
		public const string DefaultServerHostname = "127.0.0.1";

        /// <summary>
        /// Default log server port number (8654).
        /// </summary>
 		public const int DefaultServerPort = 8654;
 
		/// <summary>
        /// Default delay before reconnecting to the log server.
        /// </summary>
		public const int DefaultServerReconnectDelay = 1000 /*milliseconds*/;

		/// <summary>
		/// Default wait time for the client thread to stop before it is aborted.
		/// </summary>
		public const int DefaultClientThreadStopWaitTimeout = 2000 /*milliseconds*/;

		/// <summary>
        /// Enables or disables prefixing logged lines with the managed thread id. Is enabled by default.
        /// </summary>
        public static bool LogThread = true;


		// ======================================================
		//
		// LogLevel
		//
		// ======================================================

		/// <summary>
        /// List of log levels that are used to determine whether a log entry should be logged.
		/// </summary>
		public enum LogLevels
		{
			/// <summary>
			/// No logging.
			/// </summary>
			None,
			/// <summary>
			/// Log entries marked Error.
			/// </summary>
			Errors,
			/// <summary>
            /// Log entries marked Error and Warning.
			/// </summary>
			Warnings,
			/// <summary>
            /// Log entries marked Error, Warning and Info.
			/// </summary>
			Info,
			/// <summary>
			/// Log entries marked Error, Warning, Info and Debug.
			/// </summary>
			Debug,
			// Other names of the levels above.
			Minimal = Errors, Normal = Warnings, Verbose = Info, Hardware = Debug
		}

		/// <summary>
        /// List of log level strings. Each string corresponds with a value
        /// from the LogLevels enum.
		/// </summary>
		public static string[] LogLevelStrings =
		{
			"None",
			"Errors",
			"Warnings",
			"Info",
			"Debug"
		};

		/// <summary>
		/// Converts a SystemLog.LogLevels value to a Log.Levels value.
		/// </summary>
		/// <param name="systemLogLevel">LogLevels value</param>
		/// <returns>Log.Levels value</returns>
		public static Log.Levels SystemLogLevelToLogLevel(LogLevels systemLogLevel)
		{
			// A LogLevels.None value has no Log.Levels counterpart and maps to Error here. So a
			// None level read back through LogLevelToSystemLogLevel comes out as Errors.
			switch (systemLogLevel)
			{
				case SystemLog.LogLevels.Errors:			return Obnenex.Log.Levels.Error;
				case SystemLog.LogLevels.Warnings:			return Obnenex.Log.Levels.Warning;
				case SystemLog.LogLevels.Info:				return Obnenex.Log.Levels.Info;
				case SystemLog.LogLevels.Debug:				return Obnenex.Log.Levels.Debug;
				default:									return Obnenex.Log.Levels.Error;
			}
		}

		/// <summary>
		/// Converts a Log.Levels value to a SystemLog.LogLevels value.
		/// </summary>
		/// <param name="logLevel">Log.Levels value</param>
		/// <returns>LogLevels value</returns>
		public static LogLevels LogLevelToSystemLogLevel(Log.Levels logLevel)
		{
			// Values outside the four known levels fall back to Errors, so setting Adapter.Level
			// can never select LogLevels.None.
			switch (logLevel)
			{
				case Obnenex.Log.Levels.Error:							return LogLevels.Errors;
				case Obnenex.Log.Levels.Warning:							return LogLevels.Warnings;
				case Obnenex.Log.Levels.Info:							return LogLevels.Info;
				case Obnenex.Log.Levels.Debug:							return LogLevels.Debug;
				default:												return LogLevels.Errors;
			}
		}

		/// <summary>
		/// Default value of LogLevel property.
		/// </summary>
		public const LogLevels DefaultLogLevel = LogLevels.Info;

		/// <summary>
        /// Gets or sets the log level that determines what log entries are logged.
		/// </summary>
		public static LogLevels LogLevel = DefaultLogLevel;

		/// <summary>
		/// Gets or sets the log level as a string. LogLevel (without 'String') is
		/// the equivalent enum value. The value is stored and can come from a configuration file
		/// using a parser. In some cases it's more convenient to pass a string instead
		/// of an enum instance.
		/// </summary>
		public static string LogLevelString
		{
			get
			{
				return GetLogLevelString(LogLevel);
			}
			set
			{
				LogLevel = GetLogLevelFromString(value);
			}
		}

		/// <summary>
		/// Returns the LogLevels value equivalent of the given string. The string must
		/// match the enum value name. Eg. enum value "LogLevels.None" must be passed as "None".
		/// </summary>
		/// <param name="logLevelString">LogLevels value as string</param>
		/// <returns>LogLevels value</returns>
		public static LogLevels GetLogLevelFromString(string logLevelString)
		{
			// Matching is case-insensitive, so "debug" and "DEBUG" both give LogLevels.Debug. Any
			// unmatched string gives Info. A null string throws NullReferenceException at ToLower.
			for (int index = 0; index < LogLevelStrings.Length; index++)
			{
				if (logLevelString.ToLower() == LogLevelStrings[index].ToLower())
				{
					return (LogLevels)index;
				}
			}
			// Default log level:
			return LogLevels.Info;
		}


		/// <summary>
		/// Returns the log level string for the given LogLevels value. 
		/// </summary>
		/// <param name="logLevel">LogLevels value</param>
		/// <returns>Log level string</returns>
		public static string GetLogLevelString(LogLevels logLevel)
		{
			// A value cast from an integer outside 0..4 makes the indexer throw. That exception is
			// swallowed and "Info" is returned instead.
			string logLevelString = LogLevelStrings[(int)(LogLevels.Info)];
			try
			{
				logLevelString = LogLevelStrings[(int)(logLevel)];
			}
			catch (Exception)
			{
			}
			return logLevelString;
		}


		// ======================================================
		//
		// SystemLog - construction/destruction
		//
		// ======================================================
		
		/// <summary>
        /// The actual Log that does the logging.
		/// </summary>
		Log _log = new Log();

        /// <summary>
        /// Not null if client log server is active.
        /// </summary>
		Client _client = null;

        /// <summary>
        /// The actual singleton SystemLog instance.
        /// </summary>
		static SystemLog TheOne = new SystemLog();

        /// <summary>
        /// Enables or disables writing one line at a time.
        /// </summary>
		bool _writeLineEnabled = true;

		/// <summary>
		/// True once the object has been disposed.
		/// </summary>
		bool _disposed = false;

		/// <summary>
		/// Constructor. Only accessible from the created static variable TheOne.
		/// </summary>
		SystemLog()
		{
		}


		/// <summary>
		/// Dispose the object.
		/// </summary>
		public void Dispose()
		{
			// Dispose(true) stops the client before the log is disposed, so the client thread is
			// not left writing into a disposed log.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Implementation of Dispose(), called by Dispose().
		/// </summary>
		/// <param name="disposing">True when disposed by Dispose().</param>
		protected virtual void Dispose(bool disposing)
		{
			// Repeated Dispose calls are ignored. Failures while stopping the client or disposing
			// the log are swallowed so that both steps always run.
			if(!_disposed)
			{
				if(disposing)
				{
					try
					{
						StopClient();
					}
					catch
					{
					}

					try
					{
						_log.Dispose();
					}
					catch
					{
					}
					_log = null;
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Destructor. Logs an error if Dispose() was not called prior to destruction.
		/// </summary>
		~SystemLog()
		{
			if(!_disposed)
			{
				SystemLog.Error("Obnenex.~SystemLog: not disposed!");
			}
		}


		// ======================================================
		//
		// Settings
		//
		// ======================================================

		/// <summary>
        /// Enables or disables writing lines to the log.
		/// </summary>
		public static bool WriteLineEnabled
		{
			set
			{
				TheOne._writeLineEnabled = value;
			}
			get
			{
				return TheOne._writeLineEnabled;
			}
		}

		/// <summary>
        /// Gets or sets the maximum number of lines kept in the log. Older lines are deleted.
		/// </summary>
		public static int MaxLineCount
		{
			set
			{
				TheOne._log.MaxLineCount = value;
			}
			get
			{
				return TheOne._log.MaxLineCount;
			}
		}

		/// <summary>
        /// Gets or sets the number of lines to be deleted when the MaxLineCount is exceeded.
		/// </summary>
		public static int DeleteLineCount
		{
			set
			{
				TheOne._log.DeleteLineCount = value;
			}
			get
			{
				return TheOne._log.DeleteLineCount;
			}
		}


		// ======================================================
		//
		// client/log server controls
		//
		// ======================================================

		/// <summary>
		/// Starts the client log server. This will create and maintain a connection to the RC.
		/// Returns true if starting was successful.
		/// </summary>
		/// <param name="serverHostname">Default is "127.0.0.1".</param>
		/// <param name="port">Default is 8654.</param>
		/// <param name="reconnectDelay">Default is DefaultServerReconnectDelay (milliseconds).</param>
		/// <param name="clientThreadStopWaitTimeout">Default is DefaultClientThreadStopWaitTimeout (milliseconds).</param>
		public static bool StartClient(string serverHostname = DefaultServerHostname, int port = DefaultServerPort, int reconnectDelay = DefaultServerReconnectDelay, int clientThreadStopWaitTimeout = DefaultClientThreadStopWaitTimeout)
		{
			// The application name is computed on every start and passed to the client, which
			// sends it with each batch.
			return TheOne._StartClient(GetApplication(), serverHostname, port, reconnectDelay, clientThreadStopWaitTimeout);
		}

		/// <summary>
		/// Returns the name of the process that is creating a client. Used to filter out log
		/// information in the RC.
		/// </summary>
		private static string GetApplication()
		{
			string name = null;
			// Takes the last path element and drops the final extension, keeping inner dots:
			// "a\b\My.Tool.exe" gives "My.Tool".
			string[] exePathEls = System.Windows.Forms.Application.ExecutablePath.Split('\\');
			if(exePathEls.Length > 0)
			{
				string[] exeNameEls = exePathEls[exePathEls.Length - 1].Split('.');
				if(exeNameEls.Length > 1)
				{
					name = exeNameEls[0];
					for(int i = 1; i < exeNameEls.Length - 1; ++i) // skip file name extension
					{
						name += ".";
						name += exeNameEls[i];
					}
				}
			}
			// Names over 24 characters are cut to 24: the first 15, then "...", then the last 6. A
			// 30-character name keeps characters 0-14 and 24-29.
			if(name.Length > 24)
			{
				name = name.Substring(0, 18 - "...".Length) + "..." + name.Substring(name.Length - 6, 6);
			}
			return name;
		}

		/// <summary>
		/// Starts creating a client log server, if possible.
		/// Called by StartClient().
		/// </summary>
		/// <param name="serverHostname">DNS name or IP address of log server</param>
		/// <param name="serverPort">Port of log server</param>
		/// <param name="serverReconnectDelay">Delay before reconnecting (milliseconds)</param>
		/// <param name="threadStopWaitTimeout">Wait time for the client thread to stop.</param>
		private bool _StartClient(string application, string serverHostname, int serverPort, int serverReconnectDelay, int threadStopWaitTimeout)
		{
			bool isStarted = false;
			// A second start while a client exists does nothing and returns false. The running
			// client keeps its host, port and delays.
			if(!IsClientStarted())
			{
				_client = new Client(application, serverHostname, serverPort, serverReconnectDelay, threadStopWaitTimeout);
				if(_client.Start())
				{
					isStarted = true;
				}
				else
				{
					// If Start fails the client is disposed and cleared, so IsClientStarted stays
					// false and a later StartClient can try again.
					try
					{
						_client.Dispose();
					}
					catch
					{
					}
					_client = null;
				}
			}
			return isStarted;
		}

		/// <summary>
		/// Stops the client log server, if it was active.
		/// </summary>
		public static void StopClient()
		{
			TheOne._StopClient();
		}

		/// <summary>
		/// Stops the client log server, if it was active.
		/// Called by StopClient().
		/// </summary>
		private void _StopClient()
		{
			// Stop and Dispose are each guarded so that _client is always cleared, even if
			// shutting down the connection throws.
			if(IsClientStarted())
			{
				try
				{
					_client.Stop();
				}
				catch
				{
				}
				try
				{
					_client.Dispose();
				}
				catch
				{
				}
				_client = null;
			}
		}

		/// <summary>
		/// As this class is static - there's only one - the log server for each
		/// executable, will be shared amongst all classes from this library that are
		/// loaded in an executable.
		/// Returns true if the client log server was started.
		/// </summary>
		public static bool IsClientStarted()
		{
			return TheOne._IsClientStarted();
		}

		/// <summary>
		/// Returns true if the client log server was started.
		/// Called by IsClientStarted().
		/// </summary>
		private bool _IsClientStarted()
		{
			// This only reflects whether a client object exists. The connection itself may be down
			// and reconnecting.
			return _client != null;
		}


		// ======================================================
		//
		// log
		//
		// ======================================================

		/// <summary>
        /// Writes a line to the log and the log server. No filtering on log level is performed.
		/// </summary>
		/// <param name="line">Line to be sent</param>
        /// <param name="noTimeStamp">If true the line is sent without a time stamp.</param>
		public static void WriteLine(string line, bool noTimeStamp = false)
		{
			TheOne._WriteLine(line, noTimeStamp);
		}

		/// <summary>
        /// Writes a line to the log and the log server. No filtering on log level is performed.
        /// Called by WriteLine().
		/// </summary>
		/// <param name="line">String to log</param>
        /// <param name="noTimeStamp">If true the line is sent without a time stamp.</param>
		private void _WriteLine(string line, bool noTimeStamp = false)
		{
			// When writing is disabled, lines are dropped for both the local log and the server.
			// No log-level filter is applied at this point.
			if (_writeLineEnabled)
			{
				_log.WriteLine(line, noTimeStamp);
				if (_IsClientStarted())
				{
					_client.WriteLine(line);
				}
			}
		}

		/// <summary>
		/// Writes a line coming from the given application to the log.
		/// </summary>
		/// <param name="application">Name of the application the line comes from</param>
		/// <param name="line">Line to be written</param>
		public static void WriteRemoteLine(string application, string line)
		{
			// Remote lines go only to the local log. They bypass WriteLineEnabled and are not
			// forwarded to the server again.
			TheOne._log.WriteLine(application, line);
		}

		/// <summary>
        /// Sends an XML string to the log server. Unlike the other Write...() methods,
        /// no time stamp will be prepended.
		/// </summary>
		/// <param name="xml">String to log</param>
        /// <param name="includeXmlDeclaration">If true, an XML processing instruction containing the XML declaration <?xml version="1.0" encoding="utf-8"?> will be inserted with the first line.</param>
		public static void WriteXml(MyXml xml, bool includeXmlDeclaration = true)
		{
			TheOne._WriteXml(xml, includeXmlDeclaration);
		}

		/// <summary>
        /// Sends an XML string to the log server. Unlike the other Write...() methods,
        /// no time stamp will be prepended.
        /// Called by the WriteXml() method.
		/// </summary>
		/// <param name="xml">XML document to log</param>
        /// <param name="includeXmlDeclaration">If true, an XML processing instruction containing the XML declaration <?xml version="1.0" encoding="utf-8"?> will be inserted with the first line.</param>
		private void _WriteXml(MyXml xml, bool includeXmlDeclaration = true)
		{
			if(_writeLineEnabled)
			{
				_log.WriteXml(xml, includeXmlDeclaration);
				if(_IsClientStarted())
				{
					_client.WriteXml(xml, includeXmlDeclaration);
				}
			}
		}

		/// <summary>
        /// Logs an debug entry. These entries are logged when the log level is at least at
        /// Obnenex.SystemLog.LogLevels.Debug.
		/// </summary>
		/// <param name="line">Line to be logged</param>
        /// <param name="noTimeStamp">If true the line is sent without a time stamp.</param>
		public static void Debug(string line, bool noTimeStamp = false)
		{
			Log(LogLevels.Debug, "DEBUG  : " + line, noTimeStamp);
		}

		/// <summary>
        /// Logs an info entry. These entries are logged when the log level is at least at
        /// Obnenex.SystemLog.LogLevels.Info.
		/// </summary>
		/// <param name="line">Line to be logged</param>
        /// <param name="noTimeStamp">If true the line is sent without a time stamp.</param>
		public static void Info(string line, bool noTimeStamp = false)
		{
			Log(LogLevels.Info, "INFO   : " + line, noTimeStamp);
		}

		/// <summary>
        /// Logs an warning entry. These entries are logged when the log level is at least at
        /// Obnenex.SystemLog.LogLevels.Warnings.
		/// </summary>
		/// <param name="line">Line to be logged</param>
        /// <param name="noTimeStamp">If true the line is sent without a time stamp.</param>
		public static void Warning(string line, bool noTimeStamp = false)
		{
			Log(LogLevels.Warnings, "WARNING: " + line, noTimeStamp);
		}

		/// <summary>
        /// Logs an error entry. These entries are logged when the log level is at least at
        /// Obnenex.SystemLog.LogLevels.Errors.
		/// </summary>
		/// <param name="line">Line to be logged</param>
        /// <param name="noTimeStamp">If true the line is sent without a time stamp.</param>
		public static void Error(string line, bool noTimeStamp = false)
		{
			Log(LogLevels.Errors, "ERROR  : " + line, noTimeStamp);
		}

		/// <summary>
		/// Logs a line with the given log level. The line will only be logged when the system log
		/// is configured to log the given log level.
		/// </summary>
		/// <param name="level">Desired log level</param>
        /// <param name="line">Line to be logged</param>
        /// <param name="noTimeStamp">If true the line is sent without a time stamp.</param>
		public static void Log(LogLevels level, string line, bool noTimeStamp = false)
		{
			// Check if actual log level is high enough:
			if(LogLevel >= level)
			{
				if (LogThread)
				{
					// The id is left-aligned in three columns, for example "Thread 7   INFO   :
					// x". Together with the nine-character level prefixes this keeps message text
					// aligned.
					WriteLine(string.Format("Thread {0,-3} {1}", Thread.CurrentThread.ManagedThreadId, line), noTimeStamp);
				}
				else
				{
					WriteLine(line, noTimeStamp);
				}
			}
		}

		/// <summary>
        /// Writes a stack trace to the system log with the given log level.
		/// </summary>
		public static void LogStackTrace(LogLevels level)
		{
			StackTrace st              = new StackTrace();
			int        frameCount      = st.FrameCount;
			Log(level, "StackTrace:");
			// Frame 0 is LogStackTrace itself, so the walk starts at 1. Each frame becomes a
			// separate entry, filtered and thread-prefixed like any other line.
			for(int frameIndex = 1; frameIndex < frameCount; ++frameIndex)
			{
				// One frame for each stack level
				StackFrame sf         = st.GetFrame(frameIndex);
				// Get a System.Reflection.MethodBase object to get more info
				MethodBase mb         = sf.GetMethod();
				string     moduleName = mb.Module.ToString();
				// The walk stops at the first frame from the core runtime library, so frames above
				// that point are not logged.
				if (moduleName == "CommonLanguageRuntimeLibrary")
				{
					// Don't log further stack, this is usually the beginning of the stack, (in our case) where the Framework calls our thread procedure.
					break;
				}
				string shortMethodName = mb.ToString();
				// MethodBase.ToString() starts with the return type, for example "Void
				// Run(Int32)". Text up to the first space is removed, leaving "Run(Int32)".
				int index = shortMethodName.IndexOf(' ');
				if (index > 0)
				{
					shortMethodName = shortMethodName.Substring(index + 1);
				}
				Log(level, string.Format("   {0}!{1}.{2}", mb.Module, mb.DeclaringType, shortMethodName));
			}
		}


		// ======================================================
		//
		// file
		//
		// ======================================================

		/// <summary>
        /// Saves the log to the specified file.
		/// </summary>
		/// <param name="filename">File name</param>
		/// <param name="append">True to append to the file.</param>
		public static bool Save(string filename, bool append = false)
		{
            return TheOne._log.Save(filename, append);
		}


		// ======================================================
		//
		// views
		//
		// ======================================================


		/// <summary>
		/// Clears the log itself and all the log views.
		/// </summary>
		public static void Clear()
		{
			TheOne._log.Clear();
		}

        /// <summary>
        /// Attaches a log view to the system log.
        /// </summary>
        /// <param name="view">Log view to attach.</param>
        public static void AddView(LogView view)
        {
            TheOne._log.AddView(view);
        }


        /// <summary>
        /// Detaches a log view from the system log.
        /// </summary>
        /// <param name="view">Log view to detach.</param>
        public static void RemoveView(LogView view)
        {
            TheOne._log.RemoveView(view);
        }


        /// <summary>
        /// Re-draws all the log views.
        /// </summary>
        public static void UpdateViews()
        {
            TheOne._log.UpdateViews();
        }


        /// <summary>
        /// Log adapter that forwards all calls to the system log.
        /// </summary>
			public class Adapter : Log
			{
				public Adapter()
				{
				}


				public override int MaxLineCount
				{
					set
					{
						SystemLog.MaxLineCount = value;
					}
					get
					{
						return SystemLog.MaxLineCount;
					}
				}


				public override int DeleteLineCount
				{
					set
					{
						SystemLog.DeleteLineCount = value;
					}
					get
					{
						return SystemLog.DeleteLineCount;
					}
				}


				public override Levels Level
				{
					set
					{
						// The mapping is lossy, so reading Level back after setting it may not
						// return the same value when None is involved.
						SystemLog.LogLevel = SystemLog.LogLevelToSystemLogLevel(value);
					}
					get
					{
						return SystemLog.SystemLogLevelToLogLevel(SystemLog.LogLevel);
					}
				}


				public override void Debug(string line, bool noTimeStamp = false)
				{
					SystemLog.Debug(line, noTimeStamp);
				}


				public override void Info(string line, bool noTimeStamp = false)
				{
					SystemLog.Info(line, noTimeStamp);
				}


				public override void Warning(string line, bool noTimeStamp = false)
				{
					SystemLog.Warning(line, noTimeStamp);
				}


				public override void Error(string line, bool noTimeStamp = false)
				{
					SystemLog.Error(line, noTimeStamp);
				}


				public override void WriteLine(string line)
				{
					SystemLog.WriteLine(line, false);
				}


				public override void WriteLine(string line, bool noTimeStamp)
				{
					SystemLog.WriteLine(line, noTimeStamp);
				}


				public override void WriteLine(string application, string line)
				{
					SystemLog.WriteRemoteLine(application, line);
				}


				/// <param name="includeXmlDeclaration">If true, an XML processing instruction containing the XML declaration <?xml version="1.0" encoding="utf-8"?> will be inserted with the first line.</param>
				public override void WriteXml(MyXml xml, bool includeXmlDeclaration = true)
				{
					SystemLog.WriteXml(xml, includeXmlDeclaration);
				}


				public override bool Save(string filename, bool append = false)
				{
					return SystemLog.Save(filename, append);
				}


				public override void Clear()
				{
					SystemLog.Clear();
				}


				public override void AddView(LogView view)
				{
					SystemLog.AddView(view);
				}


				public override void RemoveView(LogView view)
				{
					SystemLog.RemoveView(view);
				}


				public override void UpdateViews()
				{
					SystemLog.UpdateViews();
				}
			}


        // ==============================================================
        //
        // Client
        //
        // ==============================================================

        /// <summary>
        /// Sender part of the log server connection.
        /// </summary>
				public class Client : IDisposable
				{
					string m_application;

					string m_serverHostname;

					int m_port;

					int m_reconnectDelay;

					int m_threadStopWaitTimeout;

					int m_disconnectedTime;

					/// <summary>
					/// The created client thread.
					/// </summary>
					Thread m_thread = null;

					/// <summary>
					/// Is set to true when the thread must be stopped.
					/// </summary>
					bool m_threadStopRequest = false;

					EventWaitHandle m_threadStoppedEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

					enum States
					{
						Stopped      = 0,
						Connecting   = 1,
						Connected    = 2,
						Disconnected = 3,
					};

					States m_state = States.Stopped;

					RcClient m_rcClient = null;

					ThreadSafeQueue<string> m_sendQueue = new ThreadSafeQueue<string>();

					/// <summary>
					/// True once the object has been disposed.
					/// </summary>
					bool _disposed = false;

					public Client(string application, string serverHostname, int port, int reconnectDelay, int threadStopWaitTimeout)
					{
						m_application           = application;
						m_serverHostname        = serverHostname;
						m_port                  = port;
						m_reconnectDelay        = reconnectDelay;
						m_threadStopWaitTimeout = threadStopWaitTimeout;
					}


					public void Dispose()
					{
						Dispose(true);
						GC.SuppressFinalize(this);
					}


					/// <summary>
					/// Implementation of Dispose(), called by Dispose().
					/// </summary>
					/// <param name="disposing">True when disposed by Dispose().</param>
					protected virtual void Dispose(bool disposing)
					{
						if(!_disposed)
						{
							if(disposing)
							{
								Stop();

								try
								{
									m_sendQueue.Dispose();
								}
								catch(Exception)
								{
								}
								m_sendQueue = null;

								try
								{
									m_threadStoppedEvent.Dispose();
								}
								catch(Exception)
								{
								}
								m_threadStoppedEvent = null;
							}
							_disposed = true;
						}
					}


					/// <summary>
					/// Destructor. Logs an error if Dispose() was not called prior to destruction.
					/// </summary>
					~Client()
					{
						if(!_disposed)
						{
							SystemLog.Error("Obnenex.SystemLog.~Client: not disposed!");
						}
					}
		

					/// <summary>
					/// Start the client instance.
					/// </summary>
					public bool Start()
					{
						bool isStarted = false;
						if(!IsStarted())
						{
							// A fresh connection object is created on every start, and Stop
							// disposes it.
							m_rcClient = new RcClient(m_serverHostname, m_port, new RcXmlConnectionFactory(), null);

							m_thread = new Thread(ThreadProc);
							// The stopped event is reset and the stop request cleared before the
							// thread starts, so values left over from an earlier run cannot end
							// the new thread or satisfy Stop's wait.
							m_threadStoppedEvent.Reset();
							m_threadStopRequest = false;
							// The state is set before Start so that the thread's first pass tries
							// to connect.
							m_state             = States.Connecting;
							m_thread.Start();
							isStarted = true;
						}
						return isStarted;
					}


					/// <summary>
					/// Stop the client instance and remove the client task.
					/// </summary>
					public void Stop()
					{
						if(IsStarted())
						{
							try
							{
								// The connection is stopped first and the thread is signalled
								// afterwards.
								m_rcClient.Stop();
							}
							catch(Exception)
							{
							}
							try
							{
								if(m_thread.IsAlive)
								{
									// The thread checks this flag once per loop pass. If it does
									// not signal the stopped event within the timeout (2000 ms by
									// default), it is aborted.
									m_threadStopRequest = true;
									if(!m_threadStoppedEvent.WaitOne(m_threadStopWaitTimeout))
									{
										m_thread.Abort();
									}
								}
							}
							catch(Exception)
							{
							}
							// Clearing the thread makes IsStarted false, so WriteLine drops lines
							// and returns false from this point on.
							m_thread = null;
				
							try
							{
								m_rcClient.Dispose();
							}
							catch(Exception)
							{
							}
							m_rcClient = null;
						}
					}

					public bool IsStarted()
					{
						return m_thread != null;
					}


					public bool WriteLine(string line)
					{
						bool isWriting = false;
						if(IsStarted())
						{
							// ThreadProc is constantly checking if the queue is empty or not.
							// Waking it up is not neccesary.
							m_sendQueue.Enqueue(line);
							isWriting = true;
						}
						return isWriting;
					}


					/// <param name="xml">XML document to send</param>
                    /// <param name="includeXmlDeclaration">If true, an XML processing instruction containing the XML declaration <?xml version="1.0" encoding="utf-8"?> will be inserted with the first line.</param>
					public void WriteXml(MyXml xml, bool includeXmlDeclaration = true)
					{
						try
						{
							// Each line of the XML text is queued separately and may be split
							// across batches. Exceptions from xml or the split are swallowed and
							// the rest is skipped.
							foreach (string line in StringList.StringToList(xml.WriteText(includeXmlDeclaration)))
							{
								WriteLine(line);
							}
						}
						catch
						{
						}
					}


					public bool WriteRemoteLine(string application, string line)
					{
						bool isWriting = false;
						if(IsStarted())
						{
							// ThreadProc is constantly checking if the queue is empty or not.
							// Waking it up is not neccesary.
							m_sendQueue.Enqueue(line);
							isWriting = true;
						}
						return isWriting;
					}


					/// <summary>
					/// Client thread procedure. Connects to the log server, reconnects after
					/// the reconnect delay and sends queued lines in batches of at most 10.
					/// </summary>
					public void ThreadProc()
					{
						// The thread is a state machine polled in a loop. Every state returns to
						// this check, so a stop request is seen within about one pass.
						while(!m_threadStopRequest)
						{
							switch(m_state)
							{
								case States.Stopped:
				
									// This could have finished the thread,
									// but that's not good for synchronized operations.
									Thread.Sleep(10);
									break;
				
								case States.Connecting:
							
									// A failed connect moves to Disconnected with the timer
									// cleared, so retries are spaced by the reconnect delay.
									if(m_rcClient.Start())
									{
										m_state = States.Connected;
									}
									else
									{
										// Can't connect. Log server probably isn't running.
										m_disconnectedTime = 0;
										m_state = States.Disconnected;
									}
									break;
				
								case States.Connected:

									// A lost connection is stopped before retrying. Queued lines
									// stay in the queue and are sent after the reconnect.
									if(!m_rcClient.HasConnection())
									{
										// Has gotten disconnected. RC probably got shut down.
										m_rcClient.Stop();
										m_disconnectedTime = 0;
										m_state = States.Disconnected;
									}
									else
									{
										// Send data in queue.
										RcSystemLogCommand command = null;
										List<string>       lines   = new List<string>();
										// Up to 10 lines go per command. The 1 ms wait returns at
										// once while lines are queued, because the not-empty event
										// stays set until Dequeue empties the queue.
										while(lines.Count < 10 && m_sendQueue.WaitForNotEmpty(1 /*millisecond*/))
										{
											lines.Add(m_sendQueue.Dequeue());
										}
										if(lines.Count > 0)
										{
											command = new RcSystemLogCommand(m_application, lines);
											m_rcClient.Write(new RcXmlData(null, command.GetXml()));
										}
									}
									break;

								case States.Disconnected:

									// 10 ms resolution, so we don't freeze the program
									Thread.Sleep(10);
									// Time is counted in 10 ms steps. With the default 1000 ms
									// delay this is 100 sleeps, and at least one second passes
									// before the next connect.
									m_disconnectedTime += 10;
									if(m_disconnectedTime >= m_reconnectDelay)
									{
										m_state = States.Connecting;
									}
									break;
							}
						}
						// This is signalled only after the loop has ended, and Stop waits on it
						// before falling back to Abort.
						m_threadStoppedEvent.Set();
					}


					public bool IsConnected()
					{
						return m_rcClient != null;
					}
				}
			}
}
