/*
 * Wraps an XML document as a scripting value. A scalar or list is stored by renaming the root
 * element to a type tag and writing the value as text. TryGetValue reads it back by parsing that
 * text according to the root's name. Every arithmetic, bitwise, logical, comparison and
 * compound-assignment operator first rebuilds a typed value through CastToValue and runs the
 * operation on it; the assigning forms then re-encode the result through Assign. A separate struct
 * form names the root Struct and keeps one child node per field, looked up by node name, and thin
 * pass-throughs expose tag-path reads and writes on the document.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Obnenex;

namespace Scripting
{
    public class Xml : Value
    {
        #region XML DESCRIPTORS

        /// <summary>
        /// Default root name for a fresh instance. TryGetValue has no branch for it, so a new Xml()
        /// fails every cast and operator until a value is assigned.
        /// </summary>
        const string NodeName = "Xml";
        /// <summary>
        /// Root names that act as type tags: each Assign method writes one, and TryGetValue matches
        /// on the same string. Renaming one makes text written under the old name unreadable as
        /// that type.
        /// </summary>
        const string CharNodeName = "Char";
        const string ByteNodeName = "Byte";
        const string IntNodeName = "Int";
        const string LongNodeName = "Long";
        const string FloatNodeName = "Float";
        const string DoubleNodeName = "Double";
        const string BoolNodeName = "Bool";
        const string StringNodeName = "String";
        const string IPAddressNodeName = "IPAddress";
        const string DateTimeNodeName = "DateTime";
        const string TimeSpanNodeName = "TimeSpan";
        const string ValueListNodeName = "ValueList";
        /// <summary>
        /// Attributes on the ValueList root. On read, Count fixes the number of slots and
        /// ElementType must map to a valid Types member.
        /// </summary>
        const string ValueListNodeElementTypeAttribute = "ElementType";
        const string ValueListNodeCountAttribute = "Count";
        /// <summary>
        /// Each list item is an Element child whose Index attribute gives its slot, so decoding
        /// does not depend on child order.
        /// </summary>
        const string ValueListElementNodeName = "Element";
        const string ValueListElementNodeIndexAttribute = "Index";
        /// <summary>
        /// Root name that marks struct form. Every struct accessor checks it before touching the
        /// children.
        /// </summary>
        const string StructNodeName = "Struct";
        const string StructNodeTypeAttribute = "Type";
        const string TypeNodeName = "Type";
        const string FieldNodeName = "Field";
        const string FieldNodeNameAttribute = "Name";
        const string FieldNodeTypeAttribute = "Type";

        #endregion

        #region INSTANCE VARIABLES

        /// <summary>
        /// The wrapped document, whose root name is the tag every decode and struct check
        /// dispatches on. The Assign methods edit its root in place; only Assign(string) and the
        /// constructors replace the whole object.
        /// </summary>
        MyXml _xml;

        #endregion


        #region CONSTRUCTORS

        /// <summary>
        /// Starts with an untyped root that TryGetValue does not recognise.
        /// </summary>
        public Xml()
        {
            _xml = new MyXml(NodeName);
        }

        /// <summary>
        /// Keeps the caller's document reference, so later changes made through either holder show
        /// in both.
        /// </summary>
        public Xml(MyXml xml)
        {
            _xml = xml;
        }

        /// <summary>
        /// Takes a clone of the other instance's document instead of sharing it; Clone below relies
        /// on this so copies can change independently.
        /// </summary>
        public Xml(Xml xml)
        {
            _xml = xml._xml.Clone() as MyXml;
        }

        /// <summary>
        /// Builds the document by parsing XML text, so the root name, and therefore the decoded
        /// type, comes entirely from that text.
        /// </summary>
        public Xml(string xmlText)
        {
            _xml = new MyXml();
            _xml.ReadText(xmlText);
        }

        /// <summary>
        /// Encodes a scripting value through Assign, which throws ScriptingException for any type
        /// tag it does not list.
        /// </summary>
        public Xml(Value value)
        {
            _xml = new MyXml();
            Assign(value);
        }

        /// <summary>
        /// Builds struct form from named nodes: each node is renamed to its dictionary key and
        /// attached itself, not a copy.
        /// </summary>
        public Xml(Dictionary<string, MyXmlNode> fields)
        {
            _xml = new MyXml();
            AssignStruct(fields);
        }

        /// <summary>
        /// Builds struct form from nodes that keep their own names.
        /// </summary>
        public Xml(List<MyXmlNode> fields)
        {
            _xml = new MyXml();
            AssignStruct(fields);
        }

        #endregion


        #region CLONE

        /// <summary>
        /// Goes through the copy constructor, so the returned Xml holds a cloned document rather
        /// than this one.
        /// </summary>
        public override object Clone()
        {
            return new Xml(this);
        }

        #endregion


        #region ASSIGN

        /// <summary>
        /// The evaluator stack is not used; encoding is the same as Assign(Value).
        /// </summary>
        public override Value AssignValue(EvaluatorStack stack, Value value)
        {
            return Assign(value);
        }

        /// <summary>
        /// Chooses the encoder from the value's Types tag and casts to the matching class. Any tag
        /// not listed here reaches the throw, leaving the document as it was.
        /// </summary>
        public override Value Assign(Value value)
        {
            switch (value.Type)
            {
                case Types.Char:
                    return AssignChar(value as Char);
                case Types.Byte:
                    return AssignByte(value as Byte);
                case Types.Int:
                    return AssignInt(value as Int);
                case Types.Long:
                    return AssignLong(value as Long);
                case Types.Float:
                    return AssignFloat(value as Float);
                case Types.Double:
                    return AssignDouble(value as Double);
                case Types.Bool:
                    return AssignBool(value as Bool);
                case Types.String:
                    return AssignString(value as String);
                case Types.IPAddress:
                    return AssignIPAddress(value as IPAddress);
                case Types.DateTime:
                    return AssignDateTime(value as DateTime);
                case Types.TimeSpan:
                    return AssignTimeSpan(value as TimeSpan);
                case Types.ValueList:
                    return AssignValueList(value as ValueList);
            }

            throw new ScriptingException("Invalid value");
        }

        /// <summary>
        /// Replaces the whole document with the parsed text instead of editing the root, so nothing
        /// from the previous content survives.
        /// </summary>
        public override Value Assign(string xmlText)
        {
            _xml = new MyXml();
            _xml.ReadText(xmlText);
            return this;
        }

        public Value AssignChar(Char ch)
        {
            return AssignChar(ch.Value);
        }

        /// <summary>
        /// Stores the character's numeric code, not the character. For example, 'A' becomes a root
        /// named Char with text 65, which TryGetValue reads back with int.TryParse.
        /// </summary>
        public Value AssignChar(char ch)
        {
            // Clearing children first keeps Element or field nodes from an earlier list or struct
            // out of the scalar form.
            _xml.Root.RemoveChildren();
            _xml.Root.Name = CharNodeName;
            _xml.Root.Value = ((int)ch).ToString();
            return this;
        }

        public Value AssignByte(Byte b)
        {
            return AssignByte(b.Value);
        }

        /// <summary>
        /// Writes decimal text such as 200, which the read side accepts only in the 0 to 255 range.
        /// </summary>
        public Value AssignByte(byte b)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = ByteNodeName;
            _xml.Root.Value = b.ToString();
            return this;
        }

        public Value AssignInt(Int i)
        {
            return AssignInt(i.Value);
        }

        /// <summary>
        /// Text is the plain decimal form; for example, -42 is written as -42 and parsed back with
        /// int.TryParse.
        /// </summary>
        public Value AssignInt(int i)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = IntNodeName;
            _xml.Root.Value = i.ToString();
            return this;
        }

        public Value AssignLong(Long l)
        {
            return AssignLong(l.Value);
        }

        /// <summary>
        /// Longs use the same decimal text and are read back with long.TryParse, so values beyond
        /// int range survive.
        /// </summary>
        public Value AssignLong(long l)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = LongNodeName;
            _xml.Root.Value = l.ToString();
            return this;
        }

        public Value AssignFloat(Float f)
        {
            return AssignFloat(f.Value);
        }

        /// <summary>
        /// float.ToString uses the current culture. TryGetValue reads the text with
        /// ValueString.TryToDouble and narrows the result back to float.
        /// </summary>
        public Value AssignFloat(float f)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = FloatNodeName;
            _xml.Root.Value = f.ToString();
            return this;
        }

        public Value AssignDouble(Double d)
        {
            return AssignDouble(d.Value);
        }

        /// <summary>
        /// Written with double.ToString under the current culture and read back through
        /// ValueString.TryToDouble.
        /// </summary>
        public Value AssignDouble(double d)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = DoubleNodeName;
            _xml.Root.Value = d.ToString();
            return this;
        }

        public Value AssignBool(Bool b)
        {
            return AssignBool(b.Value);
        }

        /// <summary>
        /// bool.ToString writes True or False, which bool.TryParse accepts on the way back.
        /// </summary>
        public Value AssignBool(bool b)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = BoolNodeName;
            _xml.Root.Value = b.ToString();
            return this;
        }

        public Value AssignString(String s)
        {
            return AssignString(s.Value);
        }

        /// <summary>
        /// The string is stored as the root's text with no conversion, and decoding a String root
        /// cannot fail.
        /// </summary>
        public Value AssignString(string s)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = StringNodeName;
            _xml.Root.Value = s;
            return this;
        }

        /// <summary>
        /// Stores the address's ToString text; decoding parses that text with IPAddress.TryParse,
        /// so it must stay in a form that parser accepts.
        /// </summary>
        public Value AssignIPAddress(IPAddress ipAddress)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = IPAddressNodeName;
            _xml.Root.Value = ipAddress.ToString();
            return this;
        }

        /// <summary>
        /// The decode side runs DateTime.TryParse on this text, so the ToString format must be one
        /// that parser accepts.
        /// </summary>
        public Value AssignDateTime(DateTime dt)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = DateTimeNodeName;
            _xml.Root.Value = dt.ToString();
            return this;
        }

        /// <summary>
        /// Decoded with TimeSpan.TryParse, so the ToString text must stay in a format it accepts.
        /// </summary>
        public Value AssignTimeSpan(TimeSpan ts)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = TimeSpanNodeName;
            _xml.Root.Value = ts.ToString();
            return this;
        }

        /// <summary>
        /// Writes ElementType and Count on the root, then one Element child per item with its
        /// position in Index and the item's ToString text as content. A three-item list gives Count
        /// 3 and children with Index 0, 1 and 2.
        /// </summary>
        public Value AssignValueList(ValueList vl)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = ValueListNodeName;
            _xml.Root.AddAttribute(ValueListNodeElementTypeAttribute, vl.ElementType.ToString());
            _xml.Root.AddAttribute(ValueListNodeCountAttribute, vl.Count.ToString());

            for (int i = 0; i < vl.Count; ++i)
            {
                MyXmlNode element = new MyXmlNode(ValueListElementNodeName);
                element.AddAttribute(ValueListElementNodeIndexAttribute, i.ToString());
                // Items are stored as text only; on read, each is restored by assigning that text
                // into a slot of the declared element type.
                element.Value = vl.ElementAt(i).ToString();
                _xml.Root.AddChild(element);
            }

            return this;
        }
        #endregion


        #region TRY

        /// <summary>
        /// Decodes by root name. Each branch parses the root text with the matching parser and sets
        /// value only on success, so an unknown root, the default root or unparsable text all
        /// return false with value null.
        /// </summary>
        public bool TryGetValue(out Value value)
        {
            bool retval = false;
            value = null;

            if (_xml.Root.Name == CharNodeName)
            {
                int i;

                // A Char is read back from its integer code and is accepted only when that code
                // lies between -128 and 65535. Any other code, or text that does not parse as an
                // int, makes the read fail.
                if (int.TryParse(_xml.Root.Value, out i) && i >= -128 && i <= char.MaxValue)
                {
                    value = new Char((char)i);
                    retval = true;
                }
            }
            else if (_xml.Root.Name == ByteNodeName)
            {
                int i;

                // Byte text is parsed as int so that out-of-range numbers such as 300 are rejected
                // instead of failing inside the parse.
                if (int.TryParse(_xml.Root.Value, out i) && i >= 0 && i <= 255)
                {
                    value = new Byte((byte)i);
                    retval = true;
                }
            }
            else if (_xml.Root.Name == IntNodeName)
            {
                int i;

                if (int.TryParse(_xml.Root.Value, out i))
                {
                    value = new Int(i);
                    retval = true;
                }
            }
            else if (_xml.Root.Name == LongNodeName)
            {
                long l;

                if (long.TryParse(_xml.Root.Value, out l))
                {
                    value = new Long(l);
                    retval = true;
                }
            }
            else if (_xml.Root.Name == FloatNodeName)
            {
                // Float and Double both parse through ValueString.TryToDouble. Float then narrows
                // with a cast, so a magnitude beyond float range becomes infinity.
                ValueString vs = new ValueString(_xml.Root.Value);
                double d;

                if (vs.TryToDouble(out d))
                {
                    value = new Float((float)d);
                    retval = true;
                }
            }

            else if (_xml.Root.Name == DoubleNodeName)
            {
                ValueString vs = new ValueString(_xml.Root.Value);
                double d;

                if (vs.TryToDouble(out d))
                {
                    value = new Double(d);
                    retval = true;
                }
            }

            else if (_xml.Root.Name == BoolNodeName)
            {
                bool b;

                if (bool.TryParse(_xml.Root.Value, out b))
                {
                    value = new Bool(b);
                    retval = true;
                }
            }
            else if (_xml.Root.Name == StringNodeName)
            {
                // Any text, including empty text, is a valid String.
                value = new String(_xml.Root.Value);
                retval = true;
            }
            else if (_xml.Root.Name == IPAddressNodeName)
            {
                System.Net.IPAddress ipAddress;

                if (IPAddress.TryParse(_xml.Root.Value, out ipAddress))
                {
                    value = new IPAddress(ipAddress);
                    retval = true;
                }
            }
            else if (_xml.Root.Name == DateTimeNodeName)
            {
                System.DateTime dt;

                if (DateTime.TryParse(_xml.Root.Value, out dt))
                {
                    value = new DateTime(dt);
                    retval = true;
                }
            }
            else if (_xml.Root.Name == TimeSpanNodeName)
            {
                System.TimeSpan ts;

                if (TimeSpan.TryParse(_xml.Root.Value, out ts))
                {
                    value = new TimeSpan(ts);
                    retval = true;
                }
            }
            else if (_xml.Root.Name == ValueListNodeName)
            {
                string type;
                // Starts as Invalid; the list branch continues only if Declarator.GetType maps the
                // ElementType attribute to another member.
                Types elementType = Types.Invalid;

                if (_xml.Root.TryGetAttribute(ValueListNodeElementTypeAttribute, out type))
                {
                    if ((elementType = Declarator.GetType(type)) != Types.Invalid)
                    {
                        string count;
                        int rank = 0;

                        // rank is the Count attribute and must be a non-negative int. The list is
                        // created with that many slots before any Element child is read; with
                        // Count 3, only Index values 0 to 2 are accepted below.
                        if (_xml.Root.TryGetAttribute(ValueListNodeCountAttribute, out count) && int.TryParse(count, out rank) && rank >= 0)
                        {
                            value = new ValueList(elementType, rank);
                            retval = true;

                            // Each child's text is assigned into its slot. Slots with no matching
                            // child keep what the ValueList constructor gave them, and a repeated
                            // Index is simply assigned again.
                            foreach (MyXmlNode node in _xml.Root.GetChildren(ValueListElementNodeName))
                            {
                                string index;
                                int i = 0;

                                // An Index must be present, numeric and within 0 to rank - 1
                                // before its slot is written.
                                if (node.TryGetAttribute(ValueListElementNodeIndexAttribute, out index) && int.TryParse(index, out i) && i >= 0 && i < rank)
                                {
                                    (value as ValueList).ElementAt(i).Assign(node.Value);
                                }
                                else
                                {
                                    // One bad Element child fails the whole decode and discards
                                    // the partly filled list.
                                    retval = false;
                                    value = null;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return retval;
        }
        #endregion


        #region CAST

        /// <summary>
        /// Each typed cast decodes the document and then defers to that value's own cast, so
        /// conversion rules come from the decoded type. A document that does not decode throws
        /// Exception with CantCast.
        /// </summary>
        public override Byte CastToByte() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToByte(); }
        public override Char CastToChar() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToChar(); }
        public override Int CastToInt() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToInt(); }
        public override Long CastToLong() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToLong(); }
        public override Float CastToFloat() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToFloat(); }
        public override Double CastToDouble() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToDouble(); }
        public override Bool CastToBool() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToBool(); }
        public override String CastToString() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToString(); }
        public override IPAddress CastToIPAddress() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToIPAddress(); }
        public override DateTime CastToDateTime() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToDateTime(); }
        public override TimeSpan CastToTimeSpan() { Value value; if (!TryGetValue(out value)) { throw new Exception(CantCast); }; return value.CastToTimeSpan(); }
        /// <summary>
        /// Unlike the typed casts, this throws ScriptingException; every operator below goes
        /// through it.
        /// </summary>
        public Value CastToValue() { Value value; if (!TryGetValue(out value)) { throw new ScriptingException("Invalid value"); } return value; }

        #endregion


        #region ARITHMETIC

        /// <summary>
        /// Operators act on a freshly decoded value and return that value's result, leaving this
        /// document unchanged.
        /// </summary>
        public override Value Plus(Value value) { return CastToValue().Plus(value); }
        public override Value Minus(Value value) { return CastToValue().Minus(value); }
        public override Value Multiply(Value value) { return CastToValue().Multiply(value); }
        public override Value Divide(Value value) { return CastToValue().Divide(value); }
        public override Value Modulo(Value value) { return CastToValue().Modulo(value); }
        public override Value Negate() { return CastToValue().Negate(); }

        #endregion


        #region BITWISE

        /// <summary>
        /// Shift counts and operands are passed straight to the decoded value, so which types allow
        /// bitwise work is decided there.
        /// </summary>
        public override Value BitwiseAnd(Value value) { return CastToValue().BitwiseAnd(value); }
        public override Value BitwiseXor(Value value) { return CastToValue().BitwiseXor(value); }
        public override Value BitwiseOr(Value value) { return CastToValue().BitwiseOr(value); }
        public override Value BitwiseNot() { return CastToValue().BitwiseNot(); }
        public override Value ShiftLeft(int value) { return CastToValue().ShiftLeft(value); }
        public override Value ShiftRight(int value) { return CastToValue().ShiftRight(value); }

        #endregion


        #region LOGICAL

        /// <summary>
        /// Logical operators also decode first, so a document that does not decode throws before
        /// any truth test.
        /// </summary>
        public override Value LogicalNot() { return CastToValue().LogicalNot(); }
        public override Value LogicalAnd(Value value) { return CastToValue().LogicalAnd(value); }
        public override Value LogicalOr(Value value) { return CastToValue().LogicalOr(value); }

        #endregion


        #region ASSIGN OPERATORS

        /// <summary>
        /// Compound forms compute on the decoded value and write the result back through Assign,
        /// which re-encodes it under the result's own type tag. The root name can therefore change
        /// if an operation returns a different type.
        /// </summary>
        public override Value PlusAssign(Value value) { return Assign(CastToValue().Plus(value)); }
        public override Value MinusAssign(Value value) { return Assign(CastToValue().Minus(value)); }
        public override Value MultiplyAssign(Value value) { return Assign(CastToValue().Multiply(value)); }
        public override Value DivideAssign(Value value) { return Assign(CastToValue().Divide(value)); }
        public override Value ModuloAssign(Value value) { return Assign(CastToValue().Modulo(value)); }
        public override Value NegateAssign() { return Assign(CastToValue().Negate()); }
        public override Value BitwiseAndAssign(Value value) { return Assign(CastToValue().BitwiseAnd(value)); }
        public override Value BitwiseXorAssign(Value value) { return Assign(CastToValue().BitwiseXor(value)); }
        public override Value BitwiseOrAssign(Value value) { return Assign(CastToValue().BitwiseOr(value)); }
        public override Value BitwiseNotAssign() { return Assign(CastToValue().BitwiseNot()); }
        public override Value ShiftLeftAssign(int value) { return Assign(CastToValue().ShiftLeft(value)); }
        public override Value ShiftRightAssign(int value) { return Assign(CastToValue().ShiftRight(value)); }
        public override Value PrefixIncrement() { return Assign(CastToValue().PrefixIncrement()); }
        public override Value PrefixDecrement() { return Assign(CastToValue().PrefixDecrement()); }
        /// <summary>
        /// The increment runs on a clone, so the returned value keeps the number from before the
        /// step. With a stored 5, the call returns 5 and the document then holds the incremented
        /// value.
        /// </summary>
        public override Value PostfixIncrement() { var value = CastToValue(); Assign((value.Clone() as Value).PrefixIncrement()); return value; }
        public override Value PostfixDecrement() { var value = CastToValue(); Assign((value.Clone() as Value).PrefixDecrement()); return value; }
        public override Value LogicalNotAssign() { return Assign(CastToValue().LogicalNot()); }
        public override Value LogicalAndAssign(Value value) { return Assign(CastToValue().LogicalAnd(value)); }
        public override Value LogicalOrAssign(Value value) { return Assign(CastToValue().LogicalOr(value)); }

        #endregion


        #region COMPARE

        /// <summary>
        /// Comparisons decode this side only; the other operand is handed to the decoded value as
        /// is.
        /// </summary>
        public override bool Equals(Value value) { return CastToValue().Equals(value); }
        public override bool IsLessThan(Value value) { return CastToValue().IsLessThan(value); }
        public override bool IsGreaterThan(Value value) { return CastToValue().IsGreaterThan(value); }

        #endregion


        #region STRING

        /// <summary>
        /// Serialises the whole document, root tag included, not the decoded value's text.
        /// </summary>
        public override string ToString()
        {
            return _xml.WriteText(false);
        }

        #endregion


        #region STRUCT XML

        /// <summary>
        /// Nodes are renamed to their keys and attached directly, so the caller's node objects
        /// become part of this document.
        /// </summary>
        public Value AssignStruct(Dictionary<string, MyXmlNode> fields)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = StructNodeName;

            foreach (var pair in fields)
            {
                var node = pair.Value;
                node.Name = pair.Key;
                _xml.Root.AddChild(node);
            }

            return this;
        }

        /// <summary>
        /// Each node keeps its own name, and duplicate names stay as separate children; GetStruct
        /// later fails on them.
        /// </summary>
        public Value AssignStruct(List<MyXmlNode> fields)
        {
            _xml.Root.RemoveChildren();
            _xml.Root.Name = StructNodeName;

            foreach (var node in fields)
                _xml.Root.AddChild(node);

            return this;
        }

        /// <summary>
        /// Returns clones keyed by node name, so edits to the result do not touch this document.
        /// Two children with the same name make Dictionary.Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, MyXmlNode> GetStruct()
        {
            if (_xml.Root.Name != StructNodeName) { throw new ScriptingException("Not a struct XML"); }

            var retval = new Dictionary<string, MyXmlNode>();

            foreach (var node in _xml.Root.Children)
                retval.Add(node.Name, node.Clone() as MyXmlNode);

            return retval;
        }

        /// <summary>
        /// Catches any Exception, so both a non-struct root and duplicate field names return false
        /// with fields null.
        /// </summary>
        public bool TryGetStruct(out Dictionary<string, MyXmlNode> fields)
        {
            try
            {
                fields = GetStruct();
                return true;
            }
            catch (Exception)
            {
                fields = null;
                return false;
            }
        }

        /// <summary>
        /// Clones the children in document order and keeps duplicate names, unlike GetStruct.
        /// </summary>
        public List<MyXmlNode> GetStructFields()
        {
            if (_xml.Root.Name != StructNodeName) { throw new ScriptingException("Not a struct XML"); }

            var retval = new List<MyXmlNode>();

            foreach (var node in _xml.Root.Children)
                retval.Add(node.Clone() as MyXmlNode);

            return retval;
        }

        /// <summary>
        /// Any failure, not only a non-struct root, turns into false with fields null.
        /// </summary>
        public bool TryGetStructFields(out List<MyXmlNode> fields)
        {
            try
            {
                fields = GetStructFields();
                return true;
            }
            catch (Exception)
            {
                fields = null;
                return false;
            }
        }

        /// <summary>
        /// Returns the live child, not a clone, so changes to it alter this document; GetChild
        /// returning null is the not-found case.
        /// </summary>
        public MyXmlNode GetStructField(string field)
        {
            if (_xml.Root.Name != StructNodeName) { throw new ScriptingException("Not a struct XML"); }

            var retval = _xml.Root.GetChild(field);

            if (retval == null) { throw new ScriptingException("Struct field not found"); }

            return retval;
        }

        /// <summary>
        /// Both a non-struct root and a missing field return false with node null.
        /// </summary>
        public bool TryGetStructField(string field, out MyXmlNode node)
        {
            try
            {
                node = GetStructField(field);
                return true;
            }
            catch (Exception)
            {
                node = null;
                return false;
            }
        }

        /// <summary>
        /// Each node goes through AssignStructField under its own name. The struct check runs once
        /// per node, so an empty list on a non-struct document returns without throwing.
        /// </summary>
        public Value AssignStructFields(List<MyXmlNode> fields)
        {
            foreach (var node in fields)
                AssignStructField(node.Name, node);

            return this;
        }

        /// <summary>
        /// Removes the child that GetChild finds under this name, then renames and attaches the
        /// given node itself, so the caller's node becomes part of the document.
        /// </summary>
        public Value AssignStructField(string field, MyXmlNode fieldNode)
        {
            if (_xml.Root.Name != StructNodeName) { throw new ScriptingException("Not a struct XML"); }

            var existingNode = _xml.Root.GetChild(field);

            if (existingNode != null)
                _xml.Root.RemoveChild(existingNode);

            fieldNode.Name = field;
            _xml.Root.AddChild(fieldNode);

            return this;
        }

        #endregion


        #region XML FUNCTIONS

        /// <summary>
        /// These pass-throughs address the document by tag path, whatever type tag the root
        /// currently holds.
        /// </summary>
        public string GetString(string tagPath)
        {
            return _xml.GetString(tagPath);
        }

        public bool TryGetString(string tagPath, out string value)
        {
            return _xml.TryGetString(tagPath, out value);
        }

        /// <summary>
        /// Writes through MyXml and can change the document's shape, which may affect how
        /// TryGetValue or the struct methods read it afterwards.
        /// </summary>
        public void WriteString(string tagPath, string value)
        {
            _xml.WriteString(tagPath, value);
        }

        public int GetInt(string tagPath)
        {
            return _xml.GetInt(tagPath);
        }

        public bool TryGetInt(string tagPath, out int value)
        {
            return _xml.TryGetInt(tagPath, out value);
        }

        /// <summary>
        /// Stores the int through MyXml's own encoding, not through AssignInt.
        /// </summary>
        public void WriteInt(string tagPath, int value)
        {
            _xml.WriteInt(tagPath, value);
        }

        public bool TryGetDouble(string tagPath, out double value)
        {
            return _xml.TryGetDouble(tagPath, out value);
        }

        /// <summary>
        /// Goes through MyXml's double writer, which is separate from the Float and Double encoders
        /// above.
        /// </summary>
        public void WriteDouble(string tagPath, double value)
        {
            _xml.WriteDouble(tagPath, value);
        }

        public bool TryGetBool(string tagPath, out bool value)
        {
            return _xml.TryGetBool(tagPath, out value);
        }

        public void WriteBool(string tagPath, bool value)
        {
            _xml.WriteBool(tagPath, value);
        }

        #endregion
    }
}
