/*
 * Describes one named parameter parsed from a single text line: a name followed by space-separated
 * attributes in Name=value or Name="quoted value" form. Parse fills a raw attribute dictionary,
 * then turns recognised keys into typed fields: access levels, value type, access mode, and the
 * enum, integer, string or real limits. Four lazily built lookup dictionaries map attribute text
 * to enum values. HasReadAccess and HasWriteAccess combine the access mode with a level threshold.
 * GetDefaultValue picks an in-range starting value from those limits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GARTETRO
{
    public class MapiParamDefinition : ICloneable
    {
        /// <summary>
        /// The numeric order Public &lt; Viewer &lt; Operator &lt; Admin matters because
        /// HasReadAccess and HasWriteAccess compare a user's level with &gt;=.
        /// </summary>
        public enum AccessLevels { Public = 0, Viewer = 1, Operator = 2, Admin = 3, Private = 4 };
        public enum AccessTypes { ReadOnly = 0, ReadWrite = 1, WriteOnly = 2 };
        public enum Types { Enum = 0, Integer = 1, String = 2, Real = 3 };
        public enum IntegerRadixes { Decimal = 0, Hexadecimal = 1 };

        /// <summary>
        /// Picks a starting value that fits the definition's limits, so a new value needs no check.
        /// A null definition, an Enum with no range entries, and any Type value outside the four
        /// cases all give an empty StringValue.
        /// </summary>
        public static Obnenex.Value GetDefaultValue(MapiParamDefinition mapiParamDefinition)
        {
            if (mapiParamDefinition == null)
            {
                return new Obnenex.StringValue("");
            }
            switch(mapiParamDefinition.Type)
            {
                case Types.String:
                    {
                        // MinLength 3 gives a value of three spaces, so the default already meets
                        // the minimum length.
                        if (mapiParamDefinition.StringMinLength == 0)
                        {
                            return new Obnenex.StringValue("");
                        }
                        return new Obnenex.StringValue(new string(' ', mapiParamDefinition.StringMinLength));
                    }
                case Types.Integer:
                    {
                        // Zero is used when the range contains it; otherwise the minimum is used.
                        // Min 5, Max 10 gives 5; Min -10, Max -2 gives -10; Min -3, Max 4 gives 0.
                        if ( (mapiParamDefinition.IntegerRangeMin <= 0) && (mapiParamDefinition.IntegerRangeMax >= 0))
                        {
                            return new Obnenex.IntValue(0);
                        }
                        return new Obnenex.IntValue(mapiParamDefinition.IntegerRangeMin);
                    }
                case Types.Real:
                    {
                        if ((mapiParamDefinition.RealRangeMin <= 0.0) && (mapiParamDefinition.RealRangeMax >= 0.0))
                        {
                            return new Obnenex.DoubleValue(0.0);
                        }
                        return new Obnenex.DoubleValue(mapiParamDefinition.RealRangeMin);
                    }
                case Types.Enum:
                    {
                        if ((mapiParamDefinition.EnumRange != null) && (mapiParamDefinition.EnumRange.Count > 0))
                        {
                            // The first range entry is the default, and List gets the definition's
                            // own list object rather than a copy.
                            return new Obnenex.EnumStringValue(mapiParamDefinition.EnumRange[0]) {List = mapiParamDefinition.EnumRange};
                        }
                        return new Obnenex.StringValue("");
                    }
            }
            return new Obnenex.StringValue("");
        }

        /// <summary>
        /// Built on first use by InitAccessLevelsDictionary. Keys are the lowercased enum names, so
        /// lookups must lowercase their input too.
        /// </summary>
        static Dictionary<string, AccessLevels> AccessLevelsDictionary;

        static void InitAccessLevelsDictionary()
        {
            if (AccessLevelsDictionary == null)
            {
                AccessLevelsDictionary = new Dictionary<string, AccessLevels>();
                AccessLevelsDictionary[AccessLevels.Public.ToString().ToLower()] = AccessLevels.Public;
                AccessLevelsDictionary[AccessLevels.Viewer.ToString().ToLower()] = AccessLevels.Viewer;
                AccessLevelsDictionary[AccessLevels.Operator.ToString().ToLower()] = AccessLevels.Operator;
                AccessLevelsDictionary[AccessLevels.Admin.ToString().ToLower()] = AccessLevels.Admin;
                AccessLevelsDictionary[AccessLevels.Private.ToString().ToLower()] = AccessLevels.Private;
            }
        }

        /// <summary>
        /// Case-insensitive match against the level names. A null argument makes ToLower throw, and
        /// an unknown name makes the indexer throw; the catch turns both into Public.
        /// </summary>
        static AccessLevels GetAccessLevelFromString(string accessLevelString)
        {
            InitAccessLevelsDictionary();
            try
            {
                return AccessLevelsDictionary[accessLevelString.ToLower()];
            }
            catch
            {
                return AccessLevels.Public;
            }
        }

        static Dictionary<string, Types> TypesDictionary;

        static void InitTypesDictionary()
        {
            if (TypesDictionary == null)
            {
                TypesDictionary = new Dictionary<string, Types>();
                TypesDictionary[Types.Enum.ToString().ToLower()] = Types.Enum;
                TypesDictionary[Types.Integer.ToString().ToLower()] = Types.Integer;
                TypesDictionary[Types.String.ToString().ToLower()] = Types.String;
                TypesDictionary[Types.Real.ToString().ToLower()] = Types.Real;
            }
        }

        /// <summary>
        /// Falls back to String for unknown or null text. This differs from Init's default of Enum,
        /// so a missing Type attribute leaves Enum while an unrecognised one gives String.
        /// </summary>
        static Types GetTypeFromString(string typeString)
        {
            InitTypesDictionary();
            try
            {
                return TypesDictionary[typeString.ToLower()];
            }
            catch
            {
                return Types.String;
            }
        }

        static Dictionary<string, AccessTypes> AccessTypesDictionary;

        static void InitAccessTypesDictionary()
        {
            if (AccessTypesDictionary == null)
            {
                AccessTypesDictionary = new Dictionary<string, AccessTypes>();
                // The access mode uses these short forms rather than the enum names. So "R/W"
                // matches after lowercasing, but "ReadWrite" falls back to ReadWrite only through
                // the catch.
                AccessTypesDictionary["r/o"] = AccessTypes.ReadOnly;
                AccessTypesDictionary["r/w"] = AccessTypes.ReadWrite;
                AccessTypesDictionary["w/o"] = AccessTypes.WriteOnly;
            }
        }

        /// <summary>
        /// Any text that does not match one of the three short forms, including null, gives
        /// ReadWrite.
        /// </summary>
        static AccessTypes GetAccessTypeFromString(string accessTypeString)
        {
            InitAccessTypesDictionary();
            try
            {
                return AccessTypesDictionary[accessTypeString.ToLower()];
            }
            catch
            {
                return AccessTypes.ReadWrite;
            }
        }

        static Dictionary<string, IntegerRadixes> IntegerRadixesDictionary;

        static void InitIntegerRadixesDictionary()
        {
            if (IntegerRadixesDictionary == null)
            {
                IntegerRadixesDictionary = new Dictionary<string, IntegerRadixes>();
                IntegerRadixesDictionary[IntegerRadixes.Decimal.ToString().ToLower()] = IntegerRadixes.Decimal;
                IntegerRadixesDictionary[IntegerRadixes.Hexadecimal.ToString().ToLower()] = IntegerRadixes.Hexadecimal;
            }
        }

        /// <summary>
        /// Accepts "decimal" or "hexadecimal" in any case. Anything else, or null, gives Decimal.
        /// </summary>
        static IntegerRadixes GetIntegerRadixFromString(string integerRadixString)
        {
            InitIntegerRadixesDictionary();
            try
            {
                return IntegerRadixesDictionary[integerRadixString.ToLower()];
            }
            catch
            {
                return IntegerRadixes.Decimal;
            }
        }

        public MapiParamDefinition()
        {
            Init();
        }

        /// <summary>
        /// Copy constructor used by Clone. See Copy for which parts are duplicated.
        /// </summary>
        public MapiParamDefinition(MapiParamDefinition cp)
        {
            Copy(cp);
        }

        /// <summary>
        /// Parses a definition line. Parse's true/false result is not kept here, so a number that
        /// fails to parse just leaves that field at its Init default. A null line makes line.Length
        /// throw.
        /// </summary>
        public MapiParamDefinition(string line)
        {
            Parse(line);
        }

        public object Clone()
        {
            return new MapiParamDefinition(this);
        }

        /// <summary>
        /// Defaults used before parsing: Enum type, read-only, Public for both levels, and limits
        /// of 0..1000 for integers and reals and 0..1000 characters for strings.
        /// </summary>
        void Init()
        {
            _varName = "";
            _attributes = new Dictionary<string, string>();
            _readAccessLevel = AccessLevels.Public;
            _writeAccessLevel = AccessLevels.Public;
            _type = Types.Enum;
            _accessType = AccessTypes.ReadOnly;
            _enumRange = new List<string>();
            _integerRangeMin = 0;
            _integerRangeMax = 1000;
            _integerRadix = IntegerRadixes.Decimal;
            _unit = "";
            _stringMinLength = 0;
            _stringMaxLength = 1000;
            _realRangeMin = 0.0;
            _realRangeMax = 1000.0;
        }

        void Copy(MapiParamDefinition cp)
        {
            _varName = cp._varName;
            // The attribute dictionary is duplicated, so later Add or remove calls on one instance
            // do not reach the other.
            _attributes = new Dictionary<string, string>(cp._attributes);
            _readAccessLevel = cp._readAccessLevel;
            _writeAccessLevel = cp._writeAccessLevel;
            _type = cp._type;
            _accessType = cp._accessType;
            // The enum range list object is shared, not duplicated. Changing its contents through
            // one instance's EnumRange getter is visible from the copy, and GetDefaultValue hands
            // this same list on as well.
            _enumRange = cp._enumRange;
            _integerRangeMin = cp._integerRangeMin;
            _integerRangeMax = cp._integerRangeMax;
            _integerRadix = cp._integerRadix;
            _unit = cp._unit;
            _stringMinLength = cp._stringMinLength;
            _stringMaxLength = cp._stringMaxLength;
            _realRangeMin = cp._realRangeMin;
            _realRangeMax = cp._realRangeMax;
        }

        /// <summary>
        /// Runs in two passes. A scanner fills _attributes from the line, then each typed field
        /// reads its key, guarded by the current _type. Because Type is applied first, the Range,
        /// RangeMin, MinLength and other keys are read only for the matching type. Returns false
        /// when any numeric value fails to parse.
        /// </summary>
        bool Parse(string line)
        {
            bool ret = true;
            int _xPos = 0;
            int _lenPos = line.Length;

            string _attributeName = "";
            string _valueName = "";

            // Resets every field first, so keys absent from the line keep their defaults.
            Init();

            // The name is everything up to the first space. A line with no space becomes the name
            // alone, with no attributes.
            while ((_xPos < _lenPos) && (line[_xPos] != ' '))
            {
                _xPos++;
            }

            _varName = line.Substring(0, _xPos);

            while ((_xPos < _lenPos) && (line[_xPos] == ' '))
            {
                _xPos++;
            }

            while (_xPos < _lenPos)
            {
                int _xPosStart = _xPos;
                // Everything from the token start up to '=' becomes the attribute name, spaces
                // included. So "a b=1" yields the key "a b". If no '=' remains, the scan reaches
                // the end and the outer loop stops, so trailing text is ignored.
                while ((_xPos < _lenPos) && (line[_xPos] != '='))
                {
                    _xPos++;
                }
                if (_xPos < _lenPos)
                {
                    _attributeName = line.Substring(_xPosStart, _xPos - _xPosStart);
                    _xPos++;
                    _valueName = "";
                    // A line ending right after '=' adds nothing for that key.
                    if (_xPos < _lenPos)
                    {
                        // Quoted values may contain spaces and run to the next '"'. An
                        // unterminated quote takes the rest of the line. For example, Unit="m s"
                        // stores m s without quotes.
                        if (line[_xPos] == '"')
                        {
                            _xPos++;
                            _xPosStart = _xPos;
                            while ((_xPos < _lenPos) && (line[_xPos] != '"'))
                            {
                                _xPos++;
                            }
                            _valueName = line.Substring(_xPosStart, _xPos - _xPosStart);
                            if (_xPos < _lenPos)
                            {
                                _xPos++;
                            }
                        }
                        else
                        {
                            _xPosStart = _xPos;
                            // An unquoted value ends at the next space, so Range=a,b,c is one
                            // value.
                            while ((_xPos < _lenPos) && (line[_xPos] != ' '))
                            {
                                _xPos++;
                            }
                            _valueName = line.Substring(_xPosStart, _xPos - _xPosStart);
                        }

                        // Add throws on a repeated key such as two Type= entries. That exception
                        // leaves Parse and the constructor. Keys are compared case-sensitively, so
                        // "type=" is stored but never read below.
                        _attributes.Add(_attributeName, _valueName);

                        // Skipping spaces here keeps the next token start on a non-space, so the
                        // attribute name does not pick up leading spaces.
                        while ((_xPos < _lenPos) && (line[_xPos] == ' '))
                        {
                            _xPos++;
                        }
                    }
                }
            }

            if (_attributes.TryGetValue("ReadAccessLevel", out _valueName))
            {
                _readAccessLevel = GetAccessLevelFromString(_valueName);
            }

            if (_attributes.TryGetValue("WriteAccessLevel", out _valueName))
            {
                _writeAccessLevel = GetAccessLevelFromString(_valueName);
            }

            if (_attributes.TryGetValue("Type", out _valueName))
            {
                _type = GetTypeFromString(_valueName);
            }

            if (_attributes.TryGetValue("Access", out _valueName))
            {
                _accessType = GetAccessTypeFromString(_valueName);
            }

            if (_type == Types.Enum)
            {
                if (_attributes.TryGetValue("Range", out _valueName))
                {
                    // Entries are split on commas with no trimming. Range=on,off gives
                    // ["on","off"]. An empty Range= value gives a single empty entry.
                    string[] list = _valueName.Split(',');
                    _enumRange = new List<string>(list);
                }
            }

            if (_type == Types.Integer)
            {
                if (_attributes.TryGetValue("RangeMin", out _valueName))
                {
                    try
                    {
                        // Int32.Parse below uses the current culture's number format; Double.Parse
                        // uses the invariant culture.
                        _integerRangeMin = Int32.Parse(_valueName);
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            }

            if (_type == Types.Integer)
            {
                if (_attributes.TryGetValue("RangeMax", out _valueName))
                {
                    try
                    {
                        _integerRangeMax = Int32.Parse(_valueName);
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            }

            // Because of ret, the clamp runs only if both integer limits parsed. RangeMin=10
            // RangeMax=5 raises the max to 10, so min <= max afterwards.
            if (ret)
            {
                if (_type == Types.Integer)
                {
                    _integerRangeMax = Math.Max(_integerRangeMin, _integerRangeMax);
                }
            }


            if (_type == Types.Integer)
            {
                if (_attributes.TryGetValue("Radix", out _valueName))
                {
                    _integerRadix = GetIntegerRadixFromString(_valueName);
                }
            }

            // Unit is kept only for numeric types. For Enum or String definitions it stays empty
            // even when present on the line.
            if ( (_type == Types.Integer) || (_type == Types.Real) )
            {
                if (_attributes.TryGetValue("Unit", out _valueName))
                {
                    _unit = _valueName;
                }
            }

            if (_type == Types.String)
            {
                if (_attributes.TryGetValue("MinLength", out _valueName))
                {
                    try
                    {
                        _stringMinLength = Int32.Parse(_valueName);
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            }

            if (_type == Types.String)
            {
                if (_attributes.TryGetValue("MaxLength", out _valueName))
                {
                    try
                    {
                        _stringMaxLength = Int32.Parse(_valueName);
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            }

            if (ret)
            {
                if (_type == Types.String)
                {
                    // A negative MinLength is raised to 0. A MaxLength of 0 or less means no upper
                    // limit (Int32.MaxValue). Otherwise the max is at least the min, so
                    // MinLength=5 MaxLength=2 gives 5..5.
                    _stringMinLength = Math.Max(_stringMinLength, 0);
                    if (_stringMaxLength <= 0)
                    {
                        _stringMaxLength = Int32.MaxValue;
                    }
                    else
                    {
                        _stringMaxLength = Math.Max(_stringMinLength, _stringMaxLength);
                    }
                }
            }

            if (_type == Types.Real)
            {
                if (_attributes.TryGetValue("RangeMin", out _valueName))
                {
                    try
                    {
                        // Invariant culture means '.' is always the decimal separator here,
                        // whatever the machine's locale.
                        _realRangeMin = Double.Parse(_valueName, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            }

            if (_type == Types.Real)
            {
                if (_attributes.TryGetValue("RangeMax", out _valueName))
                {
                    try
                    {
                        _realRangeMax = Double.Parse(_valueName, CultureInfo.InvariantCulture);
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            }

            // Same ordering rule as the integer case, applied only when ret is still true:
            // RangeMin=2.5 RangeMax=1 raises the max to 2.5.
            if (ret)
            {
                if (_type == Types.Real)
                {
                    _realRangeMax = Math.Max(_realRangeMin, _realRangeMax);
                }
            }

            return ret;
        }

        public string Name
        {
            get
            {
                return _varName;
            }
            set
            {
                _varName = value;
            }
        }

        public bool HasName()
        {
            return !string.IsNullOrEmpty(_varName);
        }

        /// <summary>
        /// Case-insensitive name match. Null or empty arguments, or an unnamed definition, give
        /// false.
        /// </summary>
        public bool HasName(string name)
        {
            return (!string.IsNullOrEmpty(name)) && (HasName()) && (_varName.ToLower() == name.ToLower());
        }

        /// <summary>
        /// The getter returns the live dictionary, but the setter stores a copy of what it is
        /// given.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get
            {
                return _attributes;
            }
            set
            {
                _attributes = new Dictionary<string,string>(value);
            }
        }

        public AccessLevels ReadAccessLevel
        {
            get
            {
                return _readAccessLevel;
            }
            set
            {
                _readAccessLevel = value;
            }
        }

        /// <summary>
        /// Write-only parameters are never readable. Otherwise the read level is compared with
        /// userLevel. With ReadAccessLevel=Operator, a Viewer gets false and an Admin gets true.
        /// Private denies every caller, and the default argument asks as Admin.
        /// </summary>
        public bool HasReadAccess(AccessLevels userLevel = AccessLevels.Admin)
        {
            switch(_accessType)
            {
                case AccessTypes.ReadOnly:
                case AccessTypes.ReadWrite:
                    switch(_readAccessLevel)
                    {
                        case AccessLevels.Public:
                            return true;
                        case AccessLevels.Viewer:
                            return userLevel >= AccessLevels.Viewer;
                        case AccessLevels.Operator:
                            return userLevel >= AccessLevels.Operator;
                        case AccessLevels.Admin:
                            return userLevel >= AccessLevels.Admin;
                        case AccessLevels.Private:
                            return false;
                        default:
                            return false;
                    }
                case AccessTypes.WriteOnly:
                    return false;
            }

            return false;
        }

        public AccessLevels WriteAccessLevel
        {
            get
            {
                return _writeAccessLevel;
            }
            set
            {
                _writeAccessLevel = value;
            }
        }

        /// <summary>
        /// Mirrors HasReadAccess with the write level: read-only parameters are never writable, and
        /// Private denies everyone.
        /// </summary>
        public bool HasWriteAccess(AccessLevels userLevel = AccessLevels.Admin)
        {
            switch (_accessType)
            {
                case AccessTypes.ReadOnly:
                    return false;
                case AccessTypes.ReadWrite:
                case AccessTypes.WriteOnly:
                    switch (_writeAccessLevel)
                    {
                        case AccessLevels.Public:
                            return true;
                        case AccessLevels.Viewer:
                            return userLevel >= AccessLevels.Viewer;
                        case AccessLevels.Operator:
                            return userLevel >= AccessLevels.Operator;
                        case AccessLevels.Admin:
                            return userLevel >= AccessLevels.Admin;
                        case AccessLevels.Private:
                            return false;
                        default:
                            return false;
                    }
            }

            return false;
        }


        public Types Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public AccessTypes AccessType
        {
            get
            {
                return _accessType;
            }
            set
            {
                _accessType = value;
            }
        }

        public List<string> EnumRange
        {
            get
            {
                return _enumRange;
            }
            // Stores a copy of the given list. A null value makes the List constructor throw.
            set
            {
                _enumRange = new List<string>(value);
            }
        }

        /// <summary>
        /// These setters store values as given. The min/max clamping done in Parse is not repeated,
        /// so a caller can set min above max.
        /// </summary>
        public int IntegerRangeMin
        {
            get
            {
                return _integerRangeMin;
            }
            set
            {
                _integerRangeMin = value;
            }
        }

        public int IntegerRangeMax
        {
            get
            {
                return _integerRangeMax;
            }
            set
            {
                _integerRangeMax = value;
            }
        }

        public IntegerRadixes IntegerRadix
        {
            get
            {
                return _integerRadix;
            }
            set
            {
                _integerRadix = value;
            }
        }

        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }

        public int StringMinLength
        {
            get
            {
                return _stringMinLength;
            }
            set
            {
                _stringMinLength = value;
            }
        }

        public int StringMaxLength
        {
            get
            {
                return _stringMaxLength;
            }
            set
            {
                _stringMaxLength = value;
            }
        }

        public double RealRangeMin
        {
            get
            {
                return _realRangeMin;
            }
            set
            {
                _realRangeMin = value;
            }
        }

        public double RealRangeMax
        {
            get
            {
                return _realRangeMax;
            }
            set
            {
                _realRangeMax = value;
            }
        }

        /// <summary>
        /// Backing fields. Init or Copy sets every one of them before any other member runs.
        /// </summary>
        string _varName;
        Dictionary<string, string> _attributes;
        AccessLevels _readAccessLevel;
        AccessLevels _writeAccessLevel;
        Types _type;
        AccessTypes _accessType;
        List<string> _enumRange;
        int _integerRangeMin;
        int _integerRangeMax;
        IntegerRadixes _integerRadix;
        string _unit;
        int _stringMinLength;
        int _stringMaxLength;
        double _realRangeMin;
        double _realRangeMax;
    }
}
