/*
 * Lets scripts run their own functions on worker threads and share mutexes and events between
 * those threads. Every object a script creates this way (a thread wrapper, a mutex or an event) is
 * registered with the script's ResourceManager and handed back as an int handle. Each function
 * that takes a handle looks it up with Find and casts it to the type it expects. When the lookup
 * or cast fails, the function does nothing or returns a default: false, an empty string or an
 * empty Value. ThreadedScriptFunctionCall ties a ScriptFunction to a MyThread. Start registers the
 * wrapper and starts the thread, and the thread's callback Idle calls the function and stores its
 * return value or exception for the Has/Get functions to read from the calling script. Functions
 * with several arguments pop them from the evaluator stack last argument first.
 */
using System;
using System.Threading;
using Obnenex;

namespace Scripting
{
    /// <summary>
    /// Owns one worker MyThread that runs a single ScriptFunction and keeps the outcome of its
    /// calls. It registers itself as a Resource, so scripts reach it only through the int handle
    /// obtained in Start. The result fields are written on the worker thread and read from the
    /// script's own thread by the Has/Get functions.
    /// </summary>
    public class ThreadedScriptFunctionCall : Obnenex.Resource
    {
        /// <summary>
        /// The function to run. Besides being called, it supplies the thread's name, the Parent
        /// used to reach the script's ResourceManager and the Body that holds the abort flag.
        /// </summary>
        private ScriptFunction _scriptFunction;
        /// <summary>
        /// When true, Idle raises the thread's stop request after its first call, so the script
        /// does not have to stop a run-once thread itself.
        /// </summary>
        private bool _runOnce;
        /// <summary>
        /// Passed unchanged as the second argument on every call; this class never reads it
        /// otherwise. StartThread's description expects 0 or an XML handle.
        /// </summary>
        private int _settings;
        /// <summary>
        /// Created unstarted in the constructor; Dispose disposes it and sets the field to null.
        /// </summary>
        private MyThread _thread;
        /// <summary>
        /// Handle returned by ResourceManager.Register in Start, and also the first argument each
        /// call receives. Stop resets it to 0.
        /// </summary>
        private int _threadHandle;
        /// <summary>
        /// Value from the most recent call that returned normally. It is null until one does, and a
        /// call that throws leaves it unchanged, so after a failure it may still hold an earlier
        /// result.
        /// </summary>
        private Value _returnValue;
        /// <summary>
        /// Last exception thrown by a call. Nothing here clears it, so once set it stays set for
        /// the life of the object, even if later calls succeed.
        /// </summary>
        private Exception _catchedException;
        /// <summary>
        /// Set by Dispose(bool) whether or not disposing is true; the finalizer checks it only to
        /// decide whether to log.
        /// </summary>
        private bool _disposed;


        /// <summary>
        /// Builds the wrapper without registering it or starting anything; the handle stays 0 until
        /// Start.
        /// </summary>
        public ThreadedScriptFunctionCall(ScriptFunction scriptFunction, bool runOnce, int settings)
        {
            _scriptFunction= scriptFunction;
            _runOnce= runOnce;
            _settings= settings;
            // Idle is handed to the thread as its work callback, and the thread is named after the
            // script function; the thread does not run until Start.
            _thread= new MyThread(scriptFunction.Name, null, Idle, null, null);
        }


        /// <summary>
        /// Cleans up only once; a repeated call skips straight to the base class. With disposing
        /// true it stops and disposes the thread, discarding any exception from either step so the
        /// base disposal still runs. With disposing false it only sets the flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                if(disposing==true)
                {
                    // Passes a 1000 ms timeout to Stop. When called through StopThread, the thread
                    // has already been stopped once with the script's own timeout.
                    try {Stop(1000);}
                    catch(Exception){}

                    try {_thread.Dispose();}
                    catch(Exception){}
                    _thread= null;
                }
                _disposed= true;
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Only reports to SystemLog when the object was never disposed. It releases nothing
        /// itself; the thread is stopped and disposed only in Dispose(true).
        /// </summary>
        ~ThreadedScriptFunctionCall()
        {
            if(_disposed!=true)
            {
                SystemLog.Error($"Scripting.~ThreadedScriptFunctionCall: not disposed!");
            }
        }


