/*
 * Wraps one unsigned 8-bit number as a script Value. It parses text or converts other values into
 * a byte, and converts itself into the other numeric, boolean and string Value types. It also
 * implements the arithmetic, bitwise, compound-assignment, increment and comparison operators.
 * Every binary operator first converts the other operand with CastToByte, so mixed-type
 * expressions are computed in byte range and wrap on overflow. Operators without Assign in the
 * name return a new Byte and leave both operands alone, while the Assign, prefix and postfix forms
 * change this instance in place.
 */
using System;

namespace Scripting
{
    #region Byte

    public class Byte : Value
    {
        #region Initialization

        /// <summary>
        /// Backing number; the parameterless constructor leaves it at 0, and every mutating
        /// operator writes here directly.
        /// </summary>
        private byte _value;

        public Byte()
            : base()
        {
        }

        public Byte(Value value)
            : base()
        {
            // Conversion goes through the other value's CastToByte, so a wider type is narrowed by
            // that type's own cast, and an unconvertible one throws here.
            Assign(value);
        }

        public Byte(byte value)
            : base()
        {
            _value = value;
        }

        public Byte(string valueString)
            : base()
        {
            // Throws when the text is not a whole number from 0 to 255, so "300" or "-1" cannot
            // build a Byte.
            Assign(valueString);
        }

        public override object Clone()
        {
            // Copies only the number, so the clone and this instance change independently
            // afterwards; PostfixIncrement and PostfixDecrement rely on that.
            return new Byte(_value);
        }

        #endregion

        #region Properties

        public byte Value
        {
            set { _value = value; }
            get { return _value; }
        }

        public override Types Type { get { return Types.Byte; } }

        public override bool IsNumerical()
        {
            return true;
        }

        // Assign methods

        public override Value Assign(Value value)
        {
            var byteValue = value.CastToByte();
            // A null cast result means the source has no byte form; it is reported with the base
            // class's CantCast message instead of failing on a null dereference.
            if (byteValue == null)
                throw new Exception(CantCast);

            _value = byteValue._value;
            return this;
        }

        public override Value Assign(string valueString)
        {
            // On failure TryParse has already set the field to 0 before the exception, so a
            // rejected string leaves this value at 0 rather than its old number.
            if (!byte.TryParse(valueString, out _value))
                throw new Exception(InvalidString);

            return this;
        }

        // Cast methods

        public override Byte CastToByte()
        {
            // Returns this instance, not a copy, so a caller that mutates the result of CastToByte
            // also changes the original.
            return this;
        }

        public override Char CastToChar()
        {
            // The byte becomes the code unit with the same number, always in 0 to 255.
            return new Char((char)_value);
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
            // Any non-zero value maps to true, so 1 and 255 both give true.
            return new Bool(_value != 0);
        }

        public override String CastToString()
        {
            return new String(_value.ToString());
        }

        // Numeric Operators

        public override Value Plus(Value value)
        {
            // Both operands are promoted to int before adding and the sum is cut back to 8 bits,
            // e.g. 200 + 100 = 300 gives 44.
            return new Byte((byte)(_value + value.CastToByte().Value));
        }

        public override Value Minus(Value value)
        {
            return new Byte((byte)(_value - value.CastToByte().Value));
        }

        public override Value Multiply(Value value)
        {
            return new Byte((byte)(_value * value.CastToByte().Value));
        }

        public override Value Divide(Value value)
        {
            // Integer division truncates, e.g. 7 / 2 gives 3; a divisor of 0, including an Int 256
            // that casts to 0, throws DivideByZeroException.
            return new Byte((byte)(_value / value.CastToByte().Value));
        }

        public override Value Modulo(Value value)
        {
            return new Byte((byte)(_value % value.CastToByte().Value));
        }

        public override Value Negate()
        {
            // A byte has no negative values, so negation wraps: 5 becomes -5 as int and then 251
            // as byte, while 0 stays 0.
            return new Byte((byte)(-_value));
        }

        public override Value BitwiseAnd(Value value)
        {
            return new Byte((byte)(_value & value.CastToByte().Value));
        }

        public override Value BitwiseXor(Value value)
        {
            return new Byte((byte)(_value ^ value.CastToByte().Value));
        }

        public override Value BitwiseOr(Value value)
        {
            return new Byte((byte)(_value | value.CastToByte().Value));
        }

        public override Value BitwiseNot()
        {
            // The complement is taken on the int-promoted value and cut to 8 bits, so 5 gives 250.
            return new Byte((byte)~_value);
        }

        public override Value ShiftLeft(int value)
        {
            // The shift runs on an int, so bits pushed past bit 7 are dropped by the cast, e.g.
            // 0x81 << 1 gives 0x02. Counts from 8 to 31 give 0, and because int shifts use only
            // the low 5 bits of the count, 32 leaves the value unchanged.
            return new Byte((byte)(_value << value));
        }

        public override Value ShiftRight(int value)
        {
            return new Byte((byte)(_value >> value));
        }

        public override Value PlusAssign(Value value)
        {
            // The compound assignment narrows the int result back to byte implicitly, so it wraps
            // the same way as Plus: 250 += 10 leaves 4.
            _value += value.CastToByte().Value;
            return this;
        }

        public override Value MinusAssign(Value value)
        {
            _value -= value.CastToByte().Value;
            return this;
        }

        public override Value MultiplyAssign(Value value)
        {
            _value *= value.CastToByte().Value;
            return this;
        }

        public override Value DivideAssign(Value value)
        {
            _value /= value.CastToByte().Value;
            return this;
        }

        public override Value ModuloAssign(Value value)
        {
            _value %= value.CastToByte().Value;
            return this;
        }

        public override Value NegateAssign()
        {
            _value = (byte)(-_value);
            return this;
        }

        public override Value BitwiseAndAssign(Value value)
        {
            _value &= value.CastToByte().Value;
            return this;
        }

        public override Value BitwiseXorAssign(Value value)
        {
            _value ^= value.CastToByte().Value;
            return this;
        }

        public override Value BitwiseOrAssign(Value value)
        {
            _value |= value.CastToByte().Value;
            return this;
        }

        public override Value BitwiseNotAssign()
        {
            _value = (byte)~_value;
            return this;
        }

        public override Value ShiftLeftAssign(int value)
        {
            // The shift is done on the promoted int and narrowed back, so 0x81 <<= 1 leaves 0x02.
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
            // The copy is taken before the change so the caller gets the old number:
            // postfix-incrementing 255 returns a Byte 255 and leaves this instance at 0.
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
                // Any exception from casting or reading the other value, including a null argument
                // or a null cast result, is treated as not equal instead of propagating.
                return _value == value.CastToByte().Value;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool IsLessThan(Value value)
        {
            try
            {
                // The comparison happens in byte range after the other value is narrowed, so Byte
                // 10 is less than Int 300, which casts to 44. A failed cast yields false, so the
                // values then count as neither less nor greater.
                return IsLessThan(value.CastToByte().Value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsLessThan(byte value)
        {
            return _value < value;
        }

        public override bool IsGreaterThan(Value value)
        {
            try
            {
                return IsGreaterThan(value.CastToByte().Value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsGreaterThan(byte value)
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
            // A non-empty format goes to byte.ToString, e.g. "X2" turns 10 into "0A"; null or
            // empty falls back to the plain decimal form.
            return !string.IsNullOrEmpty(format) ? _value.ToString(format) : ToString();
        }

        public override string FormatString(string format)
        {
            // The format is a composite format string with the number as argument 0, e.g. "{0:D3}"
            // turns 7 into "007".
            return string.Format(format, _value);
        }

        #endregion
    }
    #endregion
}
