/*
 * Token for a closing brace, with type AccoladeClose and text "}".
 */
using System;

namespace Scripting
{
    public class AccoladeCloseToken : Token
    {
    	public override Types Type { get { return Types.AccoladeClose; } }
    	
    	public override string Text { get { return '}'.ToString(); } }
    }
}
