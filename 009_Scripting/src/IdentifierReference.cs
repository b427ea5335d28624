namespace Scripting
{
    /// <summary>
    /// A lookup of an identifier somewhere in a container or the whole script.
    /// </summary>
    public class IdentifierReference : Evaluator
    {
        private string _name;
        public string Name
        {
            get { return _name; }
        }

        public IdentifierReference(string name)
        {
            _name = name;
        }

		/// <summary>
		/// Resolves the name through the stack's parent container at evaluation time, not when the
		/// reference was built.
		/// </summary>
		protected Identifier GetIdentifier(EvaluatorStack stack)
		{
			return stack.Parent.GetIdentifier(_name);
		}

        public override Value GetValue(EvaluatorStack stack)
        {
            return GetIdentifier(stack).GetValue(stack);
        }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }
}
