/*
 * Token for a closing parenthesis, with type ParenthClose and text ")".
 */
using System;

namespace Scripting
{
    public class ParenthCloseToken : Token
    {
    	public override Types Type { get { return Types.ParenthClose; } }
    	
    	public override string Text { get { return ')'.ToString(); } }
    }
}
