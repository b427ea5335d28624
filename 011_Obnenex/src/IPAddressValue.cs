using System;

namespace Obnenex
{
    /// <summary>
    //  Holds an IP address (type 'IPAddress')
    //  and provides methods to use and manipulate it.
    /// </summary>
    public class IPAddressValue : Value
    {
        /*
         *  Declares private members
         *  - do not write public members to preseve encapsulation; use get-acessors and set-accessors
         */

        // stores the actual IP address; the default value is 0.0.0.0
        private System.Net.IPAddress _value;

        /// <summary>
        /// IPAddress.TryParse returns false for null, but the Split below then throws
        /// NullReferenceException. The fallback accepts only four dot-separated integers, each from
        /// 0 to 255.
        /// </summary>
        public static bool TryParse(string text, out System.Net.IPAddress ipAddress)
        {
            // attempt parse with on-board method
            if (System.Net.IPAddress.TryParse( text, out ipAddress ))
                return true;

            // it failed, split into portions
            string[] split = text.Split( new char[]{ '.' } );
            // fail if not 4 portions
            if (split.Length != 4)
                return false;

            // parse each portions
            byte[] byteArray = new byte[4];
            for (int i = 0; i < 4; ++i)
            {
                // parse to integer
                int value;
                // check if the conversion succeeded
                if (!int.TryParse( split[i], out value ) || value < 0 || value > 255)
                    // failed
                    return false;
                byteArray[i] = (byte)value;
            }
            // Reached only after all four parts parsed. Any failure before this point leaves
            // ipAddress null from the first TryParse.
            ipAddress = new System.Net.IPAddress( byteArray );
            return true;
        }


        /* Constructors */

        /*
         *  Instantiates this object with default value 0.0.0.0 when there are no parameters.
         */
        public IPAddressValue()
        {
            _value = new System.Net.IPAddress( new byte[] { 0, 0, 0, 0 } );
        }

        /*
         *  Instantiates this object with a value from another Value object.
         *  Throws an exception when the value can't be converted to type IPAddress.
         *  - the value of the encapsulating Value object is assigned to this IPAddressValue object
         */
        public IPAddressValue(Value value)
        {
            // assigns value to this object; a runtime exception is thrown if that's impossible
            Assign(value);

            // don't count this as a change, though
            Modified = false;
        }

        /*
         *  Instantiates this object with the specified 'IPAddress' value.
         *  - the value of the parameter is assigned to this IPAddressValue object
         */
        public IPAddressValue(System.Net.IPAddress value)
        {
            // Stores the reference as given, so a null address is kept and later casts or
            // comparisons throw.
            _value = value;
        }

        /*
         *  Instantiates this object with a value from a string.
         *  Throws an exception when the string can't be converted into type IPAddress.
         */
        public IPAddressValue(string valueString)
        {
            // assigns a string value; a runtime exception is thrown if that's impossible
            Assign(valueString);

            // don't count this as a change, though
            Modified = false;
        }

        /* Overrides */

        /*
         *  Creates a new IPAddressValue object with the same value.
         *  - fortunately we don't need exception handling here.
         */
        public override object Clone()
        {
            // Passes the same IPAddress object, so the clone and the original share one instance.
            return new IPAddressValue(_value);
        }

    /*
         *  Accessor methods
         */
        public System.Net.IPAddress Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                Modified = true;
            }
        }

        public override Value.Types Type
        {
            get
            {
                return Types.IPAddressValue;
            }
        }

        /*
         *  Assigns a Value object to this IPAddressValue object.
         *  Throws an exception when the value can't be converted to a IPAddressValue object.
         */
        public override Value Assign(Value value)
        {
            // A null cast result means the type is unsupported. The throw leaves _value unchanged.
            IPAddressValue ipAddressValue = value.CastToIPAddress();
            // check if the cast succeeded
            if (ipAddressValue == null)
                throw new Exception(CantCast);

            _value = ipAddressValue._value;
            Modified = true;
            return this;
        }

        /*
         *  Assigns an IP address from a string.
         *  Throws an exception when the value can't be converted to a 'IPAddress'.
         */
        public override Value Assign(string valueString)
        {
            // attempt to convert the string to an IP address
            if (!TryParse( valueString, out _value ))
            {
                // A failed parse leaves the default 0.0.0.0, not null, as the number values reset
                // to 0.
                _value = new System.Net.IPAddress( new byte[] { 0, 0, 0, 0 } );
                throw new Exception(InvalidString);
            }

            Modified = true;
            return this;
        }

        /*
         *  Cast methods
         */
        public override LongValue CastToLong()
        {
            byte[] bytes = _value.GetAddressBytes();
            long longValue = 0;
            for (int i = 0; i < bytes.Length; ++i)
                longValue = (longValue << 8) | bytes[i];
            return new LongValue( longValue );
        }
        public override StringValue CastToString()
        {
            return new StringValue( _value.ToString() );
        }
        public override IPAddressValue CastToIPAddress()
        {
            // no conversion needed
            return this;
        }

        /*
         *  Comparision methods
         *  - uses type cast methods to evaluate
         */
        public override bool Equals(Value value)
        {
            try
            {
                // object.Equals tolerates a null on either side before comparing addresses.
                return object.Equals( _value, value.CastToIPAddress().Value );
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public override bool IsLessThan(Value value)
        {
            try
            {
                return IsLessThan( value.CastToIPAddress().Value );
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool IsLessThan(System.Net.IPAddress value)
        {
            return CompareTo( value ) < 0;
        }
        public override bool IsGreaterThan(Value value)
        {
            try
            {
                return IsGreaterThan( value.CastToIPAddress().Value );
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        public bool IsGreaterThan(System.Net.IPAddress value)
        {
            return CompareTo( value ) > 0;
        }

        /// <summary>
        /// A null argument throws NullReferenceException on GetAddressBytes.
        /// </summary>
        public int CompareTo(System.Net.IPAddress value)
        {
            byte[] lhs = _value.GetAddressBytes();
            byte[] rhs = value.GetAddressBytes();
            // Addresses of different byte lengths are ordered by length alone, so every IPv4
            // address sorts before every IPv6 one.
            if (lhs.Length < rhs.Length)
                return -1;
            else
                if (lhs.Length > rhs.Length) return 1;
            else
            {
                // Bytes are compared as unsigned values, most significant first, which matches
                // numeric order for equal-length addresses.
                for (int i = 0; i < lhs.Length; ++i)
                {
                    if (lhs[i] < rhs[i]) return -1;
                    if (lhs[i] > rhs[i]) return 1;
                }
            }
            return 0;
        }

        /*
         *  Output methods
         *  - returns the value's string representation
         */
        public override string ToString()
        {
            // use simple concatenation
            return string.Format( "{0}", _value );
        }
        /// <summary>
        /// A null or empty format gives the plain address text. Any other format must reference
        /// placeholder {0}.
        /// </summary>
        public override string ToString(string format)
        {
            // check if there's a format string
            return string.IsNullOrEmpty( format )
                // no format string, treat like plain string
                ? ToString()
                // format string, do actual string formatting
                : FormatString( format );
        }
        public override string FormatString(string format)
        {
            return string.Format( format, _value );
        }
    }
}
