/*
 * Wraps System.Net.IPAddress as a script value that parses text, converts to a number and orders
 * addresses. TryParse tries the framework parser first and then a plain four-part dotted fallback.
 * Comparisons go through CompareTo, which orders by address length and then byte by byte. They
 * cast the other side to an address and return false when that fails.
 */
using System;

namespace Scripting
{
	public class IPAddress : Value
	{
		private System.Net.IPAddress _value;

		public static bool TryParse(string text, out System.Net.IPAddress ipAddress)
		{
			if (System.Net.IPAddress.TryParse(text, out ipAddress))
			{
				return true;
			}

			// The fallback accepts exactly four dot-separated integers, each from 0 to 255. A
			// fifth part or a value such as 256 rejects the text.
			string[] words = text.Split('.');
			if (words.Length != 4) { return false; }

			byte[] bytes = new byte[4];
			for (int index = 0; index < 4; ++index)
			{
				int octet;
				if (!int.TryParse(words[index], out octet)) { return false; }
				if ((octet < 0) || (octet > 255)) { return false; }
				bytes[index] = (byte)octet;
			}
			ipAddress = new System.Net.IPAddress(bytes);
			return true;
		}

		public IPAddress()
		{
			// The default is four zero bytes, which makes an IPv4 address.
			_value = new System.Net.IPAddress(new byte[4]);
		}

		public IPAddress(Value value) { Assign(value); }

		public IPAddress(System.Net.IPAddress value) { _value = value; }

		public IPAddress(string valueString) { Assign(valueString); }

		public override object Clone() { return new IPAddress(_value); }

		public System.Net.IPAddress Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public override Types Type { get { return Types.IPAddress; } }

		public override Value Assign(Value value)
		{
			IPAddress ipAddressValue = value.CastToIPAddress();
			if (ipAddressValue == null) { throw new Exception(CantCast); }
			_value = ipAddressValue._value;
			return this;
		}

		public override Value Assign(string valueString)
		{
			if (!TryParse(valueString, out _value))
			{
				throw new Exception(InvalidString);
			}
			return this;
		}

		public override Long CastToLong()
		{
			byte[] bytes = _value.GetAddressBytes();
			long value = 0;
			for (int index = 0; index < bytes.Length; ++index)
			{
				// Bytes are packed most significant first: bytes 1, 2, 3, 4 give 0x01020304, which
				// is 16909060.
				value = (value << 8) | bytes[index];
			}
			return new Long(value);
		}

		public override String CastToString()
		{
			return new String(_value.ToString());
		}

		public override IPAddress CastToIPAddress()
		{
			return this;
		}

		public override bool Equals(Value value)
		{
			try
			{
				return _value.Equals(value.CastToIPAddress().Value);
			}
			catch (Exception) { return false; }
		}

		public override bool IsLessThan(Value value)
		{
			try
			{
				return IsLessThan(value.CastToIPAddress().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsLessThan(System.Net.IPAddress value)
		{
			return CompareTo(value) < 0;
		}

		public override bool IsGreaterThan(Value value)
		{
			try
			{
				return IsGreaterThan(value.CastToIPAddress().Value);
			}
			catch (Exception) { return false; }
		}

		public bool IsGreaterThan(System.Net.IPAddress value)
		{
			return CompareTo(value) > 0;
		}

		public int CompareTo(System.Net.IPAddress value)
		{
			byte[] bytes0 = _value.GetAddressBytes();
			byte[] bytes1 = value.GetAddressBytes();
			// A shorter byte array orders first regardless of content, so a 4-byte IPv4 address
			// sorts before a 16-byte IPv6 one.
			if (bytes0.Length < bytes1.Length)
			{
				return -1;
			}
			else if (bytes0.Length > bytes1.Length)
			{
				return 1;
			}
			// Equal lengths compare in network order, so the first differing byte decides. For
			// example, third bytes 0 and 1 give -1.
			for (int index = 0; index < bytes0.Length; ++index)
			{
				if (bytes0[index] < bytes1[index])
				{
					return -1;
				}
				else if (bytes0[index] > bytes1[index])
				{
					return 1;
				}
			}
			return 0;
		}

		public override string ToString()
		{
			return string.Format("{0}", _value);
		}

		public override string ToString(string format)
		{
			if (!string.IsNullOrEmpty(format))
			{
				// A non-empty format goes through string.Format with the address as argument {0}.
				return FormatString(format);
			}
			return ToString();
		}

		public override string FormatString(string format)
		{
			return string.Format(format, _value);
		}
	}
}
