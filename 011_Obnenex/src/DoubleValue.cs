using System;

namespace Obnenex
{
    /// <summary>
    //  Holds a 64-bit value (type 'double')
    //  and provides methods to use and manipulate it.
    /// </summary>
    public class DoubleValue : Value
    {
        /*
         *  Declares private members
         *  - do not write public members to preseve encapsulation; use get-acessors and set-accessors
         */

        // stores the actual double value; the default value is zero
        private double _value = 0.0;

        /* Constructors */

        /*
         *  Instantiates this object with default value 0 when there are no parameters.
         */
        public DoubleValue()
        {
        }

        /*
         *  Instantiates this object with a value from another Value object.
         *  Throws an exception when the value can't be converted to type double.
         *  - the value of the encapsulating Value object is assigned to this DoubleValue object
         */
        public DoubleValue(Value value)
        {
            // assigns value to this object; a runtime exception is thrown if that's impossible
            Assign(value);

            // don't count this as a change, though
            Modified = false;
        }

        /*
         *  Instantiates this object with the specified 'double' value.
         *  - the value of the parameter is assigned to this DoubleValue object
         */
        public DoubleValue(double value)
        {
            _value = value;
        }

        /*
         *  Instantiates this object with a value from a string.
         *  Throws an exception when the string can't be converted into type double.
         */
        public DoubleValue(string valueString)
        {
            // assigns a string value; a runtime exception is thrown if that's impossible
            Assign(valueString);

            // don't count this as a change, though
            Modified = false;
        }

        /* Overrides */

        /*
         *  Creates a new DoubleValue object with the same value.
         *  - fortunately we don't need exception handling here.
         */
        public override object Clone()
        {
            return new DoubleValue(_value);
        }

        /*
         *  Accessor methods
         */
        public double Value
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
                return Types.DoubleValue;
            }
        }

        public override bool IsNumerical()
        {
            return true;
        }

        /*
         *  Assigns a Value object to this DoubleValue object.
         *  Throws an exception when the value can't be converted to a DoubleValue object.
         */
        public override Value Assign(Value value)
        {
            // A null cast result means the type is unsupported. The throw leaves _value unchanged.
            DoubleValue dbl_value = value.CastToDouble();
            // check if the cast succeeded
            if (dbl_value == null)
                throw new Exception(CantCast);

            _value = dbl_value._value;
            Modified = true;
            return this;
        }

        /*
         *  Assigns a double value from a string.
         *  Throws an exception when the value can't be converted to a 'double'.
         */
        public override Value Assign(string valueString)
        {
            ValueString vs = new ValueString(valueString);

            // The ValueString wrapper decides which texts are accepted as doubles.
            if (!vs.TryToDouble( out _value ))
            {
                // Resets to zero explicitly so a failed parse never leaves a partial result
                // behind.
                _value = 0.0;
                throw new Exception( InvalidString );
            }

            Modified = true;
            return this;
        }

        /*
         *  Cast methods
         */
        public override ByteValue CastToByte()
        {
            return new ByteValue( (byte)_value );
        }

        public override CharValue CastToChar()
        {
            return new CharValue( (char)_value );
        }

        public override IntValue CastToInt()
        {
            return new IntValue( (int)_value );
        }

        public override LongValue CastToLong()
        {
            // NaN, infinities or values outside the long range give an unspecified result in an
            // unchecked context.
            return new LongValue( (long)_value );
        }

        public override FloatValue CastToFloat()
        {
            return new FloatValue( (float)_value );
        }

        /// <summary>
        /// Returns this same instance, not a copy.
        /// </summary>
        public override DoubleValue CastToDouble()
        {
            // no conversion needed
            return this;
        }

        public override BoolValue CastToBool()
        {
            // Calls the double overload of Equals. Only values within double.Epsilon of zero give
            // false, so NaN maps to true.
            return new BoolValue( !Equals( 0.0 ) );
        }

        public override StringValue CastToString()
        {
            return new StringValue( _value.ToString() );
        }

        /*
         *  Non-assigning operator methods
         *  - uses type cast methods to evaluate
         */
        public override Value Plus(Value value)
        {
            return new DoubleValue( _value + value.CastToDouble().Value );
        }
        public override Value Minus(Value value)
        {
            return new DoubleValue( _value - value.CastToDouble().Value );
        }
        public override Value Multiply(Value value)
        {
            return new DoubleValue( _value * value.CastToDouble().Value );
        }
        public override Value Divide(Value value)
        {
            // Floating-point division by zero does not throw. It yields Infinity, -Infinity or
            // NaN.
            return new DoubleValue( _value / value.CastToDouble().Value );
        }
        public override Value Modulo(Value value)
        {
            // A zero divisor yields NaN.
            return new DoubleValue( _value % value.CastToDouble().Value );
        }
        public override Value Negate()
        {
            return new DoubleValue( -_value );
        }

        /*
         *  Assigning operator methods
         *  - uses type cast methods to evaluate and returns this object
         *  - always set Modified to 'true' (obviously)
         */
        public override Value PlusAssign(Value value)
        {
            _value += value.CastToDouble().Value;
            Modified = true;
            return this;
        }
        public override Value MinusAssign(Value value)
        {
            _value -= value.CastToDouble().Value;
            Modified = true;
            return this;
        }
        public override Value MultiplyAssign(Value value)
        {
            _value *= value.CastToDouble().Value;
            Modified = true;
            return this;
        }
        public override Value DivideAssign(Value value)
        {
            _value /= value.CastToDouble().Value;
            Modified = true;
            return this;
        }
        public override Value ModuloAssign(Value value)
        {
            _value %= value.CastToDouble().Value;
            Modified = true;
            return this;
        }
        public override Value NegateAssign()
        {
            _value = -_value;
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
            // Clones before incrementing so the old value is returned.
            DoubleValue v = (DoubleValue)Clone();
            ++_value;
            Modified = true;
            return v;
        }
        public override Value PostfixDecrement()
        {
            DoubleValue v = (DoubleValue)Clone();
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
            // Any failure while casting the operand counts as not equal.
            try
            {
                return Equals( value.CastToDouble().Value );
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool Equals(double value)
        {
            // Equal only within double.Epsilon, the smallest positive subnormal, so this is
            // effectively an exact match. NaN never equals anything, itself included.
            return _value >= value - double.Epsilon && _value <= value + double.Epsilon;
        }
        public override bool IsLessThan(Value value)
        {
            try
            {
                return IsLessThan( value.CastToDouble().Value );
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool IsLessThan(double value)
        {
            // Subtracting double.Epsilon changes almost no operand, so this is in effect a strict
            // less-than. Any NaN makes it false.
            return _value < value - double.Epsilon;
        }
        public override bool IsGreaterThan(Value value)
        {
            try
            {
                return IsGreaterThan( value.CastToDouble().Value );
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool IsGreaterThan(double value)
        {
            // In effect a strict greater-than. Any NaN makes it false.
            return _value > value + double.Epsilon;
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
        /// A null or empty format falls back to the default culture-formatted text.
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
        public override string FormatString(string format)
        {
            return string.Format( format, _value );
        }
    }
}
