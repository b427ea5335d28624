using System;

namespace Obnenex
{
    /// <summary>
    //  Holds a 64-bit value (type 'long')
    //  and provides methods to use and manipulate it.
    /// </summary>
    public class LongValue : Value
    {
       /*
        *  Declares private members
        *  - do not write public members to preseve encapsulation; use get-acessors and set-accessors
        */

        // stores the actual long value; the default value is zero
        private long _value = 0L;

        /* Constructors */

        /*
         *  Instantiates this object with default value 0 when there are no parameters.
         */
        public LongValue()
        {
        }

        /*
         *  Instantiates this object with a value from another Value object.
         *  Throws an exception when the value can't be converted to type long.
         *  - the value of the encapsulating Value object is assigned to this LongValue object
         */
        public LongValue(Value value)
        {
            // assigns value to this object; a runtime exception is thrown if that's impossible
            Assign(value);

            // don't count this as a change, though
            Modified = false;
        }

        /*
         *  Instantiates this object with the specified 'long' value.
         *  - the value of the parameter is assigned to this LongValue object
         */
        public LongValue(long value)
        {
            _value = value;
        }

        /*
         *  Instantiates this object with a value from a string.
         *  Throws an exception when the string can't be converted into type long.
         */
        public LongValue(string valueString)
        {
            // assigns a string value; a runtime exception is thrown if that's impossible
            Assign(valueString);

            // don't count this as a change, though
            Modified = false;
        }

        /* Overrides */

        /*
         *  Creates a new LongValue object with the same value.
         *  - fortunately we don't need exception handling here.
         */
        public override object Clone()
        {
            return new LongValue(_value);
        }

