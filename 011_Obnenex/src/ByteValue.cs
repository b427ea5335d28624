using System;

namespace Obnenex {
	/// <summary>Simplify working with bytes as variables.</summary>
	public class ByteValue : Value {
		// Construction
		// ============

		/// <summary>Construct a <see cref="ByteValue"/> with the default <see cref="Value"/> of 0.</summary>
		public ByteValue() {
		}

		/// <summary>Construct a <see cref="ByteValue"/> by assigning another <see cref="Value"/>.</summary>
		public ByteValue(Value value)
			: base()
		{
			// Assign always sets Modified, so it is cleared afterwards to leave a newly built
			// value unmodified.
			Assign(value);
			Modified = false;
		}

		/// <summary>Construct a <see cref="ByteValue"/> with a specified <see cref="System.Byte"/></summary>
		public ByteValue(byte value) {
			// Writes the field directly rather than through the Value setter, so Modified is not
			// set.
			this._value = value;
		}

		/// <summary>Construct a <see cref="ByteValue"/> from a <see cref="System.String"/>.</summary>
		public ByteValue(string valueString)
			: base()
		{
			Assign(valueString);
			Modified = false;
		}

		/// <summary>Clone a <see cref="ByteValue"/>.</summary>
		public override System.Object Clone() {
			// Uses the byte constructor, so the clone is never flagged as Modified.
			return new ByteValue(this._value);
		}

		private byte _value = 0;

		/// <summary>Access this <see cref="ByteValue"/>'s stored value.</summary>
		public byte Value {
			// Byte accessors
			// ==============
			set {
				this._value = value;
				Modified = true;
			}
			get { return this._value; }
		}

		/// <summary>Type identification.</summary>
		public override Types Type {
			get { return Types.ByteValue; }
		}

		/// <summary>Overloaded check for evaluative properties.</summary>
		public override bool IsNumerical() {
			return true;
		}

		// Assignment
		// ==========

		/// <summary>Assign the value of another <see cref="Value"/> to this one.</summary>
		/// <exception cref="System.Exception">Cannot cast value to <see cref="System.Byte"/>.</exception>
		public override Value Assign(Value value) {
			// When value is a ByteValue this returns that same object, so assigning a value to
			// itself still works.
			ByteValue byteReference = value.CastToByte();
			if (byteReference == null) {
				throw new Exception(CantCast);
			}

			// Copies the field rather than keeping the reference, so later changes to the source
			// do not reach this value.
			this._value = byteReference._value;
			Modified = true;
			return this;
		}

		/// <summary>Assign the value of a <see cref="System.String"/> to this <see cref="Value"/>.</summary>
		/// <exception cref="System.Exception">String cannot be parsed as byte.</exception>
		public override Value Assign(string valueString) {
			// On failure TryParse has already written 0 into _value, so the previous value is lost
			// before the exception is thrown.
			if (!byte.TryParse(valueString, out this._value)) {
				throw new Exception(InvalidString);
			}
			Modified = true;
			return this;
		}

		// Casting
		// =======

		/// <summary>Cast to <see cref="ByteValue"/>.</summary>
		public override ByteValue CastToByte() {
			// Returns this object, not a copy, so a caller that mutates the result mutates the
			// original.
			return this;
		}

		/// <summary>Cast to <see cref="CharValue"/>.</summary>
		public override CharValue CastToChar() {
			return new CharValue((char)this._value);
		}

		/// <summary>Cast to <see cref="IntValue"/>.</summary>
		public override IntValue CastToInt() {
			return new IntValue((int)this._value);
		}

		/// <summary>Cast to <see cref="LongValue"/>.</summary>
		public override LongValue CastToLong() {
			return new LongValue((long)this._value);
		}

		/// <summary>Cast to <see cref="FloatValue"/>.</summary>
		public override FloatValue CastToFloat() {
			return new FloatValue((float)this._value);
		}

		/// <summary>Cast to <see cref="DoubleValue"/>.</summary>
		public override DoubleValue CastToDouble() {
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
			// The sum is computed as int and then cut to 8 bits, so it wraps modulo 256: 200 + 100
			// = 300 becomes 44.
			return new ByteValue((byte)(this._value + value.CastToByte().Value));
		}

		/// <summary>Difference with another <see cref="Value"/>.</summary>
		public override Value Minus(Value value) {
			// Wraps below zero: 5 - 10 = -5 becomes 251.
			return new ByteValue((byte)(this._value - value.CastToByte().Value));
		}

