/*
 * Gives scripts a set of math functions and constants, each a nested Function subclass that AddTo
 * registers in a Container. At evaluation each function pops its arguments from the
 * EvaluatorStack, last argument first, and returns a new Value built from a System.Math or
 * System.Double result. Most functions take Doubles and return a Double. abs, max and min keep Int
 * or Long results when their arguments allow it, GetRandom returns an Int and IsNaN returns a
 * Bool. Each Description getter builds fresh parameter and return metadata on every read, and all
 * GetRandom calls draw from one shared static Random.
 */
using System;

namespace Scripting
{
	/// <summary>
	/// Math functions.
	/// </summary>
	public class MathFunctions
	{	
		/// <summary>
		/// Add functions to container.
		/// </summary>
		public static void AddTo(Container container)
		{
			// Adds one new instance of each of the 25 nested function classes. The name each
			// carries is the first argument of its base constructor call, and the casing differs
			// between functions: "PI" and "E" are upper case, "sin" and "abs" lower case, "ToDeg"
			// and "GetRandom" mixed.
			container.AddIdentifier(new Pi());
			container.AddIdentifier(new E());
			container.AddIdentifier(new Abs());
			container.AddIdentifier(new Max());
			container.AddIdentifier(new Min());
			container.AddIdentifier(new Sqrt());
			container.AddIdentifier(new Sin());
			container.AddIdentifier(new Cos());
			container.AddIdentifier(new Tan());
			container.AddIdentifier(new Asin());
			container.AddIdentifier(new Acos());
			container.AddIdentifier(new Atan());
			container.AddIdentifier(new ToDeg());
			container.AddIdentifier(new ToRad());
			container.AddIdentifier(new Sinh());
			container.AddIdentifier(new Cosh());
			container.AddIdentifier(new Tanh());
			container.AddIdentifier(new Log());
			container.AddIdentifier(new Log10());
			container.AddIdentifier(new Exp());
			container.AddIdentifier(new Pow());
			container.AddIdentifier(new Round());
			container.AddIdentifier(new GetRandom());
			container.AddIdentifier(new NaN());
			container.AddIdentifier(new IsNaN());
		}

		/// <summary>
		/// Scripting function for Math.PI.
		/// </summary>
		public class Pi : Function
		{
			/// <summary>
			/// Pi, E and NaN override neither ArgumentCount nor Description, so both come from the
			/// base Function class.
			/// </summary>
			public Pi() : base("PI", Value.Types.Double)
			{
			}
		
			/// <summary>
			/// True because GetValue reads nothing from the stack and gives the same number on
			/// every call.
			/// </summary>
			public override bool IsConstant()
			{
				return true;
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Builds a new Double on each call instead of handing out one shared instance.
				return new Double(System.Math.PI);
			}
		}

		/// <summary>
		/// Scripting function for Math.E.
		/// </summary>
		public class E : Function
		{
			public E() : base("E", Value.Types.Double)
			{
			}
		
			/// <summary>
			/// Constant for the same reason as PI: no stack access and a fixed result.
			/// </summary>
			public override bool IsConstant()
			{
				return true;
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				return new Double(System.Math.E);
			}
		}

		/// <summary>
		/// Scripting function for Math.Abs.
		/// </summary>
		public class Abs : Function
		{
			public Abs() : base("abs", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			/// <summary>
			/// Pops the argument as a raw Value so that its runtime type chooses the result type.
			/// An Int -7 yields Int 7, a Long stays Long, and a Double -7.5 yields Double 7.5.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				Value val1 = stack.PopValue();

				switch (val1.Type)
				{
					case Value.Types.Int:
						// System.Math.Abs throws OverflowException for int.MinValue because its
						// positive counterpart does not fit in an int. The Long branch below
						// behaves the same way for long.MinValue.
						return new Scripting.Int(System.Math.Abs((val1 as Scripting.Int).Value));

					case Value.Types.Long:
						return new Scripting.Long(System.Math.Abs((val1 as Scripting.Long).Value));

					default:
						// Covers every remaining type as far as CastToDouble accepts it, so the
						// result here is always a Double.
						return new Scripting.Double(System.Math.Abs(val1.CastToDouble().Value));
				}
			}
		
