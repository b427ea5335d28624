/*
 * Wraps a string as a script Value. Conversions to the other types hand the text to each target
 * type's string constructor, and comparisons use String.CompareTo. Plus concatenates the string
 * form of any Value, and it is the only arithmetic this class overrides. Helpers such as ToLower,
 * Trim and Substring return new StringValue objects and leave this one unchanged, while Assign and
 * PlusAssign change it in place and set Modified.
 */
using System;

namespace Obnenex
{
    public class StringValue : Value
    {
        /// <summary>
        /// Starts empty rather than null, so Length and the helpers work on a default instance.
        /// </summary>
        private string _value = "";

        public StringValue() {}

        /// <summary>
        /// Assign marks the value modified; resetting Modified makes a new instance start
        /// unmodified.
        /// </summary>
        public StringValue(Value  value)  { Assign(value); Modified = false; }
        public StringValue(string value)  { Assign(value); Modified = false; }

        public override object Clone() { return new StringValue(_value); }
        
        public string Value
        {
            get { return _value; }
            set { _value = value; Modified = true; }
        }
                
        public override Types Type { get { return Types.StringValue; } }
        
        public override Value Assign(Value value)
        {
            StringValue stringValue = value.CastToString();
            if (stringValue == null) throw new Exception(CantCast);
            _value = stringValue._value; Modified = true; return this;
        }

        public override Value Assign(string valueString)
        {
            // Null is rejected with CantCast, so this path never stores a null string.
            if (valueString == null) throw new Exception(CantCast);
            _value = valueString;
            Modified = true;
            return this;
        }

        /// <summary>
        /// Each cast passes the text to the target type's string constructor, which does the
        /// parsing and reports any failure.
        /// </summary>
        public override ByteValue   CastToByte()   { return new ByteValue(_value);        }
        public override CharValue   CastToChar()   { return new CharValue(_value);        }
        public override IntValue    CastToInt()    { return new IntValue(_value);         }
        public override LongValue   CastToLong()   { return new LongValue(_value);        }
        public override DoubleValue CastToDouble() { return new DoubleValue(_value);       }
        public override BoolValue   CastToBool()   { return new BoolValue(_value);         }
        /// <summary>
        /// Returns this same instance, not a copy, so Assign(Value) and Plus read the argument's
        /// text directly.
        /// </summary>
        public override StringValue CastToString() { return this;                          }
        public override IPAddressValue CastToIPAddress() { return new IPAddressValue(_value); }
        public override TimeSpanValue CastToTimeSpan()   { return new TimeSpanValue(_value);  }
        public override DateTimeValue CastToDateTime()   { return new DateTimeValue(_value);  }

        /// <summary>
        /// Concatenates with any value's string form: "ab" plus a StringValue holding "c" gives a
        /// new "abc".
        /// </summary>
        public override Value Plus(Value value)       { return new StringValue(_value + value.CastToString().Value); }
        public override Value PlusAssign(Value value) { _value += value.CastToString().Value; Modified = true; return this; }

        public override bool Equals(Value value)
        {   try { return _value == value.CastToString().Value; } catch (Exception) { return false; }  }

        public override bool IsLessThan(Value value)
        {   try { return IsLessThan(value.CastToString().Value); } catch (Exception) { return false; } }
        /// <summary>
        /// String.CompareTo is culture-sensitive, so the order can differ from a plain comparison
        /// of character codes.
        /// </summary>
        public bool          IsLessThan(string value)
        { return _value.CompareTo(value) < 0; }

        public override bool IsGreaterThan(Value value)
        {   try { return IsGreaterThan(value.CastToString().Value); } catch (Exception) { return false; } }
        public bool          IsGreaterThan(string value)
        { return _value.CompareTo(value) > 0; }
        
        public bool    IsNullOrEmpty()       { return string.IsNullOrEmpty(_value);  }
        public int                 Length    { get { return _value.Length;         } }
        public char         GetAt(int index) { return _value[index];                 }
        public StringValue ToLower()         { return new StringValue(_value.ToLower()); }
        public StringValue ToUpper()         { return new StringValue(_value.ToUpper()); }
        
        public StringValue Substring(int startIndex, int length)
        {
            // Clamps instead of throwing. On "hello", Substring(3, 10) becomes Substring(3, 2) and
            // gives "lo", and Substring(9, 2) becomes Substring(5, 0) and gives an empty string.
            // Negative arguments are not clamped and still reach string.Substring.
            if (startIndex > _value.Length) startIndex = _value.Length;
            if (startIndex + length > _value.Length) length = _value.Length - startIndex;
            return new StringValue(_value.Substring(startIndex, length));
        }

        public StringValue Left(int length)
        {
            length = Math.Min(length, Length);   
            return Substring(0, length);
        }
        
        /// <summary>
        /// Takes the last characters: "hello".Right(3) reads from index 2 and gives "llo", and a
        /// length beyond the string returns all of it.
        /// </summary>
        public StringValue Right(int length)
        {
            length = Math.Min(length, Length);
            return Substring(Length - length, length);
        }

        public StringValue Mid(int startIndex, int length) { return Substring(startIndex, length); }
        public StringValue Trim()                          { return new StringValue(_value.Trim()); }
        
        /// <summary>
        /// Returns -1 when the text is not found; Replace and Split hand back plain strings rather
        /// than StringValue objects.
        /// </summary>
        public int      IndexOf(string find)             { return _value.IndexOf(find);        }
        public string  Replace(string find, string replace) { return _value.Replace(find, replace); }
        public string[]  Split(char splitChar)             { return _value.Split(new[] { splitChar }); }
                
        public override string ToString() { return _value; }
        /// <summary>
        /// A non-empty format is a composite string with the text as {0}, so "[{0}]" on "hi" gives
        /// "[hi]". FloatValue and DateTimeValue instead take a bare pattern here.
        /// </summary>
        public override string ToString(string format) {
            return string.IsNullOrEmpty(format) ? ToString() : FormatString(format);
        }
        
        public override string FormatString(string format) { return string.Format(format, _value); }
    }
}
