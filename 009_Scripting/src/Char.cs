/*
 * Holds one UTF-16 code unit as a script Value and gives it the same operator set as the numeric
 * types. Each binary operator converts the other operand with CastToChar and computes on the
 * code-unit numbers. Results are narrowed back to 16 bits, so arithmetic wraps within 0 to 65535.
 * Non-assigning operators build a new Char, while the Assign, prefix and postfix forms change this
 * instance. The postfix forms return a Clone made before the change.
 */
namespace Scripting
{
    #region Char

    public class Char : Value
    {
        #region Initialization

        /// <summary>
        /// Backing code unit; it is 0 after the parameterless constructor.
        /// </summary>
        private char _value;

        public Char()
            : base()
        {
        }

        public Char(Value value)
            : base()
        {
            // Uses the other value's CastToChar, so numeric sources are narrowed by their own
            // cast, e.g. an Int 65 becomes code 65.
            Assign(value);
        }

        public Char(char value)
            : base()
        {
            _value = value;
        }

        public Char(string valueString)
            : base()
        {
            // Only text of exactly one character parses, so "ab", an empty string or null throw.
            Assign(valueString);
        }

        public override object Clone()
        {
            return new Char(_value);
        }

        #endregion

        #region Properties

        public char Value
        {
            set { _value = value; }
            get { return _value; }
        }

        public override Types Type { get { return Types.Char; } }
        
        public override bool IsNumerical()
        {
            return true;
        }

        // Assign methods

        public override Value Assign(Value value)
        {
            var charValue = value.CastToChar();
            // A null cast result becomes an exception with the base class's CantCast message.
            if (charValue == null)
                throw new System.Exception(CantCast);

            _value = charValue._value;
            return this;
        }

        public override Value Assign(string valueString)
        {
            // On a failed parse TryParse stores code 0 before the throw, so the previous character
            // is lost.
            if (!char.TryParse(valueString, out _value))
                throw new System.Exception(InvalidString);

            return this;
        }

        // Cast methods

        public override Byte CastToByte()
        {
            // Keeps the low 8 bits of the code, so 0x0141 becomes 0x41.
            return new Byte((byte)_value);
        }

        public override Char CastToChar()
        {
            // Returns this instance itself, so mutating the result mutates the original.
            return this;
        }

        public override Int CastToInt()
        {
            return new Int((int)_value);
        }

        public override Long CastToLong()
        {
            return new Long((long)_value);
        }

        public override Float CastToFloat()
        {
            return new Float((float)_value);
        }

        public override Double CastToDouble()
        {
            return new Double((double)_value);
        }

        public override Bool CastToBool()
        {
            // Only the character with code 0 converts to false.
            return new Bool(_value != 0);
        }

        public override String CastToString()
        {
            // Yields a one-character string holding the character, not its number.
            return new String(_value.ToString());
        }

        // Numeric Operators

        public override Value Plus(Value value)
        {
            // Codes are added as ints and cut to 16 bits, e.g. 97 + 98 gives code 195, and 65535 +
            // 1 gives code 0.
            return new Char((char)(_value + value.CastToChar().Value));
        }

        public override Value Minus(Value value)
        {
            return new Char((char)(_value - value.CastToChar().Value));
        }

        public override Value Multiply(Value value)
        {
            return new Char((char)(_value * value.CastToChar().Value));
        }

        public override Value Divide(Value value)
        {
            // A divisor whose code is 0, including a value that CastToChar narrows to 0, throws
            // DivideByZeroException.
            return new Char((char)(_value / value.CastToChar().Value));
        }

        public override Value Modulo(Value value)
        {
            return new Char((char)(_value % value.CastToChar().Value));
        }

        public override Value Negate()
        {
            // Negation wraps within 16 bits: code 1 becomes 65535.
            return new Char((char)(-_value));
        }

        public override Value BitwiseAnd(Value value)
        {
            return new Char((char)(_value & value.CastToChar().Value));
        }

