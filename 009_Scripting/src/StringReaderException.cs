/*
 * Carries the reader involved and the bare error text, with a message that prefixes the reader's
 * ToString state.
 */
using System;

namespace Scripting
{
    public class StringReaderException : Exception
    {
        private StringReader _reader;
        private string _errorMessage;

        public StringReaderException(StringReader reader, string errorMessage) : base(GetMessage(reader, errorMessage))
        {
            _reader = reader;
            _errorMessage = errorMessage;
        }

        public StringReader Reader { get { return _reader; } }
        public string ErrorMessage { get { return _errorMessage; } }

        /// <summary>
        /// Static because base(...) runs before the constructor body can set fields.
        /// </summary>
        private static string GetMessage(StringReader reader, string errorMessage)
        {
            return string.Format("{0}: {1}", reader, errorMessage);
        }

    }
}
