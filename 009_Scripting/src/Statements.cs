using System;
using System.Text;

namespace Scripting
{
    /// <summary>
    /// Base type holding the owning container; it cannot be run through Run(Container) on its own
    /// because its New throws.
    /// </summary>
    public class Statement
    {
        private Container _parent;

        public Statement(Container parent)
        {
            _parent = parent;
        }

        public Container Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Runs a fresh copy bound to parent rather than this instance, so the stored statement
        /// acts as a template. A subclass that does not override New makes this throw.
        /// </summary>
        public virtual void Run(Container parent)
        {
            New(parent).Run();
        }

        public virtual Statement New(Container parent)
        {
            throw new Exception("Statement.New(): Forbidden");
        }

        public virtual void Run()
        {
        }

        public virtual void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1}\n", Indent(indentLevel), "Statement");
        }

        /// <summary>
        /// Four spaces per level, so level 2 gives eight spaces; a negative level makes the string
        /// constructor throw.
        /// </summary>
        public string Indent(int indentLevel)
        {
            return new string(' ', indentLevel * 4);
        }

        public virtual bool WhitespaceBeforeStatement()
        {
            return false;
        }

        public virtual bool WhitespaceAfterStatement()
        {
            return false;
        }
    }

    public class If :
        Statement
    {
        private PostfixExpression _condition;
        private IfContainer _thenStatement;
        private IfContainer _elseStatement;

        public If(Container parent, PostfixExpression condition, IfContainer thenStatement, IfContainer elseStatement = null) : base(parent)
        {
            _condition = condition;
            _thenStatement = thenStatement;
            _elseStatement = elseStatement;
        }

        /// <summary>
        /// Clones the condition and both branches against the new parent; a missing else stays
        /// null, so the clone keeps the same shape.
        /// </summary>
        public override Statement New(Container parent)
        {
            var condition = _condition.New(parent) as PostfixExpression;
            var thenStatement = _thenStatement.New(parent) as IfContainer;
            var elseStatement = _elseStatement == null ? null : _elseStatement.New(parent) as IfContainer;
            return new If(parent, condition, thenStatement, elseStatement);
        }

        public override void Run()
        {
            // The condition result is converted with CastToBool; with no else branch, a false
            // condition runs nothing.
            if (_condition.Evaluate().CastToBool().Value)
                _thenStatement.Run();
            else
            {
                if (_elseStatement != null)
                    _elseStatement.Run();
            }
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1}\n", Indent(indentLevel), string.Format("{0} ( {1} )", "if", _condition.ToString()));
            _thenStatement.Decompile(sb, indentLevel);
            if (_elseStatement != null)
            {
                sb.AppendFormat("{0}{1}\n", Indent(indentLevel), "else");
                _elseStatement.Decompile(sb, indentLevel);
            }
        }

        public override bool WhitespaceBeforeStatement()
        {
            return true;
        }

        public override bool WhitespaceAfterStatement()
        {
            return true;
        }
    }

    public class For :
        Statement
    {
        private PostfixExpression _init;
        private PostfixExpression _condition;
        private PostfixExpression _step;
        private ForContainer _body;

        public For(Container parent, PostfixExpression init, PostfixExpression condition, PostfixExpression step, ForContainer body) : base(parent)
        {
            _init = init;
            _condition = condition;
            _step = step;
            _body = body;
        }

        public override Statement New(Container parent)
        {
            // Only init may be absent; the condition, step and body are cloned unconditionally.
            var init = _init == null ? null : _init.New(parent) as PostfixExpression;
            var condition = _condition.New(parent) as PostfixExpression;
            var step = _step.New(parent) as PostfixExpression;
            var body = _body.New(parent) as ForContainer;
            return new For(parent, init, condition, step, body);
        }

        /// <summary>
        /// Init runs once and the condition before every pass. Each pass runs a new body cloned
        /// from the template against Parent. An interrupt reported by that body ends the loop
        /// before the step runs; otherwise the step runs and the condition is checked again.
        /// </summary>
        public override void Run()
        {
            if (_init != null)
                _init.Evaluate();
            while (_condition.Evaluate().CastToBool().Value)
            {
                var body = _body.New(Parent) as LoopContainer;
                body.Run();
                if (body.IsInterrupt(true, true, false, true))
                    break;
                _step.Evaluate();
            }
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            // With condition text c and step text s, a missing init writes "for (; c ; s )", while
            // an init i = 0 writes "for ( i = 0 ; c ; s )".
            sb.AppendFormat("{0}{1}\n", Indent(indentLevel), string.Format("{0} ({1}; {2} ; {3} )", "for", (_init == null) ? "" : string.Format(" {0} ", _init), _condition, _step));
            _body.Decompile(sb, indentLevel);
        }

        public override bool WhitespaceBeforeStatement()
        {
            return true;
        }

        public override bool WhitespaceAfterStatement()
        {
            return true;
        }
    }

    public class While :
        Statement
    {
        private PostfixExpression _condition;
        private WhileContainer _body;

        public While(Container parent, PostfixExpression condition, WhileContainer body)
            : base(parent)
        {
            _condition = condition;
            _body = body;
        }

        public override Statement New(Container parent)
        {
            var condition = _condition.New(parent) as PostfixExpression;
            var body = _body.New(parent) as WhileContainer;
            return new While(parent, condition, body);
        }

        /// <summary>
        /// The condition is checked before each pass, so the body may run zero times. Each pass
        /// runs a fresh clone of the body, and an interrupt from it ends the loop.
        /// </summary>
        public override void Run()
        {
            while (_condition.Evaluate().CastToBool().Value)
            {
                var body = _body.New(Parent) as LoopContainer;
                body.Run();
                if (body.IsInterrupt(true, true, false, true))
                    break;
            }
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1}\n", Indent(indentLevel), string.Format("{0} ( {1} )", "while", _condition));
            _body.Decompile(sb, indentLevel);
        }

        public override bool WhitespaceBeforeStatement()
        {
            return true;
        }

        public override bool WhitespaceAfterStatement()
        {
            return true;
        }
    }

    public class Do :
        Statement
    {
        private DoContainer _body;
        private PostfixExpression _condition;

        public Do(Container parent, DoContainer body, PostfixExpression condition) : base(parent)
        {
            _body = body;
            _condition = condition;
        }

        public override Statement New(Container parent)
        {
            var body = _body.New(parent) as DoContainer;
            var condition = _condition.New(parent) as PostfixExpression;
            return new Do(parent, body, condition);
        }

        /// <summary>
        /// The body runs once before the condition is first evaluated; on an interrupt the loop
        /// exits without evaluating the condition again.
        /// </summary>
        public override void Run()
        {
            LoopContainer body;
            do
            {
                body = _body.New(Parent) as LoopContainer;
                body.Run();
                if (body.IsInterrupt(true, true, false, true))
                    break;
            } while (_condition.Evaluate().CastToBool().Value);
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            sb.AppendFormat("{0}{1}\n", Indent(indentLevel), "do");
            _body.Decompile(sb, indentLevel);
            // The closing line is "while ( cond );" at the same indent as the opening do.
            sb.AppendFormat("{0}{1};\n", Indent(indentLevel), string.Format("{0} ( {1} )", "while", _condition));
        }

        public override bool WhitespaceBeforeStatement()
        {
            return true;
        }

        public override bool WhitespaceAfterStatement()
        {
            return true;
        }
    }
}
