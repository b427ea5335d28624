/*
 * Wraps a double as a numeric script value with arithmetic, increments and comparisons. Every
 * binary operator casts the other operand with CastToDouble, so an Int or String operand is
 * widened or parsed first. Comparisons turn a failed cast into false. Plain operators return a new
 * Double, while the Assign forms, prefix steps and NegateAssign change this instance and return
 * it.
 */
using System;

namespace Scripting
{
	public class Double : Value
	{
		private double _value;

		public Double() { }

		public Double(Value value) { Assign(value); }

		public Double(double value) { _value = value; }

		public Double(string valueString) { Assign(valueString); }

		public override object Clone() { return new Double(_value); }

		public double Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override Types Type { get { return Types.Double; } }

		public override bool IsNumerical()
		{
			return true;
		}

		public override Value Assign(Value value)
		{
			Double doubleValue = value.CastToDouble();
			if (doubleValue == null) { throw new Exception(CantCast); }
			_value = doubleValue._value;
			return this;
		}

		public override Value Assign(string valueString)
		{
			if (!new Obnenex.ValueString(valueString).TryToDouble(out _value))
			{
				// Resetting before the throw leaves 0.0 rather than whatever the failed parse
				// wrote through the out argument.
				_value = 0.0;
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

		/// <summary>
		/// The cast truncates toward zero: 2.7 gives 2 and -2.7 gives -2.
		/// </summary>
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
			return this;
		}

		public override Bool CastToBool()
		{
			// Zero is tested with the Epsilon tolerance of Equals, so only values within
			// double.Epsilon of 0.0 give false.
			return new Bool(!Equals(0.0));
		}

		public override String CastToString()
		{
			return new String(_value.ToString());
		}

		public override Value Plus(Value value)
		{
			return new Double(_value + value.CastToDouble().Value);
		}

		public override Value Minus(Value value)
		{
			return new Double(_value - value.CastToDouble().Value);
		}

		public override Value Multiply(Value value)
		{
			return new Double(_value * value.CastToDouble().Value);
		}

		public override Value Divide(Value value)
		{
			// Division by zero follows IEEE rules and yields Infinity or NaN rather than throwing.
			return new Double(_value / value.CastToDouble().Value);
		}

		public override Value Modulo(Value value)
		{
			// The remainder keeps the dividend's sign: -7 % 3 gives -1.
			return new Double(_value % value.CastToDouble().Value);
		}

		public override Value Negate()
		{
			return new Double(-_value);
		}

		public override Value PlusAssign(Value value)
		{
			_value += value.CastToDouble().Value;
			return this;
		}

		public override Value MinusAssign(Value value)
		{
			_value -= value.CastToDouble().Value;
			return this;
		}

		public override Value MultiplyAssign(Value value)
		{
			_value *= value.CastToDouble().Value;
			return this;
		}

		public override Value DivideAssign(Value value)
		{
			_value /= value.CastToDouble().Value;
			return this;
		}

		public override Value ModuloAssign(Value value)
		{
			_value %= value.CastToDouble().Value;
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
			// The copy is taken before the step, so the caller gets the old value. With 5 stored,
			// the call returns 5 and this instance holds 6.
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
				return Equals(value.CastToDouble().Value);
			}
			catch (Exception) { return false; }
		}

		public bool Equals(double value)
		{
			// double.Epsilon is the smallest positive double, so the band admits only values at or
			// right next to the target. For example, 0.1 + 0.2 compared against 0.3 is unequal.
			return (_value >= (value - double.Epsilon)) && (_value <= (value + double.Epsilon));
		}

		public override bool IsLessThan(Value value)
		{
			try
			{
				return IsLessThan(value.CastToDouble().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsLessThan(double value)
		{
			// The same margin applies here, so for equal values IsLessThan, Equals and
			// IsGreaterThan give false, true and false.
			return _value < (value - double.Epsilon);
		}

		public override bool IsGreaterThan(Value value)
		{
			try
			{
				return IsGreaterThan(value.CastToDouble().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsGreaterThan(double value)
		{
			return _value > (value + double.Epsilon);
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
