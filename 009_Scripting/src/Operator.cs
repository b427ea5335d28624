//--- Evaluator usage start ---
// A description of the items in an expression. An item can be an operator, a function parameter, or the function itself.
// The following operator sets are supported with these precedences (from high to low):
/*
	Description				Operators	Precedence
	Postfix increment		++			11
	Postfix decrement		--			11
	Logical NOT				!			21
	Bitwise NOT				~			21
	Unary plus				+			22
	Unary minus				-			22
	Prefix increment		++			23
	Prefix decrement		--			23
	Multiply				*			31
	Divide					/			31
	Modulo					%			31
	Sum						+			41
	Difference				-			41
	Left shift				<<			51
	Right shift				>>			51
	Less than				<			61
	Less than or equal to	<=			61
	Greater than			>			61
	Greater than or equal	>=			61
	Equal					==			71
	Unequal					!=			71
	Bitwise AND				&			81
	Bitwise XOR				^			91
	Bitwise OR				|			101
	Logical AND				&&			111
	Logical OR				||			121
	Bitwise AND assign		&=			141
	Bitwise OR assign		|=			141
	Bitwise XOR assign		^=			141
	Bitwise left shift assign <<=		142
	Bitwise right shift assign >>=	142
	Multiply assign			*=			143
	Divide assign			/=			143
	Modulo assign			%=			143
	Plus assign				+=			144
	Minus assign			-=			144
	Assign					=			145
*/
//
//--- Evaluator usage stop ---

using System;


namespace Scripting
{
	/// <summary>
	/// Base for every operator item. It carries precedence, text and role flags, while each
	/// subclass supplies evaluation by overriding GetValue.
	/// </summary>
	public class Operator : Evaluator
	{
		//*** Operator precedences as listed above

		protected const int PostfixIncrementPrecedence		= 11;
		/// <summary>
		/// A smaller number binds tighter, and operators that share a number are tied, such as *, /
		/// and % at 31.
		/// </summary>
		protected const int PostfixDecrementPrecedence			= 11;
		protected const int LogicalNotPrecedence				= 21;
		protected const int BitwiseNotPrecedence				= 21;
		protected const int UnaryPlusPrecedence					= 22;
		protected const int UnaryMinusPrecedence				= 22;
		protected const int PrefixIncrementPrecedence			= 23;
		protected const int PrefixDecrementPrecedence			= 23;
		protected const int MultiplyPrecedence					= 31;
		protected const int DividePrecedence					= 31;
		protected const int ModuloPrecedence					= 31;
		protected const int BinaryPlusPrecedence				= 41;
		protected const int BinaryMinusPrecedence				= 41;
		protected const int BitwiseShiftLeftPrecedence			= 51;
		protected const int BitwiseShiftRightPrecedence			= 51;
		protected const int LogicalLessThanPrecedence			= 61;
		protected const int LogicalLessThanOrEqualPrecedence	= 61;
		protected const int LogicalGreaterThanPrecedence		= 61;
		protected const int LogicalGreaterThanOrEqualPrecedence = 61;
		protected const int LogicalEqualPrecedence				= 71;
		protected const int LogicalUnequalPrecedence			= 71;
		protected const int BitwiseAndPrecedence				= 81;
		protected const int BitwiseXorPrecedence				= 91;
		protected const int BitwiseOrPrecedence					= 101;
		protected const int LogicalAndPrecedence				= 111;
		protected const int LogicalOrPrecedence					= 121;
		/// <summary>
		/// The assignment forms sit at 141 to 145, looser than every other operator, and are split
		/// over five levels instead of sharing one.
		/// </summary>
		protected const int BitwiseAndAssignPrecedence			= 141;
		protected const int BitwiseOrAssignPrecedence			= 141;
		protected const int BitwiseXorAssignPrecedence			= 141;
		protected const int BitwiseShiftLeftAssignPrecedence	= 142;
		protected const int BitwiseShiftRightAssignPrecedence	= 142;
		protected const int MultiplyAssignPrecedence			= 143;
		protected const int DivideAssignPrecedence				= 143;
		protected const int ModuloAssignPrecedence				= 143;
		protected const int PlusAssignPrecedence				= 144;
		protected const int MinusAssignPrecedence				= 144;
		protected const int AssignPrecedence					= 145;


