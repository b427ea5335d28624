using System;
using System.Globalization;

namespace Obnenex
{
    /// <summary>
    /// A date and time as ISO 8601 text ("2024-01-15T10:20:30"), as XML documents of devices carry
    /// it. Reading takes an optional fraction and an optional zone ("Z", "+08:00"); the zone is not
    /// applied, so the value keeps the clock time written in the text.
    /// </summary>
    public class DateTimeString
    {
        public const string StringFormat = "yyyy-MM-ddTHH:mm:ss";

        private DateTime _value;

        public DateTimeString(DateTime value)
        {
            _value = value;
        }

        /// <summary>
        /// Text that is not a date and time throws a FormatException.
        /// </summary>
        public DateTimeString(string text)
        {
            // DateTimeOffset keeps the clock time of the text whether or not a zone is given.
            DateTimeOffset dateTimeOffset;
            if (text == null || !DateTimeOffset.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTimeOffset))
            {
                throw new FormatException(string.Format("\"{0}\" is not a date and time", text));
            }
            _value = dateTimeOffset.DateTime;
        }

        public DateTime Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override string ToString()
        {
            return _value.ToString(StringFormat, CultureInfo.InvariantCulture);
        }
    }
}
