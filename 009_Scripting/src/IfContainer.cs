using System.Collections.Generic;
using System.Text;

namespace Scripting
{
	/// <summary>
	/// A specialized container for the if-statement
	/// </summary>
	public class IfContainer : VisibleContainer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		public IfContainer(Container parent) : base(parent) { }

		/// <summary>
		/// Construct a new IfContainer object using the specified statements
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected IfContainer(Container parent, List<Statement> statements)
			 : base(parent, statements)
		{
		}

		/// <summary>
		/// Create a new IfContainer with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			return new IfContainer(parent, Statements);
		}

		/// <summary>
		/// Decompile the statement
		/// </summary>
		/// <param name="sb">The string buffer to write to</param>
		/// <param name="indentLevel">The indent level of the first line</param>
		public override void Decompile(StringBuilder sb, int indentLevel)
		{
			// If the only child is already a braced block, it is written on its own so that braces
			// are not doubled.
			if (Statements.Count == 1 && Statements[0] is VisibleContainer)
			{
				Statements[0].Decompile(sb, indentLevel);
				return;
			}
			base.Decompile(sb, indentLevel);
		}
	}
}
