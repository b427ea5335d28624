/*
 * Defines the operator objects for comparisons, assignments and increments that a stack-based
 * evaluator calls once their operands are on an EvaluatorStack. Each class reports its arity, its
 * precedence constant and its source text. Its GetValue pops its operands and returns the result
 * Value without pushing anything itself. Comparison operators pop two resolved values and wrap the
 * outcome in a Bool. Assignment forms pop the right side as a value and the left side as a raw
 * stack item, then hand the update to that item. Increment and decrement keep a prefix or postfix
 * mode that callers set before evaluation.
 */
namespace Scripting
{
    /// <summary>
    /// Binary greater-than comparison; its precedence is a constant reached through the Operator
    /// base.
    /// </summary>
    public class LogicalGreaterThanOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return LogicalGreaterThanPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return ">";
            }
        }

        /// <summary>
        /// The right operand was pushed last, so it is popped first: for a &gt; b in postfix order
        /// a b &gt;, value2 is b and value1 is a. The comparison uses the &gt; operator defined for
        /// the popped values, and the outcome is wrapped in a new Bool.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value2 = stack.PopValue();
            var value1 = stack.PopValue();
            return new Bool(value1 > value2);
        }
    }

    public class LogicalGreaterThanOrEqualOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return LogicalGreaterThanOrEqualPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return ">=";
            }
        }

        /// <summary>
        /// Same pop order as &gt;, so 3 &gt;= 5 gives value1 3 and value2 5, and the result is a
        /// Bool holding false.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value2 = stack.PopValue();
            var value1 = stack.PopValue();
            return new Bool(value1 >= value2);
        }
    }

    public class LogicalEqualOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return LogicalEqualPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "==";
            }
        }

        /// <summary>
        /// Equality is decided by the == operator of the popped values' type, not by anything in
        /// this class.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value2 = stack.PopValue();
            var value1 = stack.PopValue();
            return new Bool(value1 == value2);
        }
    }

    public class LogicalUnequalOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return LogicalUnequalPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "!=";
            }
        }

        /// <summary>
        /// Mirrors == with !=, popping the right operand before the left.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value2 = stack.PopValue();
            var value1 = stack.PopValue();
            return new Bool(value1 != value2);
        }
    }

    /// <summary>
    /// Plain assignment; it and every compound assignment below share one pattern and differ only
    /// in the method called on the target.
    /// </summary>
    public class AssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return AssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "=";
            }
        }

        /// <summary>
        /// The assigned value is resolved with PopValue. The target is taken with Pop, so the call
        /// reaches the stack item itself rather than its resolved value. AssignValue also receives
        /// the stack and decides what is returned as the expression result.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().AssignValue(stack, value);
        }
    }

    public class PlusAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return PlusAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "+=";
            }
        }

        /// <summary>
        /// Right side resolved, left side popped raw and asked to add in place through
        /// PlusAssignValue; the popping order matters because the target sits below the value.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().PlusAssignValue(stack, value);
        }
    }

    public class MinusAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return MinusAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "-=";
            }
        }

        /// <summary>
        /// Same shape as +=, with the subtraction done by the target's MinusAssignValue.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().MinusAssignValue(stack, value);
        }
    }

    public class MultiplyAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return MultiplyAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "*=";
            }
        }

        /// <summary>
        /// Same shape as +=; the target's MultiplyAssignValue does the work.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().MultiplyAssignValue(stack, value);
        }
    }

    public class DivideAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return DivideAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "/=";
            }
        }

        /// <summary>
        /// Same shape as +=; any handling of a zero divisor belongs to the target's
        /// DivideAssignValue.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().DivideAssignValue(stack, value);
        }
    }

    public class ModuloAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return ModuloAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "%=";
            }
        }

        /// <summary>
        /// Same shape as +=, delegating to ModuloAssignValue.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().ModuloAssignValue(stack, value);
        }
    }

    public class BitwiseAndAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return BitwiseAndAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "&=";
            }
        }

        /// <summary>
        /// Same shape as +=; the right side is passed as a Value, unlike the shift forms below.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().BitwiseAndAssignValue(stack, value);
        }
    }

    public class BitwiseOrAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return BitwiseOrAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "|=";
            }
        }

        /// <summary>
        /// Same shape as &amp;=, delegating to BitwiseOrAssignValue.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().BitwiseOrAssignValue(stack, value);
        }
    }

    public class BitwiseXorAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return BitwiseXorAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "^=";
            }
        }

        /// <summary>
        /// Same shape as &amp;=, delegating to BitwiseXorAssignValue.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().BitwiseXorAssignValue(stack, value);
        }
    }

    public class BitwiseShiftLeftAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return BitwiseShiftLeftAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "<<=";
            }
        }

        /// <summary>
        /// The shift count is converted with CastToInt before the target sees it, so
        /// BitwiseShiftLeftAssignValue receives a plain int rather than a Value.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().BitwiseShiftLeftAssignValue(stack, value.CastToInt().Value);
        }
    }

    public class BitwiseShiftRightAssignOperator : Operator
    {
        public override bool IsBinary()
        {
            return true;
        }

        public override int Precedence
        {
            get
            {
                return BitwiseShiftRightAssignPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return ">>=";
            }
        }

        /// <summary>
        /// Same int conversion of the shift count as &lt;&lt;=, then delegates to
        /// BitwiseShiftRightAssignValue.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var value = stack.PopValue();
            return stack.Pop().BitwiseShiftRightAssignValue(stack, value.CastToInt().Value);
        }
    }

    /// <summary>
    /// ++ in either prefix or postfix form; one instance holds one mode at a time, chosen by
    /// callers through the Set methods.
    /// </summary>
    public class IncrementOperator : Operator
    {
        /// <summary>
        /// Starts as prefix, and only SetPostfixUnary clears it. IsPrefixUnary and IsPostfixUnary
        /// therefore always give opposite answers.
        /// </summary>
        private bool _isPrefix = true;

        public override bool IsPrefixUnary()
        {
            return _isPrefix;
        }

        public override bool CanSetPrefixUnary()
        {
            return true;
        }

        public override void SetPrefixUnary()
        {
            _isPrefix = true;
        }

        public override bool IsPostfixUnary()
        {
            return !_isPrefix;
        }

        public override bool CanSetPostfixUnary()
        {
            return true;
        }

        public override void SetPostfixUnary()
        {
            _isPrefix = false;
        }

        /// <summary>
        /// Precedence depends on the mode, so the mode must be set before callers compare
        /// precedence; reading it earlier yields the prefix value.
        /// </summary>
        public override int Precedence
        {
            get
            {
                return _isPrefix ? PrefixIncrementPrecedence : PostfixIncrementPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "++";
            }
        }

        /// <summary>
        /// Pops one raw item, not a resolved value, because the item must update itself. The mode
        /// picks the method: with _isPrefix false, x++ calls PostfixIncrement on x's item.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var a = stack.Pop();
            return _isPrefix ? a.PrefixIncrement(stack) : a.PostfixIncrement(stack);
        }
    }

    /// <summary>
    /// Mirror of IncrementOperator for --, with the same default prefix mode and mode-dependent
    /// precedence.
    /// </summary>
    public class DecrementOperator : Operator
    {
        private bool _isPrefix = true;

        public override bool IsPrefixUnary()
        {
            return _isPrefix;
        }

        public override bool CanSetPrefixUnary()
        {
            return true;
        }

        public override void SetPrefixUnary()
        {
            _isPrefix = true;
        }

        public override bool IsPostfixUnary()
        {
            return !_isPrefix;
        }

        public override bool CanSetPostfixUnary()
        {
            return true;
        }

        public override void SetPostfixUnary()
        {
            _isPrefix = false;
        }

        public override int Precedence
        {
            get
            {
                return _isPrefix ? PrefixDecrementPrecedence : PostfixDecrementPrecedence;
            }
        }

        public override string Text
        {
            get
            {
                return "--";
            }
        }

        /// <summary>
        /// Same single raw pop as ++; the mode picks PrefixDecrement or PostfixDecrement.
        /// </summary>
        public override Value GetValue(EvaluatorStack stack)
        {
            var a = stack.Pop();
            return _isPrefix ? a.PrefixDecrement(stack) : a.PostfixDecrement(stack);
        }
    }
}
