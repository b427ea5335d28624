/*
 * Token for an opening parenthesis, with type ParenthOpen and text "(".
 */
using System;

namespace Scripting
{
    public class ParenthOpenToken : Token
    {
    	public override Types Type { get { return Types.ParenthOpen; } }
    	
    	public override string Text { get { return '('.ToString(); } }
    }
}