        /*
         *  Accessor methods
         */
        public long Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                Modified = true;
            }
        }
        public override Value.Types Type
        {
            get
            {
                return Types.LongValue;
            }
        }

        public override bool IsNumerical()
        {
            return true;
        }

        /*
         *  Assigns a Value object to this LongValue object.
         *  Throws an exception when the value can't be converted to a LongValue object.
         */
        public override Value Assign(Value value)
        {
            // A cast that returns null means the type is unsupported. The throw below then leaves
            // _value unchanged.
            LongValue long_value = value.CastToLong();
            // check if the cast succeeded
            if (long_value == null)
                throw new Exception(CantCast);

            _value = long_value._value;
            Modified = true;
            return this;
        }

        /*
         *  Assigns a long value from a string.
         *  Throws an exception when the value can't be converted to a 'long'.
         */
        public override Value Assign(string valueString)
        {
            // attempt to convert the string to a long
            if (!long.TryParse(valueString, out _value))
                throw new Exception(InvalidString);

            // Reached only when the parse succeeds. A failed TryParse has already set _value to 0
            // before the throw.
            Modified = true;
            return this;
        }

        /*
         *  Cast methods
         */
        public override ByteValue CastToByte()
        {
            // In an unchecked context the narrowing keeps only the low bits, so 300 becomes 44.
            return new ByteValue( (byte)_value );
        }

        public override CharValue CastToChar()
        {
            return new CharValue( (char)_value );
        }

        public override IntValue CastToInt()
        {
            // Keeps the low 32 bits in an unchecked context, so values beyond the int range wrap
            // around.
            return new IntValue( (int)_value );
        }

        /// <summary>
        /// Returns this same instance, so changes made through the result also change this object.
        /// </summary>
        public override LongValue CastToLong()
        {
            // no conversion needed
            return this;
        }

        public override FloatValue CastToFloat()
        {
            return new FloatValue( (float)_value );
        }

        public override DoubleValue CastToDouble()
        {
            return new DoubleValue( (double)_value );
        }

        public override BoolValue CastToBool()
        {
            // Any nonzero value, negative ones included, maps to true.
            return new BoolValue( _value != 0 );
        }

        public override StringValue CastToString()
        {
            return new StringValue( _value.ToString() );
        }

        public override IPAddressValue CastToIPAddress()
        {
            byte[] bytes = new byte[4];
            // Packs the low 32 bits, most significant byte first, into an IPv4 address, so
            // 0x01020304 (16909060) becomes 1.2.3.4. Bits above bit 31 are dropped.
            bytes[0] = (byte)((_value >> 24) & 0xff);
            bytes[1] = (byte)((_value >> 16) & 0xff);
            bytes[2] = (byte)((_value >>  8) & 0xff);
            bytes[3] = (byte)((_value >>  0) & 0xff);
            return new IPAddressValue( new System.Net.IPAddress( bytes ) );
        }
        public override DateTimeValue CastToDateTime()
        {
            // The long is read as ticks of 100 ns. DateTime throws ArgumentOutOfRangeException for
            // negative values or values past its maximum.
            return new DateTimeValue( new DateTime( _value ) );
        }
        public override TimeSpanValue CastToTimeSpan()
        {
            // The long is read as ticks of 100 ns, so 10000000 becomes one second.
            return new TimeSpanValue( new TimeSpan( _value ) );
        }

        /*
         *  Non-assigning operator methods
         *  - uses type cast methods to evaluate
         */
        public override Value Plus(Value value)
        {
            // The operand is converted to long first. If its cast yields null, reading Value
            // throws NullReferenceException.
            return new LongValue( _value + value.CastToLong().Value );
        }
        public override Value Minus(Value value)
        {
            return new LongValue( _value - value.CastToLong().Value );
        }
        public override Value Multiply(Value value)
        {
            return new LongValue( _value * value.CastToLong().Value );
        }
        public override Value Divide(Value value)
        {
            // A zero divisor throws DivideByZeroException, and long.MinValue divided by -1 throws
            // OverflowException.
            return new LongValue( _value / value.CastToLong().Value );
        }
        public override Value Modulo(Value value)
        {
            // A zero divisor throws DivideByZeroException.
            return new LongValue( _value % value.CastToLong().Value );
        }
        public override Value Negate()
        {
            return new LongValue( -_value );
        }
        public override Value BitwiseAnd(Value value)
        {
            return new LongValue( _value & value.CastToLong().Value );
        }
        public override Value BitwiseXor(Value value)
        {
            return new LongValue( _value ^ value.CastToLong().Value );
        }
        public override Value BitwiseOr(Value value)
        {
            return new LongValue( _value | value.CastToLong().Value );
        }
        public override Value BitwiseNot()
        {
            return new LongValue( ~_value );
        }
        public override Value ShiftLeft(int value)
        {
            // C# masks a long shift count to its low 6 bits, so shifting by 64 leaves the value
            // unchanged.
            return new LongValue( _value << value );
        }
        public override Value ShiftRight(int value)
        {
            // This is an arithmetic shift, so negative values stay negative.
            return new LongValue( _value >> value );
        }

        /*
         *  Assigning operator methods
         *  - uses type cast methods to evaluate and returns this object
         *  - always set Modified to 'true' (obviously)
         */
        public override Value PlusAssign(Value value)
        {
            _value += value.CastToLong().Value;
            Modified = true;
            return this;
        }
        public override Value MinusAssign(Value value)
        {
            _value -= value.CastToLong().Value;
            Modified = true;
            return this;
        }
        public override Value MultiplyAssign(Value value)
        {
            _value *= value.CastToLong().Value;
            Modified = true;
            return this;
        }
        public override Value DivideAssign(Value value)
        {
            _value /= value.CastToLong().Value;
            Modified = true;
            return this;
        }
        public override Value ModuloAssign(Value value)
        {
            _value %= value.CastToLong().Value;
            Modified = true;
            return this;
        }
        public override Value NegateAssign()
        {
            _value = -_value;
            Modified = true;
            return this;
        }
        public override Value BitwiseAndAssign(Value value)
        {
            _value &= value.CastToLong().Value;
            Modified = true;
            return this;
        }
        public override Value BitwiseXorAssign(Value value)
        {
            _value ^= value.CastToLong().Value;
            Modified = true;
            return this;
        }
        public override Value BitwiseOrAssign(Value value)
        {
            _value |= value.CastToLong().Value;
            Modified = true;
            return this;
        }
        public override Value BitwiseNotAssign()
        {
            _value = ~_value;
            Modified = true;
            return this;
        }
        public override Value ShiftLeftAssign(int value)
        {
            _value <<= value;
            Modified = true;
            return this;
        }
        public override Value ShiftRightAssign(int value)
        {
            _value >>= value;
            Modified = true;
            return this;
        }

        /*
         *  Operator methods
         */
        public override Value PrefixIncrement()
        {
            ++_value;
            Modified = true;
            return this;
        }
        public override Value PrefixDecrement()
        {
            --_value;
            Modified = true;
            return this;
        }
        public override Value PostfixIncrement()
        {
            // Clones before incrementing so the caller gets the old value, as a postfix operator
            // should.
            LongValue v = (LongValue)Clone();
            ++_value;
            Modified = true;
            return v;
        }
        public override Value PostfixDecrement()
        {
            LongValue v = (LongValue)Clone();
            --_value;
            Modified = true;
            return v;
        }

        /*
         *  Comparision methods
         *  - uses type cast methods to evaluate
         */
        public override bool Equals(Value value)
        {
            // Any failure while casting the operand, including a null result, counts as not equal
            // instead of propagating.
            try
            {
                return _value == value.CastToLong().Value;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public override bool IsLessThan(Value value)
        {
            try
            {
                // As with Equals, a failed cast yields false, so an uncomparable value is neither
                // less nor greater.
                return IsLessThan( value.CastToLong().Value );
            }
            catch (Exception ex)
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
                return IsGreaterThan( value.CastToLong().Value );
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool IsGreaterThan(long value)
        {
            return _value > value;
        }

        /*
         *  Output methods
         *  - returns the value's string representation
         */
        public override string ToString()
        {
            // use simple concatenation
            return string.Format( "{0}", _value );
        }
        /// <summary>
        /// A null or empty format falls back to plain decimal text, because Int64.ToString would
        /// reject neither but this keeps the output in one place.
        /// </summary>
        public override string ToString(string format)
        {
            // check if there's a format string
            return string.IsNullOrEmpty( format )
                // no format string
                ? ToString()
                // format string
                : _value.ToString( format );
        }
        /// <summary>
        /// The format must reference placeholder {0}. A placeholder with a higher index throws
        /// FormatException.
        /// </summary>
        public override string FormatString(string format)
        {
            return string.Format( format, _value );
        }
    }
}
