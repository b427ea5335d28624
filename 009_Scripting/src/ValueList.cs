/*
 * Holds a script array as an ordered list of Value elements that share one element type, and
 * converts it to and from native .NET arrays, brace-delimited expression strings and other lists.
 * Every Assign overload first sets the element type and clears the list, so assigning always
 * replaces the contents rather than appending; each constructor just forwards to the matching
 * Assign. Elements arriving through the count/values overload, the string parser and AddElement go
 * through Declarator.CastValue to match the element type, while the native-array overloads build
 * wrappers of the fixed type directly. ElementAt hands out the stored element itself, whereas
 * GetAt, Clone and Assign(ValueList) work on copies.
 */
using System.Text;
using System;
using System.Collections.Generic;

namespace Scripting
{
    // ValueList class.
    // Implementation of a dynamical value list or array.
    // All values must be of the same type;
    public class ValueList : MultiValue
    {
        /// <summary>
        /// Set by every Assign overload; AddElement and the parsing overloads cast incoming values
        /// to this type.
        /// </summary>
        private Value.Types                             _elementType;       // the element type
        /// <summary>
        /// Position in this list is the script-visible index that ElementAt, GetAt and AddElement
        /// use.
        /// </summary>
        private List<Value>                             _values = new List<Value>();    // the dynamic value list
               
