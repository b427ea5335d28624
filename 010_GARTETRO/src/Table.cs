/*
 * Models a text table as a header of positioned, aligned columns plus rows whose cells pair a
 * column with an Obnenex.Value. Rows build their cell lists from the header, giving one cell per
 * header column in header order and padding missing values with new Obnenex.StringValue instances.
 * Parse chains column discovery, header construction and row construction, each step feeding the
 * next. ColumnsFinder measures, for each character position across the lines that contain letters
 * or digits, how often that position holds a non-space character.
 */
using System;
using System.Collections.Generic;

namespace GARTETRO
{
    public class Table
    {
        /// <summary>
        /// Describes one column by name, starting position, width and alignment. All four are set
        /// only in the constructor, since the properties have getters alone.
        /// </summary>
        public class Column
        {
            public enum Alignments
            {
                Left,
                Right,
                Center
            }

            private string _name;
            private int _position;
            private int _width;
            private Alignments _alignment;

            public Column(string name, int position, int width, Alignments alignment)
            {
                _name = name;
                _position = position;
                _width = width;
                _alignment = alignment;
            }

            public string Name
            {
                get { return _name; }
            }

            public int Position
            {
                get { return _position; }
            }

            public int Width
            {
                get { return _width; }
            }

            public Alignments Alignment
            {
                get { return _alignment; }
            }

        }

        /// <summary>
        /// Keeps a reference to the caller's list rather than a copy. Later changes to that list
        /// therefore show up in the header, and in rows built from it afterwards.
        /// </summary>
        public class Header
        {
            private List<Column> _columns;

            public Header(List<Column> columns)
            {
                _columns = columns;
            }

            public List<Column> Columns
            {
                get { return _columns; }
            }
        }

        /// <summary>
        /// Keeps a back reference to its owning row as well as its column. Code holding a cell can
        /// therefore reach sibling cells through Row.Cells.
        /// </summary>
        public class Cell
        {
            private Row _row;
            private Column _column;
            private Obnenex.Value _value;

            public Cell(Row row, Column column, Obnenex.Value value)
            {
                _row = row;
                _column = column;
                _value = value;
            }

            public Row Row
            {
                get { return _row; }
            }

            public Column Column
            {
                get { return _column; }
            }

            public Obnenex.Value Value
            {
                get { return _value; }
            }
        }

        public class Row
        {
            private Header _header;
            private List<Cell> _cells;

            /// <summary>
            /// Fills every header column with a new Obnenex.StringValue. A null header or a null
            /// column list gives a row with no cells.
            /// </summary>
            public Row(Header header)
            {
                _header = header;
                _cells = new List<Cell>();

                if (_header != null && _header.Columns != null)
                {
                    foreach (Column column in _header.Columns)
                    {
                        _cells.Add(new Cell(this, column, new Obnenex.StringValue()));
                    }
                }
            }

            /// <summary>
            /// Values are matched to columns by index. With three columns and two values, the third
            /// cell gets a new Obnenex.StringValue, and any values past the column count are
            /// dropped. A null cellValues list pads every cell.
            /// </summary>
            public Row(Header header, List<Obnenex.Value> cellValues)
            {
                _header = header;
                _cells = new List<Cell>();

                if (_header != null && _header.Columns != null)
                {
                    for (int i = 0; i < _header.Columns.Count; i++)
                    {
                        Obnenex.Value cellValue = (cellValues != null && i < cellValues.Count) ? cellValues[i] : new Obnenex.StringValue();
                        _cells.Add(new Cell(this, _header.Columns[i], cellValue));
                    }
                }
            }

            public Header Header
            {
                get { return _header; }
            }

            public List<Cell> Cells
            {
                get { return _cells; }
            }
        }

        #region Methods (parsing entire table)

        /// <summary>
        /// Starts with an empty row list, so rows can be appended through Rows.
        /// </summary>
        public Table(Header header)
        {
            _header = header;
            _rows = new List<Row>();
        }

        /// <summary>
        /// Keeps the given list itself, so a null list makes Rows return null.
        /// </summary>
        public Table(Header header, List<Row> rows)
        {
            _header = header;
            _rows = rows;
        }

        public Header GetHeader()
        {
            return _header;
        }

        public List<Row> Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// The three steps must run in this order, because the header is built from the discovered
        /// columns and the rows are laid out against that header.
        /// </summary>
        public static Table Parse(List<string> lines, bool hasHeader)
        {
            // Find column names
            List<Column> columns = DiscoverColumns(lines, hasHeader);

            // Create header object
            Header header = DiscoverHeader(lines, columns);

            // Create cells
            List<Row> rows = DiscoverRows(lines, header);

            return new Table(header, rows);
        }

        private static List<Column> DiscoverColumns(List<string> lines, bool hasHeader)
        {
            return null;
        }

        private static Header DiscoverHeader(List<string> lines, List<Column> columns)
        {
            return null;
        }

        private static List<Row> DiscoverRows(List<string> lines, Header header)
        {
            return null;
        }

        #endregion

        #region Properties (of table)

        private Header _header;
        private List<Row> _rows;

        #endregion

        private class ColumnsFinder
        {
            #region Methods

            /// <summary>
            /// Keeps only lines holding at least one letter or digit, so blank lines and lines of
            /// dashes or bars are not counted. _maxLength ends as the length of the longest kept
            /// line.
            /// </summary>
            public ColumnsFinder(List<string> lines, bool hasHeader)
            {
                _lines = new List<string>();
                _maxLength = 0;
                if (lines != null)
                {
                    foreach (string line in lines)
                    {
                        if (HasInfo(line))
                        {
                            _lines.Add(line);
                            _maxLength = Math.Max(_maxLength, line.Length);
                        }
                    }
                }
                // With no kept lines, _spacePct stays null, and the division by the line count
                // below is never reached.
                if (_lines.Count == 0)
                {
                    return;
                }
                _spacePct = new double[_maxLength];
                for (int i = 0; i < _maxLength; i++)
                {
                    _spacePct[i] = 0;
                }
                foreach (string line in _lines)
                {
                    for (int i = 0; i < line.Length; i++)
                    {
                        // Despite its name, _spacePct[i] counts non-space characters. Only the
                        // space character counts as blank, so tabs count as occupied.
                        if (!IsSpace(line[i]))
                        {
                            _spacePct[i]++;
                        }
                    }
                }
                // Turns the counts into fractions of kept lines: if 3 of 4 lines have a non-space
                // at index 5, _spacePct[5] becomes 0.75. Positions past a short line's end count
                // as blank for that line.
                for (int i = 0; i < _maxLength; i++)
                {
                    _spacePct[i] /= _lines.Count;
                }
            }

            private static bool HasInfo(string line)
            {
                foreach (char ch in line)
                {
                    if (IsInfo(ch))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Only letters and digits count as information, so punctuation such as '|' or '-' does
            /// not.
            /// </summary>
            private static bool IsInfo(char ch)
            {
                if (Char.IsLetterOrDigit(ch))
                {
                    return true;
                }
                return false;
            }

            private static bool IsSpace(char ch)
            {
                if (ch == ' ') return true;
                return false;
            }

            #endregion

            #region Properties

            private List<string> _lines;
            private int _maxLength;
            private double[] _spacePct;

            #endregion
        }
    }
}
