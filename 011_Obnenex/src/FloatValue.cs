/*
 * Wraps a single-precision float as a numeric script Value, with conversions to the other value
 * types, arithmetic, increment and decrement, and comparisons with a tolerance. Every operand is
 * first reduced to a float through CastToFloat. Binary operators return a new FloatValue and leave
 * this one untouched. The Assign, compound-assign and increment methods change the stored float in
 * place, set Modified and return this object, except the postfix forms, which return a copy
 * holding the old value.
 */
using System;

namespace Obnenex
{
    public class FloatValue : Value
    {
        private float _value = 0.0F;

        public FloatValue() {}

        /// <summary>
        /// Assign marks the value modified; clearing Modified afterwards makes a new instance start
        /// unmodified.
        /// </summary>
        public FloatValue(Value value) { Assign(value); Modified = false; }

        public FloatValue(float value) { _value = value; }

        public FloatValue(string valueString) { Assign(valueString); Modified = false; }

        public override object Clone() { return new FloatValue(_value); }

        public float Value
        {
            get { return _value; }
            set { _value = value; Modified = true; }
        }

        public override Types Type { get { return Types.FloatValue; } }

        public override bool          IsNumerical() { return true; }
        public override Value Assign(Value value)
        {
            FloatValue floatValue = value.CastToFloat();
            if (floatValue == null) throw new Exception(CantCast);
            _value = floatValue._value; Modified = true; return this;
        }

        public override Value Assign(string valueString)
        {
            // The text is parsed as a double by ValueString and then narrowed to float, so any
            // precision beyond a float's is lost. On failure the value is reset to zero before the
            // exception with InvalidString is thrown, and Modified is left as it was.
            double result;            
            if (new ValueString(valueString).TryToDouble(out result))
                _value = (float) result;
            else
            {
                _value = 0.0F;
                throw new Exception(InvalidString);
            }
            Modified = true;
            return this;
        }

        /// <summary>
        /// The integer casts truncate toward zero, so 2.7F gives 2 and -2.7F gives -2.
        /// </summary>
        public override ByteValue   CastToByte() { return new ByteValue((byte) _value); }
        public override CharValue   CastToChar() { return new CharValue((char) _value); }
        public override IntValue    CastToInt() { return new IntValue((int) _value); }
        public override LongValue   CastToLong() { return new LongValue((long) _value); }
        public override FloatValue  CastToFloat() { return this; }
        public override DoubleValue CastToDouble() { return new DoubleValue((double) _value); }        
        /// <summary>
        /// True unless the value passes the tolerance test against zero in Equals(float) below.
        /// </summary>
        public override BoolValue   CastToBool() { return new BoolValue(!Equals(0.0F)); }
        public override StringValue CastToString() { return new StringValue(_value.ToString()); }

        public override Value Plus(Value     value) { return new FloatValue(_value +  value.CastToFloat().Value); }
        public override Value Minus(Value    value) { return new FloatValue(_value -  value.CastToFloat().Value); }
        public override Value Multiply(Value value) { return new FloatValue(_value *  value.CastToFloat().Value); }
        /// <summary>
        /// Division by zero follows IEEE float rules and gives infinity or NaN rather than an
        /// exception.
        /// </summary>
        public override Value Divide(Value   value) { return new FloatValue(_value /  value.CastToFloat().Value); }
        /// <summary>
        /// The remainder takes the sign of the dividend: 5.5F % 2 is 1.5 and -5.5F % 2 is -1.5.
        /// </summary>
        public override Value Modulo(Value   value) { return new FloatValue(_value %  value.CastToFloat().Value); }
        public override Value Negate()              { return new FloatValue(-_value); }
        public override Value PlusAssign(Value     value) { _value +=  value.CastToFloat().Value; Modified = true; return this; }
        public override Value MinusAssign(Value    value) { _value -=  value.CastToFloat().Value; Modified = true; return this; }
        public override Value MultiplyAssign(Value value) { _value *=  value.CastToFloat().Value; Modified = true; return this; }
        public override Value DivideAssign(Value   value) { _value /=  value.CastToFloat().Value; Modified = true; return this; }
        public override Value ModuloAssign(Value   value) { _value %=  value.CastToFloat().Value; Modified = true; return this; }
        public override Value NegateAssign()              { _value = -_value; Modified = true; return this; }

        public override Value PrefixIncrement()  { _value++; Modified = true; return this; }
        public override Value PrefixDecrement()  { _value--; Modified = true; return this; }
        /// <summary>
        /// The clone is taken before the increment, so the returned object keeps the old value
        /// while this one moves on.
        /// </summary>
        public override Value PostfixIncrement() { FloatValue oldValue = (FloatValue) Clone(); _value++; Modified = true; return oldValue; }
        public override Value PostfixDecrement() { FloatValue oldValue = (FloatValue) Clone(); _value--; Modified = true; return oldValue; }

        /// <summary>
        /// An argument whose cast throws compares as not equal, and IsLessThan and IsGreaterThan
        /// likewise return false.
        /// </summary>
        public override bool Equals(Value value)
        {   try { return Equals(value.CastToFloat().Value); } catch (Exception) { return false; }  }
        /// <summary>
        /// float.Epsilon is the smallest positive float, so the tolerance only matters near zero.
        /// For 1.0F, adding it rounds back to 1.0F, which makes the test an exact comparison.
        /// </summary>
        public bool          Equals(float value)
        { return _value >= value - float.Epsilon && _value <= value + float.Epsilon; }

        public override bool IsLessThan(Value value)
        {   try { return IsLessThan(value.CastToFloat().Value); } catch (Exception) { return false; } }
        /// <summary>
        /// Strict comparisons with the same margin, so values that Equals treats as equal are
        /// neither less nor greater.
        /// </summary>
        public bool          IsLessThan(float value)
        { return _value < value  - float.Epsilon; }

        public override bool IsGreaterThan(Value value)
        {   try { return IsGreaterThan(value.CastToFloat().Value); } catch (Exception) { return false; } }
        public bool          IsGreaterThan(float value)
        { return _value > value + float.Epsilon; }

        /// <summary>
        /// Formats with the current culture, so the decimal separator can differ between machines.
        /// </summary>
        public override string ToString() { return string.Format("{0}", _value); }
        public override string ToString(string format) {
            return string.IsNullOrEmpty(format) ? ToString() : _value.ToString(format);
        }

        /// <summary>
        /// The format is a composite string with the float as {0}.
        /// </summary>
        public override string FormatString(string format) { return string.Format(format, _value); }
    }
}
