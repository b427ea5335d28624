/*
 * Holds a signed 64-bit integer as a script Value. Besides the numeric, boolean and string
 * conversions, it can turn into an IP address, a date-time or a time span. Other values come in
 * through CastToLong and text through long.TryParse, and every binary operator converts its other
 * operand with CastToLong, so mixed expressions run in 64 bits. Non-assigning operators return a
 * new Long, while the Assign, prefix and postfix forms change this instance, with the postfix ones
 * returning a Clone taken first.
 */
using System;
using SysDateTime = System.DateTime;
using SysTimeSpan = System.TimeSpan;
using SysIPAddress = System.Net.IPAddress;

namespace Scripting
{
    #region Long

    public class Long : Value
    {
        #region Initialization

        /// <summary>
        /// Backing number; it is 0 after the parameterless constructor.
        /// </summary>
        private long _value;

        public Long()
            : base()
        {
        }

        public Long(Value value)
            : base()
        {
            // Conversion goes through the source's CastToLong, which throws here if the source has
            // no long form.
            Assign(value);
        }

        public Long(long value)
            : base()
        {
            _value = value;
        }

        public Long(string valueString)
            : base()
        {
            Assign(valueString);
        }

        public override object Clone()
        {
            return new Long(_value);
        }

        #endregion

        #region Properties

        public long Value
        {
            set { _value = value; }
            get { return _value; }
        }

        public override Types Type { get { return Types.Long; } }
        
        public override bool IsNumerical()
        {
            return true;
        }

        // Assign methods

        public override Value Assign(Value value)
        {
            var longValue = value.CastToLong();
            if (longValue == null)
                throw new Exception(CantCast);

            _value = longValue._value;
            return this;
        }

        public override Value Assign(string valueString)
        {
            // A failed parse leaves the field at 0, because TryParse writes 0 before returning
            // false.
            if (!long.TryParse(valueString, out _value))
                throw new Exception(InvalidString);

            return this;
        }

        // Cast methods

        public override Byte CastToByte()
        {
            // Narrowing casts keep the low bits, here the low 8, so 257 gives 1.
            return new Byte((byte)_value);
        }

        public override Char CastToChar()
        {
            return new Char((char)_value);
        }

        public override Int CastToInt()
        {
            // Keeps the low 32 bits, so 0x100000005 gives 5.
            return new Int((int)_value);
        }

        public override Long CastToLong()
        {
            return this;
        }

        public override Float CastToFloat()
        {
            return new Float((float)_value);
        }

        public override Double CastToDouble()
        {
            // double has a 53-bit mantissa, so values above 2^53 may round.
            return new Double((double)_value);
        }

        public override Bool CastToBool()
        {
            return new Bool(_value != 0);
        }

        public override Scripting.String CastToString()
        {
            return new Scripting.String(_value.ToString());
        }


        public override IPAddress CastToIPAddress()
        {
            // Only the low 32 bits are used, most significant byte first, so 0x01020304 yields the
            // bytes 1, 2, 3, 4 in that order, and the four-byte array gives an IPv4 address.
            // Higher bits are ignored, and -1 gives four bytes of 255.
            return new IPAddress(
                new SysIPAddress(new byte[] {
                    (byte)((_value >> 24) & 0xFF),
                    (byte)((_value >> 16) & 0xFF),
                    (byte)((_value >> 8) & 0xFF),
                    (byte)(_value & 0xFF)
                })
            );
        }

        public override DateTime CastToDateTime()
        {
            // The number is taken as ticks of 100 nanoseconds since DateTime.MinValue. A negative
            // value, or one past DateTime.MaxValue.Ticks, makes the System constructor throw
            // ArgumentOutOfRangeException.
            return new DateTime(new SysDateTime(_value));
        }

        public override TimeSpan CastToTimeSpan()
        {
            // Also counted in ticks, so 10000000 gives one second and negative values give
            // negative spans.
            return new TimeSpan(new SysTimeSpan(_value));
        }

        // Numeric Operators

        public override Value Plus(Value value)
        {
            // 64-bit addition wraps on overflow in an unchecked context: long.MaxValue + 1 gives
            // long.MinValue.
            return new Long(_value + value.CastToLong().Value);
        }

        public override Value Minus(Value value)
        {
            return new Long(_value - value.CastToLong().Value);
        }

        public override Value Multiply(Value value)
        {
            return new Long(_value * value.CastToLong().Value);
        }

        public override Value Divide(Value value)
        {
            // Division truncates toward zero, and a divisor of 0 throws DivideByZeroException.
            return new Long(_value / value.CastToLong().Value);
        }

        public override Value Modulo(Value value)
        {
            return new Long(_value % value.CastToLong().Value);
        }

        public override Value Negate()
        {
            return new Long(-_value);
        }

        public override Value BitwiseAnd(Value value)
        {
            return new Long(_value & value.CastToLong().Value);
        }

        public override Value BitwiseXor(Value value)
        {
            return new Long(_value ^ value.CastToLong().Value);
        }

        public override Value BitwiseOr(Value value)
        {
            return new Long(_value | value.CastToLong().Value);
        }

        public override Value BitwiseNot()
        {
            return new Long(~_value);
        }

        public override Value ShiftLeft(int value)
        {
            // long shifts use only the low 6 bits of the count, so 1 shifted by 64 stays 1 and
            // shifted by 65 gives 2.
            return new Long(_value << value);
        }

        public override Value ShiftRight(int value)
        {
            // The right shift is arithmetic and keeps the sign of negative values.
            return new Long(_value >> value);
        }

        public override Value PlusAssign(Value value)
        {
            _value += value.CastToLong().Value;
            return this;
        }

        public override Value MinusAssign(Value value)
        {
            _value -= value.CastToLong().Value;
            return this;
        }

        public override Value MultiplyAssign(Value value)
        {
            _value *= value.CastToLong().Value;
            return this;
        }

        public override Value DivideAssign(Value value)
        {
            _value /= value.CastToLong().Value;
            return this;
        }

        public override Value ModuloAssign(Value value)
        {
            _value %= value.CastToLong().Value;
            return this;
        }

        public override Value NegateAssign()
        {
            _value = -_value;
            return this;
        }

        public override Value BitwiseAndAssign(Value value)
        {
            _value &= value.CastToLong().Value;
            return this;
        }

        public override Value BitwiseXorAssign(Value value)
        {
            _value ^= value.CastToLong().Value;
            return this;
        }

        public override Value BitwiseOrAssign(Value value)
        {
            _value |= value.CastToLong().Value;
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
            // The copy is taken before the change, so the caller sees the previous number.
            var result = Clone() as Value;
            _value++;
            return result;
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
                // Cast failures and null arguments are caught and reported as unequal.
                return _value == value.CastToLong().Value;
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
                // Compared in 64 bits after the other operand's CastToLong; a failed cast gives
                // false.
                return IsLessThan(value.CastToLong().Value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsLessThan(long value)
        {
            return _value < value;
        }

        public override bool IsGreaterThan(Value value)
        {
            try
            {
                return IsGreaterThan(value.CastToLong().Value);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsGreaterThan(long value)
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
            // A non-empty format goes to long.ToString; null or empty gives the plain decimal
            // form.
            return string.IsNullOrEmpty(format) ? _value.ToString() : _value.ToString(format);
        }

        public override string FormatString(string format)
        {
            // Composite format with the number as argument 0.
            return string.Format(format, _value);
        }

        #endregion
    }

    #endregion
}
