using System.Collections.Generic;
using System.Text;

namespace Scripting
{
	/// <summary>
	/// A specialized container for loops
	/// </summary>
	public class LoopContainer : VisibleContainer
	{
		/// <summary>
		/// A break request
		/// </summary>
		private bool _isBreak;
		/// <summary>
		/// A continue
		/// </summary>
		private bool _isContinue;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		public LoopContainer(Container parent) : base(parent) { }

		/// <summary>
		/// Construct a new LoopContainer object using the specified statements
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected LoopContainer(Container parent, List<Statement> statements)
			 : base(parent, statements)
		{
		}

		/// <summary>
		/// Determine if we can break
		/// </summary>
		/// <returns>True</returns>
		public override bool CanBreak() { return true; }

		/// <summary>
		/// Request to break this container
		/// </summary>
		public override void Break() { _isBreak = true; }

		/// <summary>
		/// Determine if a break was requested
		/// </summary>
		/// <returns>True when a break was requested</returns>
		public override bool IsBreak() { return _isBreak; }

		/// <summary>
		/// Determine if we can continue
		/// </summary>
		/// <returns>True</returns>
		public override bool CanContinue() { return true; }

		/// <summary>
		/// Request to continue this container
		/// </summary>
		public override void Continue() { _isContinue = true; }

		/// <summary>
		/// Determine if a continue was requested
		/// </summary>
		/// <returns>True when a continue was requested</returns>
		public override bool IsContinue() { return _isContinue; }

		/// <summary>
		/// Decompile the statement
		/// </summary>
		/// <param name="sb">The string buffer to write to</param>
		/// <param name="indentLevel">The indent level of the first line</param>
		public override void Decompile(StringBuilder sb, int indentLevel)
		{
			// As in IfContainer, a single braced child is written directly to avoid a second pair
			// of braces.
			if (Statements.Count == 1 && Statements[0] is VisibleContainer)
			{
				Statements[0].Decompile(sb, indentLevel);
				return;
			}
			base.Decompile(sb, indentLevel);
		}
	}
}
