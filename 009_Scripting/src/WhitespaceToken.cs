/*
 * Token of type Whitespace; it does not override Text, so Text stays null.
 */
using System;

namespace Scripting
{
    public class WhitespaceToken : Token
    {
    	public override Types Type { get { return Types.Whitespace; } }
    }
}
