/*
 * Translates between type keywords in script text and Value.Types, and creates or converts values
 * for a type. A Declarator is built either from text, resolved through GetType, or from a type,
 * rendered through GetTypeText, and then keeps both. Its instance CastValue and New forward the
 * stored type to the static versions. Text matching is exact and case-sensitive, and any text that
 * is not listed yields Invalid, which IsValid reports as false.
 */
using System;

namespace Scripting
{
    /// <summary>
    /// A class which represents a data type like 'int' or 'string'.
    /// </summary>
    public class Declarator
    {
        private const string InvalidText = "invalid";
        private const string VoidText = "void";
        private const string ByteText = "byte";
        private const string CharText = "char";
        private const string IntText = "int";
        private const string LongText = "long";
        /// <summary>
        /// Float prints as "float" and Double as "double", so each text maps back to its own type.
        /// </summary>
        private const string FloatText = "float";
        private const string DoubleText = "double";
        private const string BoolText = "bool";
        private const string StringText = "string";
        private const string IPAddressText = "IPAddress";
        private const string DateTimeText = "DateTime";
        private const string TimeSpanText = "TimeSpan";
        private const string XmlText = "Xml";
        private const string MultiValueText = "MultiValue";
        private const string ValueListText = "ValueList";
        /// <summary>
        /// Keeps the text exactly as given, even when it resolves to Invalid; when built from a
        /// type, it holds GetTypeText's rendering instead.
        /// </summary>
        private string _text;
        private Value.Types _type;

        /// <summary>
        /// Renders a type as its keyword. For ValueList the element type is rendered recursively
        /// and followed by "[]": Int gives "int[]", no element type gives "invalid[]", and a
        /// ValueList element (whose own element type defaults to Invalid) gives "invalid[][]".
        /// Types without a case, Invalid included, give "invalid".
        /// </summary>
        public static string GetTypeText(Value.Types type, Value.Types elementType = Value.Types.Invalid)
        {
            switch(type)
            {
                case Value.Types.Void: return VoidText;
                case Value.Types.Byte: return ByteText;
                case Value.Types.Char: return CharText;
                case Value.Types.Int: return IntText;
                case Value.Types.Long: return LongText;
                case Value.Types.Float: return FloatText;
                case Value.Types.Double: return DoubleText;
                case Value.Types.Bool: return BoolText;
                case Value.Types.String: return StringText;
                case Value.Types.IPAddress: return IPAddressText;
                case Value.Types.DateTime: return DateTimeText;
                case Value.Types.TimeSpan: return TimeSpanText;
                case Value.Types.Xml: return XmlText;
                case Value.Types.ValueList: return string.Format("{0}[]", elementType == Value.Types.Invalid ? InvalidText : GetTypeText(elementType));
                default: return InvalidText;
            }
        }

        /// <summary>
        /// Inverse of GetTypeText for the scalar types only. Comparison is ordinal ==, so "Int" or
        /// " int" give Invalid, and null falls through every test to Invalid.
        /// </summary>
        public static Value.Types GetType(string text)
        {
            if (text == VoidText) return Value.Types.Void;
            if (text == ByteText) return Value.Types.Byte;
            if (text == CharText) return Value.Types.Char;
            if (text == IntText) return Value.Types.Int;
            if (text == LongText) return Value.Types.Long;
            if (text == FloatText) return Value.Types.Float;
            if (text == DoubleText) return Value.Types.Double;
            if (text == BoolText) return Value.Types.Bool;
            if (text == StringText) return Value.Types.String;
            if (text == IPAddressText) return Value.Types.IPAddress;
            if (text == DateTimeText) return Value.Types.DateTime;
            if (text == TimeSpanText) return Value.Types.TimeSpan;
            if (text == XmlText) return Value.Types.Xml;
            return Value.Types.Invalid;
        }

        public static Value CastValue(Value value, Value.Types type)
        {
			// A null value is rejected before the switch, so no CastTo method is ever called on
			// null.
			if(value == null)
			{
				throw new ScriptingException("Can't cast invalid type");
			}
            // Each scalar target delegates to the value's own CastTo method. Void ignores the
            // input and returns a fresh Void, while ValueList and Invalid targets throw the same
            // exception as a null value.
            switch (type)
            {
                case Value.Types.Void: return new Void();
                case Value.Types.Byte: return value.CastToByte();
                case Value.Types.Char: return value.CastToChar();
                case Value.Types.Int: return value.CastToInt();
                case Value.Types.Long: return value.CastToLong();
                case Value.Types.Float: return value.CastToFloat();
                case Value.Types.Double: return value.CastToDouble();
                case Value.Types.Bool: return value.CastToBool();
                case Value.Types.String: return value.CastToString();
                case Value.Types.IPAddress: return value.CastToIPAddress();
                case Value.Types.DateTime: return value.CastToDateTime();
                case Value.Types.TimeSpan: return value.CastToTimeSpan();
                case Value.Types.Xml: return value.CastToXml();
                default: throw new ScriptingException("Can't cast invalid type");
            }
        }

        /// <summary>
        /// Creates a new instance of the Value subclass for the type with its parameterless
        /// constructor. Void yields a plain Value, ValueList yields a list of the given element
        /// type with count -1 and no initial values, and Invalid throws.
        /// </summary>
        public static Value New(Value.Types type, Value.Types elementType = Value.Types.Invalid)
        {
            switch (type)
            {
                case Value.Types.Void: return new Value();
                case Value.Types.Byte: return new  Byte();
                case Value.Types.Char: return new Char();
                case Value.Types.Int: return new Int();
                case Value.Types.Long: return new Long();
                case Value.Types.Float: return new Float();
                case Value.Types.Double: return new Double();
                case Value.Types.Bool: return new Bool();
                case Value.Types.String: return new String();
                case Value.Types.IPAddress: return new IPAddress();
                case Value.Types.DateTime: return new DateTime();
                case Value.Types.TimeSpan: return new TimeSpan();
                case Value.Types.Xml: return new Xml();
                case Value.Types.ValueList: return new ValueList(elementType, -1, null);
                default: throw new ScriptingException("Can't cast invalid type");
            }
        }

        /// <summary>
        /// Resolves the type from the text; an unknown keyword still constructs, leaving Type as
        /// Invalid.
        /// </summary>
        public Declarator(string text)
        {
            _text = text;
            _type = GetType(_text);
        }

        /// <summary>
        /// Derives the text from the type; no element type is passed, so a ValueList declarator
        /// gets the Text "invalid[]".
        /// </summary>
        public Declarator(Value.Types type)
        {
            _type = type;
            _text = GetTypeText(_type);
        }

        public string Text
        {
            get { return _text; }
        }

        public Value.Types Type
        {
            get { return _type; }
        }

        public bool IsValid()
        {
            return _type != Value.Types.Invalid;
        }

        public Value CastValue(Value value)
        {
            return CastValue(value, _type);
        }

        /// <summary>
        /// Passes only the stored type, so a ValueList declarator creates a list whose element type
        /// is Invalid.
        /// </summary>
        public Value New()
        {
            return New(_type);
        }
    }
}
