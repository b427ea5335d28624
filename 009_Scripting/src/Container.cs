using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Scripting
{
	/// <summary>
	/// A container handles statements and keeps identifiers.
	/// </summary>
	public class Container : Statement
	{
		/// <summary>
		/// The identifiers
		/// </summary>
		private Dictionary<string, Identifier> _identifiers = new Dictionary<string, Identifier>();

		/// <summary>
		/// The statements
		/// </summary>
		private List<Statement> _statements = new List<Statement>();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		public Container(Container parent) : base(parent) { }

		/// <summary>
		/// Construct a new Container object using the specified statements
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected Container(Container parent, List<Statement> statements) : base(parent)
		{
			// Each statement is recreated with this container as its parent, so the copy does not
			// share statement objects with the source.
			foreach (Statement statement in statements)
			{
				AddStatement(statement.New(this));
			}
		}

		/// <summary>
		/// Get the identifiers
		/// </summary>
		protected Dictionary<string, Identifier> Identifiers
		{
			get { return _identifiers; }
		}

		/// <summary>
		/// Add the identifier
		/// </summary>
		/// <param name="identifier">Identifier to add</param>
		public virtual void AddIdentifier(Identifier identifier)
		{
			// The lookup goes up through all parents, so a name declared in any enclosing scope
			// cannot be declared again here; shadowing is not allowed.
			if (GetIdentifier(identifier.Name) != null)
			{
				throw new ScriptingException(string.Format("Can't declare identifier \"{0}\", it is already declared", identifier.Name));
			}
			_identifiers.Add(identifier.Name, identifier);
		}

		/// <summary>
		/// Remove the identifier
		/// </summary>
		/// <param name="identifierName">Identifier to remove</param>
		public virtual void RemoveIdentifier(string identifierName)
		{
			// Dictionary.Remove returns false for a missing key instead of throwing; the removal
			// then continues into every ancestor.
			try
			{
				_identifiers.Remove(identifierName);
			}
			catch (Exception)
			{
			}
			if (Parent != null)
			{
				Parent.RemoveIdentifier(identifierName);
			}
		}

		/// <summary>
		/// Get the identifier
		/// </summary>
		/// <param name="name">The identifier name</param>
		/// <returns>The identifier</returns>
		public virtual Identifier GetIdentifier(string name)
		{
			Identifier identifier;
			if (_identifiers.TryGetValue(name, out identifier))
			{
				return identifier;
			}
			// The root container overrides this method and returns null, which ends the parent
			// chain.
			return Parent.GetIdentifier(name);
		}

		/// <summary>
		/// Get the statements
		/// </summary>
		protected List<Statement> Statements
		{
			get { return _statements; }
		}

		/// <summary>
		/// Add a statement
		/// </summary>
		/// <param name="statement">The statement to add</param>
		public virtual void AddStatement(Statement statement)
		{
			_statements.Add(statement);
		}

		/// <summary>
		/// Initialize contained statements
		/// </summary>
		public override void Initialize()
		{
			foreach (Statement statement in Statements)
			{
				statement.Initialize();
			}
		}

		/// <summary>
		/// Create a new Container with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			return new Container(parent, this.Statements);
		}

		/// <summary>
		/// Run this container
		/// </summary>
		public override void Run()
		{
			foreach (Statement statement in _statements)
			{
				statement.Run();
				// Stops the block as soon as any enclosing container reports abort, break,
				// continue or return, so the statements that follow are skipped.
				if (IsInterrupt(true, true, true, true))
				{
					break;
				}
			}
		}
		/// <summary>
		/// Determine if we can abort
		/// </summary>
		/// <returns>False</returns>
		public virtual bool CanAbort() { return false; }
		/// <summary>
		/// Request to stop this Container
		/// </summary>
		public virtual void AbortRequest() { Parent.AbortRequest(); }
		/// <summary>
		/// Determine if an abort was requested
		/// </summary>
		/// <returns>The parent's abort state</returns>
		public virtual bool IsAbort() { return Parent.IsAbort(); }
		/// <summary>
		/// Reset an abort request
		/// </summary>
		public virtual void ResetAbort() { Parent.ResetAbort(); }
		/// <summary>
		/// Determine if we can break
		/// </summary>
		/// <returns>False</returns>
		public virtual bool CanBreak() { return false; }
		/// <summary>
		/// Request to break from a loop
		/// </summary>
		public virtual void Break() { Parent.Break(); }
		/// <summary>
		/// Determine if a break was requested
		/// </summary>
		/// <returns>The parent's break state</returns>
		public virtual bool IsBreak() { return Parent.IsBreak(); }
		/// <summary>
		/// Determine if we can continue
		/// </summary>
		/// <returns>False</returns>
		public virtual bool CanContinue() { return false; }
		/// <summary>
		/// Request to continue a loop
		/// </summary>
		public virtual void Continue() { Parent.Continue(); }
		/// <summary>
		/// Determine if a continue was requested
		/// </summary>
		/// <returns>The parent's continue state</returns>
		public virtual bool IsContinue() { return Parent.IsContinue(); }
		/// <summary>
		/// Determine if we can return
		/// </summary>
		/// <returns>False</returns>
		public virtual bool CanReturn() { return false; }
		/// <summary>
		/// Request to leave a function abruptly
		/// </summary>
		public virtual void Return(Value returnValue) { Parent.Return(returnValue); }
		/// <summary>
		/// Determine if a return was requested
		/// </summary>
		/// <returns>The parent's return state</returns>
		public virtual bool IsReturn() { return Parent.IsReturn(); }
		/// <summary>
		/// Get the return value
		/// </summary>
		public virtual Value ReturnValue { get { return null; } }
		/// <summary>
		/// Determine if we must interrupt
		/// </summary>
		/// <param name="checkAbort">Checkfor abort</param>
		/// <param name="checkBreak">Check for break</param>
		/// <param name="checkContinue">Check for continue</param>
		/// <param name="checkReturn">Check for return</param>
		public bool IsInterrupt(bool checkAbort, bool checkBreak, bool checkContinue, bool checkReturn)
		{
			// Walks from this container up to the root; a flag counts only on a container that
			// owns that kind of control, meaning its Can method returns true.
			for (Container container = this; container != null; container = container.Parent)
			{
				if ((checkAbort && container.CanAbort() && container.IsAbort()) ||
					(checkBreak && container.CanBreak() && container.IsBreak()) ||
					(checkContinue && container.CanContinue() && container.IsContinue()) ||
					(checkReturn && container.CanReturn() && container.IsReturn()))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Decompile the statement
		/// </summary>
		/// <param name="sb">The string buffer to write to</param>
		/// <param name="indentLevel">The indent level of the first line</param>
		public override void Decompile(StringBuilder sb, int indentLevel)
		{
			bool lastWasWhitespace = false;
			foreach (Statement statement in _statements)
			{
				// A blank line is written if this statement asks for space before it or the
				// previous one asked for space after it, but only one line even when both do.
				if (statement.WhitespaceBeforeStatement() || lastWasWhitespace)
				{
					sb.AppendLine();
				}
				statement.Decompile(sb, indentLevel);
				lastWasWhitespace = statement.WhitespaceAfterStatement();
			}
		}

		/// <summary>
		/// Get the script object
		/// </summary>
		public virtual Script Script { get { return Parent.Script; } }

		/// <summary>
		/// Get the string representation
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString()
		{
			// Each container prints its parent in turn, so the result shows the whole chain up to
			// the root.
			return string.Format("{0} -> {1}", this.GetType().ToString().Replace("Scripting.", ""), this.Parent);
		}

		/// <summary>
		/// Get the function descriptions that are valid in this container
		/// </summary>
		public Dictionary<string, FunctionDescription> GetFunctionDescriptions()
		{
			Dictionary<string, FunctionDescription> functionDescriptions = new Dictionary<string, FunctionDescription>();
			GetFunctionDescriptions(functionDescriptions);
			return functionDescriptions;
		}

		/// <summary>
		/// Get the function descriptions that are valid in this container
		/// </summary>
		public void GetFunctionDescriptions(Dictionary<string, FunctionDescription> functionDescriptions)
		{
			foreach (var kv in _identifiers)
			{
				if (kv.Value is Function)
				{
					FunctionDescription functionDescription = (kv.Value as Function).Description;
					// Add throws on a duplicate key, which relies on names being unique along the
					// chain, as AddIdentifier enforces.
					functionDescriptions.Add(kv.Key, functionDescription);
				}
			}
			if (this.Parent != null)
			{
				this.Parent.GetFunctionDescriptions(functionDescriptions);
			}
		}
	}
}
