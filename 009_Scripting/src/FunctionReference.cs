/*
 * A compiled by-name function reference that is resolved each time it is evaluated; a
 * ScriptFunction is called through a fresh instance from New() rather than directly.
 */
namespace Scripting
{
	public class FunctionReference : IdentifierReference
	{
		public FunctionReference(string name, bool isConstant) : base(name)
		{
			_isConstant = isConstant;
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Function function = GetIdentifier(stack) as Function;
			if (function is ScriptFunction)
				return (function as ScriptFunction).New().GetValue(stack);
			return function.GetValue(stack);
		}

		public override string ToString()
		{
			return string.Format("{0}{1}", Name, _isConstant ? "" : "()");
		}

		private bool _isConstant;
	}
}
