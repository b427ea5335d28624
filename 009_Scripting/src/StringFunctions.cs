/*
 * Defines built-in string functions for scripts and registers one instance of each in a Container
 * through AddTo. Every function passes its script name and result type to the Function base and
 * states how many arguments it takes. In GetValue it pops them off the EvaluatorStack last
 * argument first, so the pops run in reverse of the parameter list its Description gives.
 * FormatString2, FormatString3, FormatString4 and FormatStringEx gather their values into an array
 * in call order and share the static FormatEx, which replaces each {n} placeholder by asking value
 * n to format itself. FormatString instead hands its single value the whole format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obnenex;
using Types = Scripting.Value.Types;

namespace Scripting
{
    public class StringFunctions
    {
        /// <summary>
        /// Adds a fresh instance of each of the seventeen functions below; the name each one is
        /// known by comes from its own constructor, not from this method.
        /// </summary>
        public static void AddTo(Container container)
        {
            container.AddIdentifier(new StringToLower());
            container.AddIdentifier(new StringToUpper());
            container.AddIdentifier(new StringLeft());
            container.AddIdentifier(new StringRight());
            container.AddIdentifier(new StringMid());
            container.AddIdentifier(new StringTrim());
            container.AddIdentifier(new StringLength());
            container.AddIdentifier(new StringIndexOf());
            container.AddIdentifier(new StringReplace());
            container.AddIdentifier(new FindLine());
            container.AddIdentifier(new FindSetting());
            container.AddIdentifier(new StringSplit());
            container.AddIdentifier(new FormatString());
            container.AddIdentifier(new FormatString2());
            container.AddIdentifier(new FormatString3());
            container.AddIdentifier(new FormatString4());
            container.AddIdentifier(new FormatStringEx());
        }

        public class StringToLower : Function
        {
            /// <summary>
            /// The base constructor receives the name scripts call and the declared result type.
            /// </summary>
            public StringToLower() : base("StringToLower", Types.String)
            {
            }
            /// <summary>
            /// GetValue pops exactly this many values, so the count must match the pops below.
            /// </summary>
            public override int ArgumentCount { get { return 1; } }

            /// <summary>
            /// The single argument is popped as a String, and the result of its ToLower is the
            /// function's value.
            /// </summary>
            public override Value GetValue(EvaluatorStack stack)
            {
                return stack.PopString().ToLower();
            }

            /// <summary>
            /// A new FunctionDescription is built on each read: the parameter list in call order,
            /// then the result entry.
            /// </summary>
            public override FunctionDescription Description { get { return new FunctionDescription(this, "Returns a lowercase version of the given text.",
                new List<FunctionDescription.Parameter> { new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid) },
                new FunctionDescription.Parameter("lowercaseText", Type, "the lowercase version of the given text", "", Types.Invalid)); } }
        }

        public class StringToUpper : Function
        {
            public StringToUpper()
                : base("StringToUpper", Types.String)
            {
            }
            public override int ArgumentCount { get { return 1; } }

            /// <summary>
            /// Mirror of StringToLower, using ToUpper on the one popped argument.
            /// </summary>
            public override Value GetValue(EvaluatorStack stack)
            {
                return stack.PopString().ToUpper();
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Returns an uppercase version of the given text.",
                new List<FunctionDescription.Parameter> { new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid) },
                new FunctionDescription.Parameter("uppercaseText", Type, "the uppercase version of the given text", "", Types.Invalid)); } }
        }

        public class StringLeft : Function
        {
            public StringLeft()
                : base("StringLeft", Types.String)
            {
            }
            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // The length is pushed last, so it sits on top and must be popped before the text.
                Int length = stack.PopInt();
                return stack.PopString().Left(length.Value);
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Returns the left given number of characters of the given text.\nIf you specify a length greater than the text length, then the whole text is returned.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid),
                    new FunctionDescription.Parameter("length", Types.String, "the number of characters", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("leftText", Type, "the left given number of characters of the given text", "", Types.Invalid)); } }
        }

        public class StringRight : Function
        {
            public StringRight()
                : base("StringRight", Types.String)
            {
            }
            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // Same pop order as StringLeft: length first, then the text it applies to.
                Int length = stack.PopInt();
                return stack.PopString().Right(length.Value);
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Returns the right given number of characters of the given text.\nIf you specify a length greater than the text length, then the whole text is returned.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid),
                    new FunctionDescription.Parameter("length", Types.String, "the number of characters", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("rightText", Type, "the right given number of characters of the given text", "", Types.Invalid)); } }
        }

        public class StringMid : Function
        {
            public StringMid()
                : base("StringMid", Types.String)
            {
            }
            public override int ArgumentCount { get { return 3; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // Arguments come off in reverse: length, then start index, then the text, matching
                // a call StringMid(text, startIndex, length).
                Int length = stack.PopInt();
                Int start = stack.PopInt();
                return stack.PopString().Mid(start.Value, length.Value);
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Returns a part of the given text.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid),
                    new FunctionDescription.Parameter("startIndex", Types.String, "the start index", "", Types.Invalid),
                    new FunctionDescription.Parameter("length", Types.String, "the number of characters", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("midText", Type, "the text part", "", Types.Invalid)); } }
        }

        public class StringTrim : Function
        {
            public StringTrim()
                : base("StringTrim", Types.String)
            {
            }
            public override int ArgumentCount { get { return 1; } }

            /// <summary>
            /// One argument, popped as a String; the result of its Trim is returned.
            /// </summary>
            public override Value GetValue(EvaluatorStack stack)
            {
                return stack.PopString().Trim();
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Return a trimmed version of the given text.\nThis will remove the white spaces from the left and right side of the text.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("trimmedText", Type, "the trimmed text", "", Types.Invalid)); } }
        }

        public class StringLength : Function
        {
            public StringLength()
                : base("StringLength", Types.Int)
            {
            }
            public override int ArgumentCount { get { return 1; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // The text length is wrapped in an Int, matching the Types.Int result declared in
                // the constructor.
                return new Int(stack.PopString().Length);
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Return the length of the given text.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("length", Type, "the length of the given text", "", Types.Invalid)); } }
        }

        public class StringIndexOf : Function
        {
            public StringIndexOf()
                : base("StringIndexOf", Types.Int)
            {
            }
            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack)
            {

                // The find text is the second argument, so it is popped before the text being
                // searched.
                String find = stack.PopString();
                return new Int(stack.PopString().IndexOf(find.Value));
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Return the index of the first occurrance of the given find text in the given text.\nIf the find text can not be found, a negative number is returned.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid),
                    new FunctionDescription.Parameter("find", Types.String, "the find text", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("index", Type, "the index of the given find text in the given text", "", Types.Invalid)); } }
        }

        public class StringReplace : Function
        {
            public StringReplace()
                : base("StringReplace", Types.String)
            {
            }
            public override int ArgumentCount { get { return 3; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // Pops replace, find, then text; the result is wrapped in a new String value.
                String replace = stack.PopString();
                String find = stack.PopString();
                return new String(stack.PopString().Replace(find.Value, replace.Value));
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Return a new string with all find texts replaced by the replace text in the given text.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid),
                    new FunctionDescription.Parameter("find", Types.String, "the find text", "", Types.Invalid),
                    new FunctionDescription.Parameter("replace", Types.String, "the replace text", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("replacedText", Type, "the new text with all finds replaced", "", Types.Invalid)); } }
        }

        public class FindLine : Function
        {
            public FindLine()
                : base("FindLine", Types.String)
            {
            }
            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // The search text is popped first; the multi-line text is then wrapped in a
                // StringList, whose FindLine does the lookup, and the result is wrapped back into
                // a String.
                string find = stack.PopString().Value;
                return new String(new StringList(stack.PopString().Value).FindLine(find));
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Return the first line in the multi-line text that contains the find text.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the multi-line text", "", Types.Invalid),
                    new FunctionDescription.Parameter("find", Types.String, "the find text", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("line", Type, "the first line that contains find text", "", Types.Invalid)); } }
        }

        public class FindSetting : Function
        {
            public FindSetting()
                : base("FindSetting", Types.String)
            {
            }
            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // Same shape as FindLine, but the lookup is StringList.FindSetting with the
                // setting name popped first.
                string setting = stack.PopString().Value;
                return new String(new StringList(stack.PopString().Value).FindSetting(setting));
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Finds the first setting=value line with given setting in the multi-line text and returns the value.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the multi-line text", "", Types.Invalid),
                    new FunctionDescription.Parameter("setting", Types.String, "the setting to look for", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("value", Type, "the found value (i.e. trimmed part after '=')", "", Types.Invalid)); } }
        }

        public class StringSplit : Function
        {
            public StringSplit()
                : base("StringSplit", Types.String)
            {
            }
            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // The separator is taken with PopChar, not PopString, and is popped before the
                // text.
                Char splitChar = stack.PopChar();
                // The Split result is returned as is; the constructor still declares Types.String,
                // which the Description text warns about.
                return stack.PopString().Split(splitChar);
            }

            public override FunctionDescription Description { get { return new FunctionDescription(this, "Split the given text, using the given splitChar as separator.\nThe function returns string[]; because of current syntax constraints this cannot be formally stated,\nbut you must treat the function result as an array of strings, not as a string.",
                new List<FunctionDescription.Parameter> { 
                    new FunctionDescription.Parameter("text", Types.String, "the text", "", Types.Invalid),
                    new FunctionDescription.Parameter("splitChar", Types.Char, "the separator", "", Types.Invalid)
                },
                new FunctionDescription.Parameter("split", Type, "the string[] array containing the split items", "", Types.Invalid)); } }
        }

        /// <summary>
        /// Formats a single value; unlike the numbered variants it does not go through FormatEx.
        /// </summary>
        public class FormatString : Function
        {
            public FormatString()
                : base("FormatString", Types.String)
            {
            }
            public override int ArgumentCount { get { return 2; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // The value is the second argument and comes off first; the format String is
                // passed whole to the value's own FormatString, so how a format is applied depends
                // on the value's type.
                Value value = stack.PopValue();
                String format = stack.PopString();
                return value.FormatString(format);
            }

            /// <summary>
            /// The Description lists format first and the value second, the reverse of the pop
            /// order in GetValue; the value parameter is typed Types.Void.
            /// </summary>
            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this, "Convert value to string with given format.\nFormatted string is made using C# string.Format() function.",
                        new List<FunctionDescription.Parameter> { 
                        new FunctionDescription.Parameter("format", Types.String, "Format string", "", Types.Invalid), 
                        new FunctionDescription.Parameter("value", Types.Void, "SingleValue-typed value", "", Types.Invalid) 
                    },
                        new FunctionDescription.Parameter("formattedStringValue", Type, "the formatted string value", "", Types.Invalid));
                }
            }
        }

        public class FormatString2 : Function
        {
            public FormatString2()
                : base("FormatString2", Types.String)
            {
            }
            public override int ArgumentCount { get { return 3; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // Pops value1 before value0, then rebuilds the array as value0, value1 so that {0}
                // in the format means the first value after the format.
                Value value1 = stack.PopValue();
                Value value0 = stack.PopValue();
                String format = stack.PopString();
                // FormatEx returns a .NET string, which is wrapped in a String value.
                return new String(FormatStringEx.FormatEx(format.Value, new Value[] { value0, value1 }));
            }

            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this, "Convert values to string with given format.\nFormatted string is made using C# string.Format() function.",
                        new List<FunctionDescription.Parameter> { 
                        new FunctionDescription.Parameter("format", Types.String, "Format string", "", Types.Invalid), 
                        new FunctionDescription.Parameter("value0", Types.Void, "SingleValue-typed value", "", Types.Invalid), 
                        new FunctionDescription.Parameter("value1", Types.Void, "SingleValue-typed value", "", Types.Invalid) 
                    },
                        new FunctionDescription.Parameter("formattedStringValue", Type, "the formatted string value", "", Types.Invalid));
                }
            }
        }

        public class FormatString3 : Function
        {
            public FormatString3()
                : base("FormatString3", Types.String)
            {
            }
            public override int ArgumentCount { get { return 4; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // Same reverse pops as FormatString2 with three values; the array is rebuilt in
                // call order before FormatEx runs.
                Value value2 = stack.PopValue();
                Value value1 = stack.PopValue();
                Value value0 = stack.PopValue();
                String format = stack.PopString();
                return new String(FormatStringEx.FormatEx(format.Value, new Value[] { value0, value1, value2 }));
            }

            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this, "Convert values to string with given format.\nFormatted string is made using C# string.Format() function.",
                        new List<FunctionDescription.Parameter> { 
                        new FunctionDescription.Parameter("format", Types.String, "Format string", "", Types.Invalid), 
                        new FunctionDescription.Parameter("value0", Types.Void, "SingleValue-typed value", "", Types.Invalid), 
                        new FunctionDescription.Parameter("value1", Types.Void, "SingleValue-typed value", "", Types.Invalid),
                        new FunctionDescription.Parameter("value2", Types.Void, "SingleValue-typed value", "", Types.Invalid)
                    },
                        new FunctionDescription.Parameter("formattedStringValue", Type, "the formatted string value", "", Types.Invalid));
                }
            }
        }

        public class FormatString4 : Function
        {
            public FormatString4()
                : base("FormatString4", Types.String)
            {
            }
            public override int ArgumentCount { get { return 5; } }

            public override Value GetValue(EvaluatorStack stack)
            {
                // Four values popped from last to first, then placed back in call order so value0
                // answers {0} and value3 answers {3}.
                Value value3 = stack.PopValue();
                Value value2 = stack.PopValue();
                Value value1 = stack.PopValue();
                Value value0 = stack.PopValue();
                String format = stack.PopString();
                return new String(FormatStringEx.FormatEx(format.Value, new Value[] { value0, value1, value2, value3 }));
            }

            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this, "Convert values to string with given format.\nFormatted string is made using C# string.Format() function.",
                        new List<FunctionDescription.Parameter> { 
                        new FunctionDescription.Parameter("format", Types.String, "Format string", "", Types.Invalid), 
                        new FunctionDescription.Parameter("value0", Types.Void, "SingleValue-typed value", "", Types.Invalid), 
                        new FunctionDescription.Parameter("value1", Types.Void, "SingleValue-typed value", "", Types.Invalid),
                        new FunctionDescription.Parameter("value2", Types.Void, "SingleValue-typed value", "", Types.Invalid),
                        new FunctionDescription.Parameter("value3", Types.Void, "SingleValue-typed value", "", Types.Invalid)
                    },
                        new FunctionDescription.Parameter("formattedStringValue", Type, "the formatted string value", "", Types.Invalid));
                }
            }
        }

        /// <summary>
        /// Holds both the list-based script function and the FormatEx helper that the numbered
        /// variants call directly.
        /// </summary>
        public class FormatStringEx : Function
        {
            public FormatStringEx()
                : base("FormatStringEx", Types.String)
            {
            }
            public override int ArgumentCount { get { return 2; } }

            /// <summary>
            /// Takes a list variable instead of separate values, so any number of values can feed
            /// one format.
            /// </summary>
            public override Value GetValue(EvaluatorStack stack)
            {
                // The list is the last argument and comes off first, then the format text.
                ValueListVariable values = stack.PopValueListVariable();
                string format = stack.PopString().Value;
                // values.Count is read once, and the items are copied into an array in list order
                // because FormatEx takes Value[]; item i answers placeholder {i}, and an empty
                // list leaves every placeholder copied as written.
                int count = values.Count;
                Value[] array = new Value[count];
                for (int i = 0; i < count; i++)
                {
                    array[i] = values.ElementAt(i);
                }
                return new String(FormatEx(format, array));
            }

            public override FunctionDescription Description
            {
                get
                {
                    return new FunctionDescription(this, "Convert values[] to string with given format.\nFormatted string is made using C# string.Format() function.",
                        new List<FunctionDescription.Parameter> { 
                        new FunctionDescription.Parameter("format", Types.String, "Format string", "", Types.Invalid), 
                        new FunctionDescription.Parameter("values", Types.Void, "ValueList[]", "", Types.Invalid) 
                    },
                        new FunctionDescription.Parameter("formattedStringValue", Type, "the formatted string value", "", Types.Invalid));
                }
            }

            /// <summary>
            /// Scans the format once, left to right, and replaces each {n...} placeholder by
            /// formatting values[n] on its own, so each value controls its own alignment and format
            /// part. Example with two values and format A{0,5:N2}B{x}{9}: A is copied; {0,5:N2}
            /// parses index 0 and becomes values[0].FormatString("{0,5:N2}"); B is copied; {x} has
            /// no digit after the brace, so only the brace is copied and x} follows as plain text;
            /// {9} is past the two values and is copied as {9}.
            /// </summary>
            public static string FormatEx(string format, Value[] values)
            {
                StringBuilder sb = new StringBuilder();
                int i = 0;
                // i is advanced inside each branch, never by the loop header, so every path must
                // move it forward.
                while (i < format.Length)
                {
                    if (format[i] == '{')
                    {
                        // start remembers the opening brace so an unreplaced placeholder can be
                        // copied back from it.
                        int start = i;
                        ++i;
                        // copied records whether a placeholder was replaced; when it stays false,
                        // the raw text from start up to i is written out instead, so nothing is
                        // lost.
                        bool copied = false;
                        // Only a digit right after the brace starts a placeholder; a space,
                        // letter, second brace or the end of the format leave just the brace to be
                        // copied.
                        if (i < format.Length && char.IsDigit(format[i]))
                        {
                            ++i;
                            while (i < format.Length && char.IsDigit(format[i])) ++i;
                            // indexEnd marks the end of the index digits, where any alignment or
                            // format part begins.
                            int indexEnd = i;
                            int valueIndex;
                            // TryParse fails when the digits overflow an int, and the digit run is
                            // then copied verbatim; a parsed run of digits is never negative, so
                            // the second test always holds.
                            if (int.TryParse(format.Substring(start+1, i-(start+1)), out valueIndex) && valueIndex >= 0)
                            {
                                while (i < format.Length && format[i] != '}') ++i;
                                // If no closing brace follows, i has reached the end, copied stays
                                // false and the whole rest of the format from the opening brace is
                                // copied.
                                if (i < format.Length)
                                {
                                    ++i;
                                    // An index at or beyond values.Length, such as {9} with two
                                    // values, leaves the placeholder copied as written.
                                    if (valueIndex < values.Length)
                                    {
                                        // The index is swapped for 0 and the rest of the
                                        // placeholder, from indexEnd through the closing brace, is
                                        // kept: {1,5:N2} becomes {0,5:N2} handed to values[1].
                                        sb.Append(values[valueIndex].FormatString("{0" + format.Substring(indexEnd, i - indexEnd)));
                                        copied = true;
                                    }
                                }
                            }
                        }
                        if (!copied)
                        {
                            // i already points past everything examined, so the copied span ends
                            // exactly where scanning resumes.
                            for (int j = start; j < i; ++j)
                            {
                                sb.Append(format[j]);
                            }
                        }
                    }
                    else
                    {
                        // Any other character, including a lone closing brace, passes through;
                        // doubled braces are not escapes, so {{0}} gives a brace, the formatted
                        // value and a brace.
                        sb.Append(format[i]);
                        ++i;
                    }
                }
                // All text outside recognized placeholders appears in the result unchanged and in
                // its original order.
                return sb.ToString();
            }
        }
    }
}
