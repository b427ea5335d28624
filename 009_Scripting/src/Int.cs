/*
 * Holds a signed 32-bit integer as a script Value. Other values come in through CastToInt and text
 * through int.TryParse, while outgoing conversions narrow or widen with plain C# casts. Every
 * binary operator converts its other operand to int first, so a mixed Int and Long expression is
 * computed in 32 bits. Operators without Assign in the name return a new Int, while the Assign,
 * prefix and postfix forms change this instance. The postfix forms return a Clone taken before the
 * change.
 */
namespace Scripting
{
    #region Int

    public class Int : Value
    {
        #region Initialization

        /// <summary>
        /// Backing number; it is 0 after the parameterless constructor.
        /// </summary>
        private int _value;

        public Int()
            : base()
        {
        }

        public Int(Value value)
            : base()
        {
            // The source converts itself through CastToInt, so a Long is cut to its low 32 bits by
            // that cast.
            Assign(value);
        }

        public Int(int value)
            : base()
        {
            _value = value;
        }

        public Int(string valueString)
            : base()
        {
            // Throws for text that is out of int range or not a whole number, e.g. "1.5".
            Assign(valueString);
        }

        public override object Clone()
        {
            return new Int(_value);
        }

        #endregion

        #region Properties

        public int Value
        {
            set { _value = value; }
            get { return _value; }
        }

        public override Types Type { get { return Types.Int; } }
        
        public override bool IsNumerical()
        {
            return true;
        }

        // Assign methods

        public override Value Assign(Value value)
        {
            var intValue = value.CastToInt();
            if (intValue == null)
                throw new System.Exception(CantCast);

            _value = intValue._value;
            return this;
        }

        public override Value Assign(string valueString)
        {
            // TryParse sets the field to 0 on failure, so a rejected string leaves this value at 0
            // when the exception is thrown.
            if (!int.TryParse(valueString, out _value))
                throw new System.Exception(InvalidString);

            return this;
        }

        // Cast methods

        public override Byte CastToByte()
        {
            // Keeps the low 8 bits, e.g. 300 becomes 44 and -1 becomes 255.
            return new Byte((byte)_value);
        }

        public override Char CastToChar()
        {
            // Keeps the low 16 bits, so -1 becomes code 65535.
            return new Char((char)_value);
        }

        public override Int CastToInt()
        {
            // Returns this instance itself, not a copy.
            return this;
        }

        public override Long CastToLong()
        {
            return new Long((long)_value);
        }

        public override Float CastToFloat()
        {
            // float has a 24-bit mantissa, so large values round: 16777217 becomes 16777216.
            return new Float((float)_value);
        }

        public override Double CastToDouble()
        {
            return new Double((double)_value);
        }

        public override Bool CastToBool()
        {
            // Any non-zero value, negative ones included, gives true.
            return new Bool(_value != 0);
        }

        public override String CastToString()
        {
            return new String(_value.ToString());
        }

        // Numeric Operators

        public override Value Plus(Value value)
        {
            // 32-bit addition wraps on overflow in an unchecked context, e.g. int.MaxValue + 1
            // gives int.MinValue.
            return new Int(_value + value.CastToInt().Value);
        }

        public override Value Minus(Value value)
        {
            return new Int(_value - value.CastToInt().Value);
        }

        public override Value Multiply(Value value)
        {
            return new Int(_value * value.CastToInt().Value);
        }

        public override Value Divide(Value value)
        {
            // Division truncates toward zero, so -7 / 2 gives -3. A zero divisor, including a Long
            // whose low 32 bits are 0, throws DivideByZeroException.
            return new Int(_value / value.CastToInt().Value);
        }

        public override Value Modulo(Value value)
        {
            // The remainder takes the sign of the dividend: -7 % 2 gives -1.
            return new Int(_value % value.CastToInt().Value);
        }

        public override Value Negate()
        {
            // In an unchecked context, negating int.MinValue gives int.MinValue again.
            return new Int(-_value);
        }

        public override Value BitwiseAnd(Value value)
        {
            return new Int(_value & value.CastToInt().Value);
        }

        public override Value BitwiseXor(Value value)
        {
            return new Int(_value ^ value.CastToInt().Value);
        }

        public override Value BitwiseOr(Value value)
        {
            return new Int(_value | value.CastToInt().Value);
        }

        public override Value BitwiseNot()
        {
            return new Int(~_value);
        }

        public override Value ShiftLeft(int value)
        {
            // int shifts use only the low 5 bits of the count, so shifting 1 left by 33 gives 2.
            return new Int(_value << value);
        }

        public override Value ShiftRight(int value)
        {
            // The right shift is arithmetic and keeps the sign, so -8 >> 1 gives -4.
            return new Int(_value >> value);
        }

        public override Value PlusAssign(Value value)
        {
            _value += value.CastToInt().Value;
            return this;
        }

        public override Value MinusAssign(Value value)
        {
            _value -= value.CastToInt().Value;
            return this;
        }

        public override Value MultiplyAssign(Value value)
        {
            _value *= value.CastToInt().Value;
            return this;
        }

        public override Value DivideAssign(Value value)
        {
            // Uses the same truncating division as Divide; a zero divisor throws before the field
            // changes.
            _value /= value.CastToInt().Value;
            return this;
        }

        public override Value ModuloAssign(Value value)
        {
            _value %= value.CastToInt().Value;
            return this;
        }

        public override Value NegateAssign()
        {
            _value = -_value;
            return this;
        }

        public override Value BitwiseAndAssign(Value value)
        {
            _value &= value.CastToInt().Value;
            return this;
        }

        public override Value BitwiseXorAssign(Value value)
        {
            _value ^= value.CastToInt().Value;
            return this;
        }

        public override Value BitwiseOrAssign(Value value)
        {
            _value |= value.CastToInt().Value;
            return this;
        }

        public override Value BitwiseNotAssign()
        {
            _value = ~_value;
            return this;
        }

        public override Value ShiftLeftAssign(int value)
        {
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
            // The copy is taken before the change, so the caller gets the old number and this
            // instance holds the new one.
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
                // Exceptions from the cast, such as one caused by a null argument, are caught and
                // reported as not equal.
                return _value == value.CastToInt().Value;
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
                // The other value is narrowed to int first, so Int 5 counts as greater than Long
                // 4294967297, whose low 32 bits are 1.
                return IsLessThan(value.CastToInt().Value);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public bool IsLessThan(int value)
        {
            return _value < value;
        }

        public override bool IsGreaterThan(Value value)
        {
            try
            {
                return IsGreaterThan(value.CastToInt().Value);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public bool IsGreaterThan(int value)
        {
            return _value > value;
        }


        #endregion

        #region String Conversions

        public override string ToString()
        {
            return string.Format("{0}", _value);
        }

        public override string ToString(string format)
        {
            // A non-empty format goes to int.ToString, e.g. "N0" or "X8"; null or empty gives the
            // plain decimal form.
            return string.IsNullOrEmpty(format) ? _value.ToString() : _value.ToString(format);
        }

        public override string FormatString(string format)
        {
            // Composite format with the number as argument 0, e.g. "{0,5}" pads the number to
            // width 5.
            return string.Format(format, _value);
        }

        #endregion
    }

    #endregion
}
