/*
 * Token for an opening brace, with type AccoladeOpen and text "{".
 */
using System;

namespace Scripting
{
    public class AccoladeOpenToken : Token
    {
    	public override Types Type { get { return Types.AccoladeOpen; } }
    	
    	public override string Text { get { return '{'.ToString(); } }
    }
}
