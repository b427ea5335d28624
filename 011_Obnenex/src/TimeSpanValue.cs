using System;
using System.Globalization;

namespace Obnenex
{
    /// <summary>
    /// A Value that holds a TimeSpan. Setters, Assign and the *Assign operators mark it Modified.
    /// Its text form is the invariant "c" layout.
    /// </summary>
    public class TimeSpanValue : Value
    {
        /// <summary>
        /// The invariant constant format, [-][d.]hh:mm:ss[.fffffff]; Parse reads the same layout.
        /// </summary>
        public const string StringFormat = "c";

        private TimeSpan _value;

        /// <summary>
        /// The text is trimmed and read with the invariant culture, so "1.02:03:04" reads as one
        /// day and 2:03:04 on any machine.
        /// </summary>
        public static TimeSpan Parse(string timeSpanString)
        {
            // Text that is null or not a time span becomes InvalidString, like DateTimeValue.Parse.
            try { return TimeSpan.Parse(timeSpanString.Trim(), CultureInfo.InvariantCulture); }
            catch (Exception) { throw new Exception(InvalidString); }
        }

        /// <summary>
        /// On failure timeSpan is TimeSpan.Zero.
        /// </summary>
        public static bool TryParse(string timeSpanString, out TimeSpan timeSpan)
        {
            try
            {
                timeSpan = Parse(timeSpanString);
                return true;
            } catch (Exception) { timeSpan = new TimeSpan(); return false; }
        }

        /// <summary>
        /// Starts at TimeSpan.Zero.
        /// </summary>
        public TimeSpanValue() { _value = new TimeSpan(); }

        /// <summary>
        /// Assign sets Modified, so it is reset here: a value built from another value or from text
        /// starts unmodified.
        /// </summary>
        public TimeSpanValue(Value    value ) { Assign(value); Modified = false; }
        public TimeSpanValue(TimeSpan value ) { _value = value;                  }
        public TimeSpanValue(string   value ) { Assign(value); Modified = false; }

        public override object Clone() { return new TimeSpanValue(_value); }

        public TimeSpan Value
        {
            get { return _value; }
            set { _value = value; Modified = true; }
        }

        public override Types Type { get { return Types.TimeSpanValue; } }

        public override Value Assign(Value value)
        {
            // A source with no time span form casts to null; that throws CantCast and leaves
            // _value unchanged.
            TimeSpanValue timeSpanValue = value.CastToTimeSpan();
            if (timeSpanValue == null) throw new Exception(CantCast);
            _value = timeSpanValue._value;
            Modified = true;
            return this;
        }

        public override Value Assign(string valueString)
        {
            _value = Parse(valueString);
            Modified = true;
            return this;
        }

        /// <summary>
        /// Ticks are counted in 100-nanosecond units, the same unit LongValue.CastToTimeSpan reads.
        /// </summary>
        public override LongValue       CastToLong()     { return new LongValue(_value.Ticks);  }
        public override StringValue     CastToString()   { return new StringValue(ToString());  }
        public override TimeSpanValue   CastToTimeSpan() { return this;                         }

        /// <summary>
        /// Plus and Minus leave this value as it is and return a new one. TimeSpan.Add and Subtract
        /// throw OverflowException beyond TimeSpan.MinValue or MaxValue.
        /// </summary>
        public override Value Plus (Value value)      { return new TimeSpanValue(_value.Add     (value.CastToTimeSpan().Value)); }
        public override Value Minus(Value value)      { return new TimeSpanValue(_value.Subtract(value.CastToTimeSpan().Value)); }
        public override Value PlusAssign(Value value)
        { _value = _value.Add(value.CastToTimeSpan().Value); Modified = true; return this; }
        public override Value MinusAssign(Value value)
        { _value = _value.Subtract(value.CastToTimeSpan().Value); Modified = true; return this; }

        /// <summary>
        /// TimeSpan.MinValue has no positive counterpart, so negating it throws OverflowException.
        /// </summary>
        public override Value Negate()       { return new TimeSpanValue(_value.Negate()); }
        public override Value NegateAssign() { _value = _value.Negate(); Modified = true; return this; }

        /// <summary>
        /// A value that can't be cast compares unequal instead of throwing.
        /// </summary>
        public override bool Equals(Value value)
        {   try { return _value == value.CastToTimeSpan().Value; } catch (Exception) { return false; }  }

        /// <summary>
        /// A failed cast gives false here and in IsGreaterThan, so such a value is neither less nor
        /// greater.
        /// </summary>
        public override bool IsLessThan(Value value)
        {   try { return IsLessThan(value.CastToTimeSpan().Value); } catch (Exception) { return false; } }
        public bool          IsLessThan(TimeSpan timeSpan)
        { return _value < timeSpan; }

        public override bool IsGreaterThan(Value value)
        {   try { return IsGreaterThan(value.CastToTimeSpan().Value); } catch (Exception) { return false; } }
        public bool          IsGreaterThan(TimeSpan timeSpan)
        { return _value > timeSpan; }

        public override string ToString() { return _value.ToString(StringFormat, CultureInfo.InvariantCulture); }
        public override string ToString(string format) {
            // Only a null or empty format gives the invariant "c" text. Any other format is
            // applied with the current culture.
            return string.IsNullOrEmpty(format) ? ToString() : _value.ToString(format);
        }

        /// <summary>
        /// The TimeSpan is argument {0} of a composite format, e.g. "{0:hh\\:mm}".
        /// </summary>
        public override string FormatString(string format) { return string.Format(format, _value); }
    }
}
