/*
 * An Identifier subtype for functions and named constants. ArgumentCount and IsConstant tell the
 * parser how many arguments to read and whether to expect parentheses at all. Compiling emits a
 * FunctionReference by name rather than the function itself.
 */
using System;

namespace Scripting
{
	public class Function : Identifier
	{
		public Function(string name, Value.Types type) : base(name, type) { 
		}

		public virtual int ArgumentCount { get { return 0; } }
		public bool HasArguments()
		{
			return ArgumentCount > 0;
		}

		public virtual bool IsConstant()
		{
			return false;
		}

		public override void Compile(PostfixExpression postfixExpression)
		{
			postfixExpression.Add(new FunctionReference(Name, IsConstant()));
		}

		public override string ToString()
		{
			return string.Format("{0}{1}", Name, IsConstant() ? "" : "()");
		}

		public virtual FunctionDescription Description
		{
			get
			{
				// A constant's description includes its current value, obtained by calling
				// GetValue with a null stack.
				if (IsConstant())
					return new FunctionDescription(this, string.Format("Constant value {0} (= {1} {2})", Name, Declarator.GetTypeText(Type, Value.Types.Invalid), GetValue(null)), null, new FunctionDescription.Parameter(Name, Type, "", "", Value.Types.Invalid));
				return new FunctionDescription(this, string.Format("Function with {0} arguments", ArgumentCount), null, new FunctionDescription.Parameter(Name, Type, "", "", Value.Types.Invalid));
			}
		}
	}
}
