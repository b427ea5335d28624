using System.Collections.Generic;
using System.Text;

namespace Scripting
{
	/// <summary>
	/// A visible container is a container that must be visualized in the decompiler
	/// </summary>
	public class VisibleContainer : Container
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		public VisibleContainer(Container parent) : base(parent) { }

		/// <summary>
		/// Construct a new Container object using the specified statements
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected VisibleContainer(Container parent, List<Statement> statements)
			 : base(parent, statements)
		{
		}

		/// <summary>
		/// Create a new VisibleContainer with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			return new VisibleContainer(parent, Statements);
		}

		/// <summary>
		/// Decompile the statement
		/// </summary>
		/// <param name="sb">The string buffer to write to</param>
		/// <param name="indentLevel">The indent level of the first line</param>
		public override void Decompile(StringBuilder sb, int indentLevel)
		{
			// The braces are written around the child statements, which are indented one level
			// deeper.
			sb.AppendFormat("{0}{1}\n", Indent(indentLevel), "{");
			base.Decompile(sb, indentLevel + 1);
			sb.AppendFormat("{0}{1}\n", Indent(indentLevel), "}");
		}
	}
}