        /// <summary>
        /// Makes the wrapper reachable from scripts and launches the worker; StartThread calls it
        /// once, right after construction.
        /// </summary>
        public void Start()
        {
            // The handle is obtained before the thread starts because Idle reads _threadHandle to
            // pass it to the script function. Starting the thread first could let the first call
            // see 0.
            _threadHandle= _scriptFunction.Parent.Script.ResourceManager.Register(this);
            _thread.Start();
        }


        /// <summary>
        /// Stops the worker first, then removes the handle from the ResourceManager and clears the
        /// stored copy. The timeout is passed straight to MyThread.Stop, which decides what the -1
        /// default means.
        /// </summary>
        public void Stop(int millisecondsTimeout= -1)
        {
            _thread.Stop(millisecondsTimeout);
            _scriptFunction.Parent.Script.ResourceManager.Unregister(_threadHandle);
            _threadHandle= 0;
        }


        /// <summary>
        /// 0 before Start and after Stop. StartThread reads it right after Start and returns it to
        /// the script.
        /// </summary>
        public int Handle
        {
            get { return _threadHandle; }
        }


        /// <summary>
        /// Forwarded to the thread; IsThreadStarted reports this value.
        /// </summary>
        public bool IsStarted()
        {
            return _thread.IsStarted();
        }


        /// <summary>
        /// Forwarded to the thread; IsThreadAlive reports this value.
        /// </summary>
        public bool IsAlive()
        {
            return _thread.IsAlive();
        }


        /// <summary>
        /// Only raises the request. Unlike Stop, nothing here waits for the worker or unregisters
        /// the handle.
        /// </summary>
        public void StopRequest()
        {
            _thread.StopRequest();
        }

        /// <summary>
        /// Reads the same flag that StopRequest and the runOnce branch of Idle raise through the
        /// thread.
        /// </summary>
        public bool IsStopRequest()
        {
            return _thread.IsStopRequest();
        }


        /// <summary>
        /// The abort flag is raised on the script function's Body rather than on the thread, so
        /// StopRequest and AbortRequest set different flags.
        /// </summary>
        public void AbortRequest()
        {
            _scriptFunction.Body.AbortRequest();
        }

        /// <summary>
        /// Reported by the IsAbort script function; true when Body says an abort was requested.
        /// </summary>
        public bool IsAbort()
        {
            return _scriptFunction.Body.IsAbort();
        }


        /// <summary>
        /// Read from the script's thread while the worker may overwrite it. HasThreadReturnValue
        /// tests it for null.
        /// </summary>
        public Value ReturnValue
        {
            get {return _returnValue;}
        }

        /// <summary>
        /// Read by HasThreadException and GetThreadException; it stays non-null once any call has
        /// thrown.
        /// </summary>
        public Exception CatchedException
        {
            get { return _catchedException; }
        }



        /// <summary>
        /// Work callback that runs on the worker thread. Each invocation builds fresh arguments,
        /// calls the script function once and records the outcome. Exceptions are caught here so a
        /// failing script call does not propagate into the thread, and control reaches the runOnce
        /// check either way.
        /// </summary>
        private void Idle(MyThread thread)
        {
            // A new stack for each invocation, parented on the function's Parent, so no argument
            // state carries over from an earlier call.
            EvaluatorStack evaluatorStack= new EvaluatorStack(_scriptFunction.Parent);
            // Pushed in the order of the signature (int thread, int mySettings), the same order
            // Run uses. With handle 5 and settings 0, the function gets thread=5 and mySettings=0.
            evaluatorStack.Push(new Int(_threadHandle));
            evaluatorStack.Push(new Int(_settings));
            try
            {
                // New() gives the instance that is evaluated for this call; its result replaces
                // _returnValue only when no exception is thrown.
                _returnValue= _scriptFunction.New().GetValue(evaluatorStack);
            }
            catch (Exception x)
            {
                // Overwrites any earlier exception and is never reset. The message is also written
                // to the console together with the function name and the handle.
                _catchedException= x;
                Console.WriteLine($"ThreadedScriptFunctionCall( {_scriptFunction.Name}, thread {_threadHandle} ): Exception: {_catchedException.Message}");
            }
            // With runOnce, the stop request is raised after the first invocation, whether that
            // call succeeded or threw. With runOnce false, nothing here ends the thread; stopping
            // is left to StopThreadRequest or StopThread.
            if(_runOnce==true)
            {
                thread.StopRequest();
            }
        }

    }


