/*
 * Makes a function declared in a script callable. Its arguments are declarations inside a
 * dedicated container; a call assigns the popped values to them and runs the body. New copies the
 * container, arguments and body, so the copy has its own variables.
 */
using System;

namespace Scripting
{
    public class ScriptFunction : Function
    {
        private ScriptFunctionContainer _container;
        private Declarations _arguments;
        private ScriptFunctionBodyContainer _body;

        public ScriptFunction(string name, Value.Types type, ScriptFunctionContainer container, Declarations arguments, ScriptFunctionBodyContainer body)
            : base(name, type)
        {
            _container = container;
            _arguments = arguments;
            _body = body;
        }

        public Container Parent
        {
            get { return _container.Parent; }
        }

        public Declarations Arguments
        {
            get { return _arguments; }
        }

        public override int ArgumentCount
        {
            get { return _arguments.Count; }
        }

        public Container Body
        {
            get { return _body; }
        }

        public ScriptFunction New()
        {
            return New(Parent);
        }

        public ScriptFunction New(Container parent)
        {
            var newContainer = _container.New(parent) as ScriptFunctionContainer;
            var newArguments = _arguments.New(newContainer);
            var newBody = _body.New(newContainer) as ScriptFunctionBodyContainer;

            return new ScriptFunction(Name, Type, newContainer, newArguments, newBody);
        }

        public override Value GetValue(EvaluatorStack stack)
        {
            // Declaring the arguments first creates the variables that the assignments below look
            // up by name in the function container.
            _arguments.Declare();
            // The last argument is on top of the stack, so the loop runs backwards: for f(a, b), b
            // is popped first and then a.
            for (int i = _arguments.Count - 1; i >= 0; i--)
            {
                var argValue = stack.PopValue();
                (_container.GetIdentifier(_arguments[i].Name) as Variable).AssignValue(null, argValue);
            }
            _body.Run();
            // The result is the return value the body recorded while running.
            return _body.ReturnValue;
        }
    }
}