		/// <summary>
		/// Compares the numbers only, and a lower Precedence wins, so * (31) takes precedence over
		/// + (41). On a tie, as with + and -, it returns false in both directions.
		/// </summary>
		public bool TakesPrecedenceOver(Operator oper)
		{
			return (Precedence < oper.Precedence);
		}

		public virtual bool IsBinary()
		{
			return false;
		}

		/// <summary>
		/// Each Can* query pairs with a Set* method. The base answers false and its Set* throws, so
		/// a caller has to check Can* before switching an operator's role.
		/// </summary>
		public virtual bool CanSetBinary()
		{
			return false;
		}

		public virtual void SetBinary()
		{
			throw new System.Exception("Operator.SetBinary(): invalid call");
		}

		public virtual bool IsPrefixUnary()
		{
			return false;
		}

		public virtual bool CanSetPrefixUnary()
		{
			return false;
		}

		public virtual void SetPrefixUnary()
		{
			throw new System.Exception("Operator.SetPrefixUnary(): invalid call");
		}

		public virtual bool IsPostfixUnary()
		{
			return false;
		}

		public virtual bool CanSetPostfixUnary()
		{
			return false;
		}

		public virtual void SetPostfixUnary()
		{
			throw new System.Exception("Operator.SetPostfixUnary(): invalid call");
		}

		/// <summary>
		/// The default of 0 would win against every listed operator under TakesPrecedenceOver.
		/// Every subclass in this file overrides it.
		/// </summary>
		public virtual int Precedence
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Null unless overridden, and in that case ToString also returns null.
		/// </summary>
		public virtual string Text
		{
			get
			{
				return null;
			}
		}
		
		/// <summary>
		/// Adds a role prefix only for unary forms, so unary minus prints as "PrefixUnary -" and
		/// binary minus prints as "-".
		/// </summary>
		public override string ToString()
		{
			if (IsPrefixUnary())
			{
				return string.Format("PrefixUnary {0}", Text);
			}
			else if (IsPostfixUnary())
			{
				return string.Format("PostfixUnary {0}", Text);
			}
			
			return Text;
		}
	}

	public class PlusOperator : Operator
	{
		/// <summary>
		/// Plus starts as binary and can be switched with SetPrefixUnary or SetBinary. Both
		/// Precedence and GetValue read this flag, so the switch has to happen before either is
		/// used.
		/// </summary>
		private bool _isBinary = true;

        public override bool IsBinary()
		{
			return _isBinary;
		}

		public override bool CanSetBinary()
		{
			return true;
		}

		public override void SetBinary()
		{
			_isBinary = true;
		}

		/// <summary>
		/// Unary whenever it is not binary. Postfix is never reported, because IsPostfixUnary keeps
		/// the base false.
		/// </summary>
		public override bool IsPrefixUnary()
		{
			return !_isBinary;
		}

		public override bool CanSetPrefixUnary()
		{
			return true;
		}

		public override void SetPrefixUnary()
		{
			_isBinary = false;
		}

		public override int Precedence
		{
			get
			{
				// Binary + is 41 and unary + is 22, so a unary plus binds tighter than * at 31.
				return _isBinary ? BinaryPlusPrecedence : UnaryPlusPrecedence;
			}
		}

		public override string Text
		{
			get
			{
                return "+";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			if (_isBinary)
			{
				// The right operand is on top, so it is popped before the left one.
				Value val2 = stack.PopValue();
				Value val1 = stack.PopValue();
	
				return val1 + val2;
			}

			// Unary plus does no arithmetic and returns the operand's Clone, cast to Value.
			return stack.PopValue().Clone() as Value;
		}
	}
	
	public class MinusOperator :  Operator
	{
		/// <summary>
		/// Same role switch as PlusOperator: binary by default, prefix unary after SetPrefixUnary.
		/// </summary>
		private bool _isBinary = true;

        public override bool IsBinary()
		{
			return _isBinary;
		}

		public override bool CanSetBinary()
		{
			return true;
		}

		public override void SetBinary()
		{
			_isBinary = true;
		}

		public override bool IsPrefixUnary()
		{
			return !_isBinary;
		}

		public override bool CanSetPrefixUnary()
		{
			return true;
		}

		public override void SetPrefixUnary()
		{
			_isBinary = false;
		}

