using System;

namespace Obnenex {
	/// <summary>Simplify working with integers as variables.</summary>
	public class IntValue : Value {
		// Construction
		// ============

		/// <summary>Construct a <see cref="IntValue"/> with the default <see cref="Value"/> of 0.</summary>
		public IntValue() {
		}

		/// <summary>Construct a <see cref="IntValue"/> by assigning another <see cref="Value"/>.</summary>
		public IntValue(Value value)
			: base()
		{
			// Assign always sets Modified, so it is cleared afterwards to leave a newly built
			// value unmodified.
			Assign(value);
			Modified = false;
		}

		/// <summary>Construct a <see cref="IntValue"/> with a specified <see cref="System.Int32"/></summary>
		public IntValue(int value) {
			// Writes the field directly rather than through the Value setter, so Modified is not
			// set.
			this._value = value;
		}

		/// <summary>Construct a <see cref="IntValue"/> from a <see cref="System.String"/>.</summary>
		public IntValue(string valueString)
			: base()
		{
			Assign(valueString);
			Modified = false;
		}

		/// <summary>Clone a <see cref="IntValue"/>.</summary>
		public override System.Object Clone() {
			return new IntValue(this._value);
		}

		private int _value = 0;

		/// <summary>Access this <see cref="IntValue"/>'s stored value.</summary>
		public int Value {
			// Int accessors
			// =============
			set {
				this._value = value;
				Modified = true;
			}
			get { return this._value; }
		}

		/// <summary>Type identification.</summary>
		public override Types Type {
			get { return Types.IntValue; }
		}

		/// <summary>Overloaded check for evaluative properties.</summary>
		public override bool IsNumerical() {
			return true;
		}

		// Assignment
		// ==========

		/// <summary>Assign the value of another <see cref="Value"/> to this one.</summary>
		/// <exception cref="System.Exception">Cannot cast value to <see cref="System.Int32"/>.</exception>
		public override Value Assign(Value value) {
			// When value is an IntValue this returns that same object, so assigning a value to
			// itself still works.
			IntValue IntReference = value.CastToInt();
			if (IntReference == null) {
				throw new Exception(CantCast);
			}

			this._value = IntReference._value;
			Modified = true;
			return this;
		}

		/// <summary>Assign the value of a <see cref="System.String"/> to this <see cref="Value"/>.</summary>
		/// <exception cref="System.Exception">String cannot be parsed as int.</exception>
		public override Value Assign(string valueString) {
			// The string may have surrounding whitespace and a leading sign, but no group
			// separators. Out-of-range text such as 2147483648 fails. On failure _value has
			// already been set to 0 before the throw.
			if (!int.TryParse(valueString, out this._value)) {
				throw new Exception(InvalidString);
			}
			Modified = true;
			return this;
		}

		// Casting
		// =======

		/// <summary>Cast to <see cref="ByteValue"/>.</summary>
		public override ByteValue CastToByte() {
			// Keeps the low 8 bits: 300 becomes 44 and -1 becomes 255.
			return new ByteValue((byte)this._value);
		}

		/// <summary>Cast to <see cref="CharValue"/>.</summary>
		public override CharValue CastToChar() {
			// Keeps the low 16 bits: -1 becomes 65535 and 65601 becomes 65.
			return new CharValue((char)this._value);
		}

		/// <summary>Cast to <see cref="IntValue"/>.</summary>
		public override IntValue CastToInt() {
			// Returns this object, not a copy, so a caller that mutates the result mutates the
			// original.
			return this;
		}

		/// <summary>Cast to <see cref="LongValue"/>.</summary>
		public override LongValue CastToLong() {
			return new LongValue((long)this._value);
		}

		/// <summary>Cast to <see cref="FloatValue"/>.</summary>
		public override FloatValue CastToFloat() {
			// A float holds integers exactly only up to 2^24, so 16777217 becomes 16777216.
			return new FloatValue((float)this._value);
		}

		/// <summary>Cast to <see cref="DoubleValue"/>.</summary>
		public override DoubleValue CastToDouble() {
			// Every int fits a double exactly.
			return new DoubleValue((double)this._value);
		}

		/// <summary>Cast to <see cref="BoolValue"/>.</summary>
		public override BoolValue CastToBool() {
			return new BoolValue(this._value != 0);
		}

		/// <summary>Cast to <see cref="StringValue"/>.</summary>
		public override StringValue CastToString() {
			return new StringValue(this._value.ToString());
		}

