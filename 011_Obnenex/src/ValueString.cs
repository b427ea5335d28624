using System;
using System.Globalization;

namespace Obnenex
{
    /// <summary>
    /// Reads and writes numbers as text independently of the current culture. A decimal point or
    /// a decimal comma is accepted: "1.5", "1,5", "1,234.5" and "1.234,5" all read as numbers.
    /// </summary>
    public class ValueString
    {
        private string _text;

        public ValueString(string text)
        {
            _text = text;
        }

        /// <summary>
        /// When both '.' and ',' occur, the one that comes last is the decimal separator and the
        /// other one groups thousands. A single kind of separator is taken as the decimal one.
        /// </summary>
        public bool TryToDouble(out double value)
        {
            value = 0.0;
            if (string.IsNullOrEmpty(_text)) return false;

            string text = _text.Trim();
            int lastPoint = text.LastIndexOf('.');
            int lastComma = text.LastIndexOf(',');
            if (lastPoint >= 0 && lastComma >= 0)
            {
                // "1,234.5" -> "1234.5" and "1.234,5" -> "1234.5"
                text = lastComma > lastPoint ? text.Replace(".", "").Replace(',', '.') : text.Replace(",", "");
            }
            else if (lastComma >= 0)
            {
                text = text.Replace(',', '.');
            }

            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Like TryToDouble, but text that is not a number throws a FormatException.
        /// </summary>
        public double ToDouble()
        {
            double value;
            if (!TryToDouble(out value)) throw new FormatException(string.Format("\"{0}\" is not a number", _text));
            return value;
        }

        public override string ToString() { return _text; }

        /// <summary>
        /// A composite format ("{0:F2}") or a plain numeric format ("F2"), always with a decimal
        /// point.
        /// </summary>
        public static string DoubleToString(double value, string format)
        {
            if (string.IsNullOrEmpty(format)) return value.ToString(CultureInfo.InvariantCulture);
            return format.Contains("{") ? string.Format(CultureInfo.InvariantCulture, format, value) : value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Fixed number of decimals with the given separator, e.g. (16, 3, '.') gives "16.000".
        /// </summary>
        public static string DoubleToString(double value, int decimals, char decimalSeparator)
        {
            string text = value.ToString("F" + Math.Max(0, decimals), CultureInfo.InvariantCulture);
            return decimalSeparator == '.' ? text : text.Replace('.', decimalSeparator);
        }
    }
}