    /// <summary>
    /// ThreadingFunctions
    /// </summary>
    public class ThreadingFunctions
    {
        /// <summary>
        /// Adds all 21 built-ins to the given container: four for starting, stopping and querying
        /// threads, two for the stop request, four for return values and exceptions, IsAbort, Run,
        /// four for mutexes and five for events. Each call creates new instances of every function
        /// object.
        /// </summary>
        public static void AddTo(Container container)
        {
            container.AddIdentifier(new StartThread());
            container.AddIdentifier(new StopThread());
            container.AddIdentifier(new IsThreadStarted());
            container.AddIdentifier(new IsThreadAlive());

            container.AddIdentifier(new StopThreadRequest());
            container.AddIdentifier(new IsStopThreadRequest());

            container.AddIdentifier(new HasThreadReturnValue());
            container.AddIdentifier(new GetThreadReturnValue());
            container.AddIdentifier(new HasThreadException());
            container.AddIdentifier(new GetThreadException());
            container.AddIdentifier(new IsAbort());

            container.AddIdentifier(new Run());

            container.AddIdentifier(new CreateMutex());
            container.AddIdentifier(new DeleteMutex());
            container.AddIdentifier(new LockMutex());
            container.AddIdentifier(new ReleaseMutex());

            container.AddIdentifier(new CreateEvent());
            container.AddIdentifier(new DeleteEvent());
            container.AddIdentifier(new SetEvent());
            container.AddIdentifier(new ResetEvent());
            container.AddIdentifier(new WaitForEvent());
        }


