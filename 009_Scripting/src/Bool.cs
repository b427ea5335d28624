/*
 * Wraps a bool as a script value. It parses text, converts to and from other value types, and
 * implements logical operators that either return new results or change this instance. Operators
 * take any Value and reduce it with CastToBool, so mixed types work wherever that cast succeeds.
 */
using System;

namespace Scripting
{
	public class Bool : Value
	{
		private bool _value;

		public Bool() { }

		public Bool(Value value) { Assign(value); }

		public Bool(bool value) { _value = value; }

		public Bool(string valueString) { Assign(valueString); }

		public override object Clone() { return new Bool(_value); }

		public bool Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override Types Type { get { return Types.Bool; } }

		public override Value Assign(Value value)
		{
			Bool boolValue = value.CastToBool();
			if (boolValue == null) { throw new Exception(CantCast); }
			_value = boolValue._value;
			return this;
		}

		public override Value Assign(string valueString)
		{
			// Words match in any case, but digits only as "0" or "1". For example, "TRUE" gives
			// true and "yes" throws. Output of bool.ToString, such as "True", parses back.
			if ((valueString.ToLower() == "false") || (valueString == "0"))
			{
				_value = false;
			}
			else if ((valueString.ToLower() == "true") || (valueString == "1"))
			{
				_value = true;
			}
			else
			{
				throw new Exception(InvalidString);
			}
			return this;
		}

		public override Long CastToLong()
		{
			return new Long(_value ? 1 : 0);
		}

		public override Bool CastToBool()
		{
			return this;
		}

		public override String CastToString()
		{
			return new String(_value.ToString());
		}

		public override Value LogicalNot()
		{
			return new Bool(!_value);
		}

		public override Value LogicalAnd(Value value)
		{
			// C# && skips the right side, so when this is false, value.CastToBool() is never
			// called and cannot throw.
			return new Bool(_value && value.CastToBool().Value);
		}

		public override Value LogicalOr(Value value)
		{
			return new Bool(_value || value.CastToBool().Value);
		}

		public override Value LogicalNotAssign()
		{
			_value = !_value;
			return this;
		}

		public override Value LogicalAndAssign(Value value)
		{
			_value = _value && value.CastToBool().Value;
			return this;
		}

		public override Value LogicalOrAssign(Value value)
		{
			_value = _value || value.CastToBool().Value;
			return this;
		}

		public override bool Equals(Value value)
		{
			try
			{
				// A failing cast, such as a String holding "abc" whose Bool parse throws, makes
				// the values unequal instead of propagating the exception.
				return _value == value.CastToBool().Value;
			}
			catch (Exception) { return false; }
		}

		public override string ToString()
		{
			return string.Format("{0}", _value);
		}

		public override string ToString(string format)
		{
			if (!string.IsNullOrEmpty(format))
			{
				return string.Format(format, _value);
			}
			return ToString();
		}

		public override string FormatString(string format)
		{
			return string.Format(format, _value);
		}
	}
}
