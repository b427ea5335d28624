/*
 * Wraps a float as a numeric script value, mirroring the double wrapper at single precision.
 * Binary operators cast the other operand with CastToFloat, so a Double operand is narrowed before
 * the operation and the result stays a Float. Plain operators return new instances, while the
 * Assign forms, prefix steps and NegateAssign change this instance and return it.
 */
using System;

namespace Scripting
{
	public class Float : Value
	{
		private float _value;

		public Float() { }

		public Float(Value value) { Assign(value); }

		public Float(float value) { _value = value; }

		public Float(string valueString) { Assign(valueString); }

		public override object Clone() { return new Float(_value); }

		public float Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override Types Type { get { return Types.Float; } }

		public override bool IsNumerical()
		{
			return true;
		}

		public override Value Assign(Value value)
		{
			Float floatValue = value.CastToFloat();
			if (floatValue == null) { throw new Exception(CantCast); }
			_value = floatValue._value;
			return this;
		}

		public override Value Assign(string valueString)
		{
			double valueDouble;
			// Text is parsed at double precision and then narrowed, so "0.1" is stored as the
			// nearest float.
			if (new Obnenex.ValueString(valueString).TryToDouble(out valueDouble))
			{
				_value = (float)valueDouble;
			}
			else
			{
				// A failed parse leaves zero rather than the old value.
				_value = 0.0F;
				throw new Exception(InvalidString);
			}
			return this;
		}

		public override Byte CastToByte()
		{
			return new Byte((byte)_value);
		}

		public override Char CastToChar()
		{
			return new Char((char)_value);
		}

		public override Int CastToInt()
		{
			// Truncates toward zero, so 3.9 gives 3.
			return new Int((int)_value);
		}

		public override Long CastToLong()
		{
			return new Long((long)_value);
		}

		public override Float CastToFloat()
		{
			return this;
		}

		public override Double CastToDouble()
		{
			// Widening keeps the float's exact binary value, so 0.1F becomes about
			// 0.100000001490116, not 0.1.
			return new Double(_value);
		}

		public override Bool CastToBool()
		{
			// The nonzero test uses the float.Epsilon band of Equals.
			return new Bool(!Equals(0.0F));
		}

		public override String CastToString()
		{
			return new String(_value.ToString());
		}

		public override Value Plus(Value value)
		{
			// The cast narrows the sum back to float. A Double operand has already lost precision
			// in CastToFloat.
			return new Float((float)(_value + value.CastToFloat().Value));
		}

		public override Value Minus(Value value)
		{
			return new Float((float)(_value - value.CastToFloat().Value));
		}

		public override Value Multiply(Value value)
		{
			return new Float((float)(_value * value.CastToFloat().Value));
		}

		public override Value Divide(Value value)
		{
			// Dividing by zero yields Infinity or NaN, not an exception.
			return new Float((float)(_value / value.CastToFloat().Value));
		}

		public override Value Modulo(Value value)
		{
			// The remainder takes the dividend's sign: -7.5 % 2 gives -1.5.
			return new Float((float)(_value % value.CastToFloat().Value));
		}

		public override Value Negate()
		{
			return new Float((float)(-_value));
		}

		public override Value PlusAssign(Value value)
		{
			_value += value.CastToFloat().Value;
			return this;
		}

		public override Value MinusAssign(Value value)
		{
			_value -= value.CastToFloat().Value;
			return this;
		}

		public override Value MultiplyAssign(Value value)
		{
			_value *= value.CastToFloat().Value;
			return this;
		}

		public override Value DivideAssign(Value value)
		{
			_value /= value.CastToFloat().Value;
			return this;
		}

		public override Value ModuloAssign(Value value)
		{
			_value %= value.CastToFloat().Value;
			return this;
		}

		public override Value NegateAssign()
		{
			_value = -_value;
			return this;
		}

		public override Value PrefixIncrement()
		{
			++_value;
			return this;
		}

		public override Value PrefixDecrement()
		{
			--_value;
			return this;
		}

		public override Value PostfixIncrement()
		{
			// Cloning first makes the postfix form return the value from before the step, while
			// this instance moves on.
			Value value = this.Clone() as Value;
			++_value;
			return value;
		}

		public override Value PostfixDecrement()
		{
			Value value = this.Clone() as Value;
			--_value;
			return value;
		}

		public override bool Equals(Value value)
		{
			try
			{
				return Equals(value.CastToFloat().Value);
			}
			catch (Exception) { return false; }
		}

		public bool Equals(float value)
		{
			// float.Epsilon is the smallest positive float, so this band is narrow and the
			// comparison is close to exact.
			return (_value >= (value - float.Epsilon)) && (_value <= (value + float.Epsilon));
		}

		public override bool IsLessThan(Value value)
		{
			try
			{
				return IsLessThan(value.CastToFloat().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsLessThan(float value)
		{
			// Shifting by float.Epsilon keeps this ordering consistent with Equals, so equal
			// values are neither less nor greater.
			return _value < (value - float.Epsilon);
		}

		public override bool IsGreaterThan(Value value)
		{
			try
			{
				return IsGreaterThan(value.CastToFloat().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsGreaterThan(float value)
		{
			return _value > (value + float.Epsilon);
		}

		public override string ToString()
		{
			return string.Format("{0}", _value);
		}

		public override string ToString(string format)
		{
			if (!string.IsNullOrEmpty(format))
			{
				return _value.ToString(format);
			}
			return ToString();
		}

		public override string FormatString(string format)
		{
			return string.Format(format, _value);
		}
	}
}
