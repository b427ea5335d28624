/*
 * Token of type Comment; it does not override Text, so Text stays null.
 */
using System;

namespace Scripting
{
    public class CommentToken : Token
    {
    	public override Types Type { get { return Types.Comment; } }
    }
}
