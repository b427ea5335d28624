/*
 * Wraps a Declarator as a token of type Declarator. Text is read from the wrapped declarator on
 * each call, and the Declarator property returns that same instance.
 */
using System;

namespace Scripting
{
    public class DeclaratorToken : Token
    {
    	public DeclaratorToken( Declarator declarator )
		{
			_declarator = declarator;
		}
		
    	public override Types Type { get { return Types.Declarator; } }
    	
    	public override string Text { get { return _declarator.Text; } }
    	
		private Declarator _declarator;
		public Declarator Declarator { get { return _declarator; } }
    }
}
