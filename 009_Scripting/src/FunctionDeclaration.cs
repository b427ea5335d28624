using System;
using System.Text;

namespace Scripting
{
    /// <summary>
    /// A function declaration statement.
    /// </summary>
    public class FunctionDeclaration : Declaration
    {
        private ScriptFunctionContainer _container;
        private Declarations _arguments;
        private ScriptFunctionBodyContainer _body;

        public FunctionDeclaration(Container parent, string name, Value.Types type,
            ScriptFunctionContainer container, Declarations arguments, ScriptFunctionBodyContainer body) :
            base(parent, name, type)
        {
            _container = container;
            _arguments = arguments;
            _body = body;
        }

        public override Statement New(Container parent)
        {
            // The function container is copied first so that the argument declarations and the
            // body can be re-created inside it, and therefore belong to the copied container
            // rather than the original one.
            var newContainer = _container.New(parent) as ScriptFunctionContainer;
            var newArguments = new Declarations();
            foreach(var a in _arguments)
            {
                newArguments.Add(a.New(newContainer) as Declaration);
            }
            var newBody = _body.New(newContainer) as ScriptFunctionBodyContainer;
            return new FunctionDeclaration(parent, Name, Type, newContainer, newArguments, newBody);
        }

        public override void Declare()
        {
            // Each call builds a new ScriptFunction that shares this declaration's container,
            // arguments and body, and adds it to Parent under Name.
            var function = new ScriptFunction(Name, Type, _container, _arguments, _body);
            Parent.AddIdentifier(function);
        }

        public override void Run()
        {
            // a function get declared when it's encountered by the script
            Declare();
        }

        public override void Decompile(StringBuilder sb, int indentLevel)
        {
            // With arguments the output reads like "int f( int a, int b )", with spaces inside the
            // parentheses; with none it is "int f()". The body follows at the same indent level.
            sb.AppendFormat("{0}{1}", Indent(indentLevel), string.Format("{0} {1}(", Declarator.GetTypeText(Type), Name));
            if(_arguments != null && _arguments.Count > 0)
            {
                sb.Append(" ");
                for(int i = 0; i < _arguments.Count; i++)
                {
                    if(i > 0)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(_arguments[i].ToString());
                }
                sb.Append(" ");
            }
            sb.Append(")\n");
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
}
