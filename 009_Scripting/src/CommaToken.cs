/*
 * Token for a comma separator, with type Comma and text ",".
 */
using System;

namespace Scripting
{
    public class CommaToken : Token
    {
    	public override Types Type { get { return Types.Comma; } }
    	
    	public override string Text { get { return ','.ToString(); } }
    }
}
