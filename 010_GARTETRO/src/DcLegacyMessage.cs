using System;
using NetUtils;
using Obnenex;

namespace GARTETRO
{
    /// <summary>
    /// Builds and parses a text payload framed as Base64 of a fixed header, the text's bytes each
    /// XORed with 0xff, and a trailing 0xff byte; Encode produces that frame, and Decode accepts
    /// either that form or a headerless form via GetDecodedText.
    /// </summary>
    public class DcLegacyMessage
    {
        // PRIVATE CONSTANTS:
        private static readonly byte[] Header
                    = new byte[] { 0xbb, 0x86, 0x91, 0x9e, 0xbc, 0x90, 0x93, 0x90, 0x8d, 0xd3 };


        // PUBLIC CONSTANTS:
        public enum DhcpModes : int
        {
            Dhcp,
            Static,
            Unknown,
        }


        // PRIVATE MEMBERS:
        private string _text;


        // CONSTRUCTOR:
        public DcLegacyMessage(
            string      text
        ) {
            _text = text;
        }


        // PROPERTIES (read-only):
        public string Text
        {
            get
            {
                return _text;
            }
        }


        // PUBLIC METHODS:
        public byte[] Encode()
        {
            byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(_text);
            int N = textBytes.Length;
            int hl = Header.Length;
            // One extra byte for the 0xff trailer; for "AB" this gives 10 + 2 + 1 = 13 bytes.
            int messageLengthUnencoded = hl + N + 1;
            byte[] messageUnencoded = new byte[messageLengthUnencoded];

            Array.Copy(Header, 0, messageUnencoded, 0, hl);

            // Inverting every bit keeps the payload reversible, since GetDecodedText1 XORs again
            // with 0xff to restore each byte.
            for (int i = 0; i < N; i++)
                messageUnencoded[hl + i] = (byte)(textBytes[i] ^ 0xff);

            // Trailer byte that GetDecodedText1 excludes from the decoded text by stopping one
            // byte short of the end.
            messageUnencoded[hl + N] = 0xff;

            // Base64 needs ceil(n/3)*4 chars, which never exceeds 2n for the 13 or more bytes
            // produced here; 13 bytes need 20 chars, so 26 leaves room for padding.
            char[] base64chars = new char[messageLengthUnencoded * 2];

            int messageLengthEncoded = Convert.ToBase64CharArray(
                messageUnencoded,
                0,
                messageLengthUnencoded,
                base64chars,
                0
            );

            {
                // Rounds the char count up to a multiple of four; for 20 chars, (4 - 0) & 3 gives
                // 0 and nothing is added.
                int pad = ((4 - (messageLengthEncoded & 3)) & 3);

                for (int i = 0; i < pad; i++)
                    base64chars[messageLengthEncoded++] = '=';
            }

            // Base64 chars are all ASCII, so casting each char to a byte gives the ASCII encoding
            // of the string.
            byte[] messageEncoded = new byte[messageLengthEncoded];
            for (int i = 0; i < messageLengthEncoded; i++)
                messageEncoded[i] = (byte)(base64chars[i]);

            return messageEncoded;
        }


        // PUBLIC STATIC METHODS:
        public static DcLegacyMessage Decode(
            byte[]      encoded
        ) {
            string decoded = GetDecodedText(encoded);

            // Any failure in decoding yields null rather than an exception, so callers must check
            // the result.
            if (decoded == null)
                return null;

            return new DcLegacyMessage(decoded);
        }


        // PROTECTED STATIC METHODS:
        protected static string GetDecodedText(
            byte[]      encoded
        ) {
            string encodedString;

            try
            {
                // Both decode steps are wrapped so that malformed input is logged under
                // DcLegacy.Debug and reported as null.
                encodedString = System.Text.Encoding.ASCII.GetString(encoded);

                if (encodedString == null)
                    throw new Exception("encodedString == null");

                int l = encodedString.Length;
                int nullPos = -1;

                // Stops at the first NUL so that trailing zero bytes, such as an unused tail of a
                // fixed buffer, do not reach the Base64 parser.
                for (int i = 0; i < l; i++)
                {
                    if (encodedString[i] != '\0')
                        continue;

                    nullPos = i;
                    break;
                }

                if (nullPos >= 0)
                    encodedString = encodedString.Substring(0, nullPos);
            }
            catch (Exception ecx)
            {
                if (DcLegacy.Debug)
                    SystemLog.Debug(string.Format(
                        "DcLegacyQueryBroadcastResponse.GetDecodedText"
                        + ": Encoding.ASCII.GetString: exception: {0}",
                        ecx.Message
                    ));

                return null;
            }

            if (DcLegacy.Debug)
                SystemLog.Debug(string.Format(
                    "DcLegacyQueryBroadcastResponse.GetDecodedText"
                    + ": encodedString = {0}",
                    encodedString
                ));

            byte[] decodedBytes;

            try
            {
                decodedBytes = Convert.FromBase64String(encodedString);
            }
            catch (Exception ex)
            {
                if (DcLegacy.Debug)
                    SystemLog.Debug(string.Format(
                        "DcLegacyQueryBroadcastResponse.GetDecodedText"
                        + ": Convert.FromBase64String({0}): exception: {1}",
                        encodedString,
                        ex.Message
                    ));

                return null;
            }

            string s;

            // The headered form is tried first; only when its header check fails does the
            // headerless form get a chance.
            s = GetDecodedText1(decodedBytes);

            if (s != null)
                return s;

            s = GetDecodedText2(decodedBytes);

            if (s != null)
                return s;

            return null;
        }

