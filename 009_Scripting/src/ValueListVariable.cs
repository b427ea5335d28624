using System;

namespace Scripting
{
	// ValueListVariable class.
	// Implementation of the Variable class.
    public class ValueListVariable : Variable
    {
        //**********************
        // Private attributes.
        //**********************
        private Value.Types _elementType;

        //*******************
        // Public interface
        //*******************

        // Constructor. Just initializes the object
        public ValueListVariable(string name, Value.Types elementType, ValueList initValue = null) : base(name, Scripting.Value.Types.ValueList) 
        {
            // The initial list is cloned so the variable owns its elements. Without one, an empty
            // list of the element type is created.
            _elementType = elementType;
            if (initValue != null)
            {
                Value = initValue.Clone() as Value;
                return;
            }
            Value = Declarator.New(Scripting.Value.Types.ValueList, _elementType);
        }
        
        //*****************
        // Public properties
        //*****************
        public Value.Types ElementType { get { return _elementType; } }

        //*****************
        // Public methods.
        //*****************
        public override bool IsMultiValue() { return true; }
        // Object evaluation and assignment.
        public override Value AssignValue(EvaluatorStack stack, Value value) // assigns the value list to the variable
        {
            // Any ValueList is accepted and stored as a clone. Every other value throws.
            if (value as ValueList != null) Value = value.Clone() as Value;
            else throw new Exception("Invalid value type");
            return Value.Clone() as Value;
        }

        //*******************
        // Public properties
        //*******************
        public ValueList ValueList { get { return Value as ValueList; } }

        //*****************
        // Public methods.
        //*****************
        public int Count { get { return ValueList.Count; } }    // returns the number of elements in the value list.
        /// <summary>
        /// Item assignments and compound operators go through this reference to change the stored
        /// element in place.
        /// </summary>
        public Value ElementAt(int index) { return ValueList.ElementAt(index); } // returns a reference to elements in the value list.
        /// <summary>
        /// Used for reads, so the caller gets a copy that is detached from the list.
        /// </summary>
        public Value GetAt(int index) { return ValueList.GetAt(index); }         // return a clone of elements in the value list.
        /// <summary>
        /// The value is cast to the list's element type. Returns the new element's index.
        /// </summary>
        public int AddElement(Value value) { return ValueList.AddElement(value); } // Adds and element to the value list
        public override string ToString() { return string.Format("{0}", Name); }        
    }

    // ValueListVariableItem class.
    // Implementation of the Evaluator class. Evaluates to an ValueListVariable item.
    public class ValueListVariableItem : Evaluator
    {
        //**********************
        // Private attributes.
        //**********************
        private ValueListVariable _valueListVariable;

        //*******************
        // Public interface
        //*******************

        // Constructor. Just initializes the attributes
        public ValueListVariableItem(ValueListVariable valueListVariable) { _valueListVariable = valueListVariable; }

        //*****************
        // Public methods.
        //*****************

