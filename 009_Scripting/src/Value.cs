/*
 * Base type for script values, and an evaluator that evaluates to itself. Most operations are
 * split in two: a plain method such as Plus clones this value and calls the matching *Assign
 * method on the clone, and the base *Assign methods throw, so a subclass mostly needs to override
 * Clone and the *Assign variants. Almost every cast funnels into CastToLong, and Float goes
 * through Double first. The comparison operators check both operands with IsNull before calling
 * the virtual Equals, IsLessThan or IsGreaterThan.
 */
using System;

namespace Scripting
{
  //===========================================================================
  public class Value : Evaluator, System.ICloneable
  {
    //-------------------------------------------------------------------------
    // Class
    //-------------------------------------------------------------------------
    public enum Types
    { Invalid, Void, Byte, Char, Int, Long, Float, Double, Bool, String,
      /// <summary>
      /// Invalid is what the base Type property reports, and IsValid tests against it.
      /// </summary>
      IPAddress, DateTime, TimeSpan, Xml, MultiValue, ValueList };

    /// <summary>
    /// These three strings are the exception messages thrown by the unimplemented base members.
    /// </summary>
    public const string InvalidValueType = "Invalid value type";
    public const string CantCast = "Can't cast";
    public const string InvalidString = "Invalid string";

    //-------------------------------------------------------------------------
    // Evaluator implementation
    //-------------------------------------------------------------------------
    public override Value GetValue(EvaluatorStack stack) { return GetValue(); }
    /// <summary>
    /// Returns this same instance rather than a copy, so any *Assign call made on the result acts
    /// on the stored object.
    /// </summary>
    public Value GetValue() { return this; }

    //-------------------------------------------------------------------------
    // Value API
    //-------------------------------------------------------------------------
    public virtual Value.Types Type 
      { get { return Types.Invalid; } }

    /// <summary>
    /// The base Type returns Invalid, so this is false unless a subclass overrides Type.
    /// </summary>
    public bool  IsValid()        { return Type != Types.Invalid; }
    public virtual bool IsVoid()  { return false; }
    public virtual bool IsNumerical()   { return false; }
    public virtual bool IsMultiValue()  { return false; }

    /// <summary>
    /// Detects a null reference by calling an instance member and catching the exception. Writing
    /// value == null here would call the overloaded == below, which itself calls IsNull. Any
    /// exception raised by an override of Type also makes this return true.
    /// </summary>
    public static bool IsNull(Value value)
    {
      var result = false;
      try{ value.IsValid(); } catch(Exception) { result = true; }
      return result;
    }

    //-------------------------------------------------------------------------
    public virtual Value Assign(Value value) 
      { throw new Exception(InvalidValueType); }

    /// <summary>
    /// The base class accepts no text form, so parsing is left to each subclass.
    /// </summary>
    public virtual Value Assign(string  valueString) 
      { throw new Exception(InvalidValueType); }

    //-------------------------------------------------------------------------
    // System.ICloneable implementation
    //-------------------------------------------------------------------------
    public virtual object Clone() { throw new Exception(InvalidValueType); }

    //-------------------------------------------------------------------------
    // Cast operators
    //-------------------------------------------------------------------------
    public virtual Byte CastToByte() { return CastToLong().CastToByte(); }
    /// <summary>
    /// Byte, Char, Int, Double, Bool, IPAddress, DateTime and TimeSpan all convert through
    /// CastToLong, which throws CantCast in the base. A subclass that overrides only CastToLong
    /// therefore gets all of them. For example, CastToFloat runs CastToDouble, then CastToLong,
    /// then Long.CastToDouble, then CastToFloat. These return types are the scripting value
    /// classes, since Long has the CastTo methods called on it.
    /// </summary>
    public virtual Char CastToChar() { return CastToLong().CastToChar(); }
    public virtual Int CastToInt() { return CastToLong().CastToInt(); }
    public virtual Long CastToLong() { throw new Exception(CantCast); }
    public virtual Float CastToFloat() { return CastToDouble().CastToFloat(); }
    public virtual Double CastToDouble() { return CastToLong().CastToDouble(); }
    public virtual Bool CastToBool() { return CastToLong().CastToBool(); }
    /// <summary>
    /// Wraps the text from ToString() in a scripting String, so a subclass that overrides ToString
    /// gets this cast without further code.
    /// </summary>
    public virtual String CastToString() { return new String(ToString()); }
    public virtual IPAddress CastToIPAddress() { return CastToLong().CastToIPAddress(); } 
    public virtual DateTime CastToDateTime() { return CastToLong().CastToDateTime(); }
    public virtual TimeSpan CastToTimeSpan() { return CastToLong().CastToTimeSpan(); }
    /// <summary>
    /// Wraps this value in an Xml value instead of converting through another cast.
    /// </summary>
    public virtual Xml CastToXml() { return new Xml(this); }