		/// <summary>Product with another <see cref="Value"/>.</summary>
		public override Value Multiply(Value value) {
			// Wraps on overflow: 16 * 16 = 256 becomes 0.
			return new ByteValue((byte)(this._value * value.CastToByte().Value));
		}

		/// <summary>Quotient with another <see cref="Value"/>.</summary>
		public override Value Divide(Value value) {
			// Integer division truncates (7 / 2 = 3), and a divisor that casts to 0 throws
			// DivideByZeroException.
			return new ByteValue((byte)(this._value / value.CastToByte().Value));
		}

		/// <summary>Remainder of division with another <see cref="Value"/>.</summary>
		public override Value Modulo(Value value) {
			// A divisor that casts to 0 throws DivideByZeroException.
			return new ByteValue((byte)(this._value % value.CastToByte().Value));
		}

		/// <summary>Negate this <see cref="Value"/>.</summary>
		public override Value Negate() {
			// Negation happens on the int promotion, so 1 becomes -1 and then 255; 0 stays 0.
			return new ByteValue((byte)(-this._value));
		}

		/// <summary>Bitwise AND with another <see cref="Value"/>.</summary>
		public override Value BitwiseAnd(Value value) {
			return new ByteValue((byte)(this._value & value.CastToByte().Value));
		}

		/// <summary>Bitwise XOR with another <see cref="Value"/>.</summary>
		public override Value BitwiseXor(Value value) {
			return new ByteValue((byte)(this._value ^ value.CastToByte().Value));
		}

		/// <summary>Bitwise OR with another <see cref="Value"/>.</summary>
		public override Value BitwiseOr(Value value) {
			return new ByteValue((byte)(this._value | value.CastToByte().Value));
		}

		/// <summary>Bitwise NOT this <see cref="Value"/>.</summary>
		public override Value BitwiseNot() {
			// The complement is taken on the int promotion, so ~5 = -6 is cut to 250 and ~0 to
			// 255.
			return new ByteValue((byte)(~this._value));
		}

		// <summary>Shift left by 32-bit <see cref="IntValue"/> <paramref name="value"/>.</summary>
		public override Value ShiftLeft(int value) {
			// The shift happens on int with the count masked to 5 bits, so 1 << 8 = 256 becomes 0,
			// and a count of 32 shifts by 0.
			return new ByteValue((byte)(this._value << value));
		}

		// <summary>Shift right by 32-bit <see cref="IntValue"/> <paramref name="value"/>.</summary>
		public override Value ShiftRight(int value) {
			// The promoted int is never negative, so vacated high bits are always zero.
			return new ByteValue((byte)(this._value >> value));
		}

		/// <summary>Add another <see cref="Value"/> to this one.</summary>
		public override Value PlusAssign(Value value) {
			// The compound operator casts back to byte implicitly, so it wraps exactly as Plus
			// does.
			this._value += value.CastToByte().Value;
			Modified = true;
			return this;
		}

		/// <summary>Subtract another <see cref="Value"/> from this one.</summary>
		public override Value MinusAssign(Value value) {
			this._value -= value.CastToByte().Value;
			Modified = true;
			return this;
		}

		/// <summary>Multiply this <see cref="Value"/> by another one.</summary>
		public override Value MultiplyAssign(Value value) {
			this._value *= value.CastToByte().Value;
			Modified = true;
			return this;
		}

		/// <summary>Divide this <see cref="Value"/> by another one.</summary>
		public override Value DivideAssign(Value value) {
			this._value /= value.CastToByte().Value;
			Modified = true;
			return this;
		}

		/// <summary>Make this <see cref="Value"/> its own division remainder with another.</summary>
		public override Value ModuloAssign(Value value) {
			this._value %= value.CastToByte().Value;
			Modified = true;
			return this;
		}

		/// <summary>Negate this <see cref="Value"/> in-place.</summary>
		public override Value NegateAssign() {
			this._value = (byte)(-this._value);
			Modified = true;
			return this;
		}

		/// <summary>Bitwise AND this <see cref="Value"/> with another own.</summary>
		public override Value BitwiseAndAssign(Value value) {
			this._value &= value.CastToByte().Value;
			Modified = true;
			return this;
		}

		/// <summary>Bitwise XOR this <see cref="Value"/> with another own.</summary>
		public override Value BitwiseXorAssign(Value value) {
			this._value ^= value.CastToByte().Value;
			Modified = true;
			return this;
		}

