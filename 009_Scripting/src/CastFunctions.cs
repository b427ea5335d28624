using System;
using System.Collections.Generic;
using System.Net;

namespace Scripting
{
	/// <summary>
	/// Various cast functions provided by \scite{CastFunctions}.
	/// </summary>
	public class CastFunctions
	{
		/// <summary>
		/// Add cast functions to the container
		/// </summary>
		/// <param name="container">The container</param>
		public static void AddTo(Container container)
		{
			// Every built-in here is registered by name, and a name that is already declared
			// throws, so these names must stay unique across all the built-in groups.
			container.AddIdentifier(new False());
			container.AddIdentifier(new True());
			container.AddIdentifier(new CastToByte());
			container.AddIdentifier(new CastToChar());
			container.AddIdentifier(new CastToInt());
			container.AddIdentifier(new CastToLong());
			container.AddIdentifier(new CastToFloat());
			container.AddIdentifier(new CastToDouble());
			container.AddIdentifier(new CastToBool());
			container.AddIdentifier(new CastToString());
			container.AddIdentifier(new CastToIPAddress());
			container.AddIdentifier(new CastToDateTime());
			container.AddIdentifier(new CastToTimeSpan());
			container.AddIdentifier(new ToString());
			container.AddIdentifier(new ToStringList());
		}

		/// <summary>
		/// The false() constant
		/// </summary>
		public class False : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public False() : base("false", Value.Types.Bool) { }
			/// <summary>
			/// Return true
			/// </summary>
			/// <returns>True</returns>
			public override bool IsConstant()
			{
				return true;
			}
			/// <summary>
			/// Get false
			/// </summary>
			/// <param name="stack">The evaluator stack</param>
			/// <returns>False</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				return new Bool(false);
			}
		}
		/// <summary>
		/// The true() function
		/// </summary>
		public class True : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public True() : base("true", Value.Types.Bool) { }
			/// <summary>
			/// Return true
			/// </summary>
			/// <returns>True</returns>
			public override bool IsConstant()
			{
				return true;
			}
			/// <summary>
			/// Get true
			/// </summary>
			/// <param name="stack">The evaluator stack</param>
			/// <returns>True</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				return new Bool(true);
			}
		}
		/// <summary>
		/// The cast to byte() function
		/// </summary>
		public class CastToByte : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToByte() : base("CastToByte", Value.Types.Byte) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// Any failure to convert the popped value gives Void instead of an error, so
				// scripts have to check the result type.
				try
				{
					return stack.PopByte();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to byte.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to char() function
		/// </summary>
		public class CastToChar : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToChar() : base("CastToChar", Value.Types.Char) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// As with the other casts, a failed conversion returns Void instead of throwing.
				try
				{
					return stack.PopChar();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to char.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to int() function
		/// </summary>
		public class CastToInt : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToInt() : base("CastToInt", Value.Types.Int) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A failed conversion, such as an out-of-range or non-numeric value, returns Void.
				try
				{
					return stack.PopInt();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to int.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to long() function
		/// </summary>
		public class CastToLong : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToLong() : base("CastToLong", Value.Types.Long) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A failed conversion returns Void instead of throwing.
				try
				{
					return stack.PopLong();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to long.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to float() function
		/// </summary>
		public class CastToFloat : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToFloat() : base("CastToFloat", Value.Types.Float) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A failed conversion returns Void instead of throwing.
				try
				{
					return stack.PopFloat();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to float.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to double() function
		/// </summary>
		public class CastToDouble : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToDouble() : base("CastToDouble", Value.Types.Double) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A failed conversion returns Void instead of throwing.
				try
				{
					return stack.PopDouble();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to double.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to bool() function
		/// </summary>
		public class CastToBool : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToBool() : base("CastToBool", Value.Types.Bool) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A failed conversion returns Void instead of throwing.
				try
				{
					return stack.PopBool();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to bool.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to string() function
		/// </summary>
		public class CastToString : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToString() : base("CastToString", Value.Types.String) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A failed conversion returns Void instead of throwing.
				try
				{
					return stack.PopString();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to string.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to IPAddress() function
		/// </summary>
		public class CastToIPAddress : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToIPAddress() : base("CastToIPAddress", Value.Types.IPAddress) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A malformed address returns Void instead of throwing.
				try
				{
					return stack.PopIPAddress();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to IPAddress.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to DateTime() function
		/// </summary>
		public class CastToDateTime : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToDateTime() : base("CastToDateTime", Value.Types.DateTime) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A failed conversion returns Void instead of throwing.
				try
				{
					return stack.PopDateTime();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to DateTime.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The cast to TimeSpan() function
		/// </summary>
		public class CastToTimeSpan : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public CastToTimeSpan() : base("CastToTimeSpan", Value.Types.TimeSpan) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// A failed conversion returns Void instead of throwing.
				try
				{
					return stack.PopTimeSpan();
				}
				catch (Exception)
				{
					return new Void();
				}
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Cast given value to TimeSpan.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value")
						},
						new FunctionDescription.Parameter("castedValue", Type, 
						   "the casted value")
						);
				}
			}
		}
		/// <summary>
		/// The ToString() function
		/// </summary>
		public class ToString : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public ToString() : base("ToString", Value.Types.String) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 2; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// Arguments come off the stack in reverse order, so the format, which is the last
				// argument, is popped before the value. Unlike the casts, failures here are not
				// caught.
				String formatString = stack.PopString();
				return stack.PopValue().ToString(formatString);
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Convert value to string with given format.\n" +
						"Formatted string is made using C# value.ToString() function whenever available.\n" +
						"If not available, then C# string.Format() is used.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("value", Value.Types.Void, 
								"SingleValue-typed value"),
						   new FunctionDescription.Parameter("format", Value.Types.String, 
								"Format string")
						},
						new FunctionDescription.Parameter("formattedStringValue", Type, 
						   "the formatted string value")
						);
				}
			}
		}
		/// <summary>
		/// The ToStringList() function
		/// </summary>
		public class ToStringList : Function
		{
			/// <summary>
			/// Constructor
			/// </summary>
			public ToStringList() : base("ToStringList", Value.Types.String) { }
			/// <summary>
			/// Get the argument count
			/// </summary>
			public override int ArgumentCount { get { return 1; } }
			/// <summary>
			/// Get value
			/// </summary>
			/// <param name="stack">Evaluator stack</param>
			/// <returns>Casted value</returns>
			public override Value GetValue(EvaluatorStack stack)
			{
				// Each line of the string becomes one element; the declared result type is String,
				// but the value actually returned is a list.
				Obnenex.StringList stringList = new Obnenex.StringList(stack.PopString().Value);
				// The list starts empty, so an input with no lines gives an empty list.
				ValueList valueList = new ValueList(Value.Types.String, 0);
				foreach (string line in stringList.Lines)
				{
					valueList.AddElement(new String(line));
				}
				return valueList;
			}
			/// <summary>
			/// The function overview for \sciteThe{ScriptComponents}{function overview}.
			/// </summary>
			public override FunctionDescription Description
			{
				get
				{
					return new FunctionDescription(this, "Convert the multi-line string to string[] array.\n" +
						"The function returns string[]; because of current syntax constraints this cannot be formally stated,\n" +
						"but you must treat the function result as an array of strings, not as a string.",
						new List<FunctionDescription.Parameter>()
						{
						   new FunctionDescription.Parameter("multiLineString", Value.Types.String, 
								"The multi-line string")
						},
						new FunctionDescription.Parameter("stringList", Type, 
						   "the string[] array")
						);
				}
			}
		}
	}
}
