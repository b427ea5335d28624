using System;
using System.Collections.Generic;

namespace Scripting
{
	/// <summary>
	/// A container where the script member function statements go
	/// </summary>
	public class ScriptFunctionBodyContainer : VisibleContainer
	{
		/// <summary>
		/// An abort request
		/// </summary>
		private bool _isAbortRequest;
		/// <summary>
		/// A return
		/// </summary>
		private bool _isReturn;
		/// <summary>
		/// The return value
		/// </summary>
		private Value _returnValue = new Void();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		public ScriptFunctionBodyContainer(Container parent) : base(parent) { }

		/// <summary>
		/// Construct a new ScriptFunctionBodyContainer object using the specified statements
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected ScriptFunctionBodyContainer(Container parent, List<Statement> statements)
			 : base(parent, statements)
		{
		}

		/// <summary>
		/// Create a new ScriptFunctionBodyContainer with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			return new ScriptFunctionBodyContainer(parent, Statements);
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
		/// <returns>True when an abort was requested here or in the parent</returns>
		public override bool IsAbort() { return _isAbortRequest || Parent.IsAbort(); }
		/// <summary>
		/// Determine if we can return
		/// </summary>
		/// <returns>True</returns>
		public override bool CanReturn() { return true; }
		/// <summary>
		/// Request to leave the function
		/// </summary>
		public override void Return(Value returnValue) { _returnValue = returnValue; _isReturn = true; }
		/// <summary>
		/// Determine if a return was requested
		/// </summary>
		/// <returns>True when a return was requested</returns>
		public override bool IsReturn() { return _isReturn; }
		/// <summary>
		/// Get the return value
		/// </summary>
		public override Value ReturnValue { get { return _returnValue; } }
	}
}