        public override Value BitwiseXor(Value value)
        {
            return new Char((char)(_value ^ value.CastToChar().Value));
        }

        public override Value BitwiseOr(Value value)
        {
            return new Char((char)(_value | value.CastToChar().Value));
        }

        public override Value BitwiseNot()
        {
            // Takes the complement of the int-promoted code and cuts it to 16 bits, so code 0
            // becomes 65535.
            return new Char((char)~_value);
        }

        public override Value ShiftLeft(int value)
        {
            // Bits shifted beyond bit 15 are dropped by the cast, so code 0x8001 shifted left by 1
            // gives 0x0002.
            return new Char((char)(_value << value));
        }

        public override Value ShiftRight(int value)
        {
            return new Char((char)(_value >> value));
        }

        public override Value PlusAssign(Value value)
        {
            // The compound form narrows back to char implicitly and wraps the same way as Plus.
            _value += value.CastToChar().Value;
            return this;
        }

        public override Value MinusAssign(Value value)
        {
            _value -= value.CastToChar().Value;
            return this;
        }

        public override Value MultiplyAssign(Value value)
        {
            _value *= value.CastToChar().Value;
            return this;
        }

        public override Value DivideAssign(Value value)
        {
            _value /= value.CastToChar().Value;
            return this;
        }

        public override Value ModuloAssign(Value value)
        {
            _value %= value.CastToChar().Value;
            return this;
        }

        public override Value NegateAssign()
        {
            _value = (char)(-_value);
            return this;
        }

        public override Value BitwiseAndAssign(Value value)
        {
            _value &= value.CastToChar().Value;
            return this;
        }

        public override Value BitwiseXorAssign(Value value)
        {
            _value ^= value.CastToChar().Value;
            return this;
        }

        public override Value BitwiseOrAssign(Value value)
        {
            _value |= value.CastToChar().Value;
            return this;
        }

        public override Value BitwiseNotAssign()
        {
            _value = (char)~_value;
            return this;
        }

        public override Value ShiftLeftAssign(int value)
        {
            // The shift is done on the promoted int and narrowed back to 16 bits.
            _value <<= value;
            return this;
        }

        public override Value ShiftRightAssign(int value)
        {
            _value >>= value;
            return this;
        }

        public override Value PrefixIncrement()
        {
            _value++;
            return this;
        }

        public override Value PrefixDecrement()
        {
            _value--;
            return this;
        }

        public override Value PostfixIncrement()
        {
            // The snapshot is taken before the change, so the caller gets the previous character
            // while this instance moves to the next code.
            var temp = Clone() as Value;
            _value++;
            return temp;
        }

        public override Value PostfixDecrement()
        {
            var temp = Clone() as Value;
            _value--;
            return temp;
        }

        // Relational Operators

        public override bool Equals(Value value)
        {
            try
            {
                // A failed cast or a null argument is swallowed and reported as unequal.
                return _value == value.CastToChar().Value;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public override bool IsLessThan(Value value)
        {
            try
            {
                // Compares code-unit numbers after casting the other value to char, so 'a' (97) is
                // greater than 'A' (65), and an Int 65601 becomes 65 before the comparison.
                return IsLessThan(value.CastToChar().Value);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public bool IsLessThan(char value)
        {
            return _value < value;
        }

        public override bool IsGreaterThan(Value value)
        {
            try
            {
                return IsGreaterThan(value.CastToChar().Value);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public bool IsGreaterThan(char value)
        {
            return _value > value;
        }


        #endregion

        #region String Conversions

        public override string ToString()
        {
            // Formats the character itself, not its code.
            return string.Format("{0}", _value);
        }

        public override string ToString(string format)
        {
            return string.IsNullOrEmpty(format) ? _value.ToString() : ToString();
        }

        public override string FormatString(string format)
        {
            // Composite format with the character as argument 0.
            return string.Format(format, _value);
        }

        #endregion
    }

    #endregion
}
