/*
 * Walks a half-open range of a String one character at a time, keeping the 1-based line and column
 * of the next character, and supplies static ASCII character tests for code that splits script
 * text into tokens. Every constructor, and Clone, funnels into Assign, which stores the file name,
 * text, range, position and tab size and then checks that they fit together. GetNextChar is the
 * only method that updates line and column from the characters read. PeekNextChar looks without
 * moving, and the Index, Line and Column setters let a caller set the position by hand.
 */
using System;
using System.Linq;
using System.Text;
using Obnenex;

namespace Scripting
{
    public class StringReader : ICloneable
    {
        public const char SpaceChar = ' ';
        public const char TabChar = '\t';
        public const char ReturnChar = '\r';
        public const char NewlineChar = '\n';
        public const char BackspaceChar = '\b';
        public const char QuoteChar = '\"';
        public const char SingleQuoteChar = '\'';
        public const char BackslashChar = '\\';
        public const char ParenthOpenChar = '(';
        public const char ParenthCloseChar = ')';
        public const char BracketOpenChar = '[';
        public const char BracketCloseChar = ']';
        public const char AccoladeOpenChar = '{';
        public const char AccoladeCloseChar = '}';
        public const char CommaChar = ',';
        public const char SemicolonChar = ';';
        public const char UnderscoreChar = '_';
        public const char PointChar = '.';
        public const char SlashChar = '/';
        public const char StarChar = '*';
        /// <summary>
        /// Tab stops fall on multiples of this size; see GetNextChar.
        /// </summary>
        public const int DefaultTabSize = 4;
        /// <summary>
        /// Lines and columns count from 1, not 0.
        /// </summary>
        public const int FirstLine = 1;
        public const int FirstColumn = 1;

        private string _filename;
        private string _baseDirectory;
        /// <summary>
        /// Scanning covers _startIndex up to but not including _endIndex; _index is the next
        /// character to read, and _line and _column describe that position.
        /// </summary>
        private String _text;
        private int _startIndex;
        private int _endIndex;
        private int _index;
        private int _line;
        private int _column;
        private int _tabSize = DefaultTabSize;

        public static bool IsSpaceChar(char ch)
        {
            return ch == SpaceChar;
        }

        public static bool IsTabChar(char ch)
        {
            return ch == TabChar;
        }

        public static bool IsReturnChar(char ch)
        {
            return ch == ReturnChar;
        }

        public static bool IsNewlineChar(char ch)
        {
            return ch == NewlineChar;
        }

        public static bool IsBackspaceChar(char ch)
        {
            return ch == BackspaceChar;
        }

        public static bool IsQuoteChar(char ch)
        {
            return ch == QuoteChar;
        }

        public static bool IsSingleQuoteChar(char ch)
        {
            return ch == SingleQuoteChar;
        }

        public static bool IsBackslashChar(char ch)
        {
            return ch == BackslashChar;
        }

        public static bool IsParenthOpen(char ch)
        {
            return ch == ParenthOpenChar;
        }
        public static bool IsParenthCloseChar(char ch)
        {
            return ch == ParenthCloseChar;
        }

        public static bool IsBracketOpenChar(char ch)
        {
            return ch == BracketOpenChar;
        }

        public static bool IsBracketCloseChar(char ch)
        {
            return ch == BracketCloseChar;
        }

        public static bool IsAccoladeOpenChar(char ch)
        {
            return ch == AccoladeOpenChar;
        }

        public static bool IsCommaChar(char ch)
        {
            return ch == CommaChar;
        }

        public static bool IsSemicolonChar(char ch)
        {
            return ch == SemicolonChar;
        }

        public static bool IsAccoladeCloseChar(char ch)
        {
            return ch == AccoladeCloseChar;
        }

        public static bool IsUnderscoreChar(char ch)
        {
            return ch == UnderscoreChar;
        }

        public static bool IsPointChar(char ch)
        {
            return ch == PointChar;
        }

        public static bool IsSlashChar(char ch)
        {
            return ch == SlashChar;
        }

        public static bool IsStarChar(char ch)
        {
            return ch == StarChar;
        }

        public static bool IsReturnOrNewlineChar(char ch)
        {
            return IsReturnChar(ch) || IsNewlineChar(ch);
        }

        public static bool IsWhitespaceChar(char ch)
        {
            // Only space, tab, carriage return and line feed count; backspace and other Unicode
            // spaces do not.
            return ch == SpaceChar || ch == TabChar || IsReturnOrNewlineChar(ch);
        }

        public static bool IsDigitChar(char ch)
        {
            // ASCII digits only, unlike char.IsDigit, which also accepts other Unicode decimal
            // digits.
            return ch >= '0' && ch <= '9';
        }

        public static int GetDigit(char ch)
        {
            // '7' gives 7; anything that is not an ASCII digit gives -1, so callers can test for a
            // negative result instead of calling IsDigitChar first.
            return IsDigitChar(ch) ? ch - '0' : -1;
        }

