/*
 * Builds human-readable documentation for a script-callable function from a description text, a
 * list of argument Parameters and a Parameter for the return value. AppendString writes either a
 * C-style declaration followed by a block comment, or a documentation entry with an underlined
 * heading and sections for the arguments and the return value. Multi-line descriptions are split
 * with StringList and printed line by line. When the function's IsConstant is true, the C-style
 * form omits the argument list and the documentation form omits both sections.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Obnenex;

namespace Scripting
{
    /// <summary>
    /// A class which generates a human readable description for a function.
    /// This description can be printed as a C-style function declaration or as
    /// a documentation etc.
    /// </summary>
    public class FunctionDescription
    {
        /// <summary>
        /// A class which describes a function argument or the return value.
        /// </summary>
        public class Parameter
        {
            private string _name;
            private Value.Types _type;
            private Value.Types _elementType;
            private string _range;
            private string _description;

            /// <summary>
            /// Description and range default to empty strings, which the formatting treats as
            /// absent. elementType is used only when type is ValueList, where it is rendered in
            /// front of "[]".
            /// </summary>
            public Parameter(string name, Value.Types type, string description = "",
                string range = "", Value.Types elementType = Value.Types.Invalid)
            {
                _name = name;
                _type = type;
                _elementType = elementType;
                _range = range;
                _description = description;
            }

            public string Name
            {
                get { return _name; }
            }

            public Value.Types Type
            {
                get { return _type; }
            }

            public Value.Types ElementType
            {
                get { return _elementType; }
            }

            public string Range
            {
                get { return _range; }
            }

            public string Description
            {
                get { return _description; }
            }
        }

        /// <summary>
        /// Selects the layout that AppendString writes.
        /// </summary>
        public enum StringType
        {
            CStyle,
            DocStyle,
        }

        private Function _function;
        private string _description;
        private List<Parameter> _arguments;
        /// <summary>
        /// Must be non-null before AppendString is called, because the C-style layout reads it in
        /// every case.
        /// </summary>
        private Parameter _functionValue;

        public FunctionDescription(Function function, string description, List<Parameter> arguments, Parameter functionValue)
        {
            _function = function;
            _description = description;
            _arguments = arguments;
            _functionValue = functionValue;
        }

        public Function Function
        {
            get { return _function; }
        }

        public string Description
        {
            get { return _description; }
        }

        public List<Parameter> Arguments
        {
            get { return _arguments; }
        }

        public Parameter FunctionValue
        {
            get { return _functionValue; }
        }

        /// <summary>
        /// Appends to the caller's builder rather than returning a string, so several descriptions
        /// can be written into one builder; the C-style layout is the default.
        /// </summary>
        public void AppendString(StringBuilder sb, StringType type = StringType.CStyle)
        {
            switch (type)
            {
                case StringType.CStyle:
                    {
                        sb.AppendFormat("{0} {1}", Declarator.GetTypeText(FunctionValue.Type), Function.Name);
                        // A constant function is printed as just "type name", with no parentheses.
                        if (!Function.IsConstant())
                        {
                            sb.Append("(");
                            // For two arguments the result is "type name(", then each argument on
                            // its own tab-indented line as "type name," (no comma after the last
                            // one) with an optional trailing comment, then a tab-indented ");".
                            if (Arguments != null && Arguments.Count > 0)
                            {
                                for (int i = 0; i < Arguments.Count; i++)
                                {
                                    // The first argument starts a new line; every later argument
                                    // starts on the tab already written after the previous one.
                                    if (i == 0)
                                    {
                                        sb.AppendLine();
                                        sb.Append("\t");
                                    }
                                    var argumentDescription = new StringList(Arguments[i].Description);
                                    // A description of at most one line fits into the trailing
                                    // comment. The ", " separator appears only when both range and
                                    // description are non-empty: range "0..255" and description
                                    // "byte value" give " // 0..255, byte value".
                                    if (argumentDescription.Lines.Count <= 1)
                                    {
                                        sb.AppendFormat("{0} {1}{2}{3}",
                                            Declarator.GetTypeText(Arguments[i].Type, Arguments[i].ElementType),
                                            Arguments[i].Name,
                                            (i + 1 < Arguments.Count) ? "," : "",
                                            ((!string.IsNullOrEmpty(Arguments[i].Range)) || (!string.IsNullOrEmpty(Arguments[i].Description))) ?
                                                string.Format(" // {0}{1}{2}", Arguments[i].Range, (!string.IsNullOrEmpty(Arguments[i].Range) && !string.IsNullOrEmpty(Arguments[i].Description)) ? ", " : "", Arguments[i].Description) : "");
                                        sb.AppendLine();
                                        sb.Append("\t");
                                    }
                                    else
                                    {
                                        // Longer descriptions put their first line into the
                                        // trailing comment, and each further line goes on its own
                                        // line as "// text", indented by the tab already written
                                        // plus one more.
                                        sb.AppendFormat("{0} {1}{2}{3}",
                                            Declarator.GetTypeText(Arguments[i].Type, Arguments[i].ElementType),
                                            Arguments[i].Name,
                                            (i + 1 < Arguments.Count) ? "," : "",
                                            ((!string.IsNullOrEmpty(Arguments[i].Range)) || (!string.IsNullOrEmpty(Arguments[i].Description))) ?
                                                string.Format(" // {0}{1}{2}", Arguments[i].Range, (!string.IsNullOrEmpty(Arguments[i].Range) && !string.IsNullOrEmpty(Arguments[i].Description)) ? ", " : "", argumentDescription.Lines[0]) : "");
                                        sb.AppendLine();
                                        sb.Append("\t");
                                        for (int line = 1; line < argumentDescription.Lines.Count; line++)
                                        {
                                            sb.AppendFormat("\t// {0}", argumentDescription.Lines[line]);
                                            sb.AppendLine();
                                            sb.Append("\t");
                                        }
                                    }
                                }
                            }
                            // With no arguments this closes right after the opening parenthesis,
                            // giving "type name();".
                            sb.Append(");");
                        }
                        sb.AppendLine();

                        sb.AppendLine("/*");
                        foreach (var line in new StringList(Description).Lines)
                        {
                            sb.AppendLine(line);
                        }
                        var functionValueDescription = new StringList(FunctionValue.Description);
                        // Without description lines the return line carries only the range, if
                        // there is one, such as "Returns: int count // 0..9".
                        if (functionValueDescription.Lines.Count == 0)
                        {
                            sb.AppendFormat("Returns: {0} {1}{2}", Declarator.GetTypeText(FunctionValue.Type), FunctionValue.Name,
                                (!string.IsNullOrEmpty(FunctionValue.Range)) ? string.Format(" // {0}", FunctionValue.Range) : "");
                            sb.AppendLine();
                        }
                        else
                        {
                            // Here the separator depends on Range alone. Any further description
                            // lines follow as tab-indented "// text" lines.
                            sb.AppendFormat("Returns: {0} {1}{2}", Declarator.GetTypeText(FunctionValue.Type), FunctionValue.Name,
                                string.Format(" // {0}{1}{2}", FunctionValue.Range, (!string.IsNullOrEmpty(FunctionValue.Range)) ? ", " : "", functionValueDescription.Lines[0]));
                            sb.AppendLine();
                            for (int line = 1; line < functionValueDescription.Lines.Count; line++)
                            {
                                sb.AppendFormat("\t// {0}", functionValueDescription.Lines[line]);
                                sb.AppendLine();
                            }
                        }
                        sb.AppendLine("*/");
                        sb.AppendLine();
                    }
                    break;

                case StringType.DocStyle:
                    {
                        sb.AppendLine(_function.Name);
                        // The heading is underlined with as many dashes as the name has
                        // characters, for example seven for "HttpGet".
                        sb.AppendLine(new string('-', _function.Name.Length));
                        sb.AppendLine();
                        foreach (var line in new StringList(Description).Lines)
                        {
                            sb.AppendLine(line);
                        }

                        sb.AppendLine();

                        if (!Function.IsConstant())
                        {
                            sb.AppendLine("Function arguments");
                            sb.AppendLine();
                            // A null or empty argument list is shown as an indented "None" rather
                            // than as an empty section.
                            if (Arguments == null || Arguments.Count == 0)
                            {
                                sb.AppendLine("\tNone");
                                sb.AppendLine();
                            }
                            else
                            {
                                foreach (var argument in Arguments)
                                {
                                    var argumentDescription = new StringList(argument.Description);
                                    // The header "- name (type T)" and the description lines are
                                    // written only when the description yields lines; the range
                                    // below is written either way, followed by a blank line.
                                    if (argumentDescription.Lines.Count > 0)
                                    {
                                        sb.AppendLine("\t- " + string.Format("{0} (type {1})", argument.Name, Declarator.GetTypeText(argument.Type, argument.ElementType)));
                                        for (int line = 0; line < argumentDescription.Lines.Count; line++)
                                        {
                                            sb.AppendLine("\t  " + argumentDescription.Lines[line]);
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(argument.Range))
                                    {
                                        sb.AppendLine("\t  " + argument.Range);
                                    }
                                    sb.AppendLine();
                                }
                            }
                        }

                        if (!Function.IsConstant())
                        {
                            sb.AppendLine("Return value");
                            sb.AppendLine();
                            // The return value's name and type come first, then its description
                            // lines and its range, each indented by one tab.
                            sb.AppendLine("\t" + string.Format("{0} (type {1})", _functionValue.Name, Declarator.GetTypeText(_functionValue.Type, _functionValue.ElementType)));
                            var functionValueDescription = new StringList(_functionValue.Description);
                            if (functionValueDescription.Lines.Count > 0)
                            {
                                for (int line = 0; line < functionValueDescription.Lines.Count; line++)
                                {
                                    sb.AppendLine("\t" + functionValueDescription.Lines[line]);
                                }
                            }
                            if (!string.IsNullOrEmpty(_functionValue.Range))
                            {
                                sb.AppendLine("\t" + _functionValue.Range);
                            }
                            sb.AppendLine();
                        }
                    }
                    break;
            }
        }
    }
}
