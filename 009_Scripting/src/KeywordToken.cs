/*
 * Wraps a Keyword as a token of type Keyword. Text is the keyword's own Text, and the Keyword
 * property returns the wrapped instance.
 */
using System;

namespace Scripting
{
    public class KeywordToken : Token
    {
    	public KeywordToken( Keyword keyword )
		{
			_keyword = keyword;
		}
		
    	public override Types Type { get { return Types.Keyword; } }
    	
    	public override string Text { get { return _keyword.Text; } }
    	
		private Keyword _keyword;
		public Keyword Keyword { get { return _keyword; } }
    }
}