        public static bool IsLowercaseAlphaChar(char ch)
        {
            return ch >= 'a' && ch <= 'z';
        }

        public static bool IsUppercaseAlphaChar(char ch)
        {
            return ch >= 'A' && ch <= 'Z';
        }

        public static bool IsAlphaChar(char ch)
        {
            return IsLowercaseAlphaChar(ch) || IsUppercaseAlphaChar(ch);
        }

        public static bool IsAlphaOrDigitChar(char ch)
        {
            return IsAlphaChar(ch) || IsDigitChar(ch);
        }

        public static bool IsNumberChar(char ch)
        {
            // Classifies single characters only: every character of 1..2 passes, so checking for
            // at most one point is left to the caller.
            return IsDigitChar(ch) || IsPointChar(ch);
        }

        public static bool IsHexDigitChar(char ch)
        {
            return IsDigitChar(ch) || (ch >= 'a' && ch <= 'f') || (ch >= 'A' && ch <= 'F');
        }

        /// <summary>
        /// 'c' gives 12 and 'F' gives 15 by offsetting from the letter 'a' or 'A' by 10; any other
        /// character gives -1.
        /// </summary>
        public static int GetHexDigit(char ch)
        {
            if (IsDigitChar(ch))
                return ch - '0';
            if (ch >= 'a' && ch <= 'f')
                return ch - 'a' + 10;
            if (ch >= 'A' && ch <= 'F')
                return ch - 'A' + 10;
            return -1;
        }

        public static bool IsWordFirstChar(char ch)
        {
            // An identifier may start with an ASCII letter or underscore; digits are allowed only
            // from the second character, see IsWordNextChar.
            return IsAlphaChar(ch) || IsUnderscoreChar(ch);
        }

        public static bool IsWordNextChar(char ch)
        {
            return IsAlphaOrDigitChar(ch) || IsUnderscoreChar(ch);
        }

        public StringReader(string filename, int tabSize = DefaultTabSize)
        {
            // The whole file is read at once with File.ReadAllText; any I/O error propagates from
            // the constructor.
            string text = System.IO.File.ReadAllText(filename);
            Assign(filename, null, new String(text), 0, text.Length, 0, FirstLine, FirstColumn, tabSize);
        }
        public StringReader(String text, int tabSize = DefaultTabSize)
        {
            Assign(null, null, text, 0, text.Length, 0, FirstLine, FirstColumn, tabSize);
        }
        public StringReader(string filename, String text, int tabSize = DefaultTabSize)
        {
            Assign(filename, null, text, 0, text.Length, 0, FirstLine, FirstColumn, tabSize);
        }
        /// <summary>
        /// For a sub-range the position starts at startIndex, but line and column still start at 1
        /// wherever that index sits in the text.
        /// </summary>
        public StringReader(String text, int startIndex, int endIndex, int tabSize = DefaultTabSize)
        {
            Assign(null, null, text, startIndex, endIndex, startIndex, FirstLine, FirstColumn, tabSize);
        }
        public StringReader(string filename, String text, int startIndex, int endIndex, int tabSize = DefaultTabSize)
        {
            Assign(filename, null, text, startIndex, endIndex, startIndex, FirstLine, FirstColumn, tabSize);
        }
        public StringReader(String text, int startIndex, int endIndex, int index, int line, int column, int tabSize = DefaultTabSize)
        {
            // Resumes at a known position, for example one saved earlier from Index, Line and
            // Column.
            Assign(null, null, text, startIndex, endIndex, index, line, column, tabSize);
        }
        public StringReader(string filename, string baseDirectory, String text, int startIndex, int endIndex, int index, int line, int column, int tabSize = DefaultTabSize)
        {
            Assign(filename, baseDirectory, text, startIndex, endIndex, index, line, column, tabSize);
        }

        public virtual Object Clone()
        {
            // Builds a new reader with every field of this one, so reading through the clone
            // leaves this reader's position untouched; Assign(reader) can later copy a position
            // back.
            return new StringReader(_filename, _baseDirectory, _text, _startIndex, _endIndex, _index, _line, _column, _tabSize);
        }

        public StringReader Assign(StringReader reader)
        {
            return Assign(reader.Filename, reader.BaseDirectory, reader.Text, reader.StartIndex, reader.EndIndex, reader.Index,
                reader.Line, reader.Column, reader.TabSize);
        }

