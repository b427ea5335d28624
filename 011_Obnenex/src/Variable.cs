/*
 * Builds a named tree of variables in which each node holds an optional value, an optional
 * definition and an optional list of children, with children linked back to their parent when they
 * are attached through the constructors or path methods. Definitions give a variable its default
 * value, bounds, format, unit and read or write delegates. The typed subclasses add range checks
 * and range text, and all definitions encode to and decode from MyXmlNode trees, with the static
 * decoder dispatching on the Type attribute. A definition database maps dotted path patterns to
 * template definitions and hands out clones. Variables are found, created, removed and selected by
 * separated paths, and read or write permission is checked against the tree's root before a
 * definition's delegate runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;



namespace Obnenex
{
    public class Variable : ICloneable
    {

        /// <summary>
        /// Creates the variables that AddChildByPath attaches; both methods are virtual, so a
        /// derived factory can return derived variable types for the nodes that path building
        /// creates.
        /// </summary>
        public class Factory
        {
            public virtual Variable New(string name, Value value, Definition definition)
            {
                return new Variable(name, value, definition);
            }

            /// <summary>
            /// Builds a branch node; the Variable constructor sets itself as Parent of each listed
            /// child.
            /// </summary>
            public virtual Variable New(string name, List<Variable> children, Definition definition = null)
            {
                return new Variable(name, children, definition);
            }
        }

        #region Variablde.Definition

        /// <summary>
        /// Describes how one variable behaves: a default value that NewValue copies, read and write
        /// delegates whose presence alone decides CanRead and CanWrite, and a format string and
        /// unit. The base class has no range, so GetRangeString returns null and IsInRange returns
        /// false until a subclass overrides them.
        /// </summary>
        public class Definition : ICloneable
        {
            #region Routines for decoding definitions from xml format

            /// <summary>
            /// Element name of an encoded definition; DecodeXml returns null for a node with any
            /// other name.
            /// </summary>
            public const string Tag = "Definition";
            /// <summary>
            /// Attribute naming the concrete definition class; the base encoder does not write it,
            /// and the subclass encoders add it after calling the base.
            /// </summary>
            protected const string AttrType = "Type";
            protected const string TagDefaultValue = "DefaultValue";

            protected const string TagCanRead = "CanRead";
            protected const string TagCanWrite = "CanWrite";

            protected const string TagFormat = "Format";
            protected const string TagUnit = "Unit";

            /// <summary>
            /// Reader that DecodeXml attaches when the CanRead element parses as true; it does no
            /// work, sets no exception and reports success, so the decoded definition answers
            /// CanRead with true.
            /// </summary>
            public static bool DummyRead(Variable variable, out Exception catchedException)
            {
                catchedException = null;
                return true;
            }

            /// <summary>
            /// Writer that DecodeXml attaches when the CanWrite element parses as true; like
            /// DummyRead it does nothing and reports success.
            /// </summary>
            public static bool DummyWrite(Variable variable, Value value, out Exception catchedException)
            {
                catchedException = null;
                return true;
            }

            #endregion


            /// <summary>
            /// Default composite format string, placing the value as argument zero with no further
            /// formatting.
            /// </summary>
            public const string DefaultFormat = "{0}";
            public const string DefaultUnit = "";

            private Value _defaultValue;
            /// <summary>
            /// A null delegate means the definition cannot read; CanRead tests only this field.
            /// </summary>
            private ReadDelegate _readDelegate;
            private WriteDelegate _writeDelegate;
            private string _format;
            private string _unit;

            /// <summary>
            /// Stores the arguments as given, including the default value object, which is kept
            /// without cloning.
            /// </summary>
            public Definition(Value defaultValue, ReadDelegate readDelegate, WriteDelegate writeDelegate, string format = DefaultFormat, string unit = DefaultUnit)
            {
                _defaultValue = defaultValue;
                _readDelegate = readDelegate;
                _writeDelegate = writeDelegate;
                _format = format;
                _unit = unit;
            }

            /// <summary>
            /// Copy constructor behind Clone: the default value is cloned through Value.Clone,
            /// while the delegates, format and unit are copied as references.
            /// </summary>
            public Definition(Definition definition)
            {
                _defaultValue = definition._defaultValue.Clone() as Value;
                _readDelegate = definition._readDelegate;
                _writeDelegate = definition._writeDelegate;
                _format = definition._format;
                _unit = definition._unit;
            }

            /// <summary>
            /// Subclasses override this to call their own copy constructor, so a clone keeps the
            /// concrete type; Database.NewDefinition relies on that to hand out typed copies.
            /// </summary>
            public virtual object Clone()
            {
                return new Definition(this);
            }

            public override string ToString()
            {
                return string.Format("{0}( {1} )", GetType(), _defaultValue);
            }

            /// <summary>
            /// Returns the stored object itself, unlike NewValue, which clones it.
            /// </summary>
            public Value DefaultValue { get { return _defaultValue; } }

            public bool HasDefaultValue() { return _defaultValue != null; }

            /// <summary>
            /// Gives a fresh value for a new variable: a clone of the default value, or an empty
            /// StringValue when the definition has no default.
            /// </summary>
            public Value NewValue() { return HasDefaultValue() ? _defaultValue.Clone() as Value : new StringValue(); }
            
            public ReadDelegate ReadDelegate { get { return _readDelegate; } set { _readDelegate = value; } }
            
            public virtual bool CanRead() { return _readDelegate != null; }

            public WriteDelegate WriteDelegate { get { return _writeDelegate; } set { _writeDelegate = value; } }
            
            public virtual bool CanWrite() { return _writeDelegate != null; }

            public string Format { get { return _format; } }

            public string Unit { get { return _unit; } }

            /// <summary>
            /// Runs the read delegate for the given variable and returns its result. The out
            /// parameter is set to null first because the delegate is skipped when there is none,
            /// and the method then returns false.
            /// </summary>
            public virtual bool Read(Variable variable, out Exception catchedException)
            {
                catchedException = null;
                return CanRead() ? _readDelegate(variable, out catchedException) : false;
            }

            /// <summary>
            /// Mirrors Read for the write delegate, passing both the variable and the value to
            /// write.
            /// </summary>
            public virtual bool Write(Variable variable, Value value, out Exception catchedException)
            {
                catchedException = null;
                return CanWrite() ? _writeDelegate(variable, value, out catchedException) : false;
            }
                                    
            /// <summary>
            /// Base definitions have no range text; null means there is nothing to show.
            /// </summary>
            public virtual string GetRangeString()
            {
                return null;
            }

            /// <summary>
            /// Base answer is false for any value; subclasses with bounds override it.
            /// </summary>
            public virtual bool IsInRange(Value value)
            {
                return false;
            }

            #region Xml encoder

            /// <summary>
            /// Writes the common child elements and appends the new node to parentNode, then
            /// returns it so subclass encoders can add the Type attribute and their own elements to
            /// the same node. A null default value, format or unit is written as an empty string.
            /// The read and write flags are written with bool.ToString as "True" or "False", which
            /// DecodeXml reads back with bool.TryParse.
            /// </summary>
            public virtual MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = new MyXmlNode(Tag);
                node.AddChild(new MyXmlNode(TagDefaultValue, _defaultValue != null ? _defaultValue.CastToString().Value : ""));
                node.AddChild(new MyXmlNode(TagCanRead, CanRead().ToString()));
                node.AddChild(new MyXmlNode(TagCanWrite, CanWrite().ToString()));
                node.AddChild(new MyXmlNode(TagFormat, _format != null ? _format : ""));
                node.AddChild(new MyXmlNode(TagUnit, _unit != null ? _unit : ""));
                parentNode.AddChild(node);
                return node;
            }

            #endregion

            #region Xml decoder

            /// <summary>
            /// Rebuilds a definition from a node written by EncodeXml. The common elements are read
            /// first, each missing one leaving its local at null, and then the Type attribute picks
            /// the subclass decoder that reads the remaining elements. Returns null for a null
            /// node, a different element name, a missing Type attribute or an unrecognized type.
            /// </summary>
            public static Definition DecodeXml(MyXmlNode definitionNode)
            {
                #region Name

                if (definitionNode == null || definitionNode.Name != Definition.Tag) return null;

                #endregion

                #region Default value

                string defaultValueString = null;	// use default provided by definition 
                MyXmlNode defaultValueNode = definitionNode.GetChild(Definition.TagDefaultValue);
                if (defaultValueNode != null) defaultValueString = defaultValueNode.Value;

                #endregion

                #region Read

                // Encoding keeps only whether a reader existed, so a true CanRead element attaches
                // DummyRead rather than any real reader; a missing, unparsable or false element
                // leaves the definition unreadable.
                ReadDelegate read = null;
                MyXmlNode readNode = definitionNode.GetChild(Definition.TagCanRead);
                if (readNode != null)
                {
                    bool canRead;
                    if (bool.TryParse(readNode.Value, out canRead) && canRead) read = DummyRead;
                }

                #endregion

                #region Write

                // Same rule as for reading: a true CanWrite element attaches DummyWrite, and
                // anything else leaves the definition unwritable.
                WriteDelegate write = null;
                MyXmlNode writeNode = definitionNode.GetChild(Definition.TagCanWrite);
                if (writeNode != null)
                {
                    bool canWrite;
                    if (bool.TryParse(writeNode.Value, out canWrite) && canWrite) write = DummyWrite;
                }

                #endregion

                #region Format

                // A missing Format element leaves null, and subclass decoders that forward it pass
                // that null to their constructor, where an explicit null replaces DefaultFormat.
                string format = null;
                MyXmlNode formatNode = definitionNode.GetChild(Definition.TagFormat);
                if (formatNode != null)
                {
                    format = formatNode.Value;
                }

                #endregion

                #region Unit

                string unit = null;
                MyXmlNode unitNode = definitionNode.GetChild(Definition.TagUnit);
                if (unitNode != null)
                {
                    unit = unitNode.Value;
                }

                #endregion


                #region Attribute type

                // Type matching is exact and case-sensitive against each subclass's AttrTypeValue
                // constant, tried in this order.
                string type;
                if (!definitionNode.TryGetAttribute(Definition.AttrType, out type)) return null;

                if (type == ByteDefinition.AttrTypeValue) return ByteDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == CharDefinition.AttrTypeValue) return CharDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == IntDefinition.AttrTypeValue) return IntDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == LongDefinition.AttrTypeValue) return LongDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == FloatDefinition.AttrTypeValue) return FloatDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == DoubleDefinition.AttrTypeValue) return DoubleDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == BoolDefinition.AttrTypeValue) return BoolDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == StringDefinition.AttrTypeValue) return StringDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == IPAddressDefinition.AttrTypeValue) return IPAddressDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);
                
                else if (type == StringListDefinition.AttrTypeValue) return StringListDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                else if (type == EnumStringDefinition.AttrTypeValue) return EnumStringDefinition.DecodeXml(definitionNode, defaultValueString, read, write, format, unit);

                #endregion

                // can not decode, return
                return null;
            }

            #endregion
                                        
            #region Database

            /// <summary>
            /// Holds path patterns split into items, each paired with a template definition, in
            /// insertion order. Lookups scan the list and return a clone of the first template
            /// whose pattern matches, so earlier records take priority and callers never receive
            /// the stored template itself.
            /// </summary>
            public class Database
            {
                private List<KeyValuePair<string[], Definition>> _db = new List<KeyValuePair<string[], Definition>>();

                public Database()
                { }

                /// <summary>
                /// Adds the records in list order, splitting each key with the given separator; a
                /// null list leaves the database empty.
                /// </summary>
                public Database(List<KeyValuePair<string, Definition>> records, char separator = '.')
                {
                    if (records != null)
                    {
                        foreach (KeyValuePair<string, Definition> record in records)
                        {
                            AddDefinition(record.Key, record.Value, separator);
                        }
                    }
                }

                public void Clear()
                {
                    _db.Clear();
                }
                
                /// <summary>
                /// Duplicate or overlapping patterns are all kept, but for a path that several of
                /// them match only the first one added is ever returned.
                /// </summary>
                public void AddDefinition(string path, Definition definition, char separator = Variable.DefaultPathSeparator)
                {
                    _db.Add(new KeyValuePair<string[], Definition>(GetPathItems(path, separator), definition));
                }

                /// <summary>
                /// Splits the path, finds the first record that matches item by item, and returns a
                /// clone of its definition; an empty path or no match gives null. For example, with
                /// "Port.{0}.Speed" added before "Port.1.Speed", the path "port.1.speed" gets a
                /// clone from the first record.
                /// </summary>
                public Definition NewDefinition(string path, char separator = Variable.DefaultPathSeparator)
                {
                    if (string.IsNullOrEmpty(path)) return null;

                    string[] pathItems = GetPathItems(path, separator);

                    foreach (KeyValuePair<string[], Definition> record in _db)
                    {
                        if (IsMatch(pathItems, record.Key))
                        {
                            return record.Value.Clone() as Definition;
                        }
                    }
                    return null;
                }
                
                /// <summary>
                /// Two paths match only with the same item count. At each position, a pattern item
                /// of exactly three characters (an opening brace, one digit and a closing brace)
                /// matches any item, and every other item must equal the path item ignoring case.
                /// For example "Ports.{1}.Name" matches "ports.eth0.NAME" but not "Ports.eth0", and
                /// a pattern item such as "{10}" has four characters and is compared literally.
                /// </summary>
                private static bool IsMatch(string[] pathItems, string[] dbPathItems)
                {
                    int n = pathItems.Length;
                    if (dbPathItems.Length != n) return false;

                    for (int i = 0; i < n; i++)
                    {
                        if
                        (
                            (dbPathItems[i].Length != 3 || dbPathItems[i][0] != '{' || !char.IsDigit(dbPathItems[i][1]) || dbPathItems[i][2] != '}') && 
                            pathItems[i].ToLower() != dbPathItems[i].ToLower()
                        )
                        {
                            return false;
                        }
                    }
                    return true;
                }

                /// <summary>
                /// An empty or null path yields no items, so a record added that way can never
                /// match, because NewDefinition returns null for empty paths before comparing.
                /// </summary>
                private static string[] GetPathItems(string path, char separator = Variable.DefaultPathSeparator)
                {
                    return !string.IsNullOrEmpty(path) ? path.Split(separator) : new string[0];
                }
            }

            #endregion            
        }

        #endregion

        #region Created variable.Definition classes

        #region ValueDefinition
        
        /// <summary>
        /// Base for numeric and character definitions with inclusive minimum and maximum values.
        /// The default value is a clone of the minimum, so a new variable starts at the lower
        /// bound. The bounds themselves are kept by reference, and copies made by the copy
        /// constructor share them.
        /// </summary>
        public class ValueDefinition : Definition
        {
            private Value _minValue;
            private Value _maxValue;

            protected const string TagMinValue = "MinValue";
            protected const string TagMaxValue = "MaxValue";

            public ValueDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate, Value minValue, Value maxValue, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(minValue.Clone() as Value, readDelegate, writeDelegate, format, unit)
            {
                _minValue = minValue;
                _maxValue = maxValue;
            }

            public ValueDefinition(ValueDefinition definition)
                :
                base(definition)
            {
                _minValue = definition._minValue;
                _maxValue = definition._maxValue;
            }

            public override object Clone()
            {
                return new ValueDefinition(this);
            }

            public Value MinValue { get { return _minValue; } }

            public Value MaxValue { get { return _maxValue; } }
        }
        
        #endregion

        #region ByteDefinition

        /// <summary>
        /// Definition for byte values within inclusive bounds, which default to the whole byte
        /// range.
        /// </summary>
        public class ByteDefinition : ValueDefinition
        {
            public const string AttrTypeValue = "Byte";

            public ByteDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate, byte minValue = byte.MinValue, byte maxValue = byte.MaxValue, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(readDelegate, writeDelegate, new ByteValue(minValue), new ByteValue(maxValue), format, unit)
            { }

            public ByteDefinition(ByteDefinition definition)
                :
                base(definition)
            { }

            public override object Clone()
            {
                return new ByteDefinition(this);
            }

            /// <summary>
            /// Describes only the bounds that narrow the full byte range. It returns null when both
            /// bounds are at the extremes, and otherwise a maximum text, a minimum text or a full
            /// range text. For example, minimum 10 and maximum 255 give "minimum value 10", and 10
            /// and 200 give "input range 10 - 200".
            /// </summary>
            public override string GetRangeString()
            {
                byte minValue = this.MinValue.CastToByte().Value;
                byte maxValue = this.MaxValue.CastToByte().Value;
                if (minValue == byte.MinValue)
                {
                    if (maxValue == byte.MaxValue)
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("maximum value {0}", maxValue);
                    }
                }
                else
                {
                    if (maxValue == byte.MaxValue)
                    {
                        return string.Format("minimum value {0}", minValue);
                    }
                    else
                    {
                        return string.Format("input range {0} - {1}", minValue, maxValue);
                    }
                }
            }

            /// <summary>
            /// Converts the value with CastToByte and tests it against both bounds inclusively; any
            /// exception during conversion or comparison yields false instead of propagating.
            /// </summary>
            public override bool IsInRange(Value value)
            {
                try
                {
                    byte byteValue = value.CastToByte().Value;
                    return (byteValue >= this.MinValue.CastToByte().Value && byteValue <= this.MaxValue.CastToByte().Value);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Adds the Type attribute and then the bounds as decimal text after the base elements.
            /// </summary>
            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);
                   
                    node.AddChild(new MyXmlNode(TagMinValue, MinValue.CastToByte().Value.ToString()));
                    node.AddChild(new MyXmlNode(TagMaxValue, MaxValue.CastToByte().Value.ToString()));
                }

                return node;
            }

            /// <summary>
            /// Each bound that is missing or does not parse as a byte keeps its extreme, so
            /// MinValue "300" becomes 0 and MaxValue "abc" becomes 255.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                byte minValue = byte.MinValue;
                MyXmlNode minValueNode = definitionNode.GetChild(TagMinValue);
                if (minValueNode != null)
                {
                    if (!byte.TryParse(minValueNode.Value, out minValue)) minValue = byte.MinValue;
                }

                byte maxValue = byte.MaxValue;
                MyXmlNode maxValueNode = definitionNode.GetChild(TagMaxValue);
                if (maxValueNode != null)
                {
                    if (!byte.TryParse(maxValueNode.Value, out maxValue)) maxValue = byte.MaxValue;
                }

                return new ByteDefinition(read, write, minValue, maxValue, format, unit);
            }
        }

        #endregion

        #region CharDefiniton

        /// <summary>
        /// Definition for characters within inclusive bounds on their UTF-16 code unit, which are
        /// stored and shown as numbers.
        /// </summary>
        public class CharDefinition : ValueDefinition
        {
            public const string AttrTypeValue = "Char";

            public CharDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate, char minValue = char.MinValue, char maxValue = char.MaxValue, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(readDelegate, writeDelegate, new CharValue(minValue), new CharValue(maxValue), format, unit)
            { }

            public CharDefinition(CharDefinition definition)
                :
                base(definition)
            { }

            public override object Clone()
            {
                return new CharDefinition(this);
            }

            /// <summary>
            /// Prints the bounds as numeric codes through the int casts, so a minimum of 'A' reads
            /// as "minimum value 65".
            /// </summary>
            public override string GetRangeString()
            {
                char minValue = this.MinValue.CastToChar().Value;
                char maxValue = this.MaxValue.CastToChar().Value;
                if (minValue == char.MinValue)
                {
                    if (maxValue == char.MaxValue)
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("maximum value {0}", (int) maxValue);
                    }
                }
                else
                {
                    if (maxValue == char.MaxValue)
                    {
                        return string.Format("minimum value {0}", (int) minValue);
                    }
                    else
                    {
                        return string.Format("input range {0} - {1}", (int) minValue, (int) maxValue);
                    }
                }
            }

            public override bool IsInRange(Value value)
            {
                try
                {
                    char charValue = value.CastToChar().Value;
                    return (charValue >= this.MinValue.CastToChar().Value && charValue <= this.MaxValue.CastToChar().Value);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Bounds are written as integer codes through CastToInt, matching what DecodeXml
            /// parses.
            /// </summary>
            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    node.AddChild(new MyXmlNode(TagMinValue, MinValue.CastToInt().Value.ToString()));
                    node.AddChild(new MyXmlNode(TagMaxValue, MaxValue.CastToInt().Value.ToString()));
                }

                return node;
            }

            /// <summary>
            /// Each bound is parsed as an int and accepted only within 0 to 0xFFFF, the char range;
            /// otherwise the extreme is kept. For example "65" gives 'A', while "70000" or "x"
            /// leaves the default.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                char minValue = char.MinValue;
                MyXmlNode minValueNode = definitionNode.GetChild(TagMinValue);
                if (minValueNode != null)
                {
                    int tmp;
                    if (int.TryParse(minValueNode.Value, out tmp) && tmp >= 0x0000 && tmp <= 0xFFFF) minValue = (char) tmp;
                }

                char maxValue = char.MaxValue;
                MyXmlNode maxValueNode = definitionNode.GetChild(TagMaxValue);
                if (maxValueNode != null)
                {
                    int tmp;
                    if (int.TryParse(maxValueNode.Value, out tmp) && tmp >= 0x0000 && tmp <= 0xFFFF) maxValue = (char) tmp;
                }

                return new CharDefinition(read, write, minValue, maxValue, format, unit);
            }
        }

        #endregion

        #region IntDefinition

        /// <summary>
        /// Definition for int values. The constructor's default minimum is 0, whereas DecodeXml
        /// uses int.MinValue when no MinValue element is present.
        /// </summary>
        public class IntDefinition : ValueDefinition
        {
            public const string AttrTypeValue = "Int";

            public IntDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate = null, int min = 0, int max = int.MaxValue, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(readDelegate, writeDelegate, new IntValue(min), new IntValue(max), format, unit)
            { }

            public IntDefinition(IntDefinition definition)
                :
                base(definition)
            { }

            public override object Clone()
            {
                return new IntDefinition(this);
            }

            /// <summary>
            /// The lower bound is left out only when the minimum equals int.MinValue. A definition
            /// built with the constructor defaults (0 and int.MaxValue) therefore reports "minimum
            /// value 0".
            /// </summary>
            public override string GetRangeString()
            {
                int minValue = this.MinValue.CastToInt().Value;
                int maxValue = this.MaxValue.CastToInt().Value;
                if (minValue == int.MinValue)
                {
                    if (maxValue == int.MaxValue)
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("maximum value {0}", maxValue);
                    }
                }
                else
                {
                    if (maxValue == int.MaxValue)
                    {
                        return string.Format("minimum value {0}", minValue);
                    }
                    else
                    {
                        return string.Format("input range {0} - {1}", minValue, maxValue);
                    }
                }
            }

            /// <summary>
            /// Inclusive comparison after CastToInt; a failed cast gives false through the catch.
            /// </summary>
            public override bool IsInRange(Value value)
            {
                try
                {
                    int intValue = value.CastToInt().Value;
                    return (intValue >= this.MinValue.CastToInt().Value && intValue <= this.MaxValue.CastToInt().Value);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    node.AddChild(new MyXmlNode(TagMinValue, MinValue.CastToInt().Value.ToString()));
                    node.AddChild(new MyXmlNode(TagMaxValue, MaxValue.CastToInt().Value.ToString()));
                }

                return node;
            }

            /// <summary>
            /// Missing or unparsable bounds fall back to the full int range.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                int minValue = int.MinValue;
                MyXmlNode minValueNode = definitionNode.GetChild(TagMinValue);
                if (minValueNode != null)
                {
                    if (!int.TryParse(minValueNode.Value, out minValue)) minValue = int.MinValue;
                }

                int maxValue = int.MaxValue;
                MyXmlNode maxValueNode = definitionNode.GetChild(TagMaxValue);
                if (maxValueNode != null)
                {
                    if (!int.TryParse(maxValueNode.Value, out maxValue)) maxValue = int.MaxValue;
                }

                return new IntDefinition(read, write, minValue, maxValue, format, unit);
            }
        }

        #endregion

        #region LongDefinition

        /// <summary>
        /// Definition for long values; as with ints, the constructor's default minimum is 0, while
        /// the decoder's is long.MinValue.
        /// </summary>
        public class LongDefinition : ValueDefinition
        {
            public const string AttrTypeValue = "Long";

            public LongDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate, long minValue = 0L, long maxValue = long.MaxValue, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(readDelegate, writeDelegate, new LongValue(minValue), new LongValue(maxValue), format, unit)
            { }

            public LongDefinition(LongDefinition definition)
                :
                base(definition)
            { }

            public override object Clone()
            {
                return new LongDefinition(this);
            }

            /// <summary>
            /// Same rules as the int version with long extremes: text appears only for a bound that
            /// differs from long.MinValue or long.MaxValue.
            /// </summary>
            public override string GetRangeString()
            {
                long minValue = this.MinValue.CastToLong().Value;
                long maxValue = this.MaxValue.CastToLong().Value;
                if (minValue == long.MinValue)
                {
                    if (maxValue == long.MaxValue)
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("maximum value {0}", maxValue);
                    }
                }
                else
                {
                    if (maxValue == long.MaxValue)
                    {
                        return string.Format("minimum value {0}", minValue);
                    }
                    else
                    {
                        return string.Format("input range {0} - {1}", minValue, maxValue);
                    }
                }
            }

            public override bool IsInRange(Value value)
            {
                try
                {
                    long longValue = value.CastToLong().Value;
                    return (longValue >= this.MinValue.CastToLong().Value && longValue <= this.MaxValue.CastToLong().Value);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    node.AddChild(new MyXmlNode(TagMinValue, MinValue.CastToLong().Value.ToString()));
                    node.AddChild(new MyXmlNode(TagMaxValue, MaxValue.CastToLong().Value.ToString()));
                }

                return node;
            }

            /// <summary>
            /// Missing or unparsable bounds fall back to the full long range.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                long minValue = long.MinValue;
                MyXmlNode minValueNode = definitionNode.GetChild(TagMinValue);
                if (minValueNode != null)
                {
                    if (!long.TryParse(minValueNode.Value, out minValue)) minValue = long.MinValue;
                }

                long maxValue = long.MaxValue;
                MyXmlNode maxValueNode = definitionNode.GetChild(TagMaxValue);
                if (maxValueNode != null)
                {
                    if (!long.TryParse(maxValueNode.Value, out maxValue)) maxValue = long.MaxValue;
                }

                return new LongDefinition(read, write, minValue, maxValue, format, unit);
            }
        }

        #endregion

        #region FloatDefinition

        /// <summary>
        /// Definition for float values with a constructor default minimum of 0 and maximum of
        /// float.MaxValue.
        /// </summary>
        public class FloatDefinition : ValueDefinition
        {
            public const string AttrTypeValue = "Float";

            public FloatDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate, float minValue = 0f, float maxValue = float.MaxValue, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(readDelegate, writeDelegate, new FloatValue(minValue), new FloatValue(maxValue), format, unit)
            { }

            public FloatDefinition(FloatDefinition definition)
                :
                base(definition)
            { }

            public override object Clone()
            {
                return new FloatDefinition(this);
            }

            /// <summary>
            /// Uses &lt;= and &gt;= against the float extremes, so bounds at or beyond them count
            /// as unbounded.
            /// </summary>
            public override string GetRangeString()
            {
                float minValue = this.MinValue.CastToFloat().Value;
                float maxValue = this.MaxValue.CastToFloat().Value;
                if (minValue <= float.MinValue)
                {
                    if (maxValue >= float.MaxValue)
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("maximum value {0}", maxValue);
                    }
                }
                else
                {
                    if (maxValue >= float.MaxValue)
                    {
                        return string.Format("minimum value {0}", minValue);
                    }
                    else
                    {
                        return string.Format("input range {0} - {1}", minValue, maxValue);
                    }
                }
            }

            public override bool IsInRange(Value value)
            {
                try
                {
                    float floatValue = value.CastToFloat().Value;
                    return (floatValue >= this.MinValue.CastToFloat().Value && floatValue <= this.MaxValue.CastToFloat().Value);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    node.AddChild(new MyXmlNode(TagMinValue, MinValue.CastToFloat().Value.ToString()));
                    node.AddChild(new MyXmlNode(TagMaxValue, MaxValue.CastToFloat().Value.ToString()));
                }

                return node;
            }

            /// <summary>
            /// Each bound is parsed through ValueString.TryToDouble and accepted only when it lies
            /// between float.MinValue and float.MaxValue before narrowing to float. Text that fails
            /// to parse or lies outside that span keeps the extreme, and NaN fails both comparisons
            /// and also keeps it.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                float minValue = float.MinValue;
                MyXmlNode minValueNode = definitionNode.GetChild(TagMinValue);
                if (minValueNode != null)
                {
                    double tmpMinValue;
                    if (new ValueString(minValueNode.Value).TryToDouble(out tmpMinValue) && tmpMinValue >= float.MinValue && tmpMinValue <= float.MaxValue) minValue = (float) tmpMinValue;
                }

                float maxValue = float.MaxValue;
                MyXmlNode maxValueNode = definitionNode.GetChild(TagMaxValue);
                if (maxValueNode != null)
                {
                    double tmpMaxValue;
                    if (new ValueString(maxValueNode.Value).TryToDouble(out tmpMaxValue) && tmpMaxValue >= float.MinValue && tmpMaxValue <= float.MaxValue) maxValue = (float) tmpMaxValue;
                }

                return new FloatDefinition(read, write, minValue, maxValue, format, unit);
            }
        }

        #endregion

        #region DoubleDefinition

        /// <summary>
        /// Definition for double values with a constructor default minimum of 0; the write delegate
        /// is optional here.
        /// </summary>
        public class DoubleDefinition : ValueDefinition
        {
            public const string AttrTypeValue = "Double";

            public DoubleDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate = null, double min = 0d, double max = double.MaxValue, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(readDelegate, writeDelegate, new DoubleValue(min), new DoubleValue(max), format, unit)
            { }

            public DoubleDefinition(DoubleDefinition definition)
                :
                base(definition)
            { }

            public override object Clone()
            {
                return new DoubleDefinition(this);
            }

            /// <summary>
            /// Same comparison scheme as the float version, against the double extremes.
            /// </summary>
            public override string GetRangeString()
            {
                double minValue = this.MinValue.CastToDouble().Value;
                double maxValue = this.MaxValue.CastToDouble().Value;
                if (minValue <= double.MinValue)
                {
                    if (maxValue >= double.MaxValue)
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("maximum value {0}", maxValue);
                    }
                }
                else
                {
                    if (maxValue >= double.MaxValue)
                    {
                        return string.Format("minimum value {0}", minValue);
                    }
                    else
                    {
                        return string.Format("input range {0} - {1}", minValue, maxValue);
                    }
                }
            }

            public override bool IsInRange(Value value)
            {
                try
                {
                    double doubleValue = value.CastToDouble().Value;
                    return doubleValue >= this.MinValue.CastToDouble().Value && doubleValue <= this.MaxValue.CastToDouble().Value;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    node.AddChild(new MyXmlNode(TagMinValue, MinValue.CastToDouble().Value.ToString()));
                    node.AddChild(new MyXmlNode(TagMaxValue, MaxValue.CastToDouble().Value.ToString()));
                }

                return node;
            }

            /// <summary>
            /// No span check is needed as in the float decoder, since any parsed double fits; a
            /// failed parse restores the extreme.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                double minValue = double.MinValue;
                MyXmlNode minValueNode = definitionNode.GetChild(TagMinValue);
                if (minValueNode != null)
                {
                    if (!new ValueString(minValueNode.Value).TryToDouble(out minValue)) minValue = double.MinValue;
                }

                double maxValue = double.MaxValue;
                MyXmlNode maxValueNode = definitionNode.GetChild(TagMaxValue);
                if (maxValueNode != null)
                {
                    if (!new ValueString(maxValueNode.Value).TryToDouble(out maxValue)) maxValue = double.MaxValue;
                }

                return new DoubleDefinition(read, write, minValue, maxValue, format, unit);
            }

        }

        #endregion

        #region BoolDefinition

        /// <summary>
        /// Definition for booleans with display texts for false and true. Its default value is a
        /// new BoolValue, its format and unit stay at the base defaults because the constructor
        /// does not pass them, and it keeps the base range behavior.
        /// </summary>
        public class BoolDefinition : Definition
        {
            public const string DefaultFalseText = "false";
            public const string DefaultTrueText = "true";

            private string _falseText;
            private string _trueText;

            public const string AttrTypeValue = "Bool";

            private const string TagFalseText = "FalseText";
            private const string TagTrueText = "TrueText";
                                    
            public BoolDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate = null, string falseText = DefaultFalseText, string trueText = DefaultTrueText)
                :
                base(new BoolValue(), readDelegate, writeDelegate)
            {
                _falseText = falseText;
                _trueText = trueText;
            }

            public BoolDefinition(BoolDefinition definition)
                :
                base(definition)
            {
                _falseText = definition._falseText;
                _trueText = definition._trueText;
            }

            public override object Clone()
            {
                return new BoolDefinition(this);
            }

            public string FalseText { get { return _falseText; } }
            
            public string TrueText { get { return _trueText; } }
                       
            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    node.AddChild(new MyXmlNode(TagFalseText, _falseText));
                    node.AddChild(new MyXmlNode(TagTrueText, _trueText));
                }

                return node;
            }

            /// <summary>
            /// Missing text elements keep "false" and "true", and the resulting definition uses the
            /// default format and unit, as the constructor does.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                string falseText = DefaultFalseText;
                MyXmlNode falseTextNode = definitionNode.GetChild(TagFalseText);
                if (falseTextNode != null)
                {
                    falseText = falseTextNode.Value;
                }

                string trueText = DefaultTrueText;
                MyXmlNode trueTextNode = definitionNode.GetChild(TagTrueText);
                if (trueTextNode != null)
                {
                    trueText = trueTextNode.Value;
                }

                return new BoolDefinition(read, write, falseText, trueText);
            }
        }

        #endregion

        #region StringDefinition

        /// <summary>
        /// Definition for strings limited by an inclusive length range rather than by value. The
        /// default value is minLength spaces, so minLength must not be negative, since the string
        /// constructor throws for a negative count; for example, a minimum of 3 gives a default of
        /// three spaces.
        /// </summary>
        public class StringDefinition : Definition
        {
            private int _minLength;
            private int _maxLength;

            public const string AttrTypeValue = "String";

            private const string TagMinLength = "MinLength";
            private const string TagMaxLength = "MaxLength";
            
            public StringDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate = null, int minLength = 0, int maxLength = int.MaxValue, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(new StringValue(new string(' ', minLength)), readDelegate, writeDelegate, format, unit)
            {
                _minLength = minLength;
                _maxLength = maxLength;
            }

            public StringDefinition(StringDefinition definition)
                :
                base(definition)
            {
                _minLength = definition._minLength;
                _maxLength = definition._maxLength;
            }

            public override object Clone()
            {
                return new StringDefinition(this);
            }

            public int MinLength { get { return _minLength; } }

            public int MaxLength { get { return _maxLength; } }

            /// <summary>
            /// Text appears only for a limit that differs from 0 or int.MaxValue; for example,
            /// limits 0 and 20 give "maximum length 20 characters".
            /// </summary>
            public override string GetRangeString()
            {
                if (MinLength == 0)
                {
                    if (MaxLength == int.MaxValue)
                    {
                        return null;
                    }
                    else
                    {
                        return string.Format("maximum length {0} characters", MaxLength);
                    }
                }
                else
                {
                    if (MaxLength == int.MaxValue)
                    {
                        return string.Format("minimum length {0} characters", MinLength);
                    }
                    else
                    {
                        return string.Format("input string length minimum {0}, maximum {1}  characters", MinLength, MaxLength);
                    }
                }
            }

            /// <summary>
            /// Measures the string form from CastToString; a failed cast or a null string ends in
            /// the catch and gives false.
            /// </summary>
            public override bool IsInRange(Value value)
            {
                try
                {
                    int length = value.CastToString().Value.Length;
                    return (length >= MinLength && length <= MaxLength);
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    node.AddChild(new MyXmlNode(TagMinLength, _minLength.ToString()));
                    node.AddChild(new MyXmlNode(TagMaxLength, _maxLength.ToString()));
                }

                return node;
            }

            /// <summary>
            /// Missing or unparsable lengths fall back to 0 and int.MaxValue.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                int minLength = 0;
                MyXmlNode minLengthNode = definitionNode.GetChild(TagMinLength);
                if (minLengthNode != null)
                {
                    if (!int.TryParse(minLengthNode.Value, out minLength)) minLength = 0;
                }

                int maxLength = int.MaxValue;
                MyXmlNode maxLengthNode = definitionNode.GetChild(TagMaxLength);
                if (maxLengthNode != null)
                {
                    if (!int.TryParse(maxLengthNode.Value, out maxLength)) maxLength = int.MaxValue;
                }

                return new StringDefinition(read, write, minLength, maxLength, format, unit);
            }
        }

        #endregion

        #region IPAddressDefinition

        /// <summary>
        /// Definition for IP addresses with no bounds; format is configurable, but the unit stays
        /// at the default.
        /// </summary>
        public class IPAddressDefinition : Definition
        {
            public const string AttrTypeValue = "IPAddress";

            public IPAddressDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate = null, string format = DefaultFormat)
                :
                base(new IPAddressValue(), readDelegate, writeDelegate, format)
            { }

            public IPAddressDefinition(IPAddressDefinition definition)
                :
                base(definition)
            { }

            public override object Clone()
            {
                return new IPAddressDefinition(this);
            }

            public override string GetRangeString()
            {
                return null;
            }

            /// <summary>
            /// Any value that converts to an address counts as in range; the converted address is
            /// not used further.
            /// </summary>
            public override bool IsInRange(Value value)
            {
                try
                {
                    System.Net.IPAddress ipAddress = value.CastToIPAddress().Value;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);
                }

                return node;
            }

            /// <summary>
            /// Only read, write and format carry over into the new definition.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                return new IPAddressDefinition(read, write, format);
            }

        }

        #endregion

        #region StringListDefinition

        /// <summary>
        /// Definition for a variable whose string value holds a list split on a separator
        /// character, a comma by default. EnumStringDefinition can draw its choices from such a
        /// variable.
        /// </summary>
        public class StringListDefinition : Definition
        {
            public const char DefaultSeparator = ',';

            private char _separator;

            public const string AttrTypeValue = "StringList";

            private const string TagSeparator = "Separator";
            
            /// <summary>
            /// Format is passed on, but the unit stays at the default, and the default value is an
            /// empty StringValue.
            /// </summary>
            public StringListDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate = null, char separator = DefaultSeparator, string format = DefaultFormat)
                :
                base(new StringValue(), readDelegate, writeDelegate, format)
            {
                _separator = separator;
            }

            public StringListDefinition(StringListDefinition definition)
                :
                base(definition)
            {
                _separator = definition._separator;
            }

            public override object Clone()
            {
                return new StringListDefinition(this);
            }

            public char Separator { get { return _separator; } }

            /// <summary>
            /// Splits the owner's current string value with this definition's separator, keeping
            /// empty items, so "a,b,,c" gives four items with an empty third. Returns an empty list
            /// when the owner is null or its definition is not a StringListDefinition.
            /// </summary>
            public List<string> GetList(Variable ownerStringListVariable)
            {
                var definition = ownerStringListVariable != null ? ownerStringListVariable.GetDefinition() as StringListDefinition : null;
                if (ownerStringListVariable == null || definition == null) 
                    return new List<string>();

                return ownerStringListVariable.Value.CastToString().Value.Split(_separator).ToList();
            }
            
            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    node.AddChild(new MyXmlNode(TagSeparator, _separator.ToString()));
                }

                return node;
            }

            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                char separator = DefaultSeparator;
                MyXmlNode separatorNode = definitionNode.GetChild(TagSeparator);
                // Only the first character of the Separator element is used; an empty element
                // keeps the comma.
                if (separatorNode != null && separatorNode.Value.Length > 0) separator = separatorNode.Value[0];

                return new StringListDefinition(read, write, separator, format);
            }

        }

        #endregion

        #region EnumStringDefinition

        /// <summary>
        /// Definition for a string chosen from a set of allowed texts. The set comes either from a
        /// fixed list held here or from a StringList variable found by a path relative to the
        /// owning variable, and GetList prefers the fixed list whenever one is held.
        /// </summary>
        public class EnumStringDefinition : Definition
        {
            private List<string> _list;

            /// <summary>
            /// Relative path to the StringList variable, made of names and the two special items
            /// below; null when the fixed list is used.
            /// </summary>
            private string _stringListVariableRelativePath;

            /// <summary>
            /// Path items that reset the walk to the tree's top or step up one level; they are
            /// matched ignoring case.
            /// </summary>
            public const string RootPathItem = "{root}";
            public const string ParentPathItem = "{parent}";

            public const string AttrTypeValue = "EnumString";

            private const string TagList = "List";
            private const string TagListItem = "Item";

            private const string TagStringListVariableRelativePath = "StringListVariableRelativePath";

            public EnumStringDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate, List<string> enumList, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(new StringValue(), readDelegate, writeDelegate, format, unit)
            {
                // Goes through the List setter, which copies the items, so later changes to
                // enumList do not reach this definition.
                List = enumList;
                _stringListVariableRelativePath = null;
            }

            public EnumStringDefinition(ReadDelegate readDelegate, WriteDelegate writeDelegate, string stringListVariableRelativePath, string format = DefaultFormat, string unit = DefaultUnit)
                :
                base(new StringValue(), readDelegate, writeDelegate, format, unit)
            {
                _list = null;
                _stringListVariableRelativePath = stringListVariableRelativePath;
            }

            public EnumStringDefinition(EnumStringDefinition definition)
                :
                base(definition)
            {
                // Uses the setter as well, so a clone gets its own copy of the item list.
                List = definition._list;
                _stringListVariableRelativePath = definition._stringListVariableRelativePath;
            }

            public override object Clone()
            {
                return new EnumStringDefinition(this);
            }

            public List<string> List
            {
                get { return _list; }
                // A null list switches the definition to relative-path mode; any other list is
                // copied item by item.
                protected set
                {
                    if (value == null)
                    {
                        _list = null;
                    }
                    else
                    {
                        _list = new List<string>();
                        foreach (string item in value) _list.Add(item);
                    }
                }
            }

            public bool HasList() { return _list != null; }

            public string StringListVariableRelativePath { get { return _stringListVariableRelativePath; } }

            public bool HasStringListVariableRelativePath() { return !string.IsNullOrEmpty(_stringListVariableRelativePath); }

            /// <summary>
            /// Builds a new list of trimmed items on each call. With a fixed list its items are
            /// used; otherwise the StringList variable is resolved from the owner and its split
            /// value is used. When nothing resolves, the result is empty.
            /// </summary>
            public List<string> GetList(Variable ownerEnumStringVariable)
            {
                var list = new List<string>();

                if (HasList())
                {
                    foreach (string item in List) list.Add(item.Trim());
                }
                else
                {
                    Variable stringListVariable = GetStringListVariable(ownerEnumStringVariable);
                    if (stringListVariable != null)
                    {
                        StringListDefinition stringListDefinition = stringListVariable.GetDefinition() as StringListDefinition;
                        foreach (string item in stringListDefinition.GetList(stringListVariable)) list.Add(item.Trim());
                    }
                }

                return list;
            }

            /// <summary>
            /// Resolves the relative path, taken from the owner's definition, against the owner's
            /// own path items, which end with the owner's name. Each item is applied in order:
            /// {root} clears the items, {parent} drops the last one, and anything else is appended.
            /// For example, owner items A, B, Mode with "{parent}.Modes" become A, B, Modes, which
            /// are then looked up from the root. Returns null unless the target exists and has a
            /// StringListDefinition.
            /// </summary>
            private Variable GetStringListVariable(Variable ownerEnumStringVariable, char pathSeparator = Variable.DefaultPathSeparator)
            {
                EnumStringDefinition definition = ownerEnumStringVariable != null ? ownerEnumStringVariable.GetDefinition() as EnumStringDefinition : null;
                if (definition == null) return null;

                string stringListVariableRelativePath = definition.StringListVariableRelativePath;
                if (string.IsNullOrEmpty(stringListVariableRelativePath)) return null;

                var rootStringListVariable = ownerEnumStringVariable.Root;
                if (rootStringListVariable == null) return null;
                
                var pathItems = ownerEnumStringVariable.GetPathItems().ToList();

                var relativePathItems = stringListVariableRelativePath.Split(pathSeparator);
                foreach (string item in relativePathItems)
                {
                    if (item.ToLower() == RootPathItem) pathItems.Clear();
                    else if (item.ToLower() == ParentPathItem) { if (pathItems.Count > 0) pathItems.RemoveAt(pathItems.Count - 1); } 
                    else pathItems.Add(item);
                }

                // GetChildByPath reads the first item without checking, so an empty item list must
                // stop here; "{root}" alone, for example, ends with no items.
                if (pathItems.Count == 0) return null;

                var stringListVariable = rootStringListVariable.GetChildByPath(pathItems.ToArray(), 0);
                if (stringListVariable == null) return null;

                var stringListDefinition = stringListVariable.GetDefinition() as StringListDefinition;
                if (stringListDefinition == null) return null;

                return stringListVariable;
            }

            /// <summary>
            /// Writes whichever sources are set: the list items go under a List element as Item
            /// children in order, and the relative path goes in its own element.
            /// </summary>
            public override MyXmlNode EncodeXml(MyXmlNode parentNode)
            {
                MyXmlNode node = base.EncodeXml(parentNode);

                if (node != null)
                {
                    node.AddAttribute(AttrType, AttrTypeValue);

                    if (HasList())
                    {
                        MyXmlNode listNode = new MyXmlNode(TagList);
                        foreach (var item in _list) listNode.AddChild(new MyXmlNode(TagListItem, item));

                        node.AddChild(listNode);
                    }

                    if (HasStringListVariableRelativePath())
                    {
                        node.AddChild(new MyXmlNode(TagStringListVariableRelativePath, _stringListVariableRelativePath));
                    }
                }

                return node;
            }

            /// <summary>
            /// A List element selects fixed-list mode even when it has no Item children, and it
            /// takes precedence over a relative path element. With neither element, null is
            /// returned, so the outer DecodeXml also yields null.
            /// </summary>
            public static new Definition DecodeXml(MyXmlNode definitionNode, string defaultValueString, ReadDelegate read, WriteDelegate write, string format, string unit)
            {
                List<string> list = null;

                MyXmlNode listNode = definitionNode.GetChild(TagList);
                if (listNode != null)
                {
                    list = new List<string>();

                    List<MyXmlNode> itemNodes = listNode.GetChildren(TagListItem);
                    if (itemNodes != null)
                    {
                        foreach (MyXmlNode item in itemNodes) 
                            list.Add(item.Value);
                    }
                }

                string stringListVariableRelativePath = null;

                MyXmlNode stringListVariableRelativePathNode = definitionNode.GetChild(TagStringListVariableRelativePath);
                if (stringListVariableRelativePathNode != null)
                {
                    stringListVariableRelativePath = stringListVariableRelativePathNode.Value;
                }

                if (list != null)
                {
                    return new EnumStringDefinition(read, write, list, format, unit);
                }
                else if (stringListVariableRelativePath != null)
                {
                    return new EnumStringDefinition(read, write, stringListVariableRelativePath, format, unit);
                }

                return null;
            }
        }

        #endregion

        #endregion



        /// <summary>
        /// Separator used by the path methods when none is given.
        /// </summary>
        public const char DefaultPathSeparator = '.';

        private string _name;
        private Value _value;
        private Definition _definition;

        /// <summary>
        /// Path item that, in Select, takes everything at and below the current node; it works only
        /// as a whole item, not inside one.
        /// </summary>
        public const string WildcardPathItem = "*";

        /// <summary>
        /// Splits a path on the separator. Split throws only for a null path, which is then
        /// returned as a single empty item, so the result always has at least one item.
        /// </summary>
        public static string[] PathToArray(string path, char pathSeparator = Variable.DefaultPathSeparator)
        {
            try
            {
                return path.Split(pathSeparator);
            }
            catch
            {
                if (string.IsNullOrEmpty(path)) return new string[] { "" };
                else return new string[] { path };
            }
        }
        
        /// <summary>
        /// Leaf constructor; the new variable has no parent or children until it is attached.
        /// </summary>
        public Variable(string name, Value value, Definition definition = null)
        {
            _name = name;
            _value = value;
            _definition = definition;
        }

        /// <summary>
        /// Branch constructor: adopts the given list itself rather than a copy and sets this as
        /// Parent of each child, so Root and GetPath work from the children.
        /// </summary>
        public Variable(string name, List<Variable> children, Definition definition = null)
        {
            _name = name;
            _children = children;
            _definition = definition;
            if (_children != null) foreach (Variable child in _children) child.Parent = this;
        }

        // not to be used to create low-level protocol definitions!
        public Variable(Variable variable, bool includeDefinitions)
        {
            // The copy is detached from any tree, so it takes the source's full path as its name;
            // for example, a source at A.B.Speed yields a parentless variable named "A.B.Speed".
            // The value and definition are cloned.
            _name = variable.GetPath(Variable.DefaultPathSeparator);
            _value = variable._value != null ? variable._value.Clone() as Value : null;
            _definition = variable._definition != null ? variable._definition.Clone() as Definition : null;

            _parent = null;
            _children = null;
            _tag = null;
        }

        /// <summary>
        /// Produces a detached copy through the copy constructor; children, parent and tag are not
        /// copied.
        /// </summary>
        public virtual object Clone()
        {
            return new Variable(this, true);
        }

        public virtual object Clone(bool includeDefinitions)
        {
            return new Variable(this, includeDefinitions);
        }


        public string Name { get { return _name; } }

        public bool HasName() { return !string.IsNullOrEmpty(_name); }

        /// <summary>
        /// Case-sensitive name test; false when either name is empty.
        /// </summary>
        public bool HasName(string name) { return HasName() && !string.IsNullOrEmpty(name) && _name == name; }

        /// <summary>
        /// Case-insensitive variant through ToLower on both sides; also false for empty names.
        /// </summary>
        public bool HasNameNC(string name) { return HasName() && !string.IsNullOrEmpty(name) && _name.ToLower() == name.ToLower(); }

        #region Value and valueStatus

        /// <summary>
        /// Replaces the value object; AddChildByPath instead assigns into an existing value when
        /// there is one.
        /// </summary>
        public Value Value { get { return _value; } set { _value = value; } }

        public bool HasValue() { return _value != null; }

        /// <summary>
        /// Reads as the enum default when there is no value, and setting it without a value does
        /// nothing, so status is held only by Value objects.
        /// </summary>
        public Value.Statuses ValueStatus
        {
            get { return HasValue() ? _value.Status : default(Value.Statuses); }
            set { if (HasValue()) _value.Status = value; }
        }

        /// <summary>
        /// Sets this status and, when recursive, the same status on every descendant; a descendant
        /// without a value is left unchanged, but its children are still visited.
        /// </summary>
        public void SetValueStatus(Value.Statuses valueStatus, bool recursive = true)
        {
            ValueStatus = valueStatus;

            if (recursive && HasChildren()) foreach (Variable child in Children) child.SetValueStatus(valueStatus, recursive);
        }

        public bool Invalidated { get { return ValueStatus == Value.Statuses.ReadPending; } set { ValueStatus = Value.Statuses.ReadPending; } }

        /// <summary>
        /// Marks the value, and by default every value in the subtree, as waiting for a read.
        /// </summary>
        public void Invalidate(bool recursive = true)
        {
            SetValueStatus(Value.Statuses.ReadPending, recursive);
        }

        public bool Modified { get { return ValueStatus == Value.Statuses.WritePending; } set { ValueStatus = Value.Statuses.WritePending; } }

        /// <summary>
        /// True marks a write as pending; false sets the status to Default rather than restoring
        /// any earlier status.
        /// </summary>
        public void SetModified(bool modified, bool recursive = true)
        {
            SetValueStatus(modified ? Value.Statuses.WritePending : Value.Statuses.Default, recursive);
        }

        #endregion

        #region Read and write

        public bool HasDefinition() { return _definition != null; }

        public Definition GetDefinition() { return _definition; }
        public void SetDefinition(Definition definition) { _definition = definition; }

        /// <summary>
        /// A variable can read only when its own definition can. If it has a parent and the tree's
        /// root has a definition, the root's own CanRead then decides instead. The root has no
        /// parent, so its answer comes from its definition alone: an unreadable root blocks reads
        /// throughout the tree, while a root without a definition leaves each variable to its own
        /// definition.
        /// </summary>
        public bool CanRead()
        {
            bool canRead = false;

            if (HasDefinition() && _definition.CanRead())
            {
                canRead = true;

                if (HasParent())
                {
                    Variable root = Root;
                    if (root.HasDefinition())
                    {
                        canRead = root.CanRead();
                    }
                }
            }

            return canRead;
        }

        /// <summary>
        /// Passes the given variable, which need not be this one, to this variable's read delegate;
        /// returns false without calling it when CanRead fails.
        /// </summary>
        public bool Read(Variable variable, out Exception catchedException)
        {
            catchedException = null;
            return CanRead() ? _definition.Read(variable, out catchedException) : false;
        }

        /// <summary>
        /// Same root rule as CanRead, applied to the write delegates.
        /// </summary>
        public bool CanWrite()
        {
            bool canWrite = false;

            if (HasDefinition() && _definition.CanWrite())
            {
                canWrite = true;

                if (HasParent())
                {
                    Variable root = Root;
                    if (root.HasDefinition())
                    {
                        canWrite = root.CanWrite();
                    }
                }
            }

            return canWrite;
        }

        /// <summary>
        /// Passes the given variable and value to this variable's write delegate; returns false
        /// without calling it when CanWrite fails.
        /// </summary>
        public bool Write(Variable variable, Value value, out Exception catchedException)
        {
            catchedException = null;
            return CanWrite() ? _definition.Write(variable, value, out catchedException) : false;
        }

        #endregion

        #region Parent, root, children and other children related routines

        /// <summary>
        /// Set when the constructors and path methods attach or detach children; a null parent
        /// marks a root.
        /// </summary>
        private Variable _parent = null;

        public Variable Parent { get { return _parent; } protected set { _parent = value; } }

        public bool HasParent() { return _parent != null; }

        /// <summary>
        /// Follows parent links to the top on every access.
        /// </summary>
        public Variable Root { get { return _parent != null ? _parent.Root : this; } }

        /// <summary>
        /// Null when there are no children; RemoveChildByPath and RemoveChildren set it back to
        /// null rather than leaving an empty list, so Children can return null.
        /// </summary>
        private List<Variable> _children = null;

        public List<Variable> Children { get { return _children; } }

        public bool HasChildren() { return _children != null && _children.Count > 0; }

        /// <summary>
        /// Returns the first child whose name matches exactly, case-sensitive; null for an empty
        /// name or when there are no children.
        /// </summary>
        public Variable GetChild(string name)
        {
            return string.IsNullOrEmpty(name) || !HasChildren() ? null : _children.Find(child => child.Name == name);
        }

        /// <summary>
        /// Returns all matching children, optionally ignoring case. It gives null for an empty name
        /// or no children, but an empty list when there are children and none match.
        /// </summary>
        public List<Variable> GetChildren(string name, bool caseSensitive = true)
        {
            return string.IsNullOrEmpty(name) || !HasChildren() ? null : _children.FindAll(child => caseSensitive ? child.Name == name : child.Name.ToLower() == name.ToLower());
        }

        /// <summary>
        /// Object that callers may attach; this class only stores it and does not carry it into
        /// copies.
        /// </summary>
        private object _tag = null;

        public object Tag { get { return _tag; } set { _tag = value; } }


        #endregion

        #region Path routines

        /// <summary>
        /// Joins the names from the top down, stopping at the first ancestor without a name, so an
        /// unnamed root adds no leading separator. For example, an unnamed root over A over B gives
        /// "A.B", and a root named R gives "R.A.B".
        /// </summary>
        public string GetPath(char separator = DefaultPathSeparator)
        {
            return _parent != null && _parent.HasName() ? _parent.GetPath(separator) + separator + _name : _name;
        }

        public string[] GetPathItems()
        {
            var pathItems = new List<string>();
            GetPathItems(pathItems);
            return pathItems.ToArray();
        }

        /// <summary>
        /// Collects names top-down under the same rule as GetPath, adding the ancestors before this
        /// variable's own name.
        /// </summary>
        private void GetPathItems(List<string> pathItems)
        {
            if (_parent != null && _parent.HasName()) _parent.GetPathItems(pathItems);
            pathItems.Add(Name);
        }

        /// <summary>
        /// Splits the path and descends from this variable's children, so the path leaves out this
        /// variable's own name; returns null at the first missing item.
        /// </summary>
        public Variable GetChildByPath(string path, char separator = DefaultPathSeparator)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] pathItems = path.Split(separator);
            return GetChildByPath(pathItems, 0);
        }

        /// <summary>
        /// Expects at least one item; each step uses the case-sensitive GetChild.
        /// </summary>
        private Variable GetChildByPath(string[] pathItems, int index)
        {
            Variable child = GetChild(pathItems[index]);
            if (child == null)
                return null;
            if (index + 1 < pathItems.Length)
                return child.GetChildByPath(pathItems, index + 1);
            return child;
        }

        /// <summary>
        /// Creates any missing nodes along the path under this variable and returns the leaf; an
        /// empty path returns null.
        /// </summary>
        public Variable AddChildByPath(string path, Value value, Factory factory, Definition definition, char separator = DefaultPathSeparator)
        {
            if (string.IsNullOrEmpty(path)) return null;
            return AddChildByPath(path.Split(separator), value, factory, definition);
        }

        public Variable AddChildByPath(string[] pathItems, Value value, Factory factory, Definition definition)
        {
            if (pathItems == null || pathItems.Length == 0) return null;
            return AddChildByPath(pathItems, 0, value, factory, definition);
        }

        /// <summary>
        /// Walks one item per call. A missing intermediate node is created through the factory with
        /// no value or definition and attached before descending, and a missing leaf is created
        /// with the given value and definition. Lookups are case-sensitive, so "a.x" and "A.x"
        /// build separate branches. For example, adding "A.B.C" under a childless node creates A
        /// and B as bare nodes and C as the leaf.
        /// </summary>
        private Variable AddChildByPath(string[] pathItems, int index, Value value, Factory factory, Definition definition)
        {
            Variable child = GetChild(pathItems[index]);

            if (index + 1 < pathItems.Length)
            {
                if (child == null)
                {
                    child = factory.New(pathItems[index], (Value) null, (Definition) null);
                    if (_children == null) _children = new List<Variable>();
                    _children.Add(child);
                    child.Parent = this;
                }
                return child.AddChildByPath(pathItems, index + 1, value, factory, definition);
            }
            else
            {
                if (child == null)
                {
                    child = factory.New(pathItems[index], value, definition);
                    if (_children == null) _children = new List<Variable>();
                    _children.Add(child);
                    child.Parent = this;
                    return child;
                }
                else
                {
                    // An existing leaf keeps its object and definition, and only its value is
                    // assigned in place. A leaf without a value takes the given value as its own.
                    if (value != null)
                    {
                        if (child.Value == null) child.Value = value;
                        else child.Value.Assign(value);
                    }
                    return child;
                }
            }
        }

        /// <summary>
        /// Removes the variable at the path below this one; a missing item anywhere ends the call
        /// with no change.
        /// </summary>
        public void RemoveChildByPath(string path, char separator = DefaultPathSeparator)
        {
            if (string.IsNullOrEmpty(path)) return;
            RemoveChildByPath(path.Split(separator));
        }

        public void RemoveChildByPath(string[] pathItems)
        {
            if (pathItems == null || pathItems.Length == 0) return;
            RemoveChildByPath(pathItems, 0);
        }

        private void RemoveChildByPath(string[] pathItems, int index)
        {
            Variable child = GetChild(pathItems[index]);

            if (index + 1 < pathItems.Length)
            {
                if (child == null) return;
                child.RemoveChildByPath(pathItems, index + 1);
            }
            else
            {
                if (child == null) return;
                _children.Remove(child);
                // The removed subtree keeps its own children but no longer reaches this tree's
                // root, so CanRead and GetPath treat it as separate.
                child.Parent = null;

                // An emptied list is dropped, so HasChildren and Children agree that there are no
                // children.
                if (_children.Count == 0) _children = null;
            }
        }

        /// <summary>
        /// Detaches all children at once; each child keeps its own subtree.
        /// </summary>
        public void RemoveChildren()
        {
            if (_children != null)
            {
                foreach (Variable child in _children) child.Parent = null;
                _children = null;
            }
        }

        /// <summary>
        /// Searches depth-first, testing each child before its subtree; returns null when there are
        /// no children or nothing matches.
        /// </summary>
        public Variable FindChild(Predicate<Variable> predicate)
        {
            if (_children == null || _children.Count == 0) return null;

            foreach (Variable child in _children)
            {
                if (predicate(child)) return child;
                Variable grandchild = child.FindChild(predicate);
                if (grandchild != null) return child;
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Base variables do not update themselves: this returns false, and the task and write
        /// members below return null or false, until a subclass overrides them.
        /// </summary>
        public virtual bool Update() { return false; }

        public virtual Task NewUpdateTask() { return null; }

        public virtual bool Write(Value value) { return false; }

        public virtual Task NewWriteTask(Value value) { return null; }

        #region Select routines

        /// <summary>
        /// Appends a pair of path and string value for this variable and for each descendant that
        /// has a value, in pre-order; nodes without values are skipped, but their children are
        /// still visited.
        /// </summary>
        public void AddToList(List<KeyValuePair<string, string>> list, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            if (HasValue())
            {
                list.Add(new KeyValuePair<string, string>(GetPath(separator), _value.CastToString().Value));
            }

            if (recursive && HasChildren())
            {
                foreach (Variable child in Children)
                {
                    child.AddToList(list, recursive, separator);
                }
            }
        }

        /// <summary>
        /// Adds this variable if it has a value. With recursive set, it descends through the whole
        /// subtree the same way; without it, it adds each direct child whether or not that child
        /// has a value.
        /// </summary>
        public void SelectAll(List<Variable> list, bool recursive = true)
        {
            if (HasValue()) list.Add(this);

            if (HasChildren())
            {
                foreach (Variable child in Children)
                {
                    if (recursive) child.SelectAll(list);
                    else list.Add(child);
                }
            }
        }

        /// <summary>
        /// Matches one path item per level, ignoring case. When the items run out or the current
        /// item is the wildcard, everything from this node down is taken through SelectAll. For
        /// example, with Ports over P1 over Speed, "ports" selects Ports if it has a value plus
        /// every valued descendant, while "Ports.*.Speed" stops at the wildcard and selects
        /// everything under Ports, Speed or not.
        /// </summary>
        private void Select(string[] pathItems, int pathIndex, List<Variable> list, bool recursive = true)
        {
            if (pathIndex >= pathItems.Length || pathItems[pathIndex] == WildcardPathItem)
            {
                SelectAll(list, recursive);
            }
            else
            {
                // The index is advanced here so that each matching child continues with the next
                // item.
                var children = GetChildren(pathItems[pathIndex++], false);
                if (children != null)
                {
                    foreach (Variable child in children) child.Select(pathItems, pathIndex, list, recursive);
                }
            }
        }

        public void Select(string path, List<Variable> list, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            // The first item is matched against this variable's children, not against its own
            // name.
            Select(path.Split(separator), 0, list, recursive);
        }

        /// <summary>
        /// Results of all paths are appended to the same list, so overlapping paths add the same
        /// variable more than once.
        /// </summary>
        public void Select(List<string> paths, List<Variable> list, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            foreach (string path in paths) Select(path, list, recursive, separator);
        }

        public List<Variable> Select(string path, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            var list = new List<Variable>();
            Select(path, list, recursive, separator);
            return list;
        }

        public List<Variable> Select(List<string> paths, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            var list = new List<Variable>();
            foreach (string path in paths) Select(path, list, recursive, separator);
            return list;
        }

        /// <summary>
        /// Returned paths always use DefaultPathSeparator, whatever separator split the input path.
        /// </summary>
        public void SelectPaths(string path, List<string> list, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            var variables = new List<Variable>();
            Select(path, variables, recursive, separator);
            foreach (Variable variable in variables) list.Add(variable.GetPath(Variable.DefaultPathSeparator));
        }

        public void SelectPaths(List<string> paths, List<string> list, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            foreach (string path in paths) SelectPaths(path, list, recursive, separator);
        }

        public List<string> SelectPaths(string path, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            var list = new List<string>();
            SelectPaths(path, list, recursive, separator);
            return list;
        }

        public List<string> SelectPaths(List<string> paths, bool recursive = true, char separator = Variable.DefaultPathSeparator)
        {
            var list = new List<string>();
            foreach (string path in paths) SelectPaths(path, list, recursive, separator);
            return list;
        }

        #endregion

        /// <summary>
        /// Signature of a read hook: returns success and reports any caught exception through the
        /// out parameter.
        /// </summary>
        public delegate bool ReadDelegate(Variable variable, out Exception catchedException);

        /// <summary>
        /// Signature of a write hook: receives the variable and the value to write and reports
        /// failure the same way as a read hook.
        /// </summary>
        public delegate bool WriteDelegate(Variable variable, Value value, out Exception catchedException);
    }
}