			/// <summary>
			/// The parameter is declared as Double and the return as this.Type, which the
			/// constructor set to Double. The text therefore spells out the Int and Long cases that
			/// GetValue actually returns.
			/// </summary>
			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the absolute value of the given parameter.\n" +
						"Contrary to the Double return type:\n" +
						"- If the parameter is Int, the return type is Int\n" +
						"- If the parameter is Long, the return type is Long\n" +
						"- In all other cases, the return type is Double", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("absValue", this.Type, "the absolute value of the given parameter"));
				}
			}
		}
		
		/// <summary>
		/// Scripting function for Math.Max.
		/// </summary>
		public class Max : Function
		{
			public Max() : base("max", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 2;
				}
			}

			/// <summary>
			/// Pops the second argument first because it lies on top of the stack. The order makes
			/// no difference for max, but the same pattern matters for pow, round and GetRandom.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				Value val2 = stack.PopValue();
				Value val1 = stack.PopValue();

				// The as-casts return null for other types, so the Int path needs both operands to
				// be Int. A mix such as Int 3 and Long 5 fails both tests and returns Double 5.
				if (val1 as Scripting.Int != null && val2 as Scripting.Int != null)
				{
					return new Scripting.Int(System.Math.Max((val1 as Scripting.Int).Value, (val2 as Scripting.Int).Value));
				}
				else if (val1 as Scripting.Long != null && val2 as Scripting.Long != null)
				{
					return new Scripting.Long(System.Math.Max((val1 as Scripting.Long).Value, (val2 as Scripting.Long).Value));
				}
				else
				{
					// Both values go through CastToDouble, and System.Math.Max returns NaN if
					// either of them is NaN.
					return new Scripting.Double(System.Math.Max(val1.CastToDouble().Value, val2.CastToDouble().Value));
				}
			}
		
			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the biggest value of the given two parameters.\n" +
						"Contrary to the Double return type:\n" +
						"- If both parameters are Int, the return type is Int\n" +
						"- If both parameters are Long, the return type is Long\n" +
						"- In all other cases, the return type is Double", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value1", Value.Types.Double, "parameter 1"),
							new FunctionDescription.Parameter("value2", Value.Types.Double, "parameter 2"),
						},
						new FunctionDescription.Parameter("maxValue", this.Type, "the biggest value of the given two parameters"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Min.
		/// </summary>
		public class Min : Function
		{
			public Min() : base("min", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 2;
				}
			}

			/// <summary>
			/// Mirrors Max in pop order and in the Int, Long or Double choice. min of Int 2 and Int
			/// 9 is Int 2, and min of Int 2 and Double 1.5 is Double 1.5.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				Value val2 = stack.PopValue();
				Value val1 = stack.PopValue();

				if (val1 as Scripting.Int != null && val2 as Scripting.Int != null)
				{
					return new Scripting.Int(System.Math.Min((val1 as Scripting.Int).Value, (val2 as Scripting.Int).Value));
				}
				else if (val1 as Scripting.Long != null && val2 as Scripting.Long != null)
				{
					return new Scripting.Long(System.Math.Min((val1 as Scripting.Long).Value, (val2 as Scripting.Long).Value));
				}
				else
				{
					return new Scripting.Double(System.Math.Min(val1.CastToDouble().Value, val2.CastToDouble().Value));
				}
			}
		
			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the smallest value of the given two parameters.\n" +
						"Contrary to the Double return type:\n" +
						"- If both parameters are Int, the return type is Int\n" +
						"- If both parameters are Long, the return type is Long\n" +
						"- In all other cases, the return type is Double", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value1", Value.Types.Double, "parameter 1"),
							new FunctionDescription.Parameter("value2", Value.Types.Double, "parameter 2"),
						},
						new FunctionDescription.Parameter("minValue", this.Type, "the smallest value of the given two parameters"));
				}
			}
		}
		
		/// <summary>
		/// Scripting function for Math.Sqrt.
		/// </summary>
		public class Sqrt : Function
		{
			public Sqrt() : base("sqrt", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			/// <summary>
			/// PopDouble hands over the single argument as a Double.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				// sqrt(9) gives 3. System.Math.Sqrt returns NaN for negative input, so sqrt(-4)
				// gives NaN and raises no error.
				return new Double(System.Math.Sqrt(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the square root of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("sqrtValue", this.Type, "the square root of the given parameter"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Sin.
		/// </summary>
		public class Sin : Function
		{
			public Sin() : base("sin", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// The argument is in radians, so sin(ToRad(30)) gives about 0.5.
				return new Double(System.Math.Sin(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the sinus of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("sinValue", this.Type, "the sinus of the given parameter"));
				}
			}
		}
		
		/// <summary>
		/// Scripting function for Math.Cos.
		/// </summary>
		public class Cos : Function
		{
			public Cos() : base("cos", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Radians in, so cos(0) gives 1 and cos(PI) gives -1.
				return new Double(System.Math.Cos(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the cosinus of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("cosValue", this.Type, "the cosinus of the given parameter"));
				}
			}
		}
		
		/// <summary>
		/// Scripting function for Math.Tan.
		/// </summary>
		public class Tan : Function
		{
			public Tan() : base("tan", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Radians in. Near odd multiples of pi/2 the result is huge but finite, because
				// pi/2 cannot be stored exactly as a double.
				return new Double(System.Math.Tan(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the tangens of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("tanValue", this.Type, "the tangens of the given parameter"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Asin.
		/// </summary>
		public class Asin : Function
		{
			public Asin() : base("asin", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Returns radians between -pi/2 and pi/2. Inputs outside -1 to 1 give NaN.
				return new Double(System.Math.Asin(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the arcsinus of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("asinValue", this.Type, "the arcsinus of the given parameter"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Acos.
		/// </summary>
		public class Acos : Function
		{
			public Acos() : base("acos", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Returns radians between 0 and pi. Inputs outside -1 to 1 give NaN.
				return new Double(System.Math.Acos(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the arccosinus of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("acosValue", this.Type, "the arccosinus of the given parameter"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Atan.
		/// </summary>
		public class Atan : Function
		{
			public Atan() : base("atan", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Returns radians between -pi/2 and pi/2. Only one argument is taken, so the
				// quadrant of an x/y pair cannot be recovered here.
				return new Double(System.Math.Atan(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the arctangens of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("atanValue", this.Type, "the arctangens of the given parameter"));
				}
			}
		}

		/// <summary>
		/// Scripting function converting radians to degrees.
		/// </summary>
		public class ToDeg : Function
		{
			public ToDeg() : base("ToDeg", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Multiplies before dividing: PI gives PI * 180 / PI = 180, and 1 radian gives
				// about 57.2958.
				return new Double(stack.PopDouble().Value * 180 / System.Math.PI);
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Converts radians (rad) to degrees (deg).", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("radValue", Value.Types.Double, "the radians value")
						},
						new FunctionDescription.Parameter("degValue", this.Type, "the degrees value"));
				}
			}
		}

		/// <summary>
		/// Scripting function converting degrees to radians.
		/// </summary>
		public class ToRad : Function
		{
			public ToRad() : base("ToRad", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Inverse of ToDeg: 180 gives 180 * PI / 180 = PI, and 90 gives about 1.5708.
				return new Double(stack.PopDouble().Value * System.Math.PI / 180);
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Converts degrees (deg) to radians (rad).", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("degValue", Value.Types.Double, "the degrees value")
						},
						new FunctionDescription.Parameter("radValue", this.Type, "the radians value"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Sinh.
		/// </summary>
		public class Sinh : Function
		{
			public Sinh() : base("sinh", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Grows exponentially and overflows to positive or negative infinity once the
				// magnitude of the argument passes about 710.
				return new Double(System.Math.Sinh(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the sinus hyperbolicus of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("sinhValue", this.Type, "the sinus hyperbolicus of the given parameter"));
				}
			}
		}
		
		/// <summary>
		/// Scripting function for Math.Cosh.
		/// </summary>
		public class Cosh : Function
		{
			public Cosh() : base("cosh", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Never below 1 for finite input, and overflows to positive infinity past the same
				// magnitude as sinh.
				return new Double(System.Math.Cosh(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the cosinus hyperbolicus of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("coshValue", this.Type, "the cosinus hyperbolicus of the given parameter"));
				}
			}
		}
		
		/// <summary>
		/// Scripting function for Math.Tanh.
		/// </summary>
		public class Tanh : Function
		{
			public Tanh() : base("tanh", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Stays between -1 and 1 for finite input and approaches those bounds quickly, so
				// tanh(20) already rounds to 1.
				return new Double(System.Math.Tanh(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the tangens hyperbolicus of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("tanhValue", this.Type, "the tangens hyperbolicus of the given parameter"));
				}
			}
		}
		
		/// <summary>
		/// Scripting function for Math.Log.
		/// </summary>
		public class Log : Function
		{
			public Log() : base("log", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Natural logarithm: log(E) gives 1, zero gives negative infinity and negative
				// input gives NaN.
				return new Double(System.Math.Log(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the natural (base e) logarithm of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("logValue", this.Type, "the natural (base e) logarithm of the given parameter"));
				}
			}
		}
		
		/// <summary>
		/// Scripting function for Math.Log10.
		/// </summary>
		public class Log10 : Function
		{
			public Log10() : base("log10", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// log10(1000) gives 3. Zero and negative inputs follow the same infinity and NaN
				// rules as log.
				return new Double(System.Math.Log10(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns the base 10 logarithm of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("log10Value", this.Type, "the base 10 logarithm of the given parameter"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Exp.
		/// </summary>
		public class Exp : Function
		{
			public Exp() : base("exp", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// exp(1) equals the E constant, and arguments above about 709.78 overflow to
				// positive infinity.
				return new Double(System.Math.Exp(stack.PopDouble().Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns e raised to the specified power of the given parameter.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("expValue", this.Type, "e raised to the specified power of the given parameter"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Pow.
		/// </summary>
		public class Pow : Function
		{
			public Pow() : base("pow", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 2;
				}
			}

			/// <summary>
			/// Pops y before x because the base was pushed first. pow(2, 10) pops 10, then 2, and
			/// returns Double 1024.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				Double val2 = stack.PopDouble();
				Double val1 = stack.PopDouble();
				
				// System.Math.Pow returns NaN for a negative base with a non-integer exponent,
				// such as pow(-8, 1/3.0).
				return new Double(System.Math.Pow(val1.Value, val2.Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns x raised to power y.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("x", Value.Types.Double, "the base value"),
							new FunctionDescription.Parameter("y", Value.Types.Double, "the power value")
						},
						new FunctionDescription.Parameter("powValue", this.Type, "x raised to power y"));
				}
			}
		}

		/// <summary>
		/// Scripting function for Math.Round.
		/// </summary>
		public class Round : Function
		{
			public Round() : base("round", Value.Types.Double)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 2;
				}
			}

			/// <summary>
			/// The digits argument is on top of the stack, so it is popped first and must arrive as
			/// an Int through PopInt.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				Int digits = stack.PopInt();
				Double val1 = stack.PopDouble();
				
				// Midpoints round to the nearest even digit by default, so round(2.5, 0) gives 2
				// and round(3.5, 0) gives 4. A digit count outside 0 to 15 makes System.Math.Round
				// throw ArgumentOutOfRangeException.
				return new Double(System.Math.Round(val1.Value, digits.Value));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Rounds the given value to the given number of digits.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the value"),
							new FunctionDescription.Parameter("digits", Value.Types.Int, "the number of digits")
						},
						new FunctionDescription.Parameter("roundValue", this.Type, "the rounded value"));
				}
			}
		}

		/// <summary>
		/// Scripting function for a 'random' number generator.
		/// </summary>
		public class GetRandom : Function
		{
			/// <summary>
			/// Declared with Int as its type, unlike the Double-typed functions around it.
			/// </summary>
			public GetRandom() : base("GetRandom", Value.Types.Int)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 2;
				}
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// Max is popped before min because it was the second argument.
				int intMax = stack.PopInt().Value;
				int intMin = stack.PopInt().Value;
				// Random.Next(min, max) includes min and excludes max, so GetRandom(1, 7) returns
				// 1 to 6. Equal bounds return min, and min greater than max throws
				// ArgumentOutOfRangeException. TheRandom is a single static generator shared by
				// every call and seeded once from DateTime.Now.Ticks truncated to int.
				return new Int(TheRandom.Next(intMin, intMax));
			}

			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Returns a random Int value in the given min/max range.", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("min", Value.Types.Int, "the lower bound for the range"),
							new FunctionDescription.Parameter("max", Value.Types.Int, "the upper bound for the range")
						},
						new FunctionDescription.Parameter("randomValue", this.Type, "a random Int value in the given min/max range"));
				}
			}
		}

		/// <summary>
		/// Scripting function for a Double.NaN.
		/// </summary>
		public class NaN : Function
		{
			public NaN() : base("NaN", Value.Types.Double)
			{
			}
		
			/// <summary>
			/// Constant like PI: it reads no stack values and always yields NaN.
			/// </summary>
			public override bool IsConstant()
			{
				return true;
			}

			public override Value GetValue(EvaluatorStack stack)
			{
				// A double NaN is unequal to every double, itself included, which is why the IsNaN
				// function below exists as a separate test.
				return new Double(System.Double.NaN);
			}
		}
		
		/// <summary>
		/// Scripting function for a Double.IsNaN.
		/// </summary>
		public class IsNaN : Function
		{
			public IsNaN() : base("IsNaN", Value.Types.Bool)
			{
			}
		
			public override int ArgumentCount
			{
				get
				{
					return 1;
				}
			}

			/// <summary>
			/// Returns a Bool instead of a Double. Only NaN gives true; positive and negative
			/// infinity give false.
			/// </summary>
			public override Value GetValue(EvaluatorStack stack)
			{
				return new Bool(System.Double.IsNaN(stack.PopDouble().Value));
			}
			
			public override FunctionDescription Description
			{ 
				get
				{ 
					return new FunctionDescription(this, 
						"Find out if the given double value is not a number (a NaN).", 
						new System.Collections.Generic.List<FunctionDescription.Parameter>() 
						{ 
							new FunctionDescription.Parameter("value", Value.Types.Double, "the parameter")
						},
						new FunctionDescription.Parameter("isNaN", this.Type, "the answer"));
				}
			}
		}
		
		/// <summary>
		/// 'Random' number generator.
		/// </summary>
		private static System.Random TheRandom = new System.Random((int)System.DateTime.Now.Ticks);
	}

}