		// Operators
		// =========

		/// <summary>Sum with another <see cref="Value"/>.</summary>
		public override Value Plus(Value value) {
			// In an unchecked context overflow wraps: int.MaxValue + 1 becomes int.MinValue.
			return new IntValue(this._value + value.CastToInt().Value);
		}

		/// <summary>Difference with another <see cref="Value"/>.</summary>
		public override Value Minus(Value value) {
			return new IntValue(this._value - value.CastToInt().Value);
		}

		/// <summary>Product with another <see cref="Value"/>.</summary>
		public override Value Multiply(Value value) {
			return new IntValue(this._value * value.CastToInt().Value);
		}

		/// <summary>Quotient with another <see cref="Value"/>.</summary>
		public override Value Divide(Value value) {
			// Division truncates toward zero (-7 / 2 = -3). A zero divisor throws
			// DivideByZeroException, and int.MinValue / -1 throws OverflowException.
			return new IntValue(this._value / value.CastToInt().Value);
		}

		/// <summary>Remainder of division with another <see cref="Value"/>.</summary>
		public override Value Modulo(Value value) {
			// The sign follows the dividend: -7 % 2 = -1. A zero divisor throws
			// DivideByZeroException.
			return new IntValue(this._value % value.CastToInt().Value);
		}

		/// <summary>Negate this <see cref="Value"/>.</summary>
		public override Value Negate() {
			// In an unchecked context int.MinValue negates to itself.
			return new IntValue(-this._value);
		}

		/// <summary>Bitwise AND with another <see cref="Value"/>.</summary>
		public override Value BitwiseAnd(Value value) {
			return new IntValue(this._value & value.CastToInt().Value);
		}

		/// <summary>Bitwise XOR with another <see cref="Value"/>.</summary>
		public override Value BitwiseXor(Value value) {
			return new IntValue(this._value ^ value.CastToInt().Value);
		}

		/// <summary>Bitwise OR with another <see cref="Value"/>.</summary>
		public override Value BitwiseOr(Value value) {
			return new IntValue(this._value | value.CastToInt().Value);
		}

		/// <summary>Bitwise NOT this <see cref="Value"/>.</summary>
		public override Value BitwiseNot() {
			return new IntValue(~this._value);
		}

		// <summary>Shift left by 32-bit <see cref="IntValue"/> <paramref name="value"/>.</summary>
		public override Value ShiftLeft(int value) {
			// The count is masked to 5 bits, so 1 << 33 equals 1 << 1 = 2.
			return new IntValue(this._value << value);
		}

		// <summary>Shift right by 32-bit <see cref="IntValue"/> <paramref name="value"/>.</summary>
		public override Value ShiftRight(int value) {
			// Arithmetic shift keeps the sign: -8 >> 1 = -4.
			return new IntValue(this._value >> value);
		}

		/// <summary>Add another <see cref="Value"/> to this one.</summary>
		public override Value PlusAssign(Value value) {
			// Wraps on overflow just as Plus does.
			this._value += value.CastToInt().Value;
			Modified = true;
			return this;
		}

		/// <summary>Subtract another <see cref="Value"/> from this one.</summary>
		public override Value MinusAssign(Value value) {
			this._value -= value.CastToInt().Value;
			Modified = true;
			return this;
		}

		/// <summary>Multiply this <see cref="Value"/> by another one.</summary>
		public override Value MultiplyAssign(Value value) {
			this._value *= value.CastToInt().Value;
			Modified = true;
			return this;
		}

		/// <summary>Divide this <see cref="Value"/> by another one.</summary>
		public override Value DivideAssign(Value value) {
			this._value /= value.CastToInt().Value;
			Modified = true;
			return this;
		}

		/// <summary>Make this <see cref="Value"/> its own division remainder with another.</summary>
		public override Value ModuloAssign(Value value) {
			this._value %= value.CastToInt().Value;
			Modified = true;
			return this;
		}

		/// <summary>Negate this <see cref="Value"/> in-place.</summary>
		public override Value NegateAssign() {
			// In an unchecked context int.MinValue stays int.MinValue.
			this._value = -this._value;
			Modified = true;
			return this;
		}

		/// <summary>Bitwise AND this <see cref="Value"/> with another own.</summary>
		public override Value BitwiseAndAssign(Value value) {
			this._value &= value.CastToInt().Value;
			Modified = true;
			return this;
		}

