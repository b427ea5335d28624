/*
 * Holds a byte array and converts it to and from hexadecimal text, two digits per byte with the
 * high nibble first. ToString always writes uppercase digits. Parse accepts either case and throws
 * on null, odd-length or non-hex input, and TryParse turns those failures into false with a null
 * result. The copy constructor and Clone copy the bytes, but the byte-array constructor and the
 * Value setter keep the caller's array itself.
 */
using System;
using Obnenex;

namespace Isapi.Types {
    public class HexBinary : ICloneable {
        private byte[] _value;

        //--- Public -----------------------------------------------------------

        public HexBinary() {
            _value = new byte[0];
            }

        public HexBinary(HexBinary hexBinary) {
            if (hexBinary != null) {
                _value = new byte[hexBinary._value.Length];
                Array.Copy(hexBinary._value, 0, _value, 0, hexBinary._value.Length);
                }
            else {
                _value = new byte[0];
                }
            }

        public HexBinary(byte[] value) {
            _value = value;
            }

        public  object Clone() { return new HexBinary(this); }

        public byte[] Value {
            get { return _value; }
            set { _value = value; }
            }

        public override string ToString() {
            var sb = new System.Text.StringBuilder();

            // Example: bytes 0x0A and 0xFF give 0AFF, and an empty array gives an empty string.
            foreach (var b in _value) {
                sb.Append(ByteToString(b));
                }

            return sb.ToString();
            }
       
        public static HexBinary Parse(string hexBinaryString) {
            if (hexBinaryString == null) {
                throw new Exception("Invalid hexBinaryString");
                }

            int n    = hexBinaryString.Length;

            if ((n & 1) != 0) { 
                throw new Exception("Invalid hexBinaryString");
                }

            // Empty text passes these checks and yields an empty array.
            int n2 = n >> 1;
            var b = new byte[n2];

            for (var i = 0; i  < n; i += 2) {
                var nibbleHigh = CharToNibble(hexBinaryString[i    ]);
                var nibbleLow  = CharToNibble(hexBinaryString[i + 1]);

                if (nibbleHigh < 0 ||nibbleLow < 0) {
                    throw new Exception("Invalid hexBinaryString");
                    }

                // Example: 7B gives high 7 and low 11, stored as 0x7B (123) at index i/2.
                b[i >> 1] = (byte) ((nibbleHigh << 4) | nibbleLow);

                }

            return new HexBinary(b);
            }

        public static bool TryParse(string hexBinaryString, out HexBinary hexBinary) {
            try {
                hexBinary = Parse(hexBinaryString);
                return true;
                }
            catch {
                hexBinary = null;
                return false;
                }
            }

        public static string ByteToString(byte b) {
            // Masking keeps both nibbles within 0 to 15, so NibbleToChar never returns its ?
            // fallback here.
            var digitHigh = NibbleToChar((b >> 4) & 0x0F);
            var digitLow  = NibbleToChar( b       & 0x0F);

            return string.Format("{0}{1}", digitHigh, digitLow);
            }

        public static char NibbleToChar(int nibble) {
            if (nibble >= 0 && nibble <= 9) {
                return (char) ('0' + nibble);
                }
            else if (nibble >= 10 && nibble <= 15) {
                // Values 10 to 15 map to A to F, e.g. 12 gives C.
                return (char) ('A' + nibble - 10);
                }
            else {
                return '?'; // not expected
                }
            }

        /// <summary>
        /// Returns -1 for any character that is not a hex digit, and Parse treats that as invalid.
        /// </summary>
        public static int CharToNibble(char ch) {
            if (ch >= '0' && ch <= '9') {
                return ch - '0';
                }
            else if (ch >= 'A' && ch <= 'F') {
                return ch - 'A' + 10;
                }
            else if (ch >= 'a' && ch <= 'f') {
                return ch - 'a' + 10;
                }
            else {
                return -1;
                }
            }
        }
    }
