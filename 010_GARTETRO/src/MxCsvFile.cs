using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Obnenex;


namespace GARTETRO
{
    /// <summary>
    /// Internal (driver) representation of the CSV config file
    /// </summary>
    public class MxCsvFile
    {
        /// <summary>
        /// Debug flag
        /// </summary>
        public static bool Debug = false;


        /// <summary>
        /// The name of the CSV config file
        /// </summary>
        private String _filename;
        /// <summary>
        /// CSV lines
        /// </summary>
        private List<Line> _lines = new List<Line>();


        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="filename">Name of the CSV config file</param>
        public MxCsvFile(String filename)
        {
            _filename = filename;
        }


        /// <summary>
        /// Name of CSV config file
        /// </summary>
        public String Filename
        {
            get { return _filename; }
        }

        /// <summary>
        /// CSV lines
        /// </summary>
        public List<Line> Lines
        {
            get { return _lines; }
        }


        /// <summary>
        /// Read CSV file.
        /// </summary>
        /// <returns>Error</returns>
        public Error Read()
        {
            // Debug is a static flag, so turning it on affects every MxCsvFile instance in the
            // process.
            if (Debug)
            {
                SystemLog.Debug(String.Format("MxCsvFile.Read(): read file {0}", _filename));
            }

            Error retVal = null;

            // Clearing first means a repeated Read replaces the lines rather than appending, and a
            // failed read leaves only the lines parsed before the failure.
            _lines.Clear();
            try
            {
                // Any I/O failure, including a missing file, is caught below and returned as
                // FILE_READ_ERROR instead of being thrown to the caller.
                using (StreamReader sr = File.OpenText(_filename))
                {
                    while (!sr.EndOfStream)
                    {
                        // Each line is trimmed before parsing, so blank or whitespace-only lines
                        // turn into empty strings that ParseLine rejects.
                        Line line = ParseLine(sr.ReadLine().Trim());
                        if (line != null)
                        {
                            _lines.Add(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is wrapped in the returned Error so the caller decides how to
                // react; callers must check the return value.
                retVal = new Error(Error.Codes.FILE_READ_ERROR, null, ex);
            }

            if (Error.IsError(retVal))
            {
                SystemLog.Warning(String.Format("MxCsvFile.Read(): error: {0}", retVal));
            }
            else if (Debug)
            {
                SystemLog.Debug(String.Format("MxCsvFile.Read(): ready, {0} lines", _lines.Count));
            }

            return retVal;
        }


        /// <summary>
        /// Parse a complete line from CSV config file.
        /// </summary>
        /// <param name="line">Line from CSV config file</param>
        /// <returns><seealso cref="Line"/>Line</returns>
        private static Line ParseLine(String line)
        {
            // Empty lines produce no Line object and are silently dropped from the list.
            if (String.IsNullOrEmpty(line))
            {
                return null;
            }

            List<Token> items = new List<Token>();
            // Tokens are read one after another, each parse handing back the position where the
            // next one starts, with ';' as the only separator; the loop ends when TryParse fails.
            for (int pos = 0; Token.TryParse(line, pos, true, new char[] { ';' }, true, out int next, out Token token); pos = next)
            {
                items.Add(token);
            }

            // A line that yields no tokens is dropped just like an empty line.
            if (items.Count == 0)
            {
                return null;
            }

            return new Line(items);
        }


        /// <summary>
        /// Individual line in CSV config file.
        /// </summary>
        public class Line
        {
            /// <summary>
            /// All items on the line
            /// </summary>
            private List<Token> _items;


            /// <summary>
            /// Standard constructor
            /// </summary>
            /// <param name="items">Items on the line</param>
            public Line(List<Token> items)
            {
                // The list is stored by reference, so changes the caller makes later show up in
                // Items.
                _items = items;
            }


            /// <summary>
            /// Items
            /// </summary>
            public List<Token> Items
            {
                get { return _items; }
            }


            /// <summary>
            /// Convert to human readable form
            /// </summary>
            /// <returns>Items separated by semicolons</returns>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                if (_items == null)
                {
                    sb.Append("(null)");
                }
                else
                {
                    int count = _items.Count;
                    for (int i = 0; i < count; ++i)
                    {
                        if (i > 0)
                        {
                            sb.Append(";");
                        }
                        sb.Append(_items[i]);
                    }
                }

                return sb.ToString();
            }
        }


        /// <summary>
        /// Individual item (field) on a line of the CSV config file.
        /// </summary>
        public class Token
        {
            /// <summary>
            /// Text of the item
            /// </summary>
            private String _text;


            /// <summary>
            /// Standard constructor
            /// </summary>
            /// <param name="text">Text of the item</param>
            public Token(String text)
            {
                _text = text;
            }


            /// <summary>
            /// Text of the item
            /// </summary>
            public String Text
            {
                get { return _text; }
            }


            /// <summary>
            /// Read the item that starts at startIndex and ends before the next separator or at the
            /// end of the text.
            /// </summary>
            /// <param name="text">The text to read from</param>
            /// <param name="startIndex">Where the item starts</param>
            /// <param name="trim">Trim white space around the item</param>
            /// <param name="separators">Characters that end an item</param>
            /// <param name="allowEmpty">Accept an empty item, e.g. between two separators</param>
            /// <param name="nextIndex">Where the next item starts, past the separator</param>
            /// <param name="token">The item read</param>
            /// <returns>False at the end of the text, or for an empty item that is not allowed</returns>
            public static bool TryParse(String text, int startIndex, bool trim, char[] separators, bool allowEmpty, out int nextIndex, out Token token)
            {
                nextIndex = startIndex;
                token = null;
                if (text == null || startIndex < 0 || startIndex >= text.Length)
                {
                    return false;
                }

                int end = (separators != null && separators.Length > 0) ? text.IndexOfAny(separators, startIndex) : -1;
                if (end < 0)
                {
                    end = text.Length;
                    nextIndex = end;
                }
                else
                {
                    nextIndex = end + 1;
                }

                String item = text.Substring(startIndex, end - startIndex);
                if (trim)
                {
                    item = item.Trim();
                }
                if (item.Length == 0 && !allowEmpty)
                {
                    return false;
                }

                token = new Token(item);
                return true;
            }


            /// <summary>
            /// Convert to human readable form
            /// </summary>
            /// <returns>The text of the item</returns>
            public override string ToString()
            {
                return _text;
            }
        }
    }
}