		/// <summary>Bitwise XOR this <see cref="Value"/> with another own.</summary>
		public override Value BitwiseXorAssign(Value value) {
			this._value ^= value.CastToInt().Value;
			Modified = true;
			return this;
		}

		/// <summary>Bitwise OR this <see cref="Value"/> with another own.</summary>
		public override Value BitwiseOrAssign(Value value) {
			this._value |= value.CastToInt().Value;
			Modified = true;
			return this;
		}

		/// <summary>Bitwise NOT this <see cref="Value"/> in-place.</summary>
		public override Value BitwiseNotAssign() {
			this._value = ~this._value;
			Modified = true;
			return this;
		}

		/// <summary>Shift this <see cref="IntValue"/> left by 32-bit <see cref="IntValue"/> <paramref name="value"/>.</summary>
		public override Value ShiftLeftAssign(int value) {
			this._value <<= value;
			Modified = true;
			return this;
		}

		/// <summary>Shift this <see cref="IntValue"/> right by 32-bit <see cref="IntValue"/> <paramref name="value"/>.</summary>
		public override Value ShiftRightAssign(int value) {
			this._value >>= value;
			Modified = true;
			return this;
		}

		/// <summary>Increment this <see cref="IntValue"/>.</summary>
		/// <remarks>As this is a prefix operator it modifies and returns this.</remarks>
		public override Value PrefixIncrement() {
			++this._value;
			Modified = true;
			return this;
		}

		/// <summary>Decrement this <see cref="IntValue"/>.</summary>
		/// <remarks>As this is a prefix operator it modifies and returns this</remarks>
		public override Value PrefixDecrement() {
			--this._value;
			Modified = true;
			return this;
		}

		/// <summary>Increment this <see cref="IntValue"/>.</summary>
		/// <remarks>As this is a postfix operator, this one returns a copy.</remarks>
		public override Value PostfixIncrement() {
			// The clone is taken before the increment, so it holds the old value and is not
			// flagged as Modified.
			Value copy = this.Clone() as Value;
			++this._value;
			Modified = true;
			return copy;
		}

		/// <summary>Decrement this <see cref="IntValue"/>.</summary>
		/// <remarks>As this is a postfix operator, this one returns a copy.</remarks>
		public override Value PostfixDecrement() {
			Value copy = this.Clone() as Value;
			--this._value;
			Modified = true;
			return copy;
		}

		// Evaluation
		// ==========

		/// <summary>See whether this <see cref="IntValue"/> equals another <see cref="Value"/> as a two's complement binary.</summary>
		public override bool Equals(Value value) {
			try {
				// Any exception from the cast, including a null argument, yields false instead of
				// propagating.
				return (this._value == value.CastToInt().Value);
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>See whether this <see cref="IntValue"/> is less than another <see cref="Value"/> as a two's complement binary.</summary>
		public override bool IsLessThan(Value value) {
			try {
				// Unconvertible input gives false here and also in IsGreaterThan, so neither
				// ordering holds for it.
				return IsLessThan(value.CastToInt().Value);
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>See whether this <see cref="IntValue"/> is less than a <see cref="int"/>.</summary>
		public bool IsLessThan(int value) {
			return (this._value < value);
		}

		/// <summary>See whether this <see cref="IntValue"/> is greater than another <see cref="Value"/> as a two's complement binary.</summary>
		public override bool IsGreaterThan(Value value) {
			try {
				return IsGreaterThan(value.CastToInt().Value);
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>See whether this <see cref="IntValue"/> is greater than a <see cref="int"/>.</summary>
		public bool IsGreaterThan(int value) {
			return (this._value > value);
		}

		// Reporting
		// =========

		/// <summary>Format this <see cref="IntValue"/> as a decimal number.</summary>
		public override string ToString() {
			return string.Format("{0}", this._value);
		}

		/// <summary>Format this <see cref="IntValue"/> with a numeric format string.</summary>
		public override string ToString(string format) {
			// A null or empty format falls back to plain decimal; a format int does not accept
			// throws FormatException.
			return string.IsNullOrEmpty(format)
				? ToString()
				: this._value.ToString(format);
		}

		/// <summary>Format this <see cref="IntValue"/> as specified.</summary>
		public override string FormatString(string format) {
			// The format must reference argument {0}; a null format throws ArgumentNullException.
			return string.Format(format, this._value);
		}
	}
}
