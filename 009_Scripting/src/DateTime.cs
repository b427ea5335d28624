/*
 * Wraps System.DateTime as a script value with a fixed text form: year-month-day, a T, then hours,
 * minutes, seconds and milliseconds. Parse reads that form by position and ToString writes it, so
 * values round-trip through text. Arithmetic accepts a TimeSpan operand, or another DateTime in
 * Minus. Comparisons cast the other side to DateTime and turn a failed cast into false.
 */
using System;

namespace Scripting
{
	public class DateTime : Value
	{
		public const string StringFormat = "yyyy-MM-ddTHH:mm:ss.fff";

		private System.DateTime _value;

		public static System.DateTime Parse(string dateTimeString)
		{
			// A short string, a non-digit field or an impossible value such as month 13 throws
			// here or in Substring, and the catch turns every such failure into InvalidString.
			try
			{
				// Fields are read at fixed offsets: year 0-3, month 5-6, day 8-9, hour 11-12,
				// minute 14-15, second 17-18 and millisecond 20-22, so the string needs at least
				// 23 characters.
				int year = int.Parse(dateTimeString.Substring(0, 4));
				int month = int.Parse(dateTimeString.Substring(5, 2));
				int day = int.Parse(dateTimeString.Substring(8, 2));
				int hour = int.Parse(dateTimeString.Substring(11, 2));
				int minute = int.Parse(dateTimeString.Substring(14, 2));
				int second = int.Parse(dateTimeString.Substring(17, 2));
				int millisecond = int.Parse(dateTimeString.Substring(20, 3));
				return new System.DateTime(year, month, day, hour, minute, second, millisecond);
			}
			catch (Exception) { throw new Exception(InvalidString); }
		}

		public static bool TryParse(string dateTimeString, out System.DateTime dateTime)
		{
			try
			{
				dateTime = Parse(dateTimeString);
				return true;
			}
			catch (Exception) { }
			dateTime = new System.DateTime();
			return false;
		}

		public static DateTime Now { get { return new DateTime(System.DateTime.Now); } }

		public DateTime() { _value = new System.DateTime(); }

		public DateTime(Value value) { Assign(value); }

		public DateTime(System.DateTime value) { _value = value; }

		public DateTime(string value) { Assign(value); }

		public override object Clone() { return new DateTime(_value); }

		public System.DateTime Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override Types Type { get { return Types.DateTime; } }

		public override Value Assign(Value value)
		{
			DateTime dateTimeValue = value.CastToDateTime();
			if (dateTimeValue == null) { throw new Exception(CantCast); }
			_value = dateTimeValue._value;
			return this;
		}

		public override Value Assign(string valueString)
		{
			_value = Parse(valueString);
			return this;
		}

		public override Long CastToLong()
		{
			// Ticks are 100-nanosecond units counted from DateTime.MinValue, so adding one day
			// adds 864,000,000,000.
			return new Long(_value.Ticks);
		}

		public override String CastToString()
		{
			return new String(ToString());
		}

		public override Value Plus(Value value)
		{
			return new DateTime(_value.Add(value.CastToTimeSpan().Value));
		}

		public override Value Minus(Value value)
		{
			// Subtracting a DateTime yields the TimeSpan between the two. Any other operand is
			// cast to TimeSpan and yields an earlier DateTime.
			if (value.Type == Types.DateTime)
			{
				return Minus(value.CastToDateTime());
			}
			return Minus(value.CastToTimeSpan());
		}

		public override Value PlusAssign(Value value)
		{
			// Unlike Plus, these modify this instance, so every reference to it sees the new time.
			_value = _value.Add(value.CastToTimeSpan().Value);
			return this;
		}

		public override Value MinusAssign(Value value)
		{
			_value = _value.Subtract(value.CastToTimeSpan().Value);
			return this;
		}

		public DateTime Plus(TimeSpan timeSpan)
		{
			return new DateTime(_value.Add(timeSpan.Value));
		}

		public DateTime Minus(TimeSpan timeSpan)
		{
			return new DateTime(_value.Subtract(timeSpan.Value));
		}

		public TimeSpan Minus(DateTime dateTime)
		{
			return new TimeSpan(_value.Subtract(dateTime.Value));
		}

		public override bool Equals(Value value)
		{
			try
			{
				return _value == value.CastToDateTime().Value;
			}
			catch (Exception) { return false; }
		}

		public override bool IsLessThan(Value value)
		{
			try
			{
				return IsLessThan(value.CastToDateTime().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsLessThan(System.DateTime dateTime)
		{
			return _value < dateTime;
		}

		public override bool IsGreaterThan(Value value)
		{
			try
			{
				return IsGreaterThan(value.CastToDateTime().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsGreaterThan(System.DateTime dateTime)
		{
			return _value > dateTime;
		}

		public override string ToString()
		{
			// The fff specifier keeps seconds to three decimals, matching the milliseconds that
			// Parse reads.
			return _value.ToString(StringFormat);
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
