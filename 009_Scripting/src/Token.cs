using System;

namespace Scripting
{
    /// <summary>
    /// Base class for tokens; subclasses override Type and, when they have source text, Text.
    /// </summary>
    public class Token
    {
    	public enum Types // if you change this list, make sure to update child ones and also overrides below accordingly
    	{
			None,
			Whitespace,
			Comment,
    		Declarator,
    		Keyword,
			Identifier,
			Value,
			Operator,
			ParenthOpen,
			ParenthClose,
    		BracketOpen,
    		BracketClose,
    		AccoladeOpen,
    		AccoladeClose,
    		Comma,
    		Semicolon,
    		InvalidChar,
			ExpressionStart
    	}
    	
    	public virtual Types Type { get { return Types.None; } }
    	
    	/// <summary>
    	/// Returns true if this token matches any listed type; an empty array always gives false.
    	/// </summary>
    	public bool HasType( Types[] types )
    	{
    		foreach( Token.Types type in types )
    		{
    			// ExpressionStart is never returned by Type, so it only works as a pseudo type in
    			// this match.
    			if( type == Types.ExpressionStart ) // map expression start to the tokens that can start an expression
    			{
    				if( Type == Types.Identifier || Type == Types.Value || Type == Types.Operator || Type == Types.ParenthOpen )
    					return true;
    			}
    			else if( Type == type )
    				return true;
    		}
    		return false;
    	}
    	
		public virtual string Text { get { return null; } }
	}
}