    //-------------------------------------------------------------------------
    // Arithmetic operators
    //-------------------------------------------------------------------------
    public static Value operator + (Value value1, Value value2)
      { return value1.Plus(value2); }
    
    /// <summary>
    /// The *Assign call runs on a clone, so the left operand of + stays unchanged and the clone is
    /// what comes back. With the base Clone, this throws InvalidValueType before PlusAssign is
    /// reached.
    /// </summary>
    public virtual Value Plus(Value  value)
      { return ((Value)Clone()).PlusAssign(value); }

    /// <summary>
    /// The in-place form. Because the base throws, both + and Plus fail for any type that does not
    /// override it.
    /// </summary>
    public virtual Value PlusAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    /// <summary>
    /// Add calls PlusAssign directly, with no clone, so it changes this value itself, unlike Plus.
    /// </summary>
    public Value Add(Value value) { return PlusAssign(value); }

    public static Value operator - (Value value1, Value value2)
      { return value1.Minus(value2); }

    public virtual Value Minus(Value value)
      { return ((Value)Clone()).MinusAssign(value); }

    public virtual Value MinusAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    /// <summary>
    /// Like Add, Subtract uses the in-place MinusAssign on this value, not the cloning Minus.
    /// </summary>
    public Value Subtract(Value value) { return MinusAssign(value); }

    public static Value operator * (Value value1, Value value2)
      { return value1.Multiply(value2); }

    public virtual Value Multiply(Value value)
     { return ((Value)Clone()).MultiplyAssign(value); }

    public virtual Value MultiplyAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    public static Value operator / (Value value1, Value value2)
      { return value1.Divide(value2); }

    public virtual Value Divide(Value value)
      { return ((Value)Clone()).DivideAssign(value); }

    public virtual Value DivideAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    public static Value operator % (Value value1, Value value2)
      { return value1.Modulo(value2); }

    public virtual Value Modulo(Value value)
      { return ((Value)Clone()).ModuloAssign(value); }

    public virtual Value ModuloAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    /// <summary>
    /// Unary operations follow the same pattern: clone first, then apply the in-place form to the
    /// copy.
    /// </summary>
    public virtual Value Negate() { return ((Value)Clone()).NegateAssign(); }
    public virtual Value NegateAssign() { throw new Exception(InvalidValueType); }

    //-------------------------------------------------------------------------
    // Bitwise operators
    //-------------------------------------------------------------------------
    public static Value operator & (Value value1, Value value2)
      { return value1.BitwiseAnd(value2); }

    public virtual Value BitwiseAnd(Value value)
      { return ((Value)Clone()).BitwiseAndAssign(value); }

    public virtual Value BitwiseAndAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    public static Value operator ^ (Value value1, Value value2)
      { return value1.BitwiseXor(value2); }

    public virtual Value BitwiseXor(Value value)
      { return ((Value)Clone()).BitwiseXorAssign(value); }

    public virtual Value BitwiseXorAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    public static Value operator | (Value value1, Value value2)
      { return value1.BitwiseOr(value2); }

    public virtual Value BitwiseOr(Value value)
      { return ((Value)Clone()).BitwiseOrAssign(value); }

    public virtual Value BitwiseOrAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    public virtual Value BitwiseNot()
      { return ((Value)Clone()).BitwiseNotAssign(); }

    public virtual Value BitwiseNotAssign() 
      { throw new Exception(InvalidValueType); }

    /// <summary>
    /// The shift amount is a plain int, not a Value, so no cast is done on it.
    /// </summary>
    public static Value operator << (Value value1, int value2)
      { return value1.ShiftLeft(value2); }

    public virtual Value ShiftLeft(int value)
      { return ((Value)Clone()).ShiftLeftAssign(value); }

    public virtual Value ShiftLeftAssign(int value) 
      { throw new Exception(InvalidValueType); }

    public static Value operator >> (Value value1, int value2)
      { return value1.ShiftRight(value2); }

