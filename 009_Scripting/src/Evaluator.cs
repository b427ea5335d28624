/*
 * Base for anything that can be evaluated against an EvaluatorStack. Evaluate pushes what GetValue
 * returns, and every compound assignment, increment and decrement is built on GetValue followed by
 * AssignValue. A subclass that overrides only GetValue is read-only, because the base AssignValue
 * throws a ScriptingException. Overriding AssignValue as well makes all the compound forms work
 * with no further code. By default Compile appends the evaluator itself to a PostfixExpression as
 * one step.
 */
using System;

namespace Scripting
{
	public class Evaluator
	{
		public virtual void Evaluate(EvaluatorStack stack)
		{
			stack.Push(GetValue(stack));
		}

		public virtual Value GetValue(EvaluatorStack stack)
		{
			// Unlike AssignValue, this throws a plain Exception rather than a ScriptingException,
			// so any subclass used as an operand must override GetValue.
			throw new Exception("Evaluator.GetValue(): invalid call");
		}

		public virtual Value AssignValue(EvaluatorStack stack, Value value)
		{
			throw new ScriptingException(ScriptingException.NotAssignableIdentifierToken);
		}
		public virtual Value PlusAssignValue(EvaluatorStack stack, Value value)
		{
			// Reads the current value, combines it through Value's operator and stores the result;
			// with x holding 5 and value 3 this assigns 8 and returns whatever AssignValue
			// returns.
			return AssignValue(stack, GetValue(stack) + value);
		}
		public virtual Value MinusAssignValue(EvaluatorStack stack, Value value)
		{
			return AssignValue(stack, GetValue(stack) - value);
		}
		public virtual Value MultiplyAssignValue(EvaluatorStack stack, Value value)
		{
			return AssignValue(stack, GetValue(stack) * value);
		}
		public virtual Value DivideAssignValue(EvaluatorStack stack, Value value)
		{
			return AssignValue(stack, GetValue(stack) / value);
		}
		public virtual Value ModuloAssignValue(EvaluatorStack stack, Value value)
		{
			return AssignValue(stack, GetValue(stack) % value);
		}
		public virtual Value BitwiseAndAssignValue(EvaluatorStack stack, Value value)
		{
			return AssignValue(stack, GetValue(stack) & value);
		}
		public virtual Value BitwiseOrAssignValue(EvaluatorStack stack, Value value)
		{
			return AssignValue(stack, GetValue(stack) | value);
		}
		public virtual Value BitwiseXorAssignValue(EvaluatorStack stack, Value value)
		{
			return AssignValue(stack, GetValue(stack) ^ value);
		}
		/// <summary>
		/// The shift amount is a plain int rather than a Value, so the caller must convert it
		/// first.
		/// </summary>
		public virtual Value BitwiseShiftLeftAssignValue(EvaluatorStack stack, int value)
		{
			return AssignValue(stack, GetValue(stack) << value);
		}
		public virtual Value BitwiseShiftRightAssignValue(EvaluatorStack stack, int value)
		{
			return AssignValue(stack, GetValue(stack) >> value);
		}
		public virtual Value PrefixIncrement(EvaluatorStack stack)
		{
			// ++x
			// equivalent to x = x + 1
			return AssignValue(stack, GetValue(stack) + new Int(1));
		}
		public virtual Value PrefixDecrement(EvaluatorStack stack)
		{
			// --x
			// equivalent to x = x - 1
			return AssignValue(stack, GetValue(stack) - new Int(1));
		}
		public virtual Value PostfixIncrement(EvaluatorStack stack)
		{
			// x++
			// roughly equivalent to x = x + 1
			Value value = GetValue(stack);
			// The result of AssignValue is ignored and the value read before the update is
			// returned, so with x at 4, x++ yields 4 and leaves x at 5.
			AssignValue(stack, value + new Int(1));
			return value;
		}
		public virtual Value PostfixDecrement(EvaluatorStack stack)
		{
			// x--
			// roughly equivalent to x = x - 1
			Value value = GetValue(stack);
			AssignValue(stack, value - new Int(1));
			return value;
		}

		public virtual void Compile(PostfixExpression postfixExpression)
		{
			postfixExpression.Add(this);
		}

		/// <summary>
		/// The getter always returns null and the setter discards its input; subclasses that track
		/// an owning statement override this.
		/// </summary>
		public virtual Statement Owner { get { return null; } set { } }
	}
}
