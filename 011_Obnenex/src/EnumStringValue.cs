using System;
using System.Collections.Generic;

namespace Obnenex
{
    /// <summary>
    /// Text value that must be one of the items of List. Without a list any text is taken, as by
    /// StringValue; with one, text that is not an item (compared exactly) is refused with
    /// InvalidString. The list is checked when text is assigned, not when the list is set.
    /// </summary>
    public class EnumStringValue : StringValue
    {
        public EnumStringValue() {}

        public EnumStringValue(Value  value) : base(value) {}
        public EnumStringValue(string value) : base(value) {}

        public EnumStringValue(List<string> list, string value)
        {
            List = list;
            Assign(value);
            Modified = false;
        }

        /// <summary>
        /// The allowed items. The list is shared, not copied, so clones check against the same
        /// items.
        /// </summary>
        public List<string> List { get; set; }

        public bool HasList() { return List != null; }

        public bool IsInList(string value) { return !HasList() || List.Contains(value); }

        // The text is copied without a new check, so a clone always succeeds.
        public override object Clone() { return new EnumStringValue(Value) { List = List }; }

        public override Types Type { get { return Types.EnumStringValue; } }

        public override Value Assign(Value value)
        {
            StringValue stringValue = value.CastToString();
            if (stringValue == null) throw new Exception(CantCast);
            return Assign(stringValue.Value);
        }

        public override Value Assign(string valueString)
        {
            if (valueString != null && !IsInList(valueString)) throw new Exception(InvalidString);
            return base.Assign(valueString);
        }
    }
}
