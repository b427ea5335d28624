/*
 * Turns one tokenized line of the variables file into an MxVariable that holds every column of a
 * variable's type description. It then maps that description onto the program's Variable
 * definitions and default values. Parse reads 31 tokens strictly by position, checks each one
 * against its allowed words or numeric range, and returns null at the first missing or invalid
 * one. TryParse wraps Parse and also turns exceptions into false. The constructor stores the
 * columns, replacing dots in the three name texts and deriving the bool texts. GetDefinition
 * chooses delegates from the access column and a definition class from the type columns, and
 * GetDefaultValue reads the matching default column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnenex;
using Token = GARTETRO.MxCsvFile.Token;

namespace GARTETRO
{
    /// <summary>
    /// Represents the type information of an MX variable from VAR_DEF.CSV.
    /// The Get node value and Set node value handling is defined in the node class itself.
    /// This is because the default behaviour for MX nodes might not be enough. 
    /// It is not the intention to encourage you to write system specific code, 
    /// but there are too many different subsystems, each with their own needs.
    /// When you are writing a body node, and that node needs more than just the default implementation, 
    /// you should write your own device and node class that inherits from the default device and node classes 
    /// and overrides those methods that need special handling.
    /// </summary>
    public class MxVariable
    {
        /// <summary>
        /// Dots in the group text, variable text and description are replaced by this character,
        /// e.g. "A.B" is stored as "A_B".
        /// </summary>
        private const char PathSeparatorReplacementChar = '_';

        /// <summary>
        /// Each enum lists the exact column words Parse accepts: R, W, RW; String, Value, Bool,
        /// Mask; Int, Float, Enum; DEC; Normal, Enum. Their numeric values are never read from the
        /// file.
        /// </summary>
        public enum Accesses { ReadOnly=0, WriteOnly=1, ReadWrite=2 };
        public enum Types { String=0, Value=1, Bool=2, Mask=3 };
        public enum ValueTypes { Int=0, Float=1, Enum=2 };
        public enum IntRadixes { DEC=0 };
        public enum StringTypes { Normal=0, Enum=1 };

        /// <summary>
        /// Every column is filled for every line, whatever the variable's type, because Parse
        /// requires all 31 of them.
        /// </summary>
        private int _mid;
        private int _grp;
        private string _grpText;
        private int _var;
        private string _varText;
        private string _description;

        private Accesses _access;
        private Types _type;

        private ValueTypes _valueType;
        private string _unit;
        private int _floatDecimals;
        private double _floatMinValue;
        private double _floatMaxValue;
        private double _floatDefaultValue;
        private IntRadixes _intRadix;
        private int _intMinValue;
        private int _intMaxValue;
        private int _intDefaultValue;
        /// <summary>
        /// Each of _enumList, _enumStringList and _boolList comes from one column that is split on
        /// commas, with each entry trimmed.
        /// </summary>
        private List<string> _enumList;
        private int _enumDefaultValue;
        private StringTypes _stringType;

        private int _normalStringMinLength;
        private int _normalStringMaxLength;
        private string _normalStringDefaultValue;
        private List<string> _enumStringList;
        private int _enumStringDefaultListIndex;
        private int _maskAlarmGrp;
        private int _maskAlarmVar;
        private string _maskDefaultValue;
        private List<string> _boolList;
        private string _boolFalseText;
        private string _boolTrueText;
        private bool _boolDefaultValue;

        /// <summary>
        /// The blocks below follow the file's column order. Inserting, removing or moving a block
        /// shifts every later column onto the wrong field.
        /// </summary>
        public static MxVariable Parse( MxCsvFile.Line line )
        {
            //            01608 0064 DIP_E_OSD_SATLIST DIP:OSD:SATLIST OSD Satellite List               R  String Normal  1  64 , DIP:OSD:SATLIST:NUMBER,DIP:OSD:SATLIST:LIST,DIP:OSD:SATLIST:OPERATION DIP:OSD:SATLIST:LIST , -              0 Normal       2 20 0 -1,-1 - 0  
            List<Token> tokens = line.Items;
            if ( tokens == null )
                return null;

            // If a line has fewer than 31 tokens, it never yields a variable. Tokens after the
            // 31st are ignored.
            int tokenCount = tokens.Count;
            if ( tokenCount == 0 )  // must never happen
                return null;

            // k is the index of the next column. Each block reads tokens[k] only after checking k
            // < tokenCount, then advances k by one.
            int k = 0;

            int mid;
            if ( k < tokenCount )
            {
                int tmp;
                // The module id must parse as an int from 1 to 65534. "0", "65535" or "12a" reject
                // the line.
                if ( int.TryParse( tokens[ k ].Text, out tmp ) && tmp > 0 && tmp < 65535 )
                    mid = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            int grp;
            if ( k < tokenCount )
            {
                int tmp;
                // The group number must be 1 to 254. 0 and 255 are rejected.
                if ( int.TryParse( tokens[ k ].Text, out tmp ) && tmp > 0 && tmp < 255 )
                    grp = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            string grpText;
            // Taken as is here. Dots are replaced later, in the constructor.
            if ( k < tokenCount )
                grpText = tokens[ k ].Text;
            else
                return null;
            k++;

            int var;
            if ( k < tokenCount )
            {
                int tmp;
                // The variable number has the same 1 to 254 range as the group.
                if ( int.TryParse( tokens[ k ].Text, out tmp ) && tmp > 0 && tmp < 255 )
                    var = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            string varText;
            if ( k < tokenCount )
                varText = tokens[ k ].Text;
            else
                return null;
            k++;

            string description;
            // Required, but any text is accepted. Like grpText and varText, it is stored with dots
            // replaced.
            if ( k < tokenCount )
                description = tokens[ k ].Text;
            else
                return null;
            k++;

            Accesses access;
            if ( k < tokenCount )
            {
                string tmp = tokens[ k ].Text;
                // Access words are matched exactly and case-sensitively, so "r" or "rw" reject the
                // line.
                if ( tmp == "R" )
                    access = Accesses.ReadOnly;
                else if ( tmp == "W" )
                    access = Accesses.WriteOnly;
                else if ( tmp == "RW" )
                    access = Accesses.ReadWrite;
                else
                    return null;
            }
            else
                return null;
            k++;

            Types type;
            if ( k < tokenCount )
            {
                string tmp = tokens[ k ].Text;
                // Type words are case-sensitive too. This column decides which later column groups
                // GetDefinition and GetDefaultValue use.
                if ( tmp == "String" )
                    type = Types.String;
                else if ( tmp == "Value" )
                    type = Types.Value;
                else if ( tmp == "Bool" )
                    type = Types.Bool;
                else if ( tmp == "Mask" )
                    type = Types.Mask;
                else
                    return null;
            }
            else
                return null;
            k++;

            ValueTypes valueType;
            if ( k < tokenCount )
            {
                // Required on every line, including String, Bool and Mask lines, whose definitions
                // and defaults do not depend on it.
                string tmp = tokens[ k ].Text;
                if ( tmp == "Int" )
                    valueType = ValueTypes.Int;
                else if ( tmp == "Float" )
                    valueType = ValueTypes.Float;
                else if ( tmp == "Enum" )
                    valueType = ValueTypes.Enum;
                else
                    return null;
            }
            else
                return null;
            k++;

            string unit;
            // Any text is accepted. It is passed as the unit to string, int, float and enum
            // definitions, but not to bool or mask ones.
            if ( k < tokenCount )
                unit = tokens[ k ].Text;
            else
                return null;
            k++;

            int floatDecimals;
            if ( k < tokenCount )
            {
                int tmp;
                // The decimal count must be 0 to 98. A negative number or 99 rejects the line.
                if ( int.TryParse( tokens[ k ].Text, out tmp ) && tmp >= 0 && tmp < 99 )
                    floatDecimals = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            double floatMinValue;
            if ( k < tokenCount )
            {
                // Float columns go through ValueString.TryToDouble, and a value it cannot convert
                // rejects the line. Min, max and default are never compared, so a min above the
                // max still passes.
                if ( !new ValueString( tokens[ k ].Text ).TryToDouble( out floatMinValue ) )
                    return null;
            }
            else
                return null;
            k++;

            double floatMaxValue;
            if ( k < tokenCount )
            {
                if ( !new ValueString( tokens[ k ].Text ).TryToDouble( out floatMaxValue ) )
                    return null;
            }
            else
                return null;
            k++;

            double floatDefaultValue;
            if ( k < tokenCount )
            {
                if ( !new ValueString( tokens[ k ].Text ).TryToDouble( out floatDefaultValue ) )
                    return null;
            }
            else
                return null;
            k++;

            IntRadixes intRadix;
            if ( k < tokenCount )
            {
                string tmp = tokens[ k ].Text;
                // Only "DEC" is accepted, so every parsed variable has radix DEC.
                if ( tmp == "DEC" )
                {
                    intRadix = IntRadixes.DEC;
                }
                else
                    return null;
            }
            else
                return null;
            k++;

            int intMinValue;
            if ( k < tokenCount )
            {
                int tmp;
                // Int min, max and default accept anything int.TryParse accepts, including
                // negatives. As with the floats, their order is not checked.
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    intMinValue = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            int intMaxValue;
            if ( k < tokenCount )
            {
                int tmp;
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    intMaxValue = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            int intDefaultValue;
            if ( k < tokenCount )
            {
                int tmp;
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    intDefaultValue = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            List<string> enumList;
            if ( k < tokenCount )
            {
                enumList = new List<string>();
                // Split on commas and trimmed, so "Off, On ,Auto" gives Off, On and Auto. An empty
                // column gives one empty entry, never an empty list.
                string[] splits = tokens[ k ].Text.Split( ',' );
                foreach ( string tmp in splits )
                {
                    enumList.Add( tmp.Trim() );
                }
            }
            else
                return null;
            k++;

            int enumDefaultValue;
            if ( k < tokenCount )
            {
                int tmp;
                // The enum default is any int. It is not checked against the number of list
                // entries.
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    enumDefaultValue = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            StringTypes stringType;
            if ( k < tokenCount )
            {
                string tmp = tokens[ k ].Text;
                // Normal or Enum, case-sensitive. For String variables it chooses between the
                // length columns and the enum string list.
                if ( tmp == "Normal" )
                    stringType = StringTypes.Normal;
                else if ( tmp == "Enum" )
                    stringType = StringTypes.Enum;
                else
                    return null;
            }
            else
                return null;
            k++;

            int normalStringMinLength;
            if ( k < tokenCount )
            {
                int tmp;
                // The lengths accept any int. Nothing checks that min is at most max or that the
                // default text fits them.
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    normalStringMinLength = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            int normalStringMaxLength;
            if ( k < tokenCount )
            {
                int tmp;
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    normalStringMaxLength = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            string normalStringDefaultValue;
            // Any text, kept as the default for Normal strings.
            if ( k < tokenCount )
                normalStringDefaultValue = tokens[ k ].Text;
            else
                return null;
            k++;

            List<string> enumStringList;
            if ( k < tokenCount )
            {
                enumStringList = new List<string>();
                // Split the same way as the enum list. Its entries become the choices of a
                // String/Enum definition.
                string[] splits = tokens[ k ].Text.Split( ',' );
                foreach ( string tmp in splits )
                {
                    enumStringList.Add( tmp.Trim() );
                }
            }
            else
                return null;
            k++;

            int enumStringDefaultListIndex;
            if ( k < tokenCount )
            {
                int tmp;
                // An index into the list above. An out-of-range value is accepted here and handled
                // in GetDefaultValue.
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    enumStringDefaultListIndex = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            int maskAlarmGrp;
            if ( k < tokenCount )
            {
                int tmp;
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    maskAlarmGrp = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            int maskAlarmVar;
            if ( k < tokenCount )
            {
                int tmp;
                if ( int.TryParse( tokens[ k ].Text, out tmp ) )
                    maskAlarmVar = tmp;
                else
                    return null;
            }
            else
                return null;
            k++;

            // Kept as raw text. GetDefaultValue returns it as a StringValue.
            string maskDefaultValue;
            if ( k < tokenCount )
                maskDefaultValue = tokens[ k ].Text;
            else
                return null;
            k++;

            List<string> boolList;
            if ( k < tokenCount )
            {
                boolList = new List<string>();
                // Exactly two entries become the false and true texts in the constructor. Any
                // other count falls back to "False" and "True".
                string[] splits = tokens[ k ].Text.Split( ',' );
                foreach ( string tmp in splits )
                {
                    boolList.Add( tmp.Trim() );
                }
            }
            else
                return null;
            k++;

            bool boolDefaultValue;
            if ( k < tokenCount )
            {
                // Lower-cased before comparing, so "TRUE", "True" and "true" all give true. Any
                // other word rejects the line.
                string tmp = tokens[ k ].Text.ToLower();
                if ( tmp == "false" )
                    boolDefaultValue = false;
                else if ( tmp == "true" )
                    boolDefaultValue = true;
                else
                    return null;
            }
            else
                return null;
            k++;

            return new MxVariable( mid, grp, grpText, var, varText, description, access, type, valueType, unit, floatDecimals, floatMinValue, floatMaxValue, floatDefaultValue, intRadix, intMinValue, intMaxValue, intDefaultValue, enumList, enumDefaultValue, stringType, normalStringMinLength, normalStringMaxLength, normalStringDefaultValue, enumStringList, enumStringDefaultListIndex, maskAlarmGrp, maskAlarmVar, maskDefaultValue, boolList, boolDefaultValue );
        }

        /// <summary>
        /// Turns a null result or any exception from Parse into false, with variable set to null.
        /// </summary>
        public static bool TryParse( MxCsvFile.Line line, out MxVariable variable )
        {
            try
            {
                variable = Parse( line );
                return variable != null;
            }
            catch
            {
                variable = null;
                return false;
            }
        }

        /// <summary>
        /// Callers may build a variable directly, but none of Parse's range checks are repeated
        /// here. grpText, varText and description must not be null, since Replace is called on each
        /// of them.
        /// </summary>
        public MxVariable(
            int mid,
            int grp,
            string grpText,
            int var,
            string varText,
            string description,
            Accesses access,
            Types type,
            ValueTypes valueType,
            string unit,
            int floatDecimals,
            double floatMinValue,
            double floatMaxValue,
            double floatDefaultValue,
            IntRadixes intRadix,
            int intMinValue,
            int intMaxValue,
            int intDefaultValue,
            List<string> enumList,
            int enumDefaultValue,
            StringTypes stringType,
            int normalStringMinLength,
            int normalStringMaxLength,
            string normalStringDefaultValue,
            List<string> enumStringList,
            int enumStringDefaultListIndex,
            int maskAlarmGrp,
            int maskAlarmVar,
            string maskDefaultValue,
            List<string> boolList,
            bool boolDefaultValue )
        {
            _mid = mid;
            _grp = grp;
            // Only these three texts are changed, e.g. "MAIN.PWR" is stored as "MAIN_PWR". Every
            // other column is stored unchanged.
            _grpText = grpText.Replace( '.', PathSeparatorReplacementChar );
            _var = var;
            _varText = varText.Replace( '.', PathSeparatorReplacementChar );
            _description = description.Replace( '.', PathSeparatorReplacementChar );

            _access = access;
            _type = type;

            _valueType = valueType;
            _unit = unit;
            _floatDecimals = floatDecimals;
            _floatMinValue = floatMinValue;
            _floatMaxValue = floatMaxValue;
            _floatDefaultValue = floatDefaultValue;

            _intRadix = intRadix;
            _intMinValue = intMinValue;
            _intMaxValue = intMaxValue;
            _intDefaultValue = intDefaultValue;

            // Lists are stored by reference, so the getters return the very lists passed in, and
            // changes made through them show up in this object.
            _enumList = enumList;
            _enumDefaultValue = enumDefaultValue;

            _stringType = stringType;

            _normalStringMinLength = normalStringMinLength;
            _normalStringMaxLength = normalStringMaxLength;
            _normalStringDefaultValue = normalStringDefaultValue;

            _enumStringList = enumStringList;
            _enumStringDefaultListIndex = enumStringDefaultListIndex;

            _maskAlarmGrp = maskAlarmGrp;
            _maskAlarmVar = maskAlarmVar;
            _maskDefaultValue = maskDefaultValue;

            _boolList = boolList;
            // With boolList Off and On, the false text is "Off" and the true text "On". With null,
            // one or three entries, the texts are false.ToString() and true.ToString(), "False"
            // and "True".
            _boolFalseText = boolList != null && boolList.Count == 2 ? boolList[ 0 ].Trim() : false.ToString();
            _boolTrueText = boolList != null && boolList.Count == 2 ? boolList[ 1 ].Trim() : true.ToString();
            _boolDefaultValue = boolDefaultValue;
        }

        /// <summary>
        /// Parse only creates objects with Mid in 1 to 65534 and Grp and Var in 1 to 254. The
        /// public constructor can hold any values.
        /// </summary>
        public int Mid
        {
            get { return _mid; }
        }

        public int Grp
        {
            get { return _grp; }
        }

        public string GrpText
        {
            get { return _grpText; }
        }

        public int Var
        {
            get { return _var; }
        }

        public string VarText
        {
            get { return _varText; }
        }

        public string Description
        {
            get { return _description; }
        }

        public Accesses Access
        {
            get { return _access; }
        }

        public Types Type
        {
            get { return _type; }
        }

        public ValueTypes ValueType
        {
            get { return _valueType; }
        }

        public string Unit
        {
            get { return _unit; }
        }

        public int FloatDecimals
        {
            get { return _floatDecimals; }
        }

        public double FloatMinValue
        {
            get { return _floatMinValue; }
        }

        public double FloatMaxValue
        {
            get { return _floatMaxValue; }
        }

        public double FloatDefaultValue
        {
            get { return _floatDefaultValue; }
        }

        public IntRadixes IntRadix
        {
            get { return _intRadix; }
        }

        public int IntMinValue
        {
            get { return _intMinValue; }
        }

        public int IntMaxValue
        {
            get { return _intMaxValue; }
        }

        public int IntDefaultValue
        {
            get { return _intDefaultValue; }
        }

        public List<string> EnumList
        {
            get { return _enumList; }
        }

        public int EnumDefaultValue
        {
            get { return _enumDefaultValue; }
        }

        public StringTypes StringType
        {
            get { return _stringType; }
        }

        public int NormalStringMinLength
        {
            get { return _normalStringMinLength; }
        }

        public int NormalStringMaxLength
        {
            get { return _normalStringMaxLength; }
        }

        public string NormalStringDefaultValue
        {
            get { return _normalStringDefaultValue; }
        }

        public List<string> EnumStringList
        {
            get { return _enumStringList; }
        }

        public int EnumStringDefaultListIndex
        {
            get { return _enumStringDefaultListIndex; }
        }

        public int MaskAlarmGrp
        {
            get { return _maskAlarmGrp; }
        }

        public int MaskAlarmVar
        {
            get { return _maskAlarmVar; }
        }

        public string MaskDefaultValue
        {
            get { return _maskDefaultValue; }
        }

        public List<string> BoolList
        {
            get { return _boolList; }
        }

        public string BoolFalseText
        {
            get { return _boolFalseText; }
        }

        public string BoolTrueText
        {
            get { return _boolTrueText; }
        }

        public bool BoolDefaultValue
        {
            get { return _boolDefaultValue; }
        }

        /// <summary>
        /// Each switch below assigns in every branch, so a definition is always returned. Its
        /// delegates are the Variable.Definition dummies or null.
        /// </summary>
        public Variable.Definition GetDefinition()
        {
            Variable.Definition definition;

            Variable.ReadDelegate readDg;
            Variable.WriteDelegate writeDg;
            // ReadOnly gets only a read delegate and WriteOnly only a write delegate, the other
            // left null. ReadWrite and any value outside the enum get both.
            switch ( _access )
            {
                case Accesses.ReadOnly:
                    {
                        readDg = Variable.Definition.DummyRead;
                        writeDg = null;
                    }
                    break;

                case Accesses.WriteOnly:
                    {
                        readDg = null;
                        writeDg = Variable.Definition.DummyWrite;
                    }
                    break;

                case Accesses.ReadWrite:
                default:
                    {
                        readDg = Variable.Definition.DummyRead;
                        writeDg = Variable.Definition.DummyWrite;
                    }
                    break;
            }

            // _type picks the definition class, and _stringType or _valueType refines it. Every
            // branch passes "{0}" as the format text.
            switch ( _type )
            {
                case Types.String:
                    {
                        switch ( _stringType )
                        {
                            case StringTypes.Normal:
                                {
                                    // Normal strings carry the length columns, so a line with 1
                                    // and 64 gives a min length of 1 and a max length of 64, with
                                    // the line's unit.
                                    definition = new Variable.StringDefinition(
                                        readDg,
                                        writeDg,
                                        _normalStringMinLength,
                                        _normalStringMaxLength,
                                        "{0}",
                                        _unit
                                        );
                                }
                                break;

                            case StringTypes.Enum:
                                {
                                    definition = new Variable.EnumStringDefinition(
                                        readDg,
                                        writeDg,
                                        _enumStringList,
                                        "{0}",
                                        _unit
                                        );
                                }
                                break;

                            // A _stringType outside the enum falls back to the Normal definition.
                            default:
                                {
                                    definition = new Variable.StringDefinition(
                                        readDg,
                                        writeDg,
                                        _normalStringMinLength,
                                        _normalStringMaxLength,
                                        "{0}",
                                        _unit
                                        );
                                }
                                break;
                        }
                    }
                    break;

                case Types.Value:
                    {
                        switch ( _valueType )
                        {
                            case ValueTypes.Int:
                                {
                                    // Int definitions take the int min and max columns, e.g. -10
                                    // and 50. The float columns of the same line play no part.
                                    definition = new Variable.IntDefinition(
                                        readDg,
                                        writeDg,
                                        _intMinValue,
                                        _intMaxValue,
                                        "{0}",
                                        _unit
                                        );
                                }
                                break;

                            case ValueTypes.Float:
                                {
                                    // Float definitions take the float min and max columns parsed
                                    // by ValueString.
                                    definition = new Variable.DoubleDefinition(
                                        readDg,
                                        writeDg,
                                        _floatMinValue,
                                        _floatMaxValue,
                                        "{0}",
                                        _unit
                                        );
                                }
                                break;

                            case ValueTypes.Enum:
                                {
                                    // Value/Enum uses the same definition class as String/Enum,
                                    // but its choices come from the enum list column instead of
                                    // the enum string list.
                                    definition = new Variable.EnumStringDefinition(
                                        readDg,
                                        writeDg,
                                        _enumList,
                                        "{0}",
                                        _unit
                                        );
                                }
                                break;

                            default:
                                {
                                    // impossible
                                    definition = new Variable.StringDefinition( readDg, writeDg, 0, int.MaxValue, "{0}", "" );
                                }
                                break;
                        }
                    }
                    break;

                case Types.Bool:
                    {
                        // Uses the texts derived in the constructor, so a bool column "Off,On"
                        // shows Off for false and On for true.
                        definition = new Variable.BoolDefinition(
                            readDg,
                            writeDg,
                            _boolFalseText,
                            _boolTrueText
                            );
                    }
                    break;

                case Types.Mask:
                    {
                        // Mask values are strings of exactly two characters, with no unit,
                        // whatever the unit column holds.
                        definition = new Variable.StringDefinition(
                            readDg,
                            writeDg,
                            2,
                            2,
                            "{0}",
                            ""
                            );
                    }
                    break;

                default:
                    {
                        // impossible
                        definition = new Variable.StringDefinition( readDg, writeDg, 0, int.MaxValue, "{0}", "" );
                    }
                    break;
            }

            return definition;
        }

        public Obnenex.Value GetDefaultValue()
        {
            Value value;

            // Follows the same _type, _stringType and _valueType choice as GetDefinition, reading
            // the matching default column.
            switch ( _type )
            {
                case Types.String:
                    {
                        switch ( _stringType )
                        {
                            case StringTypes.Normal:
                                {
                                    value = new StringValue( _normalStringDefaultValue );
                                }
                                break;

                            case StringTypes.Enum:
                                {
                                    // With list A, B and index 1, the default is "B". An index of
                                    // -1 or 2 throws ArgumentOutOfRangeException, which the catch
                                    // turns into a parameterless StringValue.
                                    try
                                    {
                                        value = new StringValue( _enumStringList[ _enumStringDefaultListIndex ] );
                                    }
                                    catch
                                    {
                                        value = new StringValue();
                                    }
                                }
                                break;

                            default:
                                {
                                    // An unknown _stringType again falls back to the Normal
                                    // default text.
                                    value = new StringValue( _normalStringDefaultValue );
                                }
                                break;
                        }
                    }
                    break;

                case Types.Value:
                    {
                        switch ( _valueType )
                        {
                            case ValueTypes.Int:
                                {
                                    // Int and float defaults are taken as parsed and are not
                                    // clamped to their min and max columns.
                                    value = new IntValue( _intDefaultValue );
                                }
                                break;

                            case ValueTypes.Float:
                                {
                                    value = new DoubleValue( _floatDefaultValue );
                                }
                                break;

                            case ValueTypes.Enum:
                                {
                                    // The enum default column is an int but is held as a
                                    // DoubleValue, e.g. 2 becomes 2.0.
                                    value = new DoubleValue( _enumDefaultValue );
                                }
                                break;

                            default:
                                {
                                    // impossible
                                    value = new StringValue();
                                }
                                break;
                        }
                    }
                    break;

                case Types.Bool:
                    {
                        // Uses the parsed true or false default, not the bool texts.
                        value = new BoolValue( _boolDefaultValue );
                    }
                    break;

                case Types.Mask:
                    {
                        value = new StringValue( _maskDefaultValue );
                    }
                    break;

                default:
                    {
                        // impossible
                        value = new StringValue();
                    }
                    break;
            }

            return value;
        }

    }
}
