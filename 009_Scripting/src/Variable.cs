using System;

namespace Scripting
{
	// Variable class.
	// Implementation of the Evaluator class.
    public class Variable : Identifier
    {
        //**********************
        // Private attributes.
        //**********************
        private Value _value;

        //*******************
        // Public interface
        //*******************

        // Constructor. Just initializes the object
        public Variable(string name, Value.Types type, Value value = null) :
            base(name, type)        
        {
            // The given value is cloned so the variable never shares an object with the caller.
            // Without a value, a default of the declared type is created.
            _value = (value != null ? // if value != null, clone it
                       value.Clone() as Value :                
                       Declarator.New(Type, Scripting.Value.Types.Invalid)); // else create a member with default value of the given type
        }

        // True if this variable is a multi value
        public virtual bool IsMultiValue() { return false; }
        
        //*****************
        // Public properties
        //*****************
        public Value Value { get { return _value; } protected set { _value = value; } }

        //*****************
        // Public methods.
        //*****************

        // Evaluates the object by pushing itself on the stack.
        public override void Evaluate(EvaluatorStack stack)                 { stack.Push(this); }
        // Compile to a postfix expression
        public override void Compile(PostfixExpression postfixExpression)   { postfixExpression.Add(new VariableReference(Name)); }
        // Returns a clone of the variable value.
        public override Value GetValue(EvaluatorStack stack)                { return _value.Clone() as Value; }
        // Object evaluation and assignment.
        public override Value AssignValue(EvaluatorStack stack, Value value) // assigns the value to the variable
        {
            // A value of the same type is cloned, and a scalar of another type is cast to the
            // variable's type. A multi-value of a different type throws.
            if (value.Type == Type) _value = value.Clone() as Value;
            else if (!value.IsMultiValue()) _value = Declarator.CastValue(value, Type);
            else throw new Exception("Invalid value type");
            // Returns a copy, so the caller cannot change the stored value through the result.
            return _value.Clone() as Value;
        }
        public override string ToString() { return string.Format("{0}", Name); }        
	}

	// VariableReference class.
	// Implementation of the IdentifierReference class.
	public class VariableReference : IdentifierReference
	{
		//*******************
		// Public interface
		//*******************

		// Constructor. Just initializes the object
		public VariableReference(string name) :
			base(name)		{}

		//*****************
		// Public methods.
		//*****************

		// Evaluates the object by pushing itself on the stack.
		public override void Evaluate(EvaluatorStack stack) { stack.Push(this); }

        // Object evaluation and assignment.
        public override Value AssignValue(EvaluatorStack stack, Value value) { return GetIdentifier(stack).AssignValue(stack, value); }
	}
}
