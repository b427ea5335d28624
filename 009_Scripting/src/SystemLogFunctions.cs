/*
 * Exposes the static SystemLog to scripts: integer constants for its log levels, a setter for the
 * active level, calls to start, stop and query its client connection, and one writer per severity.
 * AddTo registers one instance of each nested Function with a Container, and scripts then call
 * them by the names given to their base constructors. The function classes keep no fields; every
 * effect goes to SystemLog's static state, so a level set or a client started by one script
 * applies to all code using SystemLog in the process. Arguments are popped from the EvaluatorStack
 * last-first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Obnenex;

namespace Scripting {
    /// <summary>
    /// Holds only the registration method and the nested function classes; it has no state.
    /// </summary>
    public class SystemLogFunctions {
        /// <summary>
        /// The five level constants are registered alongside SetSystemLogLevel so scripts can pass
        /// a level by name instead of its integer.
        /// </summary>
        public static void AddTo(Container container) {
            container.AddIdentifier(new LogLevelNone());
            container.AddIdentifier(new LogLevelErrors());
            container.AddIdentifier(new LogLevelWarnings());
            container.AddIdentifier(new LogLevelInfo());
            container.AddIdentifier(new LogLevelDebug());
            container.AddIdentifier(new SetSystemLogLevel());
            container.AddIdentifier(new SystemLogStartClient());
            container.AddIdentifier(new SystemLogStopClient());
            container.AddIdentifier(new IsSystemLogClientStarted());
            container.AddIdentifier(new WriteSystemLogLine());
            container.AddIdentifier(new WriteSystemLogError());
            container.AddIdentifier(new WriteSystemLogWarning());
            container.AddIdentifier(new WriteSystemLogInfo());
            container.AddIdentifier(new WriteSystemLogDebug());
        }

        /// <summary>
        /// Each LogLevel* function is a constant that reads nothing from the stack and returns the
        /// integer value of one SystemLog.LogLevels member, which SetSystemLogLevel casts back.
        /// </summary>
        public class LogLevelNone: Function {
            public LogLevelNone(): base("LogLevelNone", Value.Types.Int) {
            }

            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)SystemLog.LogLevels.None);
            }
        }

        public class LogLevelErrors: Function {
            public LogLevelErrors(): base("LogLevelErrors", Value.Types.Int) {
            }

            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)SystemLog.LogLevels.Errors);
            }
        }

        public class LogLevelWarnings: Function {
            public LogLevelWarnings(): base("LogLevelWarnings", Value.Types.Int) {
            }

            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)SystemLog.LogLevels.Warnings);
            }
        }

        public class LogLevelInfo: Function {
            public LogLevelInfo(): base("LogLevelInfo", Value.Types.Int) {
            }

            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)SystemLog.LogLevels.Info);
            }
        }

        public class LogLevelDebug: Function {
            public LogLevelDebug(): base("LogLevelDebug", Value.Types.Int) {
            }

            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)SystemLog.LogLevels.Debug);
            }
        }

        public class SetSystemLogLevel: Function {
            public SetSystemLogLevel(): base("SetSystemLogLevel", Value.Types.Void) {
            }

            public override int ArgumentCount {
                get { return 1; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                int log_level = stack.PopInt().Value;
                // The switch only checks the value: the five known levels pass through unchanged
                // and any other integer falls back to Info. Example: 99 sets the level to Info
                // instead of being cast to an undefined enum value.
                switch (log_level) {
                    case (int)SystemLog.LogLevels.None: break;
                    case (int)SystemLog.LogLevels.Errors: break;
                    case (int)SystemLog.LogLevels.Warnings: break;
                    case (int)SystemLog.LogLevels.Info: break;
                    case (int)SystemLog.LogLevels.Debug: break;
                    default: log_level = (int)SystemLog.LogLevels.Info; break;
                }
                // Assigning the static SystemLog.LogLevel changes filtering for every later write,
                // from any script, until it is set again.
                SystemLog.LogLevel = (SystemLog.LogLevels)log_level;
                return new Void();
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                         "Set the system log's log level.",
                         new List<FunctionDescription.Parameter> {
                            new FunctionDescription.Parameter("logLevel", Value.Types.Int, "Log levels are: \n- LogLevelNone \n- LogLevelErrors \n- LogLevelWarnings \n- LogLevelInfo \n- LogLevelDebug \n"),
                         },
                         new FunctionDescription.Parameter("", Type)
                    );
                }
            }
        }

        /// <summary>
        /// Starts SystemLog's client connection to a server given by hostname and port, returning
        /// SystemLog's own success flag.
        /// </summary>
        public class SystemLogStartClient: Function {
            public SystemLogStartClient(): base("SystemLogStartClient", Value.Types.Bool) {
            }

            public override int ArgumentCount {
                get { return 4; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                // Pops in reverse: the stop-wait timeout, the reconnect delay and the port, then
                // the hostname, which is the first script argument.
                Int clientThreadStopWaitTimeout = stack.PopInt();
                Int reconnectDelay = stack.PopInt();
                Int port = stack.PopInt();
                string serverHostname = stack.PopString().Value;
                // No exception handling is done here, so anything StartClient throws reaches the
                // evaluator instead of becoming a false result.
                return new Bool(SystemLog.StartClient(serverHostname, port.Value, reconnectDelay.Value, clientThreadStopWaitTimeout.Value));
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                         "Start the system log's client function.\n" +
                         "This will connect the system log to the given server and push output to that server.",
                         new List<FunctionDescription.Parameter> {
                            new FunctionDescription.Parameter("serverHostname", Value.Types.String, "the server hostname to connect to"),
                            new FunctionDescription.Parameter("port", Value.Types.Int, "the TCP port to use for the server connection"),
                            new FunctionDescription.Parameter("reconnectDelay", Value.Types.Int, "pause time before reconnecting after a server disconnect"),
                            new FunctionDescription.Parameter("clientThreadStopWaitTimeout", Value.Types.Int, "wait timeout used when stopping the client thread (at exit)")
                         },
                         new FunctionDescription.Parameter("success", Type, "if false, client function could not be started")
                    );
                }
            }
        }

        public class SystemLogStopClient: Function {

            public SystemLogStopClient(): base("SystemLogStopClient", Value.Types.Void) {
            }

            public override int ArgumentCount {
                get { return 0; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                // No arguments are read; the call is made whether or not a client was started, and
                // any check for that is left to SystemLog.
                SystemLog.StopClient();
                return new Void();
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                         "Stop the system log's client function.",
                         null,
                         new FunctionDescription.Parameter("", Type)
                    );
                }
            }
        }

        public class IsSystemLogClientStarted: Function {

            public IsSystemLogClientStarted(): base("IsSystemLogClientStarted", Value.Types.Bool) {
            }

            public override int ArgumentCount {
                get { return 0; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                // Reports SystemLog's current client state, so a script can test it before
                // starting or stopping the client.
                return new Bool(SystemLog.IsClientStarted());
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                         "Find out whether or not the system log's client function is started.",
                         null,
                         new FunctionDescription.Parameter("isStarted", Type, "the started flag")
                    );
                }
            }
        }

        public class WriteSystemLogLine: Function {

            public WriteSystemLogLine(): base("WriteSystemLogLine", Value.Types.Void) {
            }

            public override int ArgumentCount {
                get { return 1; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                string line = stack.PopString().Value;
                // WriteLine takes no severity, unlike the Error, Warning, Info and Debug writers
                // below; any filtering it applies is up to SystemLog.
                SystemLog.WriteLine(line);
                return new Void();
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                         "Write the given line to the system log.",
                         new List<FunctionDescription.Parameter> {
                            new FunctionDescription.Parameter("line", Value.Types.String, "the line to write"),
                         },
                         new FunctionDescription.Parameter("", Type)
                    );
                }
            }
        }

        public class WriteSystemLogError: Function {

            public WriteSystemLogError(): base("WriteSystemLogError", Value.Types.Void) {
            }

            public override int ArgumentCount {
                get { return 1; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                string line = stack.PopString().Value;
                // Level filtering happens inside SystemLog.Error, not here; per the description's
                // ordering, a level of None suppresses this line, while Errors or any level to its
                // right lets it through.
                SystemLog.Error(line);
                return new Void();
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                           "Write the given error line to the system log.\n" +
                           "Log level must be at least Errors in the following list:\n" +
                           "Log levels: None > Errors > Warnings > Info > Debug\n" +
                           "If Log level is on the left side, the log line is ignored.",
                           new List<FunctionDescription.Parameter> {
                              new FunctionDescription.Parameter("line", Value.Types.String, "the line to write"),
                           },
                           new FunctionDescription.Parameter("", Type)
                    );
                }
            }
        }

        public class WriteSystemLogWarning: Function {

            public WriteSystemLogWarning(): base("WriteSystemLogWarning", Value.Types.Void) {
            }

            public override int ArgumentCount {
                get { return 1; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                string line = stack.PopString().Value;
                // Filtering is left to SystemLog.Warning; per the description, the line is dropped
                // when the level is None or Errors.
                SystemLog.Warning(line);
                return new Void();
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                           "Write the given warning line to the system log.\n" +
                           "Log level must be at least Warnings in the following list:\n" +
                           "Log levels: None > Errors > Warnings > Info > Debug\n" +
                           "If Log level is on the left side, the log line is ignored.",
                           new List<FunctionDescription.Parameter> {
                              new FunctionDescription.Parameter("line", Value.Types.String, "the line to write"),
                           },
                           new FunctionDescription.Parameter("", Type)
                    );
                }
            }
        }

        public class WriteSystemLogInfo: Function {

            public WriteSystemLogInfo(): base("WriteSystemLogInfo", Value.Types.Void) {
            }

            public override int ArgumentCount {
                get { return 1; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                string line = stack.PopString().Value;
                // Filtering is left to SystemLog.Info; per the description, the line is written
                // only at level Info or Debug.
                SystemLog.Info(line);
                return new Void();
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                           "Write the given info line to the system log.\n" +
                           "Log level must be at least Info in the following list:\n" +
                           "Log levels: None > Errors > Warnings > Info > Debug\n" +
                           "If Log level is on the left side, the log line is ignored.",
                           new List<FunctionDescription.Parameter> {
                              new FunctionDescription.Parameter("line", Value.Types.String, "the line to write"),
                           },
                           new FunctionDescription.Parameter("", Type)
                    );
                }
            }
        }

        public class WriteSystemLogDebug: Function {

            public WriteSystemLogDebug(): base("WriteSystemLogDebug", Value.Types.Void) {
            }

            public override int ArgumentCount {
                get { return 1; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                string line = stack.PopString().Value;
                // Filtering is left to SystemLog.Debug; per the description, only the Debug level
                // lets these lines through, so the default Info fallback of SetSystemLogLevel
                // hides them.
                SystemLog.Debug(line);
                return new Void();
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                           "Write the given debug line to the system log.\n" +
                           "Log level must be Debug in the following list:\n" +
                           "Log levels: None > Errors > Warnings > Info > Debug\n" +
                           "If Log level is on the left side, the log line is ignored.",
                           new List<FunctionDescription.Parameter> {
                              new FunctionDescription.Parameter("line", Value.Types.String, "the line to write"),
                           },
                           new FunctionDescription.Parameter("", Type)
                    );
                }
            }
        }
    }
}