        // Constructor. Just initializes the object
        public ValueList(Value value) { Assign(value); }
        /// <summary>
        /// A count of -1 means "take the length of values", or create no elements when values is
        /// null.
        /// </summary>
        public ValueList(Value.Types elementType, int count = -1, List<Value> values = null) { Assign(elementType, count, values); }
        public ValueList(ValueList values) { Assign(values); }
        public ValueList(Value.Types elementType, string valuesString) { Assign(elementType, valuesString); }
        /// <summary>
        /// The native-array constructors clip offset and count to the array bounds and never throw
        /// for out-of-range values; see the matching Assign.
        /// </summary>
        public ValueList(byte[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(char[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(int[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(long[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(float[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(double[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(string[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(System.Boolean[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(System.Net.IPAddress[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(System.DateTime[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }
        public ValueList(System.TimeSpan[] array, int offset = 0, int count = -1)              { Assign(array, offset, count); }

        /// <summary>
        /// Goes through the copy constructor, so every element is cloned and the copy shares no
        /// element objects with this list.
        /// </summary>
        public override object Clone()                                  { return new ValueList(this); }

        //*****************
        // Public properties
        //*****************

        // The type of this Value object
        public override Value.Types     Type                    { get { return Value.Types.MultiValue; } }
        // The element type of this Value object
        public Value.Types              ElementType             { get { return _elementType; } }
        /// <summary>
        /// Returns the live list, not a copy, so items added through it skip the cast that
        /// AddElement applies.
        /// </summary>
        public List<Value>              Values                  { get { return _values; } }

        //*****************
        // Public methods.
        //*****************

        public void Clear() { _values.Clear(); }     // clears the value list
        public int Count { get { return _values.Count; } }  // returns the number of elements in the value list.
        /// <summary>
        /// Returns the stored element, so mutating it changes the list; an index outside 0..Count-1
        /// throws from List&lt;T&gt;.
        /// </summary>
        public Value ElementAt(int index) { return _values[index]; }    // returns elements in the value list.
        /// <summary>
        /// The clone lets callers modify the result without touching the stored element.
        /// </summary>
        public Value GetAt(int index) { return ElementAt(index).Clone() as Value; }  // return a clone of an element in the value list.

        public override Value Assign(Value value)
        {
            // Only a ValueList is accepted; a null or any other value throws ScriptingException
            // before any state changes.
            if (value as ValueList == null) throw new ScriptingException("Popped item \"" + 
                                     value + "\" is not a value list");
            return Assign(value as ValueList);
        }
        // Assigns an element type and an number of elements (optionally added with values) to the value list.
        public Value Assign(Value.Types elementType, int count = -1, List<Value> values = null)
        {
            _elementType = elementType;
            _values.Clear();
            // Examples: count -1 with 3 values gives 3 cast elements; count 5 with 3 values gives
            // 3 cast elements plus 2 new ones; count 2 with 3 values keeps only the first 2; count
            // -1 with null values gives an empty list.
            if (count <= 0 && values != null) count = values.Count;
            for (int i = 0; i < count; ++i)
            {
                // Supplied values are cast to the element type; any slots beyond the supplied
                // values are filled with fresh Declarator.New elements of that type.
                if (values != null && i < values.Count) _values.Add(Declarator.CastValue(values[i], _elementType));
                else _values.Add(Declarator.New(_elementType, Types.Invalid));
            }
            return this;
        }
        public Value Assign(ValueList values)
        {
            _elementType = values._elementType;
            _values.Clear();
            // Each element is cloned, so later changes to either list's elements do not show in
            // the other.
            foreach (Value value in values._values) _values.Add(value.Clone() as Value);
            return this;
        }
        // Assigns an element type from a comma separated string
        public Value Assign(Value.Types elementType, string valuesString)
        {
            _elementType = elementType;
            _values.Clear();
            // Expects a brace-delimited list: the reader must first yield an opening brace, then
            // each element is a full expression evaluated on a stack built from
            // BaseContainer.TheOne.
            TokenReader tokenReader = new TokenReader(valuesString, TokenReader.Modes.Values);
            Token currentToken = tokenReader.GetNextToken(new Token.Types[] { Token.Types.AccoladeOpen });
            EvaluatorStack evaluatorStack = new EvaluatorStack(BaseContainer.TheOne);
            // Peeks without consuming. When the next token is AccoladeClose, no element is read.
            Token token = tokenReader.PeekNextToken(new Token.Types[] { Token.Types.ExpressionStart, Token.Types.AccoladeClose });
            // For "{ }" the peek sees the closing brace at once and the list stays empty.
            if (token.Type != Token.Types.AccoladeClose)
            {
                do
                {
                    // Each parsed value is cast to the element type. For "{ 1, 2 }" the loop reads
                    // 1, finds a comma, reads 2, finds the closing brace and stops with two
                    // elements.
                    _values.Add(Declarator.CastValue(new Expression(tokenReader).GetValue(evaluatorStack), _elementType));
                    token = tokenReader.GetNextToken(new Token.Types[] { Token.Types.Comma, Token.Types.AccoladeClose });
                } while (token.Type == Token.Types.Comma);
            }
            return this;
        }
        // Assigns a native  array.
        public Value Assign(byte[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.Byte;
            _values.Clear();
            // A null array yields an empty list whose element type is still Byte.
            if (array == null) return this;
            // A negative count means "to the end of the array".
            if (count < 0) count = array.Length;
            // Offset is clamped into 0..Length and count to what remains. Example: length 5,
            // offset 3, count -1 gives count 5, then min(5, 5 - 3) = 2, copying elements 3 and 4;
            // offset 7 clamps to 5, leaving count 0 and an empty list.
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Byte(array[offset + i]));
            return this;
        }
        /// <summary>
        /// Same null handling and offset/count clamping as the byte overload; only the element type
        /// and wrapper differ.
        /// </summary>
        public Value Assign(char[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.Char;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Char(array[offset + i]));
            return this;
        }
        public Value Assign(int[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.Int;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Int(array[offset + i]));
            return this;
        }
        public Value Assign(long[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.Long;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Long(array[offset + i]));
            return this;
        }
        public Value Assign(float[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.Float;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Float(array[offset + i]));
            return this;
        }
        public Value Assign(double[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.Double;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Double(array[offset + i]));
            return this;
        }
        public Value Assign(string[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.String;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Scripting.String(array[offset + i]));
            return this;
        }
        public Value Assign(System.Boolean[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.Bool;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Scripting.Bool(array[offset + i]));
            return this;
        }
        /// <summary>
        /// Same clamping as the other native overloads; each address is wrapped in a
        /// Scripting.IPAddress element.
        /// </summary>
        public Value Assign(System.Net.IPAddress[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.IPAddress;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Scripting.IPAddress(array[offset + i]));
            return this;
        }
        public Value Assign(System.DateTime[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.DateTime;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Scripting.DateTime(array[offset + i]));
            return this;
        }
        public Value Assign(System.TimeSpan[] array, int offset = 0, int count = -1)
        {
            _elementType = Types.TimeSpan;
            _values.Clear();
            if (array == null) return this;
            if (count < 0) count = array.Length;
            offset = Math.Min(Math.Max(offset, 0), array.Length);
            count = Math.Min(count, array.Length - offset);
            for (int i = 0; i < count; ++i) _values.Add(new Scripting.TimeSpan(array[offset + i]));
            return this;
        }
        /// <summary>
        /// Casts the value to the list's element type before appending and returns its index, which
        /// equals the old Count: a 3-element list returns 3.
        /// </summary>
        public int AddElement(Value value)
        {
            _values.Add(Declarator.CastValue(value, _elementType));
            return _values.Count - 1;
        }
        // Converts the value to a string.
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Produces "{ a, b }"; an empty list gives "{  }" with two spaces, since both brace
            // strings carry their own space.
            stringBuilder.Append("{ ");
            for (int i = 0; i < _values.Count; ++i)
            {
                if (i > 0) stringBuilder.Append(", ");
                stringBuilder.Append(_values[i].ToString());
            }
            stringBuilder.Append(" }");
            return stringBuilder.ToString();
        }
        // Converts the value list to a native array.
        public byte[]   GetByteArray()      { if (Count == 0) return null; byte[] array = new byte[Count];     for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToByte().Value; return array; }
        /// <summary>
        /// Like the byte version, an empty list returns null rather than a zero-length array; each
        /// element passes through its CastTo method, so a list of another element type converts
        /// element by element.
        /// </summary>
        public char[]   GetCharArray()      { if (Count == 0) return null; char[] array = new char[Count];     for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToChar().Value; return array; }
        public int[]    GetIntArray()       { if (Count == 0) return null; int[] array = new int[Count];       for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToInt().Value; return array; }
        public long[]   GetLongArray()      { if (Count == 0) return null; long[] array = new long[Count];     for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToLong().Value; return array; }
        public float[]  GetFloatArray()     { if (Count == 0) return null; float[] array = new float[Count];   for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToFloat().Value; return array; }
        public double[] GetDoubleArray()    { if (Count == 0) return null; double[] array = new double[Count]; for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToDouble().Value; return array; }
        public System.Boolean[] GetBoolArray() { if (Count == 0) return null; System.Boolean[] array = new System.Boolean[Count]; for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToBool().Value; return array; }
        /// <summary>
        /// Each element is converted with CastToString, so non-string lists also give their string
        /// forms.
        /// </summary>
        public string[] GetStringArray() { if (Count == 0) return null; string[] array = new string[Count]; for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToString().Value; return array; }
        public System.Net.IPAddress[] GetIPAddressArray() { if (Count == 0) return null; System.Net.IPAddress[] array = new System.Net.IPAddress[Count]; for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToIPAddress().Value; return array; }
        public System.DateTime[] GetDateTimeArray() { if (Count == 0) return null; System.DateTime[] array = new System.DateTime[Count]; for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToDateTime().Value; return array; }
        /// <summary>
        /// Returns null for an empty list, and otherwise one TimeSpan per element in list order.
        /// </summary>
        public System.TimeSpan[] GetTimeSpanArray() { if (Count == 0) return null; System.TimeSpan[] array = new System.TimeSpan[Count]; for (int i = 0; i < Count; ++i) array[i] = ElementAt(i).CastToTimeSpan().Value; return array; }
    }
}
