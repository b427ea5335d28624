/*
 * Registers two script functions that work on array variables: one reports an array's length, the
 * other appends an element. Each function pops its arguments from the evaluator stack, returns an
 * Int, and supplies a FunctionDescription naming its parameters and result.
 */
using System.Collections.Generic;
using System;
namespace Scripting
{
    // Functions class.
    // Contains the standard available implementations of the Function class.
    public class ValueListFunctions
    {
        //*****************
        // Public methods.
        //*****************

        // Add this group of functions to the given container.
        public static void AddTo(Container container)
        {
            // Both functions are added as identifiers of the given container.
            container.AddIdentifier(new GetArrayLength());
            container.AddIdentifier(new AddArrayElement());
        }

        //***************************
        // Public embedded classes.
        //***************************

        // GetArrayLength class.
        // Implementation of Function class.
        // Returns the length of an array.
        public class GetArrayLength : Function
        {
            public GetArrayLength() : base("GetArrayLength", Value.Types.Int) { }
            /// <summary>
            /// The evaluator uses this count to know how many stack entries the function consumes.
            /// </summary>
            public override int ArgumentCount { get { return 1; } }
            public override Value GetValue(EvaluatorStack stack)
            {
                // Pops the array variable itself and reads the element count from its list.
                return new Int(stack.PopValueListVariable().Count);
            }

            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this, "Returns the given array's length.", new List<FunctionDescription.Parameter>() { 
                                         new FunctionDescription.Parameter( "array", Value.Types.ValueList, "the array (any element type)" )
                                       }, new FunctionDescription.Parameter("arrayLength", Type, "the array length"));
                }
            }
        }
        // AddArrayElement class.
        // Implementation of Function class.
        // Adds an element to an array.
        public class AddArrayElement : Function
        {
            public AddArrayElement() : base("AddArrayElement", Value.Types.Int) { }
            public override int ArgumentCount { get { return 2; } }
            public override Value GetValue(EvaluatorStack stack)
            {
                // The element was pushed last, so it is popped first; the array variable is popped
                // after it.
                Value value = stack.PopValue();
                // AddElement appends to the variable's own list in place, casting the value to the
                // array's element type, and the new element's index is returned as an Int.
                return new Int(stack.PopValueListVariable().AddElement(value));
            }

            public override FunctionDescription Description
            {
                get
                {
                    // The element parameter is typed Void here; its description accepts any
                    // element type.
                    return new FunctionDescription(this, "Add an element to the given array.", new List<FunctionDescription.Parameter>() { 
                                         new FunctionDescription.Parameter( "array", Value.Types.ValueList, "the array (any element type)" ),
                                         new FunctionDescription.Parameter( "element", Value.Types.Void, "the element (any element type)" )
                                     }, new FunctionDescription.Parameter("index", Type, "the index for the newly added element"));
                }
            }
        }
    }
}