        /// <summary>
        /// Fields are stored before they are checked, so a failing call leaves the bad values in
        /// place, and the exception, built from this reader's ToString, names which condition
        /// failed.
        /// </summary>
        public StringReader Assign(string filename, string baseDirectory, String text, int startIndex, int endIndex, int index, int line, int column, int tabSize)
        {
            _filename = filename;
            _baseDirectory = baseDirectory;
            _text = text;
            _startIndex = startIndex;
            _endIndex = endIndex;
            _index = index;
            _line = line;
            _column = column;
            _tabSize = tabSize;

            // Requires 0 <= startIndex <= endIndex <= text.Length and startIndex <= index <=
            // endIndex; an empty range such as 5..5 with index 5 passes. Line, column and tab size
            // are not checked.
            if (_text == null || _startIndex < 0 || _startIndex > _text.Length || _endIndex < _startIndex || _endIndex > _text.Length || _index < _startIndex || _index > _endIndex)
            {
                throw new StringReaderException(this, "Assign: invalid parameters");
            }
            return this;
        }

        public string Filename { get { return _filename; } }
        public string BaseDirectory { get { return _baseDirectory; } set { _baseDirectory = value; } }
        public string ShortFilename { get { return new Path(_filename).NewRelativePath(_baseDirectory).GetPath(); } }
        public String Text { get { return _text; } }
        public int StartIndex { get { return _startIndex; } }
        public int EndIndex { get { return _endIndex; } }
        public int Length { get { return _endIndex - _startIndex; } }
        /// <summary>
        /// The setter is not range-checked and does not touch Line or Column; a value at or past
        /// EndIndex makes the next read throw, while one below StartIndex is not caught by these
        /// checks.
        /// </summary>
        public int Index { get { return _index; } set { _index = value; } }
        public int RemainingLength { get { return _endIndex - _index; } }
        public int Line { get { return _line; } set { _line = value; } }
        public int Column { get { return _column; } set { _column = value; } }
        public int TabSize { get { return _tabSize; } set { _tabSize = value; } }

        public bool HasNextChar()
        {
            return _index < _endIndex;
        }

        public char PeekNextChar()
        {
            // Returns the next character without advancing; line and column are left as they are.
            if (_index >= _endIndex)
            {
                throw new StringReaderException(this, "PeekNextChar(): trying to access past end");
            }
            return _text.GetAt(Index);
        }

        public char GetNextChar()
        {
            if (Index >= EndIndex)
            {
                throw new StringReaderException(this, "GetNextChar(): trying to access past end");
            }
            // The post-increment reads the character at Index and then moves past it.
            char ch = _text.GetAt(Index++);
            switch (ch)
            {
                case TabChar:
                    // Moves to the next multiple of TabSize: with TabSize 4, column 1 or 3 becomes
                    // 4 and column 4 becomes 8. A TabSize of 0 makes the modulo throw
                    // DivideByZeroException.
                    Column += TabSize - Column % TabSize;
                    break;
                // A carriage return only resets the column; the line advances on the line feed, so
                // \r\n counts as one line and a lone \r as none.
                case ReturnChar:
                    Column = FirstColumn;
                    break;
                case NewlineChar:
                    Column = FirstColumn;
                    ++Line;
                    break;
                default:
                    ++Column;
                    break;
            }
            return ch;
        }

        public void Reset()
        {
            // Only the index goes back to the range start; Line and Column keep their current
            // values.
            _index = _startIndex;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The file part, argument 2, is left out when there is no file name.
            sb.AppendFormat("StringReader( {2}Line={0} Column={1} ", _line, _column, _filename == null || _filename == "" ? "" : string.Format("File={0} ", _filename)); 
            // These tests mirror the checks in Assign in the same order, so the first broken
            // invariant is the one reported.
            if (_text == null)
            {
                sb.Append("_text == null ");
            }
            else if (_startIndex < 0)
            {
                sb.AppendFormat("_startIndex (={0}) < 0 ", _startIndex);
            }
            else if (_startIndex > _text.Length)
            {
                sb.AppendFormat("_startIndex (={0}) > _text.Length (={1}) ", _startIndex, _text.Length);
            }
            else if (_endIndex < _startIndex)
            {
                sb.AppendFormat("_endIndex (={0}) < _startIndex (={1}) ", _endIndex, _startIndex);
            }
            else if (_endIndex > _text.Length)
            {
                sb.AppendFormat("_endIndex (={0}) > _text.Length (={1}) ", _endIndex, _text.Length);
            }
            else
            {
                sb.AppendFormat("Substring={0}", Text.Substring(_startIndex, Length));
                if (_index < _startIndex)
                {
                    sb.AppendFormat(", _index (={0}) < _startIndex (={1}) ", _index, _startIndex);
                }
                else if (_index > _endIndex)
                {
                    sb.AppendFormat(", _index (={0}) > _endIndex (={1}) ", _index, _endIndex);
                }
                else
                {
                    // SubIndex is the offset inside the range: with StartIndex 10 and Index 13 it
                    // shows 3.
                    sb.AppendFormat(", SubIndex={0} ", _index - _startIndex);
                }
            }
            sb.Append(")");
            return sb.ToString();
        }
    }
}
