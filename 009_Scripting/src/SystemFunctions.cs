/*
 * Registers script-callable functions for file, directory, path and process work, each a nested
 * Function subclass that scripts call by the name passed to its base constructor. AddTo must run
 * against a Container before scripts can reach any of them. Every GetValue pops its arguments off
 * the EvaluatorStack in reverse of the parameter order listed in its Description, so the last
 * script argument is read first. The file, directory and process-start operations catch any
 * exception and return its message prefixed with "Exception: ", or an empty string on success, so
 * scripts test the returned text instead of handling errors. The function classes keep no fields
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Obnenex;

namespace Scripting {
    /// <summary>
    /// Holds only the registration method and the nested function classes; it has no state of its
    /// own.
    /// </summary>
    public class SystemFunctions {
        /// <summary>
        /// Each call creates fresh instances, and they carry no state, so any instance behaves the
        /// same as another of its class.
        /// </summary>
        public static void AddTo(Container container) {
            container.AddIdentifier(new CopyFile());
            container.AddIdentifier(new MoveFile());
            container.AddIdentifier(new DeleteFile());

            container.AddIdentifier(new CreateDirectory());
            container.AddIdentifier(new DeleteDirectory());

            container.AddIdentifier(new CurrentDirectory());
            container.AddIdentifier(new FileExists());
            container.AddIdentifier(new DirectoryExists());

            container.AddIdentifier(new ScriptDirectory());
            container.AddIdentifier(new MakeAbsolutePath());

            // The window-style constants return the integer value of ProcessWindowStyle members,
            // which StartProcess and RunProcess cast back, so scripts can pass a style by name
            // instead of a raw number.
            container.AddIdentifier(new NormalWindow());
            container.AddIdentifier(new MaximizedWindow());
            container.AddIdentifier(new MinimizedWindow());
            container.AddIdentifier(new HiddenWindow());

            container.AddIdentifier(new StartProcess());
            container.AddIdentifier(new RunProcess());

            container.AddIdentifier(new GetProcess());
            container.AddIdentifier(new KillProcess());

            container.AddIdentifier(new IsValidHandle());
        }

        /// <summary>
        /// Asks the running script's ResourceManager whether an integer handle is valid, reaching
        /// it through the stack's Parent script.
        /// </summary>
        public class IsValidHandle: Function {
            public IsValidHandle(): base("IsValidHandle", Value.Types.Bool) {
            }

            public override int ArgumentCount { get { return 1; } }

            public override Value GetValue(EvaluatorStack stack) {
                int handle = stack.PopInt().Value;
                // stack.Parent.Script selects the resource manager of the script currently being
                // evaluated, so the answer depends on which script makes the call.
                return new Bool(stack.Parent.Script.ResourceManager.IsValidHandle(handle));
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Returns whether or not the given handle (just a value check).",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("handle", Value.Types.String, "the handle")
    					},
    					new FunctionDescription.Parameter ("isValidHandle", Type, "flag indicating valid or not")
    					);
    			}
    		}
    }

     /// <summary>
     /// Copies one file, returning an empty string on success or the caught exception's message.
     /// </summary>
     public class CopyFile: Function {
            public CopyFile(): base("CopyFile", Value.Types.String) {
            }

            public override int ArgumentCount { get { return 3; } }

            public override Value GetValue(EvaluatorStack stack) {
                // Pops in reverse: the overwrite flag, which is the third script argument, comes
                // off first, then the destination, then the source; reordering these pops would
                // swap source and destination.
                bool overwrite = stack.PopBool().Value;
                string destinationFilename = stack.PopString().Value;
                string sourceFilename = stack.PopString().Value;
                string exceptionMessage = "";
                try {
                    // With overwrite false, File.Copy throws if the destination exists, and that
                    // surfaces as an "Exception: ..." result instead of stopping the script.
                    File.Copy(sourceFilename, destinationFilename, overwrite);
                } catch (Exception e) {
                    // The "Exception: " prefix keeps the result non-empty even when a message is
                    // empty, so an empty string always means success.
                    exceptionMessage = string.Format("Exception: {0}", e.Message);
                }
                return new String(exceptionMessage);
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Copy file to destination path.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("sourceFilename", Value.Types.String, "Source filename"),
    						new FunctionDescription.Parameter ("destinastionFilename", Value.Types.String, "Destination filename"),
    						new FunctionDescription.Parameter ("overwriteAllowed", Value.Types.Bool, "Overwriting existing destination is allowed")
    					},
    					new FunctionDescription.Parameter ("exceptionMessage", Type, "Should be empty string, otherwise error message")
    					);
    			}
    		}
        }

        /// <summary>
        /// Moves or renames one file, using the same empty-string-or-message result as CopyFile.
        /// </summary>
        public class MoveFile: Function {
            public MoveFile(): base("MoveFile", Value.Types.String) {
            }

            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack) {
                // The destination is the second script argument, so it is popped before the
                // source.
                string destinationFilename = stack.PopString().Value;
                string sourceFilename = stack.PopString().Value;
                string exceptionMessage = "";
                try {
                    // File.Move here takes no overwrite flag and throws when the destination
                    // already exists, which comes back as an "Exception: ..." result.
                    File.Move(sourceFilename, destinationFilename);
                } catch (Exception e) {
                    exceptionMessage = string.Format("Exception: {0}", e.Message);
                }
                return new String(exceptionMessage);
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Move file to destination path.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("sourceFilename", Value.Types.String, "Source filename"),
    						new FunctionDescription.Parameter ("destinastionFilename", Value.Types.String, "Destination filename")
    					},
    					new FunctionDescription.Parameter ("exceptionMessage", Type, "Should be empty string, otherwise error message")
    					);
    			}
    		}
        }

        /// <summary>
        /// Deletes one file and reports failure as text, in the same way as CopyFile.
        /// </summary>
        public class DeleteFile: Function {
            public DeleteFile(): base("DeleteFile", Value.Types.String) {
            }

            public override int ArgumentCount { get { return 1; } }

            public override Value GetValue(EvaluatorStack stack) {
                string filename = stack.PopString().Value;
                string exceptionMessage = "";
                try {
                    // File.Delete does not throw when the file is missing, so a missing file gives
                    // the same empty result as a successful delete.
                    File.Delete(filename);
                } catch (Exception e) {
                    exceptionMessage = string.Format("Exception: {0}", e.Message);
                }
                return new String(exceptionMessage);
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Delete file.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("filename", Value.Types.String, "Filename")
    					},
    					new FunctionDescription.Parameter ("exceptionMessage", Type, "Should be empty string, otherwise error message")
    					);
    			}
    		}
        }

        /// <summary>
        /// Creates a directory and reports failure as text.
        /// </summary>
        public class CreateDirectory: Function {
            public CreateDirectory(): base("CreateDirectory", Value.Types.String) {
            }

            public override int ArgumentCount { get { return 1; } }

            public override Value GetValue(EvaluatorStack stack) {
                string path = stack.PopString().Value;
                string exceptionMessage = "";
                try {
                    // Directory.CreateDirectory also creates missing parent directories and
                    // succeeds without error when the directory already exists, so both cases
                    // return an empty string.
                    Directory.CreateDirectory(path);
                } catch (Exception e) {
                    exceptionMessage = string.Format("Exception: {0}", e.Message);
                }
                return new String(exceptionMessage);
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Create diectory.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("path", Value.Types.String, "Directory path")
    					},
    					new FunctionDescription.Parameter ("exceptionMessage", Type, "Should be empty string, otherwise error message")
    					);
    			}
    		}
        }

        /// <summary>
        /// Deletes a directory and reports failure as text.
        /// </summary>
        public class DeleteDirectory: Function {
            public DeleteDirectory(): base("DeleteDirectory", Value.Types.String) {
            }

            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack) {
                // recursive is the second script argument and is popped first, before the path.
                bool recursive = stack.PopBool().Value;
                string path = stack.PopString().Value;
                string exceptionMessage = "";
                try {
                    // With recursive false, deleting a non-empty directory throws, and that
                    // message is returned instead of the contents being removed.
                    Directory.Delete(path, recursive);
                } catch (Exception e) {
                    exceptionMessage = string.Format("Exception: {0}", e.Message);
                }
                return new String(exceptionMessage);
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Delete diectory.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("path", Value.Types.String, "Directory path"),
    						new FunctionDescription.Parameter ("recursive", Value.Types.Bool, "Include directory contents recursively")
    					},
    					new FunctionDescription.Parameter ("exceptionMessage", Type, "Should be empty string, otherwise error message")
    					);
    			}
    		}
        }

        /// <summary>
        /// Returns the process's current working directory, which can differ from the script's own
        /// directory given by ScriptDirectory.
        /// </summary>
        public class CurrentDirectory : Function {
            public CurrentDirectory(): base("CurrentDirectory", Value.Types.String) {
            }

            public override int ArgumentCount { get { return 0; } }

            public override Value GetValue(EvaluatorStack stack) {
                string cwd = Directory.GetCurrentDirectory();

                /* Some facilities just append to this string. Ensure trailing backslash. */
                if( (! string.IsNullOrEmpty(cwd)) && (cwd[cwd.Length - 1] != '\\') ) {
                    // Only a backslash counts as a trailing separator. Example: C:\work becomes
                    // C:\work\, C:\ stays as it is, and an empty string is returned unchanged.
                    cwd += "\\";
                }

                return new String(cwd);
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Get the current working directory.",
    					null,
    					new FunctionDescription.Parameter ("currentWorkingDirectory", Type, "Current working directory")
    					);
    			}
    		}
        }

        /// <summary>
        /// Tests for an existing file and never produces an error result.
        /// </summary>
        public class FileExists: Function {
            public FileExists(): base("FileExists", Value.Types.Bool) {
            }

            public override int ArgumentCount { get { return 1; } }

            public override Value GetValue(EvaluatorStack stack) {
                // File.Exists returns false rather than throwing for missing, invalid or empty
                // paths, and also false when the path names a directory.
                return new Bool(File.Exists(stack.PopString().Value));
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Find out whether the given file exists.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("path", Value.Types.String, "File path")
    					},
    					new FunctionDescription.Parameter ("fileExists", Type, "")
    					);
    			}
    		}
        }

        /// <summary>
        /// Tests for an existing directory and never produces an error result.
        /// </summary>
        public class DirectoryExists: Function {
            public DirectoryExists(): base("DirectoryExists", Value.Types.Bool) {
            }

            public override int ArgumentCount { get { return 1; } }

            public override Value GetValue(EvaluatorStack stack) {
                // Directory.Exists returns false rather than throwing for invalid or empty paths,
                // and also false when the path names a file.
                return new Bool(Directory.Exists(stack.PopString().Value));
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Find out whether the given directory exists.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("path", Value.Types.String, "Directory path")
    					},
    					new FunctionDescription.Parameter ("directoryExists", Type, "")
    					);
    			}
    		}
        }

        /// <summary>
        /// Returns the directory of the running script's own file, taken from stack.Parent.Script,
        /// so scripts can build paths relative to where they are stored, whatever the working
        /// directory is.
        /// </summary>
        public class ScriptDirectory: Function {
            public ScriptDirectory(): base("ScriptDirectory", Value.Types.String) {
            }

            public override int ArgumentCount {
                get { return 0; }
            }

            /// <summary>
            /// The script's Filename is wrapped in Obnenex.Path, and GetDirectory gives the result
            /// string.
            /// </summary>
            public override Value GetValue(EvaluatorStack stack) {
                Obnenex.Path path = new Obnenex.Path(stack.Parent.Script.Filename);
                return new String(path.GetDirectory());
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Get the directory for the script.",
    					null,
    					new FunctionDescription.Parameter ("currentDirectory", Type, "Directory path for the script.")
    					);
    			}
    		}
        }

        /// <summary>
        /// Script function that combines a base directory with a relative path through Obnenex.Path.
        /// </summary>
        public class MakeAbsolutePath: Function {
            /// <summary>
            /// Takes the base directory first and the relative path second; no exception handling
            /// is done here, so anything thrown by Obnenex.Path reaches the evaluator.
            /// </summary>
            public MakeAbsolutePath(): base("MakeAbsolutePath", Value.Types.String) {
            }

            public override int ArgumentCount {
                get { return 2; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                // The relative path is the second script argument, so it is popped before the base
                // directory.
                string relative = stack.PopString().Value;
                string absolute = stack.PopString().Value;
                Obnenex.Path basePath = new Obnenex.Path(absolute);
                Obnenex.Path newPath = basePath.NewPath(relative);
                return new String(newPath.GetPath());
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Make an absolute path using the absolute directory and the relative path.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("absoluteDirectory", Value.Types.String, "The absolute directory"),
    						new FunctionDescription.Parameter ("relativePath", Value.Types.String, "The relative path")
    					},
    					new FunctionDescription.Parameter ("absolutePath", Type, "The absolute path.")
    					);
    			}
    		}
        }

        /// <summary>
        /// Integer constant for ProcessWindowStyle.Normal.
        /// </summary>
        public class NormalWindow : Function {
            public NormalWindow(): base("NormalWindow", Value.Types.Int) {
            }

            /// <summary>
            /// IsConstant returning true marks the value as fixed; GetValue reads nothing from the
            /// stack.
            /// </summary>
            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)ProcessWindowStyle.Normal);
            }
        }

        /// <summary>
        /// Integer constant for ProcessWindowStyle.Maximized, built like NormalWindow.
        /// </summary>
        public class MaximizedWindow : Function {
            public MaximizedWindow(): base("MaximizedWindow", Value.Types.Int) {
            }

            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)ProcessWindowStyle.Maximized);
            }
        }

        /// <summary>
        /// Integer constant for ProcessWindowStyle.Minimized, built like NormalWindow.
        /// </summary>
        public class MinimizedWindow : Function {
            public MinimizedWindow(): base("MinimizedWindow", Value.Types.Int) {
            }

            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)ProcessWindowStyle.Minimized);
            }
        }

        /// <summary>
        /// Integer constant for ProcessWindowStyle.Hidden, built like NormalWindow.
        /// </summary>
        public class HiddenWindow : Function {
            public HiddenWindow(): base("HiddenWindow", Value.Types.Int) {
            }

            public override bool IsConstant() {
                return true;
            }

            public override Value GetValue(EvaluatorStack stack) {
                return new Int((int)ProcessWindowStyle.Hidden);
            }
        }

        /// <summary>
        /// Launches a program or document without waiting for it, returning an empty string on
        /// success or the exception message.
        /// </summary>
        public class StartProcess: Function {
            public StartProcess(): base("StartProcess", Value.Types.String) {
            }

            public override int ArgumentCount {
                get { return 3; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                // windowStyle is the last script argument and comes off first; it is cast directly
                // to ProcessWindowStyle, and the window-style constants above supply its intended
                // values.
                int windowStyle = stack.PopInt().Value;
                string args = stack.PopString().Value;
                string filename = stack.PopString().Value;
                string exceptionMessage = "";
                try {
                    // The returned Process object is not kept, so a script that needs the started
                    // process later has to find it again, for example through GetProcess.
                    Process.Start(new ProcessStartInfo(filename, args) {
                        WindowStyle = (ProcessWindowStyle)windowStyle,
                    });
                } catch (Exception e) {
                    exceptionMessage = string.Format("Exception: {0}", e.Message);
                }
                return new String(exceptionMessage);
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Start a process.",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("filename", Value.Types.String, "The file to start"),
    						new FunctionDescription.Parameter ("arguments", Value.Types.String, "Optional arguments for the executable"),
    						new FunctionDescription.Parameter ("windowStyle", Value.Types.Int, "WindowStyles: \n- NormalWindow \n- MaximizedWindow \n- MinimizedWindow \n- HiddenWindow")
    					},
    					new FunctionDescription.Parameter ("exceptionMessage", Type, "Should be empty string, otherwise error message")
    					);
    			}
    		}
        }

        /// <summary>
        /// Works like StartProcess but blocks the script until the process exits or the timeout
        /// passes.
        /// </summary>
        public class RunProcess: Function {
            public RunProcess(): base("RunProcess", Value.Types.String) {
            }

            public override int ArgumentCount {
                get { return 4; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                // Pops in reverse: timeout in milliseconds, then window style, arguments and
                // filename.
                int ms = stack.PopInt().Value;
                int windowStyle = stack.PopInt().Value;
                string args = stack.PopString().Value;
                string filename = stack.PopString().Value;
                string exceptionMessage = "";
                Process process = null;
                try {
                    process = Process.Start(new ProcessStartInfo(filename, args) {
                        WindowStyle = (ProcessWindowStyle)windowStyle,
                    });
                    // Zero or any negative ms waits with no limit. Example: ms = 5000 waits up to
                    // five seconds; if the process is still running then, the thrown Exception
                    // becomes the result "Exception: Timeout waiting for process tool.exe to
                    // exit".
                    if (ms <= 0) {
                    	process.WaitForExit();
                    }else if (!process.WaitForExit(ms)) {
                        // The timeout is thrown inside the try so it takes the same "Exception: "
                        // result path as launch failures; the process is left running.
                        throw new Exception(string.Format("Timeout waiting for process {0} to exit", filename));
                    }
                } catch (Exception e) {
                    exceptionMessage = string.Format("Exception: {0}", e.Message);
                }
                return new String(exceptionMessage);
            }

    		public override FunctionDescription Description {
    			get {
    				return new FunctionDescription (this,
    					"Start a process and wait for it to exit.\n" +
    					"\n" +
    					"The third argument millisecondsTimeout determines how this function\n" +
    					"should wait for the process to exit, as follows:\n" +
    					"- if millisecondsTimeout > 0, then wait during the specified timeout time\n" +
    					"- if millisecondsTimeout = 0, then wait indefinitely\n",
    					new List<FunctionDescription.Parameter> {
    						new FunctionDescription.Parameter ("filename", Value.Types.String, "The file to start"),
    						new FunctionDescription.Parameter ("arguments", Value.Types.String, "Optional arguments for the executable"),
    						new FunctionDescription.Parameter ("windowStyle", Value.Types.Int, "WindowStyles: \n- NormalWindow \n- MaximizedWindow \n- MinimizedWindow \n- HiddenWindow"),
    						new FunctionDescription.Parameter ("millisecondsTimeout", Value.Types.Int, "Determines how to wait for the process"),
    					},
    					new FunctionDescription.Parameter ("exceptionMessage", Type, "Should be empty string, otherwise error message")
    					);
    			}
    		}
        }

        /// <summary>
        /// Finds the first running process whose main window title and/or process name match and
        /// returns its id, or -1 when none does.
        /// </summary>
        public class GetProcess: Function {
            public GetProcess(): base("GetProcess", Value.Types.Int) {
            }

            public override int ArgumentCount {
                get { return 4; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                // Pops in reverse: wholeWord, caseSensitive, processName, then mainWindowTitle,
                // which is the first script argument.
                bool wholeWord = stack.PopBool().Value;
                bool caseSensitive = stack.PopBool().Value;
                string processName = stack.PopString().Value;
                string mainWindowTitle = stack.PopString().Value;
                // Processes are examined in the order Process.GetProcesses returns them, and the
                // break below keeps the first match, so with several matches the id returned
                // depends on that order.
                Process[] processes = Process.GetProcesses();
                const int notFoundReturnValue = -1;
                int processId = notFoundReturnValue;
                if (processes != null) {
                    foreach (Process process in processes) {
                        // An empty or null search string turns that criterion off; with both off
                        // no process matches and -1 is returned. Example: title "" and name "svc"
                        // compares process names only.
                        bool searchMainWindowTitle = !string.IsNullOrEmpty(mainWindowTitle);
                        bool searchProcessName = !string.IsNullOrEmpty(processName);
                        if (searchMainWindowTitle || searchProcessName) {
                            // When both criteria are given, a process must pass both nested checks
                            // before its id is taken.
                            if (!searchMainWindowTitle || IsMatch(process.MainWindowTitle, mainWindowTitle, caseSensitive, wholeWord)) {
                                if (!searchProcessName || IsMatch(process.ProcessName, processName, caseSensitive, wholeWord)) {
                                    processId = process.Id;
                                    break;
                                }
                            }
                        }
                    }
                }
                return new Int(processId);
            }

            /// <summary>
            /// When caseSensitive is false both strings are lowered first; wholeWord means the
            /// entire text must equal find. Example: text "My Editor", find "editor",
            /// case-insensitive: substring mode matches, whole-word mode does not, since "my
            /// editor" differs from "editor".
            /// </summary>
            private static bool IsMatch(string text, string find, bool caseSensitive, bool wholeWord) {
                if (!caseSensitive) {
                    text = text.ToLower();
                    find = find.ToLower();
                }
                if (!wholeWord) {
                    // Callers never pass an empty find, because empty criteria are skipped before
                    // IsMatch is called.
                    return text.IndexOf(find) >= 0;
                }else {
                    return text == find;
                }
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                        "Find a process by main window title and/or process name and return its process id.\n" +
                        "If not found, then -1 is returned.",
                        new List<FunctionDescription.Parameter> {
                            new FunctionDescription.Parameter("mainWindowTitle", Value.Types.String, "the main window title"),
                            new FunctionDescription.Parameter("processName", Value.Types.String, "the process name"),
                            new FunctionDescription.Parameter("caseSensitive", Value.Types.Bool, "case sensitive comparison"),
                            new FunctionDescription.Parameter("wholeWord", Value.Types.Bool, "whole word comparison")
                        },
                        new FunctionDescription.Parameter("processId", Type, "found process's ID, or -1 if not found")
                    );
                }
            }
        }

        /// <summary>
        /// Asks a process to close its main window, waits, and kills it after the timeout only when
        /// allowed; it returns nothing and reports no failure to the script.
        /// </summary>
        public class KillProcess: Function {
            public KillProcess(): base("KillProcess", Value.Types.Void) {
            }

            public override int ArgumentCount {
                get { return 3; }
            }

            public override Value GetValue(EvaluatorStack stack) {
                // Pops in reverse: killAllowed, timeout in milliseconds, then processId.
                bool killAllowed = stack.PopBool().Value;
                int ms = stack.PopInt().Value;
                int processId = stack.PopInt().Value;
                Process process = null;
                try {
                    // GetProcessById throws when no process has that id; the empty catch leaves
                    // process null, so an unknown id makes the function do nothing.
                    process = Process.GetProcessById(processId);
                } catch (Exception) {
                }
                if (process != null && !process.HasExited) {
                    try {
                        // CloseMainWindow sends a close request to the main window; any exception
                        // from it is ignored, and the wait below still gives the process ms
                        // milliseconds to exit by itself.
                        process.CloseMainWindow();
                    } catch (Exception){
                    }
                    // Example: ms = 2000 with killAllowed false waits up to two seconds and then
                    // leaves a still-running process alone; with killAllowed true it is ended with
                    // Kill. WaitForExit treats -1 as an unlimited wait.
                    if (!process.WaitForExit(ms)) {
                        if (killAllowed) {
                            process.Kill();
                        }
                    }
                }
                return new Void();
            }

            public override FunctionDescription Description {
                get {
                    return new FunctionDescription(this,
                        "Kill the process specified by the given process ID.",
                        new List<FunctionDescription.Parameter> {
                            new FunctionDescription.Parameter("processId", Value.Types.Int, "the process ID"),
                            new FunctionDescription.Parameter("waitTimeout", Value.Types.Int, "the wait timeout"),
                            new FunctionDescription.Parameter("killAllowed", Value.Types.Bool, "kill allowed at wait timeout")
                        },
                        new FunctionDescription.Parameter("", Type)
                    );
                }
            }
        }
    }
}
