/*
 * Token for an opening square bracket, with type BracketOpen and text "[".
 */
using System;

namespace Scripting
{
    public class BracketOpenToken : Token
    {
    	public override Types Type { get { return Types.BracketOpen; } }
    	
    	public override string Text { get { return '['.ToString(); } }
    }
}
