using System.Collections.Generic;

namespace Scripting
{
	/// <summary>
	/// A specialized container for for loop statements
	/// </summary>
	public class ForContainer : LoopContainer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		public ForContainer(Container parent) : base(parent) { }

		/// <summary>
		/// Construct a new ForContainer object using the specified statements
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected ForContainer(Container parent, List<Statement> statements)
			 : base(parent, statements)
		{
		}

		/// <summary>
		/// Create a new ForContainer with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			// The copy is a ForContainer, so it keeps the loop's break and continue handling.
			return new ForContainer(parent, Statements);
		}
	}
}
