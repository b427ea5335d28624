/*
 * Wraps a .NET string as a script value that concatenates, compares and converts by parsing. Each
 * CastTo method hands the text to the target type's string constructor, so an unparsable string
 * throws from that constructor. Helpers such as Left, Right and Mid go through Substring, which
 * clamps its range to the text.
 */
using System;
using System.Collections.Generic;

namespace Scripting
{
	public class String : Value
	{
		/// <summary>
		/// Starting at the empty string, together with Assign rejecting null, keeps constructed
		/// instances non-null.
		/// </summary>
		private string _value = "";

		public String() { }

		public String(Value value) { Assign(value); }

		public String(string value) { Assign(value); }

		public override object Clone() { return new String(_value); }

		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override Types Type { get { return Types.String; } }

		public override Value Assign(Value value)
		{
			String stringValue = value.CastToString();
			if (stringValue == null) { throw new Exception(CantCast); }
			_value = stringValue._value;
			return this;
		}

		public override Value Assign(string valueString)
		{
			if (valueString == null) { throw new Exception(CantCast); }
			_value = valueString;
			return this;
		}

		public override Byte CastToByte()
		{
			return new Byte(_value);
		}

		public override Char CastToChar()
		{
			return new Char(_value);
		}

		public override Int CastToInt()
		{
			return new Int(_value);
		}

		public override Long CastToLong()
		{
			return new Long(_value);
		}

		public override Double CastToDouble()
		{
			return new Double(_value);
		}

		public override Bool CastToBool()
		{
			// Bool's parser takes only true, false, 1 or 0, so "yes" throws here.
			return new Bool(_value);
		}

		public override String CastToString()
		{
			return this;
		}

		public override IPAddress CastToIPAddress()
		{
			return new IPAddress(_value);
		}

		public override TimeSpan CastToTimeSpan()
		{
			return new TimeSpan(_value);
		}

		public override DateTime CastToDateTime()
		{
			return new DateTime(_value);
		}

		public override Value Plus(Value value)
		{
			// The other operand is converted with CastToString, so "a" plus a Bool true gives
			// "aTrue".
			return new String(_value + value.CastToString().Value);
		}

		public override Value PlusAssign(Value value)
		{
			_value += value.CastToString().Value;
			return this;
		}

		public override bool Equals(Value value)
		{
			try
			{
				return _value == value.CastToString().Value;
			}
			catch (Exception) { return false; }
		}

		public override bool IsLessThan(Value value)
		{
			try
			{
				return IsLessThan(value.CastToString().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsLessThan(string value)
		{
			// string.CompareTo uses the current culture's rules, not ordinal code order.
			return _value.CompareTo(value) < 0;
		}

		public override bool IsGreaterThan(Value value)
		{
			try
			{
				return IsGreaterThan(value.CastToString().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsGreaterThan(string value)
		{
			return _value.CompareTo(value) > 0;
		}

		public bool IsNullOrEmpty()
		{
			return string.IsNullOrEmpty(_value);
		}

		public int Length { get { return _value.Length; } }

		public char GetAt(int index)
		{
			return _value[index];
		}

		public String ToLower()
		{
			return new String(_value.ToLower());
		}

		public String ToUpper()
		{
			return new String(_value.ToUpper());
		}

		public String Substring(int startIndex, int length)
		{
			// Out-of-range requests shrink instead of throwing. On "hello", (3, 10) gives "lo",
			// and (9, 2) becomes (5, 0), giving "".
			if (startIndex > _value.Length) { startIndex = _value.Length; }
			if ((startIndex + length) > _value.Length) { length = _value.Length - startIndex; }
			return new String(_value.Substring(startIndex, length));
		}

		public String Left(int length)
		{
			length = Math.Min(length, Length);
			return Substring(0, length);
		}

		public String Right(int length)
		{
			length = Math.Min(length, Length);
			// The length is capped first, so "hello".Right(3) takes Substring(2, 3), giving "llo",
			// and Right(9) returns the whole text.
			return Substring(Length - length, length);
		}

		public String Mid(int startIndex, int length)
		{
			return Substring(startIndex, length);
		}

		public String Trim()
		{
			return new String(_value.Trim());
		}

		public int IndexOf(string find)
		{
			return _value.IndexOf(find);
		}

		public string Replace(string find, string replace)
		{
			return _value.Replace(find, replace);
		}

		public string[] Split(char splitChar)
		{
			return _value.Split(splitChar);
		}

		public ValueList Split(Char splitChar)
		{
			// Each piece becomes its own String value. Splitting "a,,b" on a comma gives three
			// values, the middle one empty.
			string[] strings = Split(splitChar.Value);
			List<Value> valueList = new List<Value>();
			foreach (string str in strings)
			{
				valueList.Add(new String(str));
			}
			return new ValueList(Types.String, -1, valueList);
		}

		public override string ToString()
		{
			// ToString output wraps the text in quotes, while CastToString returns the bare text.
			return string.Format("\"{0}\"", _value);
		}

		public override string ToString(string format)
		{
			if (!string.IsNullOrEmpty(format))
			{
				return FormatString(format);
			}
			return ToString();
		}

		public override string FormatString(string format)
		{
			// The text is argument {0}, so a format like "[{0}]" wraps it and no quotes are added.
			return string.Format(format, _value);
		}
	}
}