		/// <summary>Bitwise OR this <see cref="Value"/> with another own.</summary>
		public override Value BitwiseOrAssign(Value value) {
			this._value |= value.CastToByte().Value;
			Modified = true;
			return this;
		}

		/// <summary>Bitwise NOT this <see cref="Value"/> in-place.</summary>
		public override Value BitwiseNotAssign() {
			this._value = (byte)(~this._value);
			Modified = true;
			return this;
		}

		/// <summary>Shift this <see cref="ByteValue"/> left by 32-bit <see cref="IntValue"/> <paramref name="value"/>.</summary>
		public override Value ShiftLeftAssign(int value) {
			// The shift runs on int and is cut back to 8 bits: 128 << 1 becomes 0.
			this._value <<= value;
			Modified = true;
			return this;
		}

		/// <summary>Shift this <see cref="ByteValue"/> right by 32-bit <see cref="IntValue"/> <paramref name="value"/>.</summary>
		public override Value ShiftRightAssign(int value) {
			this._value >>= value;
			Modified = true;
			return this;
		}

		/// <summary>Increment this <see cref="ByteValue"/>.</summary>
		/// <remarks>As this is a prefix operator it modifies and returns this.</remarks>
		public override Value PrefixIncrement() {
			// Wraps from 255 to 0.
			++this._value;
			Modified = true;
			return this;
		}

		/// <summary>Decrement this <see cref="ByteValue"/>.</summary>
		/// <remarks>As this is a prefix operator it modifies and returns this</remarks>
		public override Value PrefixDecrement() {
			// Wraps from 0 to 255.
			--this._value;
			Modified = true;
			return this;
		}

		/// <summary>Increment this <see cref="ByteValue"/>.</summary>
		/// <remarks>As this is a postfix operator, this one returns a copy.</remarks>
		public override Value PostfixIncrement() {
			// The clone is taken before the increment, so it holds the old value and is not
			// flagged as Modified.
			Value copy = this.Clone() as Value;
			++this._value;
			Modified = true;
			return copy;
		}

		/// <summary>Decrement this <see cref="ByteValue"/>.</summary>
		/// <remarks>As this is a postfix operator, this one returns a copy.</remarks>
		public override Value PostfixDecrement() {
			Value copy = this.Clone() as Value;
			--this._value;
			Modified = true;
			return copy;
		}

		// Evaluation
		// ==========

		/// <summary>See whether this <see cref="ByteValue"/> equals another <see cref="Value"/> as a two's complement binary.</summary>
		public override bool Equals(Value value) {
			try {
				// Any exception from the cast, including a null argument, yields false. Because
				// the other side is cast to byte first, an IntValue holding 300 equals a ByteValue
				// holding 44.
				return (this._value == value.CastToByte().Value);
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>See whether this <see cref="ByteValue"/> is less than another <see cref="Value"/> as a two's complement binary.</summary>
		public override bool IsLessThan(Value value) {
			try {
				// Unconvertible input gives false here and also in IsGreaterThan, so neither
				// ordering holds for it.
				return IsLessThan(value.CastToByte().Value);
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>See whether this <see cref="ByteValue"/> is less than a <see cref="byte"/>.</summary>
		public bool IsLessThan(byte value) {
			return (this._value < value);
		}

		/// <summary>See whether this <see cref="ByteValue"/> is greater than another <see cref="Value"/> as a two's complement binary.</summary>
		public override bool IsGreaterThan(Value value) {
			try {
				return IsGreaterThan(value.CastToByte().Value);
			}
			catch (Exception) {
				return false;
			}
		}

		/// <summary>See whether this <see cref="ByteValue"/> is greater than a <see cref="byte"/>.</summary>
		public bool IsGreaterThan(byte value) {
			return (this._value > value);
		}

		// Reporting
		// =========

		/// <summary>Format this <see cref="ByteValue"/> as a decimal number.</summary>
		public override string ToString() {
			return string.Format("{0}", this._value);
		}

		/// <summary>Format this <see cref="ByteValue"/> with a numeric format string.</summary>
		public override string ToString(string format) {
			// A null or empty format falls back to plain decimal; a format byte does not accept
			// throws FormatException.
			return string.IsNullOrEmpty(format)
				? ToString()
				: this._value.ToString(format);
		}

		/// <summary>Format this <see cref="ByteValue"/> as specified.</summary>
		public override string FormatString(string format) {
			// The format must reference argument {0}; a null format throws ArgumentNullException.
			return string.Format(format, this._value);
		}
	}
}
