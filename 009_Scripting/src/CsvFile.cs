/*
 * Loads a delimited text file into memory as rows of string fields, with an optional first row
 * held apart as a header, and writes it back out. ReadFile reads the whole text and picks the
 * separator from the first line with DetermineSeparator. It then feeds each character through a
 * small state machine (ReadState) that builds the current field in a StringBuilder and commits
 * finished rows into _contents. The accessors use 1-based row and column indexes, where row 0
 * means the header and column 0 means the whole row as text. SetStringAt grows the table on
 * demand, and WriteFile puts every field in quotes on output.
 */
using System;
using System.Text;
using Obnenex;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Scripting
{
    /// <summary>
    /// Derives from Resource, the type FileFunctions registers with the script's resource manager
    /// so a script can hold a CsvFile by int handle.
    /// </summary>
    public class CsvFile : Resource
    {
        /// <summary>
        /// The two candidates DetermineSeparator chooses between; Separator2 wins a tie.
        /// </summary>
        public const char Separator1 = ',';
        public const char Separator2 = ';';
        public const char Quote = '\"';
        /// <summary>
        /// Newline and LF are the same character, and IsNewline treats both it and CR as a line
        /// end.
        /// </summary>
        public const char Newline = '\n';
        public const char CR = '\r';
        public const char LF = '\n';

        //
        // Read the file and return null if successful, else an exception describing the error:
        //
        public Exception ReadFile(string filename, bool hasHeader)
        {
            // Clears the previous header and rows first, so a reused CsvFile never mixes old rows
            // into a new read; _separator is overwritten below.
            Exception ex = null;
            _header = null;
            _contents.Clear();
            try
            {
                // Reading and writing both use Encoding.Default, so a file written by WriteFile
                // reads back with the same encoding.
                StreamReader sr = new StreamReader(filename, Encoding.Default);
                string s = sr.ReadToEnd();
                sr.Close();
                // The separator is chosen from the raw text before parsing, so separators inside
                // quotes on the first line also count.
                _separator = DetermineSeparator(s);
                // fields collects the current row and sb the current field; both carry over from
                // one state to the next.
                ReadState state = ReadState.BeginOfLine;
                List<string> fields = new List<string>();
                StringBuilder sb = new StringBuilder();
                // These track the current line text, a 1-based line number and the column. They
                // are updated but never read for output, and the only use is being restored on the
                // look-ahead step-back below.
                string lineText = "";
                string savedLineText;
                int lineNumber = 1;
                int savedLineNumber;
                int column = 0;
                int savedColumn;
                // j is stepped back once at the end of a quoted field, so the character after the
                // closing quote is handled again in FieldPassed.
                for (int j = 0; j < s.Length; j++)
                {
                    char ch = s[j];
                    savedLineText = lineText;
                    savedLineNumber = lineNumber;
                    savedColumn = column;
                    if (ch == '\n')
                    {
                        lineText = "";
                        lineNumber++;
                        column = 0;
                    }
                    else
                    {
                        lineText += ch.ToString();
                        column++;
                    }
                    switch (state)
                    {
                        case ReadState.BeginOfLine:
                            // Skips leading whitespace, including the '\n' of a CRLF pair and
                            // whole blank lines, so empty lines produce no row.
                            if (char.IsWhiteSpace(ch)) continue;
                            if (IsSeparator(ch))
                            {
                                // sb is always empty at line start, so a line that begins with a
                                // separator gets an empty first field, e.g. ",a" gives ["", "a"].
                                fields.Add(sb.ToString());
                                state = ReadState.SeparatorPassed;
                            }
                            else if (ch == Quote)
                            {
                                state = ReadState.QuotedField;
                            }
                            else
                            {
                                sb.Append(ch);
                                state = ReadState.UnquotedField;
                            }
                            break;
                        // Inside quotes every character is kept, separators and line breaks
                        // included, so a quoted field may span several lines.
                        case ReadState.QuotedField:
                            if (ch == Quote)
                            {
                                state = ReadState.QuotedFieldQuoteStuffing;
                            }
                            else
                            {
                                sb.Append(ch);
                            }
                            break;
                        // A quote seen inside a quoted field is either the first half of a doubled
                        // quote or the closing quote; e.g. "a""b",c gives the field a"b, and the
                        // comma is then read again in FieldPassed.
                        case ReadState.QuotedFieldQuoteStuffing:
                            if (ch == Quote)
                            {
                                sb.Append(ch);
                                state = ReadState.QuotedField;
                            }
                            else
                            {
                                fields.Add(sb.ToString());
                                sb.Clear();
                                state = ReadState.FieldPassed;
                                // Steps back one character and restores the line trackers so the
                                // character after the closing quote is seen again in the new
                                // state.
                                j--;
                                lineText = savedLineText;
                                lineNumber = savedLineNumber;
                                column = savedColumn;
                            }
                            break;
                        // An unquoted field keeps inner and trailing spaces; only the whitespace
                        // before it was skipped.
                        case ReadState.UnquotedField:
                            // With CRLF endings the '\r' ends the row here, and the '\n' after it
                            // is skipped as whitespace in BeginOfLine.
                            if (IsNewline(ch))
                            {
                                fields.Add(sb.ToString());
                                sb.Clear();
                                _contents.Add(fields);
                                fields = new List<string>();
                                state = ReadState.BeginOfLine;
                            }
                            else if (IsSeparator(ch))
                            {
                                fields.Add(sb.ToString());
                                sb.Clear();
                                state = ReadState.SeparatorPassed;
                            }
                            else if (ch == Quote)
                            {
                                // The throw is caught at the end of ReadFile, so rows committed
                                // before it stay in _contents.
                                throw new Exception("no quotes allowed in unquoted field");
                            }
                            else
                            {
                                sb.Append(ch);
                            }
                            break;
                        // After a closing quote only whitespace, a separator or a line end may
                        // follow; e.g. "a"x throws.
                        case ReadState.FieldPassed:
                            if (IsNewline(ch))
                            {
                                _contents.Add(fields);
                                fields = new List<string>();
                                state = ReadState.BeginOfLine;
                            }
                            else if (char.IsWhiteSpace(ch)) continue;
                            else if (IsSeparator(ch))
                            {
                                state = ReadState.SeparatorPassed;
                            }
                            else
                            {
                                throw new Exception("unexpected character found");
                            }
                            break;
                        // Each separator that follows another, or a line end right after one, adds
                        // an empty field: "a,,b" gives ["a", "", "b"] and "a,\n" gives ["a", ""].
                        case ReadState.SeparatorPassed:
                            if (IsNewline(ch))
                            {
                                fields.Add(sb.ToString());
                                sb.Clear();
                                _contents.Add(fields);
                                fields = new List<string>();
                                state = ReadState.BeginOfLine;
                            }
                            else if (char.IsWhiteSpace(ch)) continue;
                            else if (IsSeparator(ch))
                            {
                                fields.Add(sb.ToString());
                                sb.Clear();
                            }
                            else if (ch == Quote)
                            {
                                state = ReadState.QuotedField;
                            }
                            else
                            {
                                sb.Append(ch);
                                state = ReadState.UnquotedField;
                            }
                            // A last line without a trailing newline is committed after the loop.
                            break;
                    }
                }
                // Commits a last line that has no trailing newline; in FieldPassed its field is
                // already in the list. A quoted field left open at end of file is committed with
                // what was read.
                if (state != ReadState.BeginOfLine)
                {
                    if (state != ReadState.FieldPassed)
                    {
                        fields.Add(sb.ToString());
                        sb.Clear();
                    }
                    _contents.Add(fields);
                }
            }
            catch (Exception e)
            {
                // The exception is returned rather than thrown.
                ex = e;
            }
            // Runs on the error path too, so after a failure the first parsed row still becomes
            // the header.
            if (_contents.Count > 0 & hasHeader)
            {
                _header = _contents[0];
                _contents.RemoveAt(0);
            }
            return ex;
        }

        /// <summary>
        /// Splits only the first line, up to the first '\n' or '\r', on each candidate and counts
        /// the pieces; e.g. "a,b,c" gives 3 against 1, so ',' wins.
        /// </summary>
        static private char DetermineSeparator(string contents)
        {
            int idx = 0;
            for (; idx < contents.Length; idx++)
            {
                if (IsNewline(contents[idx]))
                {
                    break;
                }
            }
            string firstLine = contents.Substring(0, idx);
            string[] s1 = firstLine.Split(new char[] { Separator1 });
            string[] s2 = firstLine.Split(new char[] { Separator2 });
            // Comma needs strictly more pieces, so a tie returns ';', as does a first line with
            // neither character or an empty file.
            if (s1.Length > s2.Length)
            {
                return Separator1;
            }
            return Separator2;
        }

        /// <summary>
        /// Only the one separator found for this file splits fields; the other candidate is
        /// ordinary text.
        /// </summary>
        bool IsSeparator(char ch)
        {
            return ch == _separator;
        }

        public char Separator
        {
            get { return _separator; }
            // '\0' is ignored, leaving the current separator (',' by default), which lets
            // NewCsvFile pass '\0' for "no choice".
            set
            {
                if (value != '\0')
                {
                    _separator = value;
                }
            }
        }
        static bool IsNewline(char ch)
        {
            switch (ch)
            {
                case Newline:
                case CR:
                    return true;
                default:
                    return false;
            }
        }

        //
        // Write the file and return false if failed. Pass separator \0 to use the current separator:
        //
        public bool WriteFile(string filename, char separator = '\0')
        {
            // '\0' selects the separator found by ReadFile or set through Separator.
            if (separator == '\0')
            {
                separator = _separator;
            }
            bool ok = false;
            StreamWriter sw = null;
            try
            {
                // false overwrites any existing file; an exception here leaves ok false and
                // nothing is written.
                sw = new StreamWriter(filename, false, Encoding.Default); // do not append
                ok = true;
            }
            catch (Exception)
            {
            }
            if (ok)
            {
                // The header, if any, is written as the first line, ahead of all data rows.
                if (_header != null)
                {
                    ok = WriteLine(sw, _header, separator);
                }
                // Writing stops at the first failing line and the method reports false.
                for (int i = 0; ok && i < _contents.Count; i++)
                {
                    ok = WriteLine(sw, _contents[i], separator);
                }
                // The writer is closed whether or not every line succeeded.
                sw.Close();
            }
            return ok;
        }

        /// <summary>
        /// Exceptions from the writer are swallowed and reported as false.
        /// </summary>
        bool WriteLine(StreamWriter sw, List<string> line, char separator)
        {
            bool ok = false;
            try
            {
                sw.WriteLine(GetLineString(line, separator));
                ok = true;
            }
            catch (Exception)
            {
            }
            return ok;
        }

        string GetLineString(List<string> line, char separator)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < line.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(separator.ToString());
                }
                // Each field is quoted and inner quotes are doubled, e.g. a"b becomes "a""b"; a
                // null field formats as "".
                sb.AppendFormat("\"{0}\"", line[i] == null ? null : line[i].Replace("\"", "\"\""));
            }
            return sb.ToString();
        }

        public bool HasHeader()
        {
            return _header != null;
        }

        public List<string> Header
        {
            get { return _header; }
            set { _header = value; }
        }

        /// <summary>
        /// Counts data rows only; the header is not included.
        /// </summary>
        public int GetLineCount()
        {
            return _contents.Count;
        }

        /// <summary>
        /// Index 0 is the header, 1 to Count are data rows; anything else, or 0 with no header,
        /// gives 0.
        /// </summary>
        public int GetColCount(int lineIndex)
        {
            if (lineIndex > 0 && lineIndex <= _contents.Count)
            {
                return _contents[lineIndex - 1].Count;
            }
            else if (lineIndex == 0 && _header != null)
            {
                return _header.Count;
            }
            return 0;
        }

        /// <summary>
        /// Returns null for an index outside the table, which the script layer turns into an empty
        /// string.
        /// </summary>
        public string GetStringAt(int lineIndex, int colIndex)
        {
            List<string> line = null;
            if (lineIndex > 0 && lineIndex <= _contents.Count)
            {
                line = _contents[lineIndex - 1];
            }
            else if (lineIndex == 0 && _header != null)
            {
                line = _header;
            }
            if (line != null)
            {
                if (colIndex > 0 && colIndex <= line.Count)
                {
                    return line[colIndex - 1];
                }
                else if (colIndex == 0)
                {
                    // Column 0 returns the whole row rebuilt exactly as WriteFile would write it,
                    // quotes and all.
                    return GetLineString(line, _separator);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes one cell or, with column 0, a whole row, creating the header, rows and columns it
        /// needs; negative indexes change nothing.
        /// </summary>
        public void SetStringAt(int lineIndex, int colIndex, string stringValue)
        {
            if (lineIndex == 0)
            {
                if (colIndex == 0)
                {
                    // A plain Split on the separator, so quotes in the value stay as text and the
                    // header is replaced wholesale.
                    string[] s = stringValue.Split(new char[] { _separator });
                    _header = s.ToList();
                }
                else if (colIndex > 0)
                {
                    colIndex--;
                    if (_header == null)
                    {
                        _header = new List<string>();
                    }
                    if (_header.Count > colIndex)
                    {
                        _header[colIndex] = stringValue;
                    }
                    else
                    {
                        // Fills the gap with generated names numbered from the current count, e.g.
                        // an empty header and column 3 gives Column0, Column1, then the value.
                        while (_header.Count < colIndex)
                        {
                            _header.Add(string.Format("Column{0}", _header.Count));
                        }
                        _header.Add(stringValue);
                    }
                }
            }
            else if (lineIndex > 0)
            {
                lineIndex--;
                // The row exists already; only its cells are changed or padded.
                if (_contents.Count > lineIndex)
                {
                    if (colIndex == 0)
                    {
                        string[] s = stringValue.Split(new char[] { _separator });
                        _contents[lineIndex] = s.ToList();
                    }
                    else if (colIndex > 0)
                    {
                        colIndex--;
                        if (_contents[lineIndex].Count > colIndex)
                        {
                            _contents[lineIndex][colIndex] = stringValue;
                        }
                        else
                        {
                            // Missing cells before the target column are filled with empty
                            // strings.
                            while (_contents[lineIndex].Count < colIndex)
                            {
                                _contents[lineIndex].Add("");
                            }
                            _contents[lineIndex].Add(stringValue);
                        }
                    }
                }
                else
                {
                    // Adds empty rows up to the one before the target; e.g. with 2 rows and
                    // lineIndex 5 (4 after the decrement) rows 3 and 4 are added empty, then the
                    // new row becomes row 5.
                    while (_contents.Count < lineIndex)
                    {
                        _contents.Add(new List<string>());
                    }
                    if (colIndex == 0)
                    {
                        string[] s = stringValue.Split(new char[] { _separator });
                        _contents.Add(s.ToList());
                    }
                    else if (colIndex > 0)
                    {
                        colIndex--;
                        List<string> line = new List<string>();
                        while (line.Count < colIndex)
                        {
                            line.Add("");
                        }
                        line.Add(stringValue);
                        _contents.Add(line);
                    }
                }
            }
        }

        /// <summary>
        /// Parser states: line start, inside a quoted field, just after a quote inside one, inside
        /// an unquoted field, after a closed quoted field, and after a separator.
        /// </summary>
        enum ReadState
        {
            BeginOfLine,
            QuotedField,
            QuotedFieldQuoteStuffing,
            UnquotedField,
            FieldPassed,
            SeparatorPassed,
        }

        /// <summary>
        /// Null means the file has no header row.
        /// </summary>
        List<string> _header;
        /// <summary>
        /// Data rows in file order; rows may have different field counts.
        /// </summary>
        List<List<string>> _contents = new List<List<string>>();
        /// <summary>
        /// Starts as ',' until ReadFile detects one or the Separator setter changes it.
        /// </summary>
        char _separator = Separator1;
    }
}
