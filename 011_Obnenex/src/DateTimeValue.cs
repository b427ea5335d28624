/*
 * Wraps a DateTime as a script Value, converting it to and from a fixed text layout and supporting
 * date arithmetic with time spans and ordering comparisons. Text comes in through Parse, which
 * Assign(string) and the string constructor use, and goes out through ToString and CastToString,
 * both of which use StringFormat. Arithmetic accepts any Value that can be cast to a time span,
 * and subtracting another date-time yields a TimeSpanValue instead.
 */
using System;

namespace Obnenex
{
    public class DateTimeValue : Value
    {
        /// <summary>
        /// Default output layout; Parse reads its fields at this layout's fixed character offsets.
        /// </summary>
        public const string StringFormat = "yyyy-MM-ddTHH:mm:ss.fff";
        
        private DateTime _value;

        /// <summary>
        /// Reads digits by position only: year at 0-3, month 5-6, day 8-9, hour 11-12, minute
        /// 14-15, second 17-18 and milliseconds 20-22, and the characters between them are never
        /// checked. Input shorter than 23 characters, non-digits and out-of-range fields all end in
        /// one exception carrying InvalidString.
        /// </summary>
        public static DateTime Parse(string dateTimeString)
        {
            try
            {   var year  = Int32.Parse(dateTimeString.Substring(0,  4));
                var month = Int32.Parse(dateTimeString.Substring(5,  2));
                var day   = Int32.Parse(dateTimeString.Substring(8,  2));
                var hours = Int32.Parse(dateTimeString.Substring(11, 2));
                var mins  = Int32.Parse(dateTimeString.Substring(14, 2));
                var secs  = Int32.Parse(dateTimeString.Substring(17, 2));
                var msecs = Int32.Parse(dateTimeString.Substring(20, 3));
                return new DateTime(year, month, day, hours, mins, secs, msecs);
            } catch (Exception) { throw new Exception(InvalidString); }
        }

        /// <summary>
        /// On failure the out value is the default DateTime and the result is false.
        /// </summary>
        public static bool TryParse(string dateTimeString, out DateTime dateTime)
        {
            try
            {                
                dateTime = Parse(dateTimeString);
                return true;
            } catch (Exception) { dateTime = new DateTime(); return false; }
        }

        public static DateTimeValue Now { get { return new DateTimeValue(DateTime.Now); } }

        public DateTimeValue() { _value = new DateTime(); }

        /// <summary>
        /// Assign marks the value modified, so Modified is cleared afterwards and a freshly built
        /// value starts unmodified.
        /// </summary>
        public DateTimeValue(Value    value ) { Assign(value); Modified = false; }
        public DateTimeValue(DateTime value ) { _value = value;                  }
        public DateTimeValue(string   value ) { Assign(value); Modified = false; }

        /// <summary>
        /// Copies only the stored date-time; the Modified flag is not carried over.
        /// </summary>
        public override object Clone() { return new DateTimeValue(_value); }

        public DateTime Value
        {
            get { return _value; }
            set { _value = value; Modified = true; }
        }

        public override Types Type { get { return Types.DateTimeValue; } }
        
        public override Value Assign(Value value)
        {
            DateTimeValue dateTimeValue = value.CastToDateTime();
            if (dateTimeValue == null) throw new Exception(CantCast);
            _value = dateTimeValue._value;
            Modified = true;
            return this;
        }

        public override Value Assign(string valueString)
        {        
            _value = Parse(valueString);
            Modified = true;
            return this;
        }

        public override LongValue       CastToLong()     { return new LongValue(_value.Ticks);       }
        public override StringValue     CastToString()   { return new StringValue(ToString());    }

        public override Value Plus(Value value )     { return new DateTimeValue(_value.Add(value.CastToTimeSpan().Value)); }
        /// <summary>
        /// Another date-time gives the interval between the two as a TimeSpanValue; anything else
        /// is cast to a time span and subtracted, giving a new date-time.
        /// </summary>
        public override Value Minus(Value value)     {
            return value.Type == Types.DateTimeValue ? Minus(value.CastToDateTime()) : Minus(value.CastToTimeSpan());
        }
        public override Value PlusAssign(Value value)
        { _value = _value.Add(value.CastToTimeSpan().Value); Modified = true; return this; }
        public override Value MinusAssign(Value value)
        { _value = _value.Subtract(value.CastToTimeSpan().Value); Modified = true; return this; }
        
        public DateTimeValue Plus (TimeSpanValue timeSpan) { return new DateTimeValue(_value.Add (timeSpan.Value)); }
        public DateTimeValue Minus(TimeSpanValue timeSpan) { return new DateTimeValue(_value.Subtract(timeSpan.Value)); }        
        public TimeSpanValue Minus(DateTimeValue dateTime) { return new TimeSpanValue(_value.Subtract( dateTime.Value)); }        
                
        /// <summary>
        /// Any exception from casting the argument makes this return false, and the comparisons
        /// below do the same, so a value that can't be cast is neither equal, less nor greater.
        /// </summary>
        public override bool Equals(Value value)
        {   try { return _value == value.CastToDateTime().Value; } catch (Exception) { return false; }  }
        
        public override bool IsLessThan(Value value)
        {   try { return IsLessThan(value.CastToDateTime().Value); } catch (Exception) { return false; } }
        public bool          IsLessThan(DateTime dateTime)
        { return _value < dateTime; }
        
        public override bool IsGreaterThan(Value value)
        {   try { return IsGreaterThan(value.CastToDateTime().Value); } catch (Exception) { return false; } }
        public bool          IsGreaterThan(DateTime dateTime)
        { return _value > dateTime; }

        public override string ToString() { return _value.ToString(StringFormat); }
        /// <summary>
        /// A null or empty format falls back to StringFormat; otherwise the format is a DateTime
        /// pattern.
        /// </summary>
        public override string ToString(string format) {
            return string.IsNullOrEmpty(format) ? ToString() : _value.ToString(format);
        }

        /// <summary>
        /// The format is a composite string with the date-time as {0}, unlike ToString(format),
        /// which takes a bare pattern.
        /// </summary>
        public override string FormatString(string format) { return string.Format(format, _value); }
    }
}
