/*
 * Wraps a script Value as a token of type Value and gives it text by converting that value with
 * CastToString.
 */
using System;

namespace Scripting
{
    public class ValueToken : Token
    {
        private Value _value;

        public ValueToken(Value value)
        {
            _value = value;
        }

        public override Types Type
        {
            get
            {
                return Types.Value;
            }
        }

        public override string Text
        {
            get
            {
                // Converted afresh on every read and never cached.
                return _value.CastToString().Value;
            }
        }

        public Value Value
        {
            get
            {
                return _value;
            }
        }
    }
}
