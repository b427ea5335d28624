/*
 * Holds a typed value and its read/write status, and routes C# operators, casts and comparisons to
 * virtual methods that subclasses override. Each non-mutating operation (Plus, Negate,
 * BitwiseAnd…) clones the value and applies the matching *Assign method to the copy, so a subclass
 * needs Clone plus the *Assign methods for the whole operator set to work. Casts other than to
 * string funnel through CastToLong, so overriding that one method enables most conversions. The
 * base versions throw, so calling an operator on a type that does not support it raises an
 * exception rather than returning a default. Comparison operators treat null operands specially
 * before dispatching.
 */
#pragma warning disable 660,661
/* ApplicationFramework/Value.cs

   Base class to create and hold values.
*/

using System;

namespace Obnenex
{
    #region Value

    /// <summary>
    /// Base type for all typed values; on its own it reports Types.Invalid and throws from every
    /// operation, so only subclasses hold usable data.
    /// </summary>
    public class
    Value: ICloneable
    {
        // Statuses.
        public enum
        Statuses
        {
            /// <summary>
            /// OK means no pending work; the other two states are set through Invalidated,
            /// Modified, Assign(string) or Status, and only one can be active at a time.
            /// </summary>
            OK,
            ReadPending,
            WritePending,
            /// <summary>
            /// Default is an alias with the same numeric value as OK, so Status == Statuses.Default
            /// is true whenever the status is OK.
            /// </summary>
            Default = OK,
        }

        // Supported value types.
        // WARNING: Do not change the order of the value types.
        //          They are supposed to be in a growing order of complexity for multiplication sizes.
        //          This order determines the sizes that are calculated for multiplication and bitshift.
        public enum
        Types
        {
            /// <summary>
            /// Invalid is the first member and so the zero value; an uninitialised Types field or
            /// the base Type property both read as Invalid.
            /// </summary>
            Invalid,
            ByteValue,
            CharValue,
            IntValue,
            LongValue,
            FloatValue,
            DoubleValue,
            BoolValue,
            StringValue,
            IPAddressValue,
            DateTimeValue,
            TimeSpanValue,
            EnumStringValue,

            // Other names of the types above.
            Int = IntValue, Bool = BoolValue, String = StringValue,
            ByteValueType = ByteValue, CharValueType = CharValue, IntValueType = IntValue, LongValueType = LongValue,
            FloatValueType = FloatValue, DoubleValueType = DoubleValue, BoolValueType = BoolValue,
            StringValueType = StringValue, IPValueType = IPAddressValue, DateValueType = DateTimeValue,
            TimeValueType = TimeSpanValue, StringListValueType = EnumStringValue,
        }

        // Error strings.
        public const string InvalidValueType = "Invalid value type";
        public const string CantCast = "Can't cast";
        public const string InvalidString = "Invalid string";

        // Constants.
        public const Value Null = null;

        // Returns this value.
        public Value
        GetValue()
        {
            // Returns the same instance, not a copy; use Clone for an independent value.
            return(this);
        }

        // Virtual to get Type.
        public virtual Types
        Type
        {
            get{return(Types.Invalid);}
        }


        // Return true if Type is valid.
        public bool
        IsValid()
        {
            // Depends only on the virtual Type, so any subclass that overrides Type with a
            // non-Invalid member is valid.
            return(Type != Types.Invalid);
        }
        
        // only true if voidvalue
        public virtual bool IsVoid()
        {
            return false;
        }

        // IsNumerical
        public virtual bool
        IsNumerical()
        {
            return(false);
        }
        
        // Is value a multivalue type
        public virtual bool IsMultiValue()
        {
            return(false);
        }

        // Returns true if value is null.
        public static bool
        IsNull(Value value)
        {
            bool result = false;

            // Detects null by calling an instance method and catching the failure; any exception
            // counts, so an overridden Type getter that throws also makes a non-null value report
            // as null.
            try{value.IsValid();}
            catch(Exception){result = true;}

            return(result);
        }


        // Status.
        private Statuses _status = Statuses.OK;
        public virtual Value
        Assign(Value value)
        {
            // The base copies only the status from the source; a null argument throws here.
            _status = value._status;
            
            return this;
        }

        public virtual Value Assign(string valueString)
        {
            // The base ignores the string and only marks the value as having a pending write.
            _status = Statuses.WritePending;
            
            return this;
        }

        /// <summary>
        /// Direct access to the single status field that Invalidated and Modified also read and
        /// write.
        /// </summary>
        public Statuses
        Status
        {
            get
            {
                return(_status);
            }
            set
            {
                _status = value;
            }
        }

        // bool Invalidated.
        public bool
        Invalidated
        {
            get
            {
                // Invalidated and Modified are two views of the same field. Setting either one to
                // false resets the status to OK, so for a value in WritePending, Invalidated =
                // false also clears the pending write.
                return(_status == Statuses.ReadPending);
            }
            set
            {
                _status = value ? Statuses.ReadPending : Statuses.OK;
            }
        }

        // Invalidated()
        public void
        Invalidate()
        {
            // Sets the status to ReadPending, replacing WritePending if that was set.
            Invalidated = true;
        }

        // bool Modified.
        public bool
        Modified
        {
            get
            {
                return(_status == Statuses.WritePending);
            }
            set
            {
                _status = value ? Statuses.WritePending : Statuses.OK;
            }
        }


        // Clone.
        public virtual Object
        Clone()
        {
            // Plus, Minus, Negate and the other non-mutating operations call Clone first, so they
            // throw on any subclass that does not override it.
            throw(new Exception(InvalidValueType));
        }
        
        // Casting methods.
        public virtual ByteValue
        CastToByte()
        {
            // Converts to long first and lets the resulting value narrow itself; a subclass that
            // overrides only CastToLong gets byte, char, int, double, bool, IP address, date and
            // time-span casts through this chain.
            return(CastToLong().CastToByte());
        }
        
        public virtual CharValue
        CastToChar()
        {
            return(CastToLong().CastToChar());
        }
        
        public virtual IntValue
        CastToInt()
        {
            return(CastToLong().CastToInt());
        }
        
        public virtual LongValue
        CastToLong()
        {
            // The root of the cast chain; it throws CantCast, so without an override every cast
            // except CastToString fails.
            throw(new Exception(CantCast));
        }

        public virtual FloatValue
        CastToFloat()
        {
            // Float goes through double, which in turn goes through long unless CastToDouble is
            // overridden.
            return(CastToDouble().CastToFloat());
        }
        
        public virtual DoubleValue
        CastToDouble()
        {
            return(CastToLong().CastToDouble());
        }
        
        public virtual BoolValue
        CastToBool()
        {
            return(CastToLong().CastToBool());
        }
        
        // By default use the .NET string conversion.
        public virtual StringValue
        CastToString()
        {
            // Does not use CastToLong, so it works on any value; without a ToString override the
            // text is the default object text.
            return(new StringValue(ToString()));
        }
        
        public virtual IPAddressValue
        CastToIPAddress()
        {
            return(CastToLong().CastToIPAddress());
        }

        public virtual DateTimeValue
        CastToDateTime()
        {
            return(CastToLong().CastToDateTime());
        }

        public virtual TimeSpanValue
        CastToTimeSpan()
        {
            return(CastToLong().CastToTimeSpan());
        }

        // Math operation methods.
        public static Value
        operator+(Value value1, Value value2)
        {
            // Dispatches on the left operand's runtime type; a null left operand throws
            // NullReferenceException instead of reaching Plus.
            return(value1.Plus(value2));
        }

        public virtual Value
        Plus(Value value)
        {
            // Works on a clone so the operands of + stay unchanged. If Clone returns something
            // that is not a Value, the as-cast yields null and the call throws.
            return((Clone() as Value).PlusAssign(value));
        }

        public virtual Value
        PlusAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public Value
        Add(Value value)
        {
            // Unlike the + operator, Add changes this value in place and returns it.
            return(PlusAssign(value));
        }

        public static Value
        operator-(Value value1, Value value2)
        {
            return(value1.Minus(value2));
        }

        public virtual Value
        Minus(Value value)
        {
            return((Clone() as Value).MinusAssign(value));
        }

        public virtual Value
        MinusAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public Value
        Subtract(Value value)
        {
            // In-place like Add; the - operator uses Minus, which works on a clone.
            return(MinusAssign(value));
        }

        public static Value
        operator*(Value value1, Value value2)
        {
            return(value1.Multiply(value2));
        }

        public virtual Value
        Multiply(Value value)
        {
            // Same clone-then-assign pattern as Plus; the left operand's type decides how the
            // operation is carried out.
            return((Clone() as Value).MultiplyAssign(value));
        }

        public virtual Value
        MultiplyAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public static Value
        operator/(Value value1, Value value2)
        {
            return(value1.Divide(value2));
        }

        public virtual Value
        Divide(Value value)
        {
            // Division by zero handling is left to the subclass's DivideAssign.
            return((Clone() as Value).DivideAssign(value));
        }

        public virtual Value
        DivideAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public static Value
        operator%(Value value1, Value value2)
        {
            return(value1.Modulo(value2));
        }

        public virtual Value
        Modulo(Value value)
        {
            return((Clone() as Value).ModuloAssign(value));
        }

        public virtual Value
        ModuloAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        // Negation.
        public virtual Value
        Negate()
        {
            return((Clone() as Value).NegateAssign());
        }

        public virtual Value
        NegateAssign()
        {
            throw(new Exception(InvalidValueType));
        }

        // Bitwise operation methods.
        public static Value
        operator&(Value value1, Value value2)
        {
            return(value1.BitwiseAnd(value2));
        }

        public virtual Value
        BitwiseAnd(Value value)
        {
            return((Clone() as Value).BitwiseAndAssign(value));
        }

        public virtual Value
        BitwiseAndAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public static Value
        operator^(Value value1, Value value2)
        {
            return(value1.BitwiseXor(value2));
        }

        public virtual Value
        BitwiseXor(Value value)
        {
            return((Clone() as Value).BitwiseXorAssign(value));
        }

        public virtual Value
        BitwiseXorAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public static Value
        operator|(Value value1, Value value2)
        {
            return(value1.BitwiseOr(value2));
        }

        public virtual Value
        BitwiseOr(Value value)
        {
            return((Clone() as Value).BitwiseOrAssign(value));
        }

        public virtual Value
        BitwiseOrAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public virtual Value
        BitwiseNot()
        {
            return((Clone() as Value).BitwiseNotAssign());
        }

        public virtual Value
        BitwiseNotAssign()
        {
            throw(new Exception(InvalidValueType));
        }

        public static Value
        operator<<(Value value1, int value2)
        {
            // The shift count is a plain int, as C# requires for the second operand of a shift
            // operator.
            return(value1.ShiftLeft(value2));
        }

        public virtual Value
        ShiftLeft(int value)
        {
            return((Clone() as Value).ShiftLeftAssign(value));
        }

        public virtual Value
        ShiftLeftAssign(int value)
        {
            throw(new Exception(InvalidValueType));
        }

        public static Value
        operator>>(Value value1, int value2)
        {
            return(value1.ShiftRight(value2));
        }

        public virtual Value
        ShiftRight(int value)
        {
            return((Clone() as Value).ShiftRightAssign(value));
        }

        public virtual Value
        ShiftRightAssign(int value)
        {
            throw(new Exception(InvalidValueType));
        }

        // Logical operation methods.
        // Increment, decrement.
        public virtual Value
        PrefixIncrement()
        {
            // No clone-based default exists for increments; each subclass must implement all four
            // increment and decrement methods itself.
            throw(new Exception(InvalidValueType));
        }

        public virtual Value
        PrefixDecrement()
        {
            throw(new Exception(InvalidValueType));
        }

        public virtual Value
        PostfixIncrement()
        {
            throw(new Exception(InvalidValueType));
        }

        public virtual Value
        PostfixDecrement()
        {
            throw(new Exception(InvalidValueType));
        }

        // Logical not.
        public virtual Value
        LogicalNot()
        {
            // Logical operations follow the same clone-then-assign pattern as the arithmetic ones.
            return((Clone() as Value).LogicalNotAssign());
        }

        public virtual Value
        LogicalNotAssign()
        {
            throw(new Exception(InvalidValueType));
        }

        // Logical and.
        public virtual Value
        LogicalAnd(Value value)
        {
            return((Clone() as Value).LogicalAndAssign(value));
        }

        public virtual Value
        LogicalAndAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        // Logical or.
        public virtual Value
        LogicalOr(Value value)
        {
            return((Clone() as Value).LogicalOrAssign(value));
        }

        public virtual Value
        LogicalOrAssign(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        // Comparison operations.
        public static bool
        operator==(Value value1, Value value2)
        {
            // Two nulls compare equal; one null compares unequal. Otherwise the call binds to the
            // virtual Equals(Value) overload, which throws in the base unless a subclass overrides
            // it.
            return
                (
                    // Evaluate value1.
                    IsNull(value1) ?
                    
                        // value1 is null. Return true when value2 is null.
                        IsNull(value2):
                        
                        // value1 isn't null. Return false when value2 is null else compare.
                        IsNull(value2) ? false : value1.Equals(value2)
                );
        }

        public static bool
        operator!=(Value value1, Value value2)
        {
            // Defined as the exact negation of ==, so it inherits the same null rules.
            return(!(value1 == value2));
        }

        public virtual bool
        Equals(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public override bool
        Equals(object obj)
        {
            // Falls back to object equality (reference identity), so collections and object.Equals
            // do not match operator== for two distinct instances holding the same value.
            return base.Equals(obj);
        }

        public override int
        GetHashCode()
        {
            // The hash code also follows reference identity, consistent with Equals(object) but
            // not with operator==.
            return base.GetHashCode();
        }

        public static bool
        operator<(Value value1, Value value2)
        {
            // Returns false whenever either side is null, so null is neither less nor greater than
            // anything.
            return
                (
                    // Evaluate value1.
                    IsNull(value1) ?
                    
                        // value1 is null.
                        false :
                        
                        // value1 isn't null. Return false when value2 is null else compare.
                        IsNull(value2) ? false : value1.IsLessThan(value2)
                );
        }

        public static bool
        operator>=(Value value1, Value value2)
        {
            // Negates <, so with a null operand it returns true. For example, with value1 null and
            // value2 any value, < gives false and >= gives true.
            return(!(value1 < value2));
        }

        public virtual bool
        IsLessThan(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        public static bool
        operator>(Value value1, Value value2)
        {
            return
                (
                    // Evaluate value1.
                    IsNull(value1) ?
                    
                        // value1 is null.
                        false :
                        
                        // value1 isn't null. Return false when value2 is null else compare.
                        IsNull(value2) ? false : value1.IsGreaterThan(value2)
                );
        }

        public static bool
        operator<=(Value value1, Value value2)
        {
            // Negates >, so like >= it returns true when either operand is null.
            return(!(value1 > value2));
        }

        public virtual bool
        IsGreaterThan(Value value)
        {
            throw(new Exception(InvalidValueType));
        }

        // Formatting methods.
        public virtual string
        ToString(string format)
        {
            // The base ignores the format and uses plain ToString; subclasses that support formats
            // override this.
            return(ToString());
        }

        public StringValue
        ToString(StringValue format)
        {
            // Unwraps the format through its Value property and wraps the result back into a
            // StringValue; a null format throws before any formatting happens.
            return(new StringValue(ToString(format.Value)));
        }

        public virtual string
        FormatString(string format)
        {
            // Same default as ToString(string): the format is ignored unless a subclass overrides
            // this.
            return(ToString());
        }

        public StringValue
        FormatString(StringValue format)
        {
            return(new StringValue(FormatString(format.Value)));
        }
    }

    #endregion
}
