/*
 * Token of type InvalidChar that holds one character; Text turns that character into a one-letter
 * string.
 */
using System;

namespace Scripting
{
    public class InvalidCharToken : Token
    {
    	public InvalidCharToken( char ch )
		{
			_char = ch;
		}
		
    	public override Types Type { get { return Types.InvalidChar; } }
    	
    	public override string Text { get { return _char.ToString(); } }
    	
		private char _char;
		public char Char { get { return _char; } }
    }
}
