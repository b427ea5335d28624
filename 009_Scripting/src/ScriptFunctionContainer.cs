using System;

namespace Scripting
{
	/// <summary>
	/// A container where the script member function statements declarations go
	/// </summary>
	public class ScriptFunctionContainer : Container
	{
		/// <summary>
		/// Function name
		/// </summary>
		private string _name;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="name">Function name</param>
		public ScriptFunctionContainer(Container parent, string name) : base(parent)
		{
			_name = name;
		}

		/// <summary>
		/// Add a statement
		/// </summary>
		/// <param name="statement">The statement to add</param>
		public override void AddStatement(Statement statement)
		{
			throw new Exception("ScriptFunctionContainer.AddStatement(): Forbidden");
		}

		/// <summary>
		/// Create a new Container with the same propoerties
		/// </summary>
		/// <param name="parent">Parent</param>
		/// <returns>The new statement</returns>
		public override Statement New(Container parent)
		{
			// Only the name is copied; any declarations are not.
			return new ScriptFunctionContainer(parent, _name);
		}

		/// <summary>
		/// Get the string representation
		/// </summary>
		/// <returns>The string representation</returns>
		public override string ToString()
		{
			return string.Format("{0}( {1} ) -> {2}", this.GetType().ToString().Replace("Scripting.", ""), _name, this.Parent);
		}
	}
}