        private static string GetDecodedText1(
            byte[]      message
        ) {
            int hL = Header.Length;

            // A message shorter than the header fails here, because the bounds check makes the
            // comparison false.
            for (int i = 0; i < hL; i++)
            {
                if (i < message.Length && message[i] == Header[i])
                    continue;

                if (DcLegacy.Debug)
                    SystemLog.Debug(string.Format(
                        "DcLegacyQueryBroadcastResponse.GetDecodedText"
                        + ": error: invalid header"
                    ));

                return null;
            }

            // Skips the header and the final byte; a message exactly as long as the header gives
            // -1, so the loop is skipped and an empty string is returned.
            int l = (message.Length - (hL + 1));
            string decoded = string.Empty;

            // Each byte becomes one char in the range 0 to 255, so multi-byte UTF-8 sequences from
            // Encode come back as separate chars.
            for (int i = 0; i < l; i++)
                decoded += Convert.ToChar(message[hL + i] ^ 0xff);

            if (DcLegacy.Debug)
                SystemLog.Debug(string.Format(
                    "DcLegacyQueryBroadcastResponse.GetDecodedText2"
                    + ": decoded = {0}",
                    decoded
                ));

            return decoded;
        }

        /// <summary>
        /// Headerless form: the whole message is inverted, NULs are removed, every char must pass
        /// IsValidDecodedStringChar, and the text after the first comma is returned.
        /// </summary>
        private static string GetDecodedText2(
            byte[]      message
        ) {
            int l = message.Length;
            string decoded = string.Empty;

            for (int i = 0; i < l; i++)
                decoded += Convert.ToChar(message[i] ^ 0xff);

            decoded = decoded.Replace("\0", string.Empty);

            if (!IsValidDecodedString(decoded))
                return null;

            int     ixComma = decoded.IndexOf(',');

            if (ixComma < 0)
                return null;

            // Only the part after the first comma is kept; inverted bytes reading "x,abc" yield
            // "abc", and a comma at the end yields an empty string.
            decoded = decoded.Substring(ixComma + 1);

            if (DcLegacy.Debug)
                SystemLog.Debug(string.Format(
                    "DcLegacyQueryBroadcastResponse.GetDecodedText2"
                    + ": decoded = {0}",
                    decoded
                ));

            return decoded;
        }

        private static bool IsValidDecodedString(
            string      decoded
        ) {
            if (decoded == null)
                return false;

            // An empty string passes, as the loop has nothing to reject.
            foreach (char ch in decoded)
            {
                if (!IsValidDecodedStringChar(ch))
                    return false;
            }

            return true;
        }

        private static bool IsValidDecodedStringChar(
            char        ch
        ) {
            // char.IsLetterOrDigit also accepts non-ASCII letters and digits, not only A to Z and
            // 0 to 9.
            if (char.IsLetterOrDigit(ch))
                return true;

            // Accepts the space and the listed printable ASCII punctuation; the digit cases repeat
            // what the previous check already accepts.
            switch (ch)
            {
                case ' ':
                case '!':
                case '"':
                case '#':
                case '$':
                case '%':
                case '&':
                case '\'':
                case '(':
                case ')':
                case '*':
                case '+':
                case ',':
                case '-':
                case '.':
                case '/':
                case '0': case '1': case '2': case '3': case '4':
                case '5': case '6': case '7': case '8': case '9':
                case ':':
                case ';':
                case '<':
                case '=':
                case '>':
                case '?':
                case '@':
                case '[':
                case '\\':
                case ']':
                case '^':
                case '_':
                case '`':
                case '{':
                case '|':
                case '}':
                case '~':
                    return true;

                default:
                    break;
            }

            // Logs the rejected char and its numeric code before the whole string is refused.
            if (DcLegacy.Debug)
                SystemLog.Debug(string.Format(
                    "DcLegacyQueryBroadcastResponse.IsValidDecodedStringChar"
                        + ": invalid char, code {1} ('{0}')",
                    ch,
                    (int)ch
                ));

            return false;
        }
    }
}
