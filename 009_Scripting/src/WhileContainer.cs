using System.Collections.Generic;

namespace Scripting
{
	/// <summary>
	/// A specialized container for while loop statements
	/// </summary>
	public class WhileContainer : LoopContainer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		public WhileContainer(Container parent) : base(parent) { }

		/// <summary>
		/// Construct a new Container object using the specified statements
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected WhileContainer(Container parent, List<Statement> statements)
			 : base(parent, statements)
		{
		}

		/// <summary>
		/// Create a new Container with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			// Copies the statements under the new parent, keeping the loop behaviour.
			return new WhileContainer(parent, Statements);
		}
	}
}
