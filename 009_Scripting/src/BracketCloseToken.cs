/*
 * Token for a closing square bracket, with type BracketClose and text "]".
 */
using System;

namespace Scripting
{
    public class BracketCloseToken : Token
    {
    	public override Types Type { get { return Types.BracketClose; } }
    	
    	public override string Text { get { return ']'.ToString(); } }
    }
}
