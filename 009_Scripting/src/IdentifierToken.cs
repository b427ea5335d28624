/*
 * Token of type Identifier that holds a name and returns it unchanged both as Text and as Name.
 */
using System;

namespace Scripting
{
    public class IdentifierToken : Token
    {
    	public IdentifierToken( string name )
		{
			_name = name;
		}
		
    	public override Types Type { get { return Types.Identifier; } }
    	
    	public override string Text { get { return _name; } }
    	
		private string _name;
		public string Name { get { return _name; } }
    }
}