        // Evaluates the object by pushing itself on the stack.
        public override void Evaluate(EvaluatorStack stack) { stack.Push(this); }
        // Compile to a postfix expression
        public override void Compile(PostfixExpression postfixExpression) { postfixExpression.Add(new ValueListVariableItemReference(_valueListVariable.Name)); }
        // Object evaluation and assignment.
        public override Value GetValue(EvaluatorStack stack)                   // evaluates and returns the object's value
        {
            // The index is on top of the stack. It is not range-checked here, so an out-of-range
            // or negative index throws from List<T>.
            int index = stack.PopInt().Value; 
            return _valueListVariable.GetAt(index);
        }
        public override Value AssignValue(EvaluatorStack stack, Value value)        // assigns the value to the value list item
        {
            int index    = stack.PopInt().Value; 
            // Assigns into the stored element itself, so the list changes in place. The result is
            // cloned so the caller holds a detached copy.
            return _valueListVariable.ElementAt(index).Assign(value).Clone() as Value;
        }
        public override Value PlusAssignValue(EvaluatorStack stack, Value value)    // assigns the value addition to the value list ite
        {
            int index = stack.PopInt().Value;
            // All the compound operators below follow the same pattern. Each pops the index,
            // changes the stored element in place through its own operator, and returns a clone of
            // the result.
            return _valueListVariable.ElementAt(index).PlusAssign(value).Clone() as Value;
        }
        public override Value MinusAssignValue(EvaluatorStack stack, Value value)    // assigns the value subtraction to the value list item
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).MinusAssign(value).Clone() as Value;
        }
        public override Value MultiplyAssignValue(EvaluatorStack stack, Value value) // assigns the value multiplication to the value list item
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).MultiplyAssign(value).Clone() as Value;
        }
        public override Value DivideAssignValue(EvaluatorStack stack, Value value)   // assigns the value division to the value list item
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).DivideAssign(value).Clone() as Value;
        }
        public override Value ModuloAssignValue(EvaluatorStack stack, Value value)   // assigns the value modulo to the value list item
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).ModuloAssign(value).Clone() as Value;
        }
        public override Value BitwiseAndAssignValue(EvaluatorStack stack, Value value)   // assigns the value "bitwise and" to the value list item
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).BitwiseAndAssign(value).Clone() as Value;
        }
        public override Value BitwiseOrAssignValue(EvaluatorStack stack, Value value)    // assigns the value "bitwise or" to the value list item
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).BitwiseOrAssign(value).Clone() as Value;
        }
        public override Value BitwiseXorAssignValue(EvaluatorStack stack, Value value)   // assigns the value "bitwise exclusive or" to the value list item
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).BitwiseXorAssign(value).Clone() as Value;
        }
        /// <summary>
        /// Here value is the shift count, not a stack value. Only the index is popped.
        /// </summary>
        public override Value BitwiseShiftLeftAssignValue(EvaluatorStack stack, int value)  // shifts the value list item left and, and assigns the value with value specifying the number of steps to shift. 
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).ShiftLeftAssign(value).Clone() as Value;
        }
        public override Value BitwiseShiftRightAssignValue(EvaluatorStack stack, int value) // shifts the value list item right and assings the value with value specifying the number of steps to shift. 
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).ShiftRightAssign(value).Clone() as Value;
        }
        public override Value PrefixIncrement(EvaluatorStack stack)                  // increments the object. 
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).PrefixIncrement().Clone() as Value;
        }
        public override Value PrefixDecrement(EvaluatorStack stack)                  // decrements the object. 
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).PrefixDecrement().Clone() as Value;
        }
        public override Value PostfixIncrement(EvaluatorStack stack)                 // increments the object. 
        {
            int index = stack.PopInt().Value;
            // Returns a clone of whatever the element's PostfixIncrement returns.
            return _valueListVariable.ElementAt(index).PostfixIncrement().Clone() as Value;
        }
        public override Value PostfixDecrement(EvaluatorStack stack)                 // decrements the object. 
        {
            int index = stack.PopInt().Value;
            return _valueListVariable.ElementAt(index).PostfixDecrement().Clone() as Value;
        }

        /// <summary>
        /// Prints as the name followed by "[]", the same form as the reference's ToString.
        /// </summary>
        public override string ToString() { return string.Format("{0}[]", _valueListVariable.Name); }        
    }

    // ValueListVariableItemReference class.
    // Implementation of the IdentifierReference class.
    public class ValueListVariableItemReference : IdentifierReference
    {
        //*******************
        // Public interface
        //*******************

        // Constructor. Just initializes the object
        public ValueListVariableItemReference(string name) : base(name) {   }

        //*****************
        // Private methods.
        //*****************
        private ValueListVariableItem GetItem(EvaluatorStack stack) { return new ValueListVariableItem(GetIdentifier(stack) as ValueListVariable); }

        //*****************
        // Public methods.
        //*****************

        // Evaluates the object by pushing itself on the stack.
        public override void Evaluate(EvaluatorStack stack) { stack.Push(this); }

        // Object evaluation and assignment.
        public override Value GetValue(EvaluatorStack stack) { return GetItem(stack).GetValue(stack); }
        /// <summary>
        /// Each call resolves the name and wraps the variable in a new item, then delegates to it.
        /// The item pops the index, so the index must be on top of the stack. If the name resolves
        /// to something other than a ValueListVariable, the item holds null and the first access
        /// through it throws.
        /// </summary>
        public override Value AssignValue(EvaluatorStack stack, Value value)        { return GetItem(stack).AssignValue(stack, value); }
        public override Value PlusAssignValue(EvaluatorStack stack, Value value)    { return GetItem(stack).PlusAssignValue(stack, value); }
        public override Value MinusAssignValue(EvaluatorStack stack, Value value)   { return GetItem(stack).MinusAssignValue(stack, value); }
        public override Value MultiplyAssignValue(EvaluatorStack stack, Value value){ return GetItem(stack).MultiplyAssignValue(stack, value); }
        public override Value DivideAssignValue(EvaluatorStack stack, Value value)  { return GetItem(stack).DivideAssignValue(stack, value); }
        public override Value ModuloAssignValue(EvaluatorStack stack, Value value)  { return GetItem(stack).ModuloAssignValue(stack, value); }
        public override Value BitwiseAndAssignValue(EvaluatorStack stack, Value value) { return GetItem(stack).BitwiseAndAssignValue(stack, value); }
        public override Value BitwiseOrAssignValue(EvaluatorStack stack, Value value)  { return GetItem(stack).BitwiseOrAssignValue(stack, value); }
        public override Value BitwiseXorAssignValue(EvaluatorStack stack, Value value) { return GetItem(stack).BitwiseXorAssignValue(stack, value); }
        public override Value BitwiseShiftLeftAssignValue(EvaluatorStack stack, int value) { return GetItem(stack).BitwiseShiftLeftAssignValue(stack, value); }
        public override Value BitwiseShiftRightAssignValue(EvaluatorStack stack, int value) { return GetItem(stack).BitwiseShiftRightAssignValue(stack, value); }
        /// <summary>
        /// Increments and decrements also pop the index first and change the stored element in
        /// place.
        /// </summary>
        public override Value PrefixIncrement(EvaluatorStack stack)                 { return GetItem(stack).PrefixIncrement(stack); }
        public override Value PrefixDecrement(EvaluatorStack stack)                 { return GetItem(stack).PrefixDecrement(stack); }
        public override Value PostfixIncrement(EvaluatorStack stack)                { return GetItem(stack).PostfixIncrement(stack); }
        public override Value PostfixDecrement(EvaluatorStack stack)                { return GetItem(stack).PostfixDecrement(stack); }
        public override string ToString() { return string.Format("{0}[]", Name); }        
    }
}
