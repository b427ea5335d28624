/*
 * The exception type for script errors, together with a table of message texts. The Format
 * constants hold placeholders for string.Format, and the others are used as they are. When built
 * from a StringReader, the message is prefixed with the file, line and column. ErrorString always
 * keeps the bare text, so callers can show it without a location.
 */
using System;

namespace Scripting
{
	public class ScriptingException : Exception
	{
		private StringReader _reader;
		private string _errorString;

		public ScriptingException(StringReader reader, string errorString)
			: base(string.Format("{3}Line {0}, Column {1}: {2}", reader.Line, reader.Column, errorString, string.IsNullOrEmpty(reader.Filename) ? "" : string.Format("{0}: ", reader.ShortFilename)))
		{
			// The reader is kept so handlers can reach it later through the StringReader property.
			_reader = reader;
			_errorString = errorString;
		}

		/// <summary>
		/// Used where no reader is at hand, so the message carries no position and StringReader
		/// returns null.
		/// </summary>
		public ScriptingException(string errorString)
			: base(errorString)
		{
			_reader = null;
			_errorString = errorString;
		}

		/// <summary>
		/// The type here is the scripting reader that exposes Line, Column and Filename; with only
		/// System imported, it is not System.IO.StringReader.
		/// </summary>
		public StringReader StringReader { get { return _reader; } }
		public string ErrorString { get { return _errorString; } }

		/// <summary>
		/// Changing the placeholders in a Format constant breaks the string.Format calls that fill
		/// it.
		/// </summary>
		public const string IncompleteError = "Incomplete expression";
		public const string InvalidStringCharacterError = "Invalid string character";
		public const string StackError = "Stack error";
		public const string NotExpressionToken = "Not an expression token";
		public const string NotAssignableIdentifierToken = "Not an assignable identifier";
		public const string NotVariableFormat = "Popped element \"{0}\" is not a variable";
		public const string NotValueListVariableFormat = "Popped element \"{0}\" is not an array";
		public const string InvalidTokenFormat = "Invalid token \"{0}\"";
		public const string MissingCharFormat = "Missing '{0}'";
		public const string MissingStringFormat = "Missing \"{0}\"";
		public const string NullValue = "Null value";
		public const string InvalidValue = "Invalid value";
		public const string UnknownIdentifierFormat = "unknown identifier \"{0}\"";
		public const string MissingOperand = "Missing operand";
		public const string IncorrectNumberOfFunctionArgumentsFormat = "Function \"{0}\" called with incorrect number of arguments";
		public const string IncorrectVariableListIndexFormat = "Variable list \"{0}\" index is incorrect";
		public const string UnexpectedCharacterFormat = "Unexpected character '{0}'";
		public const string UnexpectedTokenFormat = "Unexpected token \"{0}\"";
		public const string MissingIdentifier = "Missing identifier";
		public const string MissingDeclarator = "Missing declarator";
		public const string InvalidDeclaratorFormat = "Invalid declarator \"{0}\"";
		public const string CantCastInvalidType = "Can't cast invalid type";
		public const string UnexpectedEndOfFile = "Unexpected end of file";
		public const string FunctionCallArgumentsErrorFormat = "Incorrect number of arguments given in function call \"{0}\"";
		public const string IdentifierAlreadyDeclaredFormat = "Can't declare identifier \"{0}\", it is already declared";
		public const string MisplacedTokenFormat = "Misplaced token \"{0}\"";
		public const string MissingWhileForDo = "Missing \"while\" to go with \"do\"";
		/// <summary>
		/// Takes two arguments, the name and then the index, rendered as name[index].
		/// </summary>
		public const string IndexOutOfBoundsFormat = "Index {0}[{1}] is out of bounds";
		public const string CantBreak = "Can't call break in this context";
		public const string CantContinue = "Can't call continue in this context";
		public const string CantReturn = "Can't call return in this context";
		public const string CantAbort = "Unable to abort at this point";
		public const string NotValueListFormat = "Popped item \"{0}\" is not a value list";
		public const string EmptyVariableListFormat = "Variable list \"{0}\" cannot be initialized with 0 items";
		public const string FunctionNotFoundFormat = "Function \"{0}\" not found";
		public const string InvalidIncludeFormat = "Invalid Include parameter \"{0}\"";
		public const string FileNotExistIncludeFormat = "Include file \"{0}\" not found";
		public const string MissingListCountFormat = "Missing count specifier for value list \"{0}\"";
		public const string NotStructXml = "Not a struct XML";
		public const string StructFieldNotFound = "Struct field not found";
		public const string InvalidXmlHandleFormat = "Invalid Xml handle '{0}'";
		public const string InvalidXmlNodeHandleFormat = "Invalid XmlNode handle '{0}'";
	}
}