    public virtual Value ShiftRight(int value)
      { return ((Value)Clone()).ShiftRightAssign(value); }

    public virtual Value ShiftRightAssign(int value) 
      { throw new Exception(InvalidValueType); }

    //-------------------------------------------------------------------------
    // Increment, decrement and logical operators
    //-------------------------------------------------------------------------
    public virtual Value PrefixIncrement() { throw new Exception(InvalidValueType);  }
    /// <summary>
    /// The increment and decrement members have no clone-based default and throw in the base, so
    /// each subclass that supports them must implement them fully.
    /// </summary>
    public virtual Value PrefixDecrement() { throw new Exception(InvalidValueType);  }
    public virtual Value PostfixIncrement() { throw new Exception(InvalidValueType);  }
    public virtual Value PostfixDecrement() { throw new Exception(InvalidValueType);  }
    /// <summary>
    /// Works on a clone, leaving this value as it was.
    /// </summary>
    public virtual Value LogicalNot() { return ((Value)Clone()).LogicalNotAssign(); }

    public virtual Value LogicalNotAssign() 
      { throw new Exception(InvalidValueType);  }

    public virtual Value LogicalAnd(Value value)
      { return ((Value)Clone()).LogicalAndAssign(value); }

    public virtual Value LogicalAndAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    public virtual Value LogicalOr(Value value)
      { return ((Value)Clone()).LogicalOrAssign(value); }

    public virtual Value LogicalOrAssign(Value value) 
      { throw new Exception(InvalidValueType); }

    //-------------------------------------------------------------------------
    // Comparison operators
    //-------------------------------------------------------------------------
    public static bool operator == (Value value1, Value value2)
      { return IsNull(value1) ? IsNull(value2) : !IsNull(value2) && value1.Equals(value2); }

    /// <summary>
    /// Negates ==, which counts two nulls as equal and null against non-null as unequal, and
    /// otherwise calls the virtual Equals(Value).
    /// </summary>
    public static bool operator != (Value value1, Value value2)
      { return !(value1 == value2); }

    /// <summary>
    /// Because this throws in the base, == between two non-null values of a type that does not
    /// override it throws instead of returning false.
    /// </summary>
    public virtual bool  Equals(Value value) 
      { throw new Exception(InvalidValueType); }

    /// <summary>
    /// Equals(object) and GetHashCode defer to the Evaluator base and are not routed through
    /// Equals(Value).
    /// </summary>
    public override bool  Equals(object obj) { return base.Equals(obj); }
    public override int   GetHashCode() { return base.GetHashCode(); }

    /// <summary>
    /// If either operand is null, &lt; returns false without calling IsLessThan.
    /// </summary>
    public static bool operator < (Value value1, Value value2)
      { return IsNull(value1) || IsNull(value2) ? false : value1.IsLessThan(value2); }

    /// <summary>
    /// Defined as the negation of &lt;, so a null operand makes &gt;= true. For example, null &gt;=
    /// 5 gives &lt; as false, so &gt;= is true.
    /// </summary>
    public static bool operator >= (Value value1, Value value2)
      { return !(value1 < value2); }

    /// <summary>
    /// Called by &lt; only after both operands are known to be non-null.
    /// </summary>
    public virtual bool  IsLessThan(Value value) 
      { throw new Exception(InvalidValueType); }

    public static bool operator > (Value value1, Value value2)
      { return IsNull(value1) || IsNull(value2) ? false : value1.IsGreaterThan(value2); }

    /// <summary>
    /// Like &gt;=, this negates &gt;, so null &lt;= 5 yields true.
    /// </summary>
    public static bool operator <= (Value value1, Value value2)
      { return !(value1 > value2); }

    public virtual bool IsGreaterThan(Value value) 
      { throw new Exception(InvalidValueType); }

    //-------------------------------------------------------------------------
    // Format API
    //-------------------------------------------------------------------------
    public virtual string ToString(string format) { return ToString(); }
    /// <summary>
    /// Unwraps the scripting String's Value, calls the virtual string overload, and wraps the
    /// result again. In the base, the format is ignored.
    /// </summary>
    public String ToString(String format) { return new String(ToString(format.Value)); }

    /// <summary>
    /// The base ignores the format and returns ToString(). The String overload below unwraps and
    /// rewraps around this method.
    /// </summary>
    public virtual string FormatString(string format) { return ToString(); }
    public String FormatString(String format) { return new String(FormatString(format.Value)); }
  }
}
