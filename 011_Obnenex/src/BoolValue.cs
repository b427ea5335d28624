using System;

namespace Obnenex
{
    /// <summary>
    //  Holds a boolean value (type 'bool')
    //  and provides methods to use and manipulate it.
    /// </summary>
    public class BoolValue : Value
    {
        /*
         *  Declares private members
         *  - do not write public members to preseve encapsulation; use get-acessors and set-accessors
         */

        // stores the actual bool value; the default value is false
        private bool _value = false;

        /* Constructors */

        /*
         *  Instantiates this object with default value false when there are no parameters.
         */
        public BoolValue()
        {
        }

        /*
         *  Instantiates this object with a value from another Value object.
         *  Throws an exception when the value can't be converted to type bool.
         *  - the value of the encapsulating Value object is assigned to this BoolValue object
         */
        public BoolValue(Value value)
        {
            // assigns value to this object; a runtime exception is thrown if that's impossible
            Assign(value);

            // don't count this as a change, though
            Modified = false;
        }

        /*
         *  Instantiates this object with the specified 'bool' value.
         *  - the value of the parameter is assigned to this BoolValue object
         */
        public BoolValue(bool value)
        {
            _value = value;
        }

        /*
         *  Instantiates this object with a value from a string.
         *  Throws an exception when the string can't be converted into type bool.
         */
        public BoolValue(string valueString)
        {
            // assigns a string value; a runtime exception is thrown if that's impossible
            Assign(valueString);

            // don't count this as a change, though
            Modified = false;
        }

        /* Overrides */

        /*
         *  Creates a new BoolValue object with the same value.
         *  - fortunately we don't need exception handling here.
         */
        public override object Clone()
        {
            return new BoolValue(_value);
        }

        /*
         *  Accessor methods
         */
        public bool Value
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
                return Types.BoolValue;
            }
        }

        /*
         *  Assigns a Value object to this BoolValue object.
         *  Throws an exception when the value can't be converted to a BoolValue object.
         */
        public override Value Assign(Value value)
        {
            BoolValue bool_value = value.CastToBool();
            // check if the cast succeeded
            if (bool_value == null)
                throw new Exception(CantCast);

            // A null cast result means the type is unsupported. The throw leaves _value unchanged.
            _value = bool_value._value;
            Modified = true;
            return this;
        }

        /*
         *  Assigns a bool value from a string.
         *  Throws an exception when the value can't be converted to a 'bool'.
         *  - only "false" and "true" (in any letter case), "0" and "1" are accepted.
         */
        public override Value Assign(string valueString)
        {
            // attempt to convert the string to a bool
            if (valueString.ToLower() == "false" || valueString == "0")
                _value = false;
            else
                if (valueString.ToLower() == "true" || valueString == "1")
                _value = true;
            else
                throw new Exception(InvalidString);

            // Reached only for the four accepted spellings. A null string has already thrown
            // NullReferenceException from ToLower.
            Modified = true;
            return this;
        }

        /*
         *  Cast methods
         */

        public override LongValue CastToLong()
        {
            // Maps true to 1 and false to 0. Other numeric casts come from the base class.
            return new LongValue( _value ? 1L : 0L );
        }

        public override BoolValue CastToBool()
        {
            // no conversion needed
            return this;
        }

        public override StringValue CastToString()
        {
            // Lowercased so the text round-trips through Assign(string), which accepts "true" and
            // "false".
            return new StringValue( _value.ToString().ToLower() );
        }

        /*
         *  Non-assigning operator methods
         *  - uses type cast methods to evaluate
         */
        public override Value LogicalNot()
        {
            return new BoolValue( !_value );
        }
        public override Value LogicalAnd(Value value)
        {
            // Short-circuits: when this is false the operand is never cast, so an uncastable
            // operand does not throw.
            return new BoolValue( _value && value.CastToBool().Value );
        }
        public override Value LogicalOr(Value value)
        {
            // Short-circuits: when this is true the operand is never cast.
            return new BoolValue( _value || value.CastToBool().Value );
        }

        /*
         *  Assigning operator methods
         *  - uses type cast methods to evaluate and returns this object
         *  - always set Modified to 'true' (obviously)
         */
        public override Value LogicalNotAssign()
        {
            _value = !_value;
            Modified = true;
            return this;
        }
        public override Value LogicalAndAssign(Value value)
        {
            // The same short-circuit applies here, so a failed cast only throws when the operand
            // is actually needed.
            _value = _value && value.CastToBool().Value;
            Modified = true;
            return this;
        }
        public override Value LogicalOrAssign(Value value)
        {
            _value = _value || value.CastToBool().Value;
            Modified = true;
            return this;
        }

        /*
         *  Comparision methods
         *  - uses type cast methods to evaluate
         */
        public override bool Equals(Value value)
        {
            // A failed cast counts as not equal.
            try
            {
                return _value == value.CastToBool().Value;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /*
         *  Output methods
         *  - returns the value's string representation
         */
        public override string ToString()
        {
            // use simple concatenation; 'false' and 'true' are lowercase
            return _value.ToString().ToLower();
        }
        /// <summary>
        /// With a format string the raw bool is formatted, which gives "True" or "False"
        /// capitalised, unlike ToString().
        /// </summary>
        public override string ToString(string format)
        {
            // check if there's a format string
            return string.IsNullOrEmpty( format )
                // no format string
                ? ToString()
                // format string
                : string.Format( format, _value );
        }
        public override string FormatString(string format)
        {
            return string.Format( format, _value );
        }
    }
}
