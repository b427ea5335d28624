/*
 * Token for a statement terminator, with type Semicolon and text ";".
 */
using System;

namespace Scripting
{
    public class SemicolonToken : Token
    {
    	public override Types Type { get { return Types.Semicolon; } }
    	
    	public override string Text { get { return ';'.ToString(); } }
    }
}
