/*
 * A stack of Evaluator entries bound to the Container that owns it, with helpers that pop the top
 * entry in one step. Value pops remove the top Evaluator, have it compute a Value against this
 * stack, and convert the result with the matching CastTo method. Variable pops instead take a
 * VariableReference off the top and resolve its name through the parent container. Each helper
 * removes the entry before any check, so a thrown error still leaves it popped.
 */
using System;
using System.Collections.Generic;
using Scripting;

namespace Scripting
{
    #region Collections

    public class EvaluatorStack : Stack<Evaluator>
    {
        /// <summary>
        /// Container used to resolve variable names in PopVariable; set once in the constructor.
        /// </summary>
        private Container _parent;

        public EvaluatorStack(Container parent)
        {
            _parent = parent;
        }

        public Container Parent
        {
            get { return _parent; }
        }

        public Value PopValue()
        {
            // Passes this stack to GetValue, which gives the evaluator the stack and, through
            // Parent, the container. An empty stack makes Pop throw InvalidOperationException.
            return Pop().GetValue(this);
        }

        public Byte PopByte()
        {
            return PopValue().CastToByte();
        }
    
        public Char PopChar()
        {
            return PopValue().CastToChar();
        }

        public Int PopInt()
        {
            return PopValue().CastToInt();
        }

        public Long PopLong()
        {
            return PopValue().CastToLong();
        }

        public Float PopFloat()
        {
            return PopValue().CastToFloat();
        }

        public Double PopDouble()
        {
            return PopValue().CastToDouble();
        }

        public Bool PopBool()
        {
            return PopValue().CastToBool();
        }

        public String PopString()
        {
            return PopValue().CastToString();
        }

        public IPAddress PopIPAddress()
        {
            return PopValue().CastToIPAddress();
        }

        public DateTime PopDateTime()
        {
            return PopValue().CastToDateTime();
        }

        public TimeSpan PopTimeSpan()
        {
            return PopValue().CastToTimeSpan();
        }

        public Variable PopVariable()
        {
            var ev = Pop();

            // Only a reference is accepted and the entry is not evaluated, so a literal or
            // expression on top throws ScriptingException.
            if (!(ev is VariableReference))
                throw new ScriptingException(string.Format("Popped element \"{0}\" is not a variable", ev));

            // The name is looked up in the parent container, and anything found that is not a
            // Variable is rejected.
            var identifier = Parent.GetIdentifier((ev as VariableReference).Name);
            if (!(identifier is Variable))
                throw new ScriptingException(string.Format("Popped element \"{0}\" is not a variable", identifier));

            return identifier as Variable;
        }

        public ValueListVariable PopValueListVariable()
        {
            var variable = PopVariable();
            if (!(variable is ValueListVariable))
                throw new ScriptingException(string.Format("Popped element \"{0}\" is not an array", variable)); 
            return variable as ValueListVariable;
        }
    }

    #endregion
}
