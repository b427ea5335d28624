using System.Collections.Generic;

namespace Scripting
{
	/// <summary>
	/// This container can be used to run a script member function.
	/// </summary>
	public class ScriptContainer : Container
	{
		/// <summary>
		/// Script
		/// </summary>
		private Script _script;
		/// <summary>
		/// An abort request
		/// </summary>
		private bool _isAbortRequest;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="script">Script</param>
		/// <param name="parent">Parent</param>
		public ScriptContainer(Script script, Container parent) : base(parent)
		{
			_script = script;
		}

		/// <summary>
		/// Construct a new ScriptContainer object using the specified statements
		/// </summary>
		/// <param name="script">Script</param>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected ScriptContainer(Script script, Container parent, List<Statement> statements)
			 : base(parent, statements)
		{
			_script = script;
		}

		/// <summary>
		/// Determine if we can abort
		/// </summary>
		/// <returns>True</returns>
		public override bool CanAbort() { return true; }
		/// <summary>
		/// Request to stop this ScriptContainer
		/// </summary>
		public override void AbortRequest() { _isAbortRequest = true; }
		/// <summary>
		/// Determine if an abort was requested
		/// </summary>
		/// <returns>True when an abort was requested</returns>
		public override bool IsAbort() { return _isAbortRequest; }
		/// <summary>
		/// Reset an abort request
		/// </summary>
		public override void ResetAbort() { _isAbortRequest = false; }

		/// <summary>
		/// Create a new ScriptContainer with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			// The copy is given the parent argument.
			return new ScriptContainer(_script, parent, Statements);
		}

		/// <summary>
		/// Call a script functions with a given name
		/// </summary>
		/// <param name="name">The function name</param>
		/// <param name="stack">The evaluator stack</param>
		/// <returns>The function's return value</returns>
		public Value CallFunction(string name, EvaluatorStack stack)
		{
			// The container is run first so that its declarations, including the function, are
			// present before the lookup; a missing name or one that is not a function fails at the
			// cast.
			Run();
			return (GetIdentifier(name) as Function).GetValue(stack);
		}

		/// <summary>
		/// Get the script object
		/// </summary>
		public override Script Script { get { return _script; } }
	}
}
