/*
 * Wraps System.TimeSpan as a script value whose text form is days, a period, then hours, minutes,
 * seconds and milliseconds. Parse reads that form relative to the first period, and ToString
 * writes it with a sign prefix, so negative durations round-trip. Assign also accepts a bare tick
 * count. Arithmetic casts the other operand to TimeSpan, and comparisons turn a failed cast into
 * false.
 */
using System;

namespace Scripting
{
	public class TimeSpan : Value
	{
		/// <summary>
		/// dd pads days to two digits, so one day and two hours prints as "01.02:00:00.000".
		/// </summary>
		public const string StringFormat = @"dd\.hh\:mm\:ss\.fff";

		private System.TimeSpan _value;

		public static System.TimeSpan Parse(string timeSpanString)
		{
			// A missing period makes Substring throw, and every failure leaves as InvalidString.
			try
			{
				// Days may have any number of digits, so fields are located from the first period.
				// With "1.02:03:04.005", hours sit at index 2, minutes at 5, seconds at 8 and
				// milliseconds at 11.
				int periodIndex = timeSpanString.IndexOf('.');
				int days = int.Parse(timeSpanString.Substring(0, periodIndex));
				int hours = int.Parse(timeSpanString.Substring(periodIndex + 1, 2));
				int minutes = int.Parse(timeSpanString.Substring(periodIndex + 4, 2));
				int seconds = int.Parse(timeSpanString.Substring(periodIndex + 7, 2));
				int milliseconds = int.Parse(timeSpanString.Substring(periodIndex + 10, 3));
				// The sign is read from the text because "-0" parses as day 0, so
				// "-0.00:00:01.000" still becomes minus one second.
				bool negative = timeSpanString.StartsWith("-", StringComparison.Ordinal);
				// Math.Abs keeps the days positive so that the negation applies to the whole span,
				// not only the day part.
				System.TimeSpan result = new System.TimeSpan(Math.Abs(days), hours, minutes, seconds, milliseconds);
				return negative ? result.Negate() : result;
			}
			catch (Exception) { throw new Exception(InvalidString); }
		}

		public static bool TryParse(string timeSpanString, out System.TimeSpan timeSpan)
		{
			try
			{
				timeSpan = Parse(timeSpanString);
				return true;
			}
			catch (Exception) { }
			timeSpan = new System.TimeSpan();
			return false;
		}

		public TimeSpan() { _value = new System.TimeSpan(); }

		public TimeSpan(Value value) { Assign(value); }

		public TimeSpan(System.TimeSpan timeSpan) { _value = timeSpan; }

		public TimeSpan(string valueString) { Assign(valueString); }

		public override object Clone() { return new TimeSpan(_value); }

		public System.TimeSpan Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override Types Type { get { return Types.TimeSpan; } }

		public override Value Assign(Value value)
		{
			TimeSpan timeSpanValue = value.CastToTimeSpan();
			if (timeSpanValue == null) { throw new Exception(CantCast); }
			_value = timeSpanValue._value;
			return this;
		}

		public override Value Assign(string valueString)
		{
			if (TryParse(valueString, out _value))
			{
				return this;
			}

			long ticks;
			// Text that is not in the span form is tried as a tick count. For example, "600000000"
			// is 60 seconds, at 10,000,000 ticks per second.
			if (long.TryParse(valueString, out ticks))
			{
				_value = new System.TimeSpan(ticks);
				return this;
			}
			throw new Exception(InvalidString);
		}

		public override Long CastToLong()
		{
			return new Long(_value.Ticks);
		}

		public override String CastToString()
		{
			return new String(ToString());
		}

		public override TimeSpan CastToTimeSpan()
		{
			return this;
		}

		public override Value Plus(Value value)
		{
			return Plus(value.CastToTimeSpan());
		}

		public override Value Minus(Value value)
		{
			return Minus(value.CastToTimeSpan());
		}

		public override Value PlusAssign(Value value)
		{
			_value = _value.Add(value.CastToTimeSpan().Value);
			return this;
		}

		public override Value MinusAssign(Value value)
		{
			_value = _value.Subtract(value.CastToTimeSpan().Value);
			return this;
		}

		public TimeSpan Plus(TimeSpan timeSpan)
		{
			return new TimeSpan(_value.Add(timeSpan.Value));
		}

		public TimeSpan Minus(TimeSpan timeSpan)
		{
			return new TimeSpan(_value.Subtract(timeSpan.Value));
		}

		public override bool Equals(Value value)
		{
			try
			{
				return _value == value.CastToTimeSpan().Value;
			}
			catch (Exception) { return false; }
		}

		public override bool IsLessThan(Value value)
		{
			try
			{
				return IsLessThan(value.CastToTimeSpan().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsLessThan(System.TimeSpan timeSpan)
		{
			return _value < timeSpan;
		}

		public override bool IsGreaterThan(Value value)
		{
			try
			{
				return IsGreaterThan(value.CastToTimeSpan().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsGreaterThan(System.TimeSpan timeSpan)
		{
			return _value > timeSpan;
		}

		public override string ToString()
		{
			// The custom format prints no sign, so a negative duration gets a leading minus sign.
			return (_value < System.TimeSpan.Zero ? "-" : "") + _value.ToString(StringFormat);
		}

		public override string ToString(string format)
		{
			if (!string.IsNullOrEmpty(format))
			{
				// A caller-supplied format goes straight to System.TimeSpan and gets no added
				// sign.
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
