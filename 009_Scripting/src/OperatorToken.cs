/*
 * Wraps an Operator as a token of type Operator. Text is the operator's own Text, and the Operator
 * property returns the wrapped instance.
 */
using System;

namespace Scripting
{
    public class OperatorToken : Token
    {
    	public OperatorToken( Operator oper )
		{
			_operator = oper;
		}
		
    	public override Types Type { get { return Types.Operator; } }
    	
    	public override string Text { get { return _operator.Text; } }
    	
		private Operator _operator;
		public Operator Operator { get { return _operator; } }
    }
}