		public override int Precedence
		{
			get
			{
				// In 2 * -3 the unary minus (22) binds before the multiply (31), so the operand of
				// * is -3.
				return _isBinary ? BinaryMinusPrecedence : UnaryMinusPrecedence;
			}
		}

		public override string Text
		{
			get
			{
                return "-";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			if (_isBinary)
			{
				// 7 - 2 pops 2, then 7, and returns val1 - val2 = 5. Reversing the pops would give
				// -5.
				Value val2 = stack.PopValue();
				Value val1 = stack.PopValue();
	
				return val1 - val2;
			}
			
			// The unary form negates its single operand through Value.Negate.
			return stack.PopValue().Negate();
		}
	}

	public class MultiplyOperator :  Operator
	{
		/// <summary>
		/// Fixed binary operators like this one keep the base Can* answers of false, so their role
		/// can never be switched.
		/// </summary>
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return MultiplyPrecedence;
			}
		}

		public override string Text
		{
			get
			{
                return "*";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			return val1 * val2;
		}
	}

	public class DivideOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return DividePrecedence;
			}
		}

		public override string Text
		{
			get
			{
                return "/";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			// Pops the divisor before the dividend, so 8 / 2 pops 2, then 8.
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			return val1 / val2;
		}
	}

	public class ModuloOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return ModuloPrecedence;
			}
		}

		public override string Text
		{
			get
			{
                return "%";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			// 7 % 3 pops 3, then 7, and returns val1 % val2.
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			return val1 % val2;
		}
	}

	public class BitwiseAndOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return BitwiseAndPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "&";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			return val1 & val2;
		}
	}
	
	public class BitwiseOrOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return BitwiseOrPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "|";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			return val1 | val2;
		}
	}
	
	public class BitwiseXorOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return BitwiseXorPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "^";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			return val1 ^ val2;
		}
	}

		public class BitwiseShiftLeftOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return BitwiseShiftLeftPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "<<";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			// Only the shift count is converted with CastToInt, and the left operand keeps its own
			// type. 1 << 3 shifts val1 by the int 3.
			return val1 << val2.CastToInt().Value;
		}
	}
	
	public class BitwiseShiftRightOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return BitwiseShiftRightPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return ">>";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			// Same conversion as the left shift: the count becomes an int and val1 is shifted by
			// it.
			return val1 >> val2.CastToInt().Value;
		}
	}

	public class BitwiseNotOperator :  Operator
	{
		/// <summary>
		/// Always prefix unary and has no setter, at precedence 21, which binds tighter than unary
		/// minus at 22.
		/// </summary>
		public override bool IsPrefixUnary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return BitwiseNotPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "~";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			// Takes one operand and applies Value.BitwiseNot.
			return stack.PopValue().BitwiseNot();
		}
	}

	
	public class LogicalAndOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return LogicalAndPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "&&";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			// Both operands are already values on the stack when this runs, so this method does no
			// short-circuiting. Value.LogicalAnd decides the result.
			return val1.LogicalAnd(val2);
		}
	}
	
	public class LogicalOrOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return LogicalOrPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "||";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			// Also receives both operands already evaluated, and Value.LogicalOr decides the
			// result.
			return val1.LogicalOr(val2);
		}
	}

	public class LogicalNotOperator :  Operator
	{
		public override bool IsPrefixUnary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return LogicalNotPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "!";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			// Its precedence of 21 ties with ~ and binds tighter than unary minus.
			return stack.PopValue().LogicalNot();
		}
	}

	public class LogicalLessThanOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return LogicalLessThanPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "<";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			// Wraps the result of the < comparison on Value in a new Bool. 3 < 5 pops 5, then 3,
			// and yields true.
			return new Bool(val1 < val2);
		}
	}
	
	public class LogicalLessThanOrEqualOperator :  Operator
	{
		public override bool IsBinary()
		{
			return true;
		}

		public override int Precedence
		{
			get
			{
				return LogicalLessThanOrEqualPrecedence;
			}
		}

		public override string Text
		{
			get
			{
				return "<=";
			}
		}

		public override Value GetValue(EvaluatorStack stack)
		{
			Value val2 = stack.PopValue();
			Value val1 = stack.PopValue();

			// Same pop order as <, so 4 <= 4 pops both 4s and yields true.
			return new Bool(val1 <= val2);
		}
	}
}