        /// <summary>
        /// Script entry point for threads. It resolves the function by name, wraps it in a
        /// ThreadedScriptFunctionCall and starts it, returning the new handle or -1.
        /// </summary>
        public class StartThread : Function
        {
            public StartThread() : base("StartThread", Value.Types.Int) {}
            public override int ArgumentCount {get {return 3;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                // Arguments come off the stack last first: StartThread("Worker", true, 0) pops 0,
                // then true, then "Worker".
                int settings= stack.PopInt().Value;
                bool runOnce= stack.PopBool().Value;
                string functionName= stack.PopString().Value;

                // The name is resolved through the calling stack's Parent.
                Identifier identifier= stack.Parent.GetIdentifier(functionName);

                // -1 is returned both for an unknown name and for an identifier that is not a
                // ScriptFunction, so the script cannot tell these two cases apart.
                int threadHandle= -1;

                if(identifier!=null)
                {
                    ScriptFunction scriptFunction= identifier as ScriptFunction;
                    if(scriptFunction!=null)
                    {
                        // After this method returns, the wrapper is reached only through the
                        // handle that Start registered; StopThread is the function that disposes
                        // it.
                        ThreadedScriptFunctionCall threadedScriptFunctionCall= new ThreadedScriptFunctionCall(scriptFunction, runOnce, settings);
                        threadedScriptFunctionCall.Start();
                        threadHandle= threadedScriptFunctionCall.Handle;
                    }
                }
                return new Int(threadHandle);
            }
            /// <summary>
            /// Built anew on every access. Parameters are listed in call order, the reverse of the
            /// pop order in GetValue, and the result is described with the Type given to the base
            /// constructor.
            /// </summary>
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Start a new thread, and run the given script function in it.

The given script function must be defined as follows:

	void MyScriptFunction(int thread, int mySettings)

In this function, argument thread is the handle for the thread the function is running in,
and mySettings is the XML you previously defined and populated settings in for passing
parameters to the threaded script function.
If no settings are needed, you can pass settings value 0.
If you do pass settings, this must be a handle for the XML you previously created with
NewXml() and populated with WriteXmlString() and the likes.
If you did pass the settings XML, you must release the settings XML after stopping the thread.

You can run the threaded script function in two distinct ways, depending on the runOnce parameter:

- Only one time (runOnce=true):
  Your script function will be called once, then the thread automatically stops.
  If you have a loop running in the threaded script function, this loop needs to check
  for the following conditions:
  - IsAbort(thread) : if true, then the script is aborted by the user; stop looping
  - IsStopThreadRequest(thread) : if true, then StopThread() was called; stop looping

- Indefinitely (runOnce=false):
  Your script will be repeatedly called until the script is stopped, or you stop the thread from
  the calling thread, or your threaded script function decides to stop.
  In this scenario, you should not loop inside the thread function. Instead, only perform one
  brief iteration. If your threaded function wants to stop, it should call StopThreadRequest()

",

 new System.Collections.Generic.List<FunctionDescription.Parameter>
			 {
				new FunctionDescription.Parameter("functionName",    Value.Types.String, "the script function name"),
				new FunctionDescription.Parameter("runOnce",         Value.Types.Bool,   "run once if true, or indefinitely if false"),
				new FunctionDescription.Parameter("settings",        Value.Types.Int,    "(handle for) the settings XML"),
			 }, 
			 new FunctionDescription.Parameter("threadHandle",       Type,               "(handle for) the newly created thread, now running")
					);}
            }

        }

        /// <summary>
        /// Stops, unregisters and disposes the thread behind a handle. An unknown handle, or one
        /// for a resource that is not a thread, is ignored.
        /// </summary>
        public class StopThread : Function
        {
            public StopThread() : base("StopThread", Value.Types.Void) {}
            public override int ArgumentCount {get {return 2;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                // Popped last first: StopThread(h, 500) pops 500, then h.
                int millisecondsTimeout= stack.PopInt().Value;
                int threadHandle= stack.PopInt().Value;

                // Looked up in the same ResourceManager that Start registered the wrapper in.
                Resource resource = stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedScriptFunctionCall = resource as ThreadedScriptFunctionCall;

                if(threadedScriptFunctionCall!=null)
                {
                    // The caller's millisecondsTimeout applies here; disposal afterwards calls
                    // Stop once more with its own 1000 ms timeout.
                    threadedScriptFunctionCall.Stop(millisecondsTimeout);
                    stack.Parent.Script.ResourceManager.Unregister(threadHandle);
                    // Exceptions from disposal are discarded, so the script call always completes
                    // with Void.
                    try{threadedScriptFunctionCall.Dispose();}
                    catch(Exception){}
                }

                return new Void();
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Stop the given thread.

This will raise the IsStopThreadRequest() flag, so your threaded script function
can gracefully stop.
If your threaded function does not stop within the given millisecondsTimeout,
this function will terminate the thread forcefully.

For best performance and responsiveness, follow the guidelines stated in StartThread()
",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread",             Value.Types.Int, "(handle for) the thread"),
                    new FunctionDescription.Parameter("millisecondsTimeout",Value.Types.Int, "waiting time before kill"),
                }, 
                    new FunctionDescription.Parameter("",                    Type       )
					);}
            }

        }

        /// <summary>
        /// False when the handle does not lead to a thread wrapper; otherwise the thread's own
        /// started flag.
        /// </summary>
        public class IsThreadStarted : Function
        {
            public IsThreadStarted() : base("IsThreadStarted", Value.Types.Bool) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(threadHandle);
                // The as-cast turns a mutex or event handle into null, so such handles read as
                // false instead of throwing; every other thread function here relies on the same
                // cast.
                ThreadedScriptFunctionCall threadedFunction= resource as ThreadedScriptFunctionCall;

                bool result= false;
                if(threadedFunction!=null)
                {
                    result= threadedFunction.IsStarted();
                }

                return new Bool(result);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Check whether the given thread was previously started with StartThread().
Use IsThreadAlive() to further check is the thread is (still) running.",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread",     Value.Types.Int,   "(handle for) the thread"),
                }, 
                    new FunctionDescription.Parameter("isThreadStarted", Type,      "the stread started flag")
					);}
            }

        }

        /// <summary>
        /// Same lookup as IsThreadStarted, reporting whether the worker is running now; an unknown
        /// handle gives false.
        /// </summary>
        public class IsThreadAlive : Function
        {
            public IsThreadAlive() : base("IsThreadAlive", Value.Types.Bool) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedFunction= resource as ThreadedScriptFunctionCall;

                bool result= false;
                if(threadedFunction!=null)
                {
                    result= threadedFunction.IsAlive();
                }

                return new Bool(result);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Check whether the given thread is currently running.",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread",     Value.Types.Int,   "(handle for) the thread"),
                }, 
                    new FunctionDescription.Parameter("isThreadAlive",Type,      "if true, then the thread is currently running")
					);}
            }

        }

        /// <summary>
        /// Asks the thread to stop without waiting. It is meant to be called from inside the
        /// threaded function with its own thread argument. Unknown handles are ignored.
        /// </summary>
        public class StopThreadRequest : Function
        {
            public StopThreadRequest() : base("StopThreadRequest", Value.Types.Void) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource = stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedFunction = resource as ThreadedScriptFunctionCall;

                if(threadedFunction != null)
                {
                    threadedFunction.StopRequest();
                }

                return new Void();
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Raise the IsStopThreadRequest() flag. Used from inside the threaded script function to
stop the indefinitely running (runOnce=false) thread.
",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread",  Value.Types.Int,   "(handle for) the thread"),
                }, 

                new FunctionDescription.Parameter("",             Type        )
					);}
            }

        }

        /// <summary>
        /// Lets the threaded function poll its stop flag, usually together with IsAbort; an unknown
        /// handle reads as false.
        /// </summary>
        public class IsStopThreadRequest : Function
        {
            public IsStopThreadRequest() : base("IsStopThreadRequest", Value.Types.Bool) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedFunction= resource as ThreadedScriptFunctionCall;

                bool result= false;
                if(threadedFunction!=null)
                {
                    result= threadedFunction.IsStopRequest();
                }

                return new Bool(result);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Check whether the stop thread request flag was raised.
Used from inside the threaded script function to stop the 
indefinitely running (runOnce=false) thread.
",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread",     Value.Types.Int,   "(handle for) the thread"),
                }, 
                    new FunctionDescription.Parameter("isStopRequest",Type,      "the stop thread request flag")
					);}
            }

        }

        /// <summary>
        /// Tests only whether some call has returned normally. It does not say whether the stored
        /// value comes from the latest call.
        /// </summary>
        public class HasThreadReturnValue : Function
        {
            public HasThreadReturnValue() : base("HasThreadReturnValue", Value.Types.Bool) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedFunction= resource as ThreadedScriptFunctionCall;

                bool result= false;
                if(threadedFunction!=null)
                {
                    // Null until the first successful call of the threaded function.
                    result= threadedFunction.ReturnValue!=null;
                }

                return new Bool(result);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Check whether the thread has a return value available.",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread", Value.Types.Int, "(handle for) the thread"),
                }, 
                    new FunctionDescription.Parameter("hasThreadReturnValue",Type, "if true, then a return value is available")
					);}
            }

        }

        /// <summary>
        /// Returns the stored Value object itself, whatever its actual type, even though the
        /// function is declared as String.
        /// </summary>
        public class GetThreadReturnValue : Function
        {
            public GetThreadReturnValue() : base("GetThreadReturnValue", Value.Types.String) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedFunction= resource as ThreadedScriptFunctionCall;

                // Default used when the handle does not resolve. For a resolved thread with no
                // result yet, the stored null is returned instead, which is why the description
                // asks for HasThreadReturnValue first.
                Value result= new Value();

                if(threadedFunction != null)
                {
                    result= threadedFunction.ReturnValue;
                }
                return result;
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Get the threaded function's return value.
Before calling this function, use HasThreadReturnValue() to check if the return value is available.",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread", Value.Types.Int, "(handle for) the thread"),
                }, 
                    new FunctionDescription.Parameter("threadReturnValue",Type, "the thread function's return value")
					);}
            }

        }

        /// <summary>
        /// True once any call has thrown. Because the exception is never cleared, it stays true for
        /// that thread.
        /// </summary>
        public class HasThreadException : Function
        {
            public HasThreadException() : base("HasThreadException", Value.Types.Bool) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedFunction= resource as ThreadedScriptFunctionCall;

                bool result= false;
                if(threadedFunction!=null)
                {
                    result= threadedFunction.CatchedException!=null;
                }

                return new Bool(result);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Check if the threaded function has raised an exception.
If this is true, then the thread is now stopped.",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread",             Value.Types.Int, "(handle for) the thread"),
                }, 
                    new FunctionDescription.Parameter("hasThreadCatchedException",Type,      "flag indicating an exception was catched")
					);}
            }

        }

        /// <summary>
        /// Returns "Exception: " followed by the message, e.g. "Exception: boom" for an exception
        /// whose message is boom. An unknown handle, or a thread without an exception, gives an
        /// empty string.
        /// </summary>
        public class GetThreadException : Function
        {
            public GetThreadException() : base("GetThreadException", Value.Types.String) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedFunction= resource as ThreadedScriptFunctionCall;

                string catchedExceptionString= "";
                if(threadedFunction!=null)
                {
                    if(threadedFunction.CatchedException!=null)
                    catchedExceptionString= $"Exception: {threadedFunction.CatchedException.Message}";
                }

                return new String(catchedExceptionString);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Get the catched exception's message.
If no exception was catched, returns empty string.",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread",             Value.Types.Int, "(handle for) the thread"),
                }, 
                    new FunctionDescription.Parameter("catchedExceptionString",Type,      "the catched exception's message")
					);}
            }

        }

        /// <summary>
        /// Reads the abort flag of the function's Body through the wrapper; an unknown handle gives
        /// false.
        /// </summary>
        public class IsAbort : Function
        {
            public IsAbort() : base("IsAbort", Value.Types.Bool) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int threadHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(threadHandle);
                ThreadedScriptFunctionCall threadedFunction= resource as ThreadedScriptFunctionCall;

                bool result= false;
                if(threadedFunction!=null)
                {
                    result= threadedFunction.IsAbort();
                }

                return new Bool(result);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Check from inside the threaded script function is the script is being aborted by the user.
If this is true, then the function must stop.",
                new System.Collections.Generic.List<FunctionDescription.Parameter>
                {
                    new FunctionDescription.Parameter("thread",     Value.Types.Int,    "(handle for) the thread"),
                }, 
                    new FunctionDescription.Parameter("isAbort",Type,      "the abort flag")
					);}
            }

        }


        /// <summary>
        /// Calls a script function synchronously on the caller's thread, with the same two
        /// arguments a threaded call receives, and turns any failure into a string result.
        /// </summary>
        public class Run : Function
        {
            public Run() : base("Run", Value.Types.String) {}
            public override int ArgumentCount {get {return 2;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                // Popped last first: Run("Worker", 0) pops 0, then "Worker".
                int settings= stack.PopInt().Value;
                string functionName= stack.PopString().Value;

                Identifier identifier= stack.Parent.GetIdentifier(functionName);

                // An empty string means success; the function's own return value is not passed
                // back.
                string errorString= "";
                if(identifier!=null)
                {
                    ScriptFunction scriptFunction= identifier as ScriptFunction;
                    if(scriptFunction!=null)
                    {
                        // The arguments of StartThread's signature (int thread, int settings) go
                        // onto the caller's own stack, which is then handed to the function
                        // directly. Thread handle 0: the function runs in no thread of its own.
                        stack.Push(new Int(0));
                        stack.Push(new Int(settings));
                        try
                        {
                            // The call's result is discarded; only an exception changes the
                            // outcome.
                            scriptFunction.New().GetValue(stack);
                        }
                        catch (Exception x)
                        {
                            // Only the message is kept, without the "Exception: " prefix that
                            // GetThreadException adds.
                            errorString= x.Message;
                        }
                    }
                }
                else
                {
                    // Set only when the name is unknown. An identifier that exists but is not a
                    // ScriptFunction leaves the string empty.
                    errorString= $"Function \"{functionName}\" not found";
                }
                return new String(errorString);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Run the given script function (one time) in the current thread.
The called script function must comply to the specifications stated in StartThread().",

 new System.Collections.Generic.List<FunctionDescription.Parameter>
			 {
				new FunctionDescription.Parameter("functionName",    Value.Types.String, "the script function name"),
				new FunctionDescription.Parameter("settings",        Value.Types.Int,    "(handle for) the settings XML"),
			 }, 
			 new FunctionDescription.Parameter("errorString",       Type,               "if not empty, indication of occurred error")
					);}
            }
        }

        /// <summary>
        /// Registers a new MutexResource and returns its handle; the mutex stays in the
        /// ResourceManager until DeleteMutex removes it.
        /// </summary>
        public class CreateMutex : Function
        {
            public CreateMutex() : base("CreateMutex", Value.Types.Int) {}
            public override int ArgumentCount {get {return 0;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                MutexResource mutexResource= new MutexResource();
                int mutexHandle= stack.Parent.Script.ResourceManager.Register(mutexResource);
                return new Int(mutexHandle);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Create a mutex and return a handle for it.
Use DeleteMutex() to delete the mutex when you are done using it.",
                    null, 
                    new FunctionDescription.Parameter("newMutex",          Type,      "(handle for) the newly created mutex")
					);}
            }

        }

        /// <summary>
        /// Unregisters the handle first, then disposes the mutex and discards any exception from
        /// disposal. A handle that does not resolve to a mutex is ignored.
        /// </summary>
        public class DeleteMutex : Function
        {
            public DeleteMutex() : base("DeleteMutex", Value.Types.Void) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int mutexHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(mutexHandle);
                MutexResource mutex= resource as MutexResource;

                if(mutex!=null)
                {
                    stack.Parent.Script.ResourceManager.Unregister(mutexHandle);
                    try {mutex.Dispose();}
                    catch(Exception){}
                }

                return new Void();
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Delete the given mutex.",
                    new System.Collections.Generic.List<FunctionDescription.Parameter>
                    {
                        new FunctionDescription.Parameter("mutex",           Value.Types.Int, "(handle for) the mutex"),
                    }, 
                    new FunctionDescription.Parameter("",                    Type      )
					);}
            }

        }

        /// <summary>
        /// Waits up to the given time to take the mutex and reports whether it did.
        /// </summary>
        public class LockMutex : Function
        {
            public LockMutex() : base("LockMutex", Value.Types.Bool) {}
            public override int ArgumentCount {get {return 2;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                // Popped last first: LockMutex(m, 1000) pops 1000, then m.
                int waitMs= stack.PopInt().Value;
                int mutexHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(mutexHandle);
                MutexResource mutex= resource as MutexResource;

                bool result= false;
                if(mutex!=null)
                {
                    // Obtain the mutex
                    try
                    {
                        // Any exception from the wait is swallowed and leaves result false, so the
                        // script sees it the same as a timeout; an unknown handle also gives
                        // false.
                        result= mutex.WaitOne(waitMs);
                    }
                    catch(Exception){}
                }
                return new Bool(result);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Lock on the given mutex.
Always ReleaseMutex() the given mutex after locking it.",
                    new System.Collections.Generic.List<FunctionDescription.Parameter>
                    {
                        new FunctionDescription.Parameter("mutex",           Value.Types.Int, "(handle for) the mutex"),
                        new FunctionDescription.Parameter("millisecondsTimeout", Value.Types.Int, "lock wait timeout"),
                    }, 
                    new FunctionDescription.Parameter("success",             Type,  "if false, a lock timeout occurred")
					);}
            }

        }

        /// <summary>
        /// Releases a mutex taken with LockMutex; an unknown handle is ignored.
        /// </summary>
        public class ReleaseMutex : Function
        {
            public ReleaseMutex() : base("ReleaseMutex", Value.Types.Void) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int mutexHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(mutexHandle);
                MutexResource mutex= resource as MutexResource;

                if(mutex!=null)
                {
                    // Release the mutex
                    try
                    {
                        // Exceptions are discarded, so a failed release is not visible to the
                        // script.
                        mutex.ReleaseMutex();
                    }
                    catch(Exception){}
                }

                return new Void();
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Release the previously locked mutex.",
                    new System.Collections.Generic.List<FunctionDescription.Parameter>
                    {
                        new FunctionDescription.Parameter("mutex",           Value.Types.Int, "(handle for) the mutex"),
                    }, 
                    new FunctionDescription.Parameter("",                    Type       )
					);}
            }

        }


        /// <summary>
        /// Creates an event and returns its handle; it stays registered until DeleteEvent.
        /// </summary>
        public class CreateEvent : Function
        {
            public CreateEvent() : base("CreateEvent", Value.Types.Int) {}
            public override int ArgumentCount {get {return 0;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                // With false and ManualReset, the event starts unsignaled, and once set it stays
                // set until ResetEvent. While set, every WaitForEvent call returns true.
                EventResource eventResource= new EventResource(false, EventResetMode.ManualReset);
                int eventHandle= stack.Parent.Script.ResourceManager.Register(eventResource);
                return new Int(eventHandle);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Create a new event object.
The new event will be initially Reset, and manual reset.
Use DeleteEvent() to delete the event when you are done using it.",
                    null, 
                    new FunctionDescription.Parameter("event",          Type,      "(handle for) the newly created event")
					);}
            }

        }

        /// <summary>
        /// Unregisters the handle, then disposes the event and ignores any disposal exception.
        /// Handles of other types are ignored.
        /// </summary>
        public class DeleteEvent : Function
        {
            public DeleteEvent() : base("DeleteEvent", Value.Types.Void) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int eventHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(eventHandle);
                EventResource eventResource= resource as EventResource;

                if(eventResource!=null)
                {
                    stack.Parent.Script.ResourceManager.Unregister(eventHandle);
                    try {eventResource.Dispose();}
                    catch(Exception){}
                }

                return new Void();
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Delete the given event object.",
                    new System.Collections.Generic.List<FunctionDescription.Parameter>
                    {
                        new FunctionDescription.Parameter("event",           Value.Types.Int, "(handle for) the event"),
                    }, 
                    new FunctionDescription.Parameter("",                    Type       )
					);}
            }

        }

        /// <summary>
        /// Signals the event; being manual-reset, it stays signaled until ResetEvent. Any exception
        /// is discarded.
        /// </summary>
        public class SetEvent : Function
        {
            public SetEvent() : base("SetEvent", Value.Types.Void) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int eventHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(eventHandle);
                EventResource eventResource= resource as EventResource;

                if(eventResource!=null)
                {
                    try
                    {
                        eventResource.Set();
                    }
                    catch(Exception){}
                }

                return new Void();
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Set the given event object.",
                    new System.Collections.Generic.List<FunctionDescription.Parameter>
                    {
                        new FunctionDescription.Parameter("event",           Value.Types.Int, "(handle for) the event"),
                    }, 
                    new FunctionDescription.Parameter("",                    Type       )
					);}
            }

        }

        /// <summary>
        /// Returns the event to unsignaled, so later WaitForEvent calls wait until the next
        /// SetEvent or until their timeout.
        /// </summary>
        public class ResetEvent : Function
        {
            public ResetEvent() : base("ResetEvent", Value.Types.Void) {}
            public override int ArgumentCount {get {return 1;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                int eventHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(eventHandle);
                EventResource eventResource= resource as EventResource;

                if(eventResource!=null)
                {
                    try
                    {
                            eventResource.Reset();
                    }
                    catch(Exception){}
                }

                return new Void();
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Reset the given event object.",
                    new System.Collections.Generic.List<FunctionDescription.Parameter>
                    {
                        new FunctionDescription.Parameter("event",           Value.Types.Int, "(handle for) the event"),
                    }, 
                    new FunctionDescription.Parameter("",                    Type       )
					);}
            }

        }

        /// <summary>
        /// Waits up to the given time for the event to be set and returns true if it was.
        /// </summary>
        public class WaitForEvent : Function
        {
            public WaitForEvent() : base("WaitForEvent", Value.Types.Bool) {}
            public override int ArgumentCount {get {return 2;}}
            public override Value GetValue(EvaluatorStack stack)
            {
                // Popped last first: WaitForEvent(e, 250) pops 250, then e.
                int waitMs= stack.PopInt().Value;
                int eventHandle= stack.PopInt().Value;

                Resource resource= stack.Parent.Script.ResourceManager.Find(eventHandle);
                EventResource eventResource= resource as EventResource;

                bool result= false;
                if(eventResource!=null)
                {
                    // Wait for event
                    try
                    {
                        // An exception during the wait leaves result false, which the script
                        // cannot tell apart from a timeout or an unknown handle.
                        result= eventResource.WaitOne(waitMs);
                    }
                    catch(Exception){}
                }
                return new Bool(result);
            }
            public override FunctionDescription Description
            {
                get {return new FunctionDescription(this, 
@"Wait for the given event signal (wait for Set).",
                    new System.Collections.Generic.List<FunctionDescription.Parameter>
                    {
                        new FunctionDescription.Parameter("event",           Value.Types.Int, "(handle for) the event"),
                        new FunctionDescription.Parameter("millisecondsTimeout", Value.Types.Int, "wait timeout time in milliseconds"),
                    }, 
                    new FunctionDescription.Parameter("success",             Type, "if false, a wait timeout occurred"     )
					);}
            }

        }
    }
}
