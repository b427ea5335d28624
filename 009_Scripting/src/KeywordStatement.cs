/*
 * Break, Continue and Return statements each copy themselves onto a new parent with New. At run
 * time they call the matching method on their parent Container, and they write themselves back as
 * indented script text ending in a semicolon.
 */
using System;
using System.Text;

namespace Scripting
{
    public class Break : Statement
    {
        public Break(Container parent) : base(parent)
        {
        }

        public override Statement New(Container parent)
        {
            return new Break(parent);
        }

        public override void Run()
        {
            Parent.Break();
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1};\n", Indent(indentLevel), "break");
        }
    }

    public class Continue : Statement
    {
        public Continue(Container parent) : base(parent)
        {
        }

        public override Statement New(Container parent)
        {
            return new Continue(parent);
        }

        public override void Run()
        {
            Parent.Continue();
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1};\n", Indent(indentLevel), "continue");
        }
    }

    public class Return : Statement
    {
        /// <summary>
        /// Optional expression; null means a bare return, which hands the parent a Void value.
        /// </summary>
        PostfixExpression _returnValue;
        public Return(Container parent, PostfixExpression returnValue = null) : base(parent)
        {
            _returnValue = returnValue;
        }

        public override Statement New(Container parent)
        {
            // Copies the expression for the new parent too; if New gives back something that is
            // not a PostfixExpression, the as cast yields null and the copy becomes a bare return.
            PostfixExpression returnValue = _returnValue == null ? null : _returnValue.New(parent) as PostfixExpression;
            return new Return(parent, returnValue);
        }

        public override void Run()
        {
            // The expression is evaluated each time the statement runs, not when it is built.
            Parent.Return(_returnValue == null ? (Value)new Void() : _returnValue.Evaluate());
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1}{2};\n", Indent(indentLevel), "return", _returnValue == null ? "" : string.Format(" {0}", _returnValue));
        }
    }
}
