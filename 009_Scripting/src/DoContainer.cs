using System.Collections.Generic;

namespace Scripting
{
	/// <summary>
	/// A specialized container for do loop statements
	/// </summary>
	public class DoContainer : LoopContainer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		public DoContainer(Container parent) : base(parent) { }

		/// <summary>
		/// Construct a new Container object using the specified statements
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="statements">Statements to copy to this container</param>
		protected DoContainer(Container parent, List<Statement> statements)
			 : base(parent, statements)
		{
		}

		/// <summary>
		/// Create a new DoContainer with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			// Copies the statements under the new parent, keeping the loop behaviour.
			return new DoContainer(parent, Statements);
		}
	}
}
