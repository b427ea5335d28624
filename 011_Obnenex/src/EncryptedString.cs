/*
 * Turns a string into hex text and back using a key. Each character is XORed with every key
 * character, and the values are scattered by an index table from
 * PseudoRandomNumber.NewShuffleIndexTable. The result is written as a four-digit length header
 * followed by two or four hex digits per character. Decrypt parses that layout, puts the values
 * back in order with a table built from the same length, and XORs with the key again. An
 * EncryptedString instance keeps only the encoded text and its key, and runs Encrypt or Decrypt
 * whenever Decrypted is set or read.
 */
using System.Linq;
using System.Text;

namespace Obnenex
{
    #region EncryptedString
    public class EncryptedString
    {
        /// <summary>
        /// Used as the key by instances constructed without one.
        /// </summary>
        public const string DefaultKey = "DEFAULT_KEY_PLACEHOLDER";
        private string _key;
        private string _encrypted;

        public static string Encrypt(string decrypted, string key)
        {
            // This is a simple string obfuscator that XORs each character with the key
            // and shuffles the characters in a pseudo-random order.
            //
            // PARAMETERS:
            //   decrypted = unencrypted string
            //   key = encryption key

            if (string.IsNullOrEmpty(decrypted) || string.IsNullOrEmpty(key))
            {
                // A null or empty input or key yields null, so an empty string has no encoded
                // form.
                return null;
            }

            int n = decrypted.Length;

            // encrypt each char of message
            int[] temp = new int[n];
            for (int i = 0; i < n; i++)
            {
                temp[i] = decrypted[i];
                for (int j = 0; j < key.Length; j++)
                {
                    // Each key character is applied in turn; because XOR is order-free and
                    // self-inverse, Decrypt can apply the key in reverse order and get the
                    // original code back.
                    temp[i] = temp[i] ^ key[j];
                }
            }

            // shuffle sequence of chars
            int[] index_table = PseudoRandomNumber.NewShuffleIndexTable(n);
            // Value i goes to slot index_table[i]; Decrypt reverses this by reading slot
            // index_table[i] back into position i, so it needs the same table for the same n.
            int[] encrypted = new int[n];
            bool is_byte = true;
            for (int i = 0; i < n; i++)
            {
                // A single value above 255 switches the whole output to four digits per character,
                // since Decrypt infers the width only from the total length.
                if (temp[i] > 255)
                {
                    is_byte = false;
                }
                encrypted[index_table[i]] = temp[i];
            }

            // generate string
            var builder = new StringBuilder();

            // The header is the length as four lowercase hex digits, e.g. 2 characters give
            // "0002"; in byte mode "hi" then encodes to 4 + 2*2 = 8 characters.
            builder.Append(n.ToString("x4"));

            for (int i = 0; i < n; i++)
            {
                if (is_byte)
                {
                    builder.Append((encrypted[i] & 0xFF).ToString("x2"));
                }
                else
                {
                    // Characters are 16-bit, so the mask keeps every value within four hex digits.
                    builder.Append((encrypted[i] & 0xFFFF).ToString("x4"));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns the value of one hex digit in either case, or -1 for any other character so
        /// callers can reject the input.
        /// </summary>
        private static int GetHexDigit(char ch)
        {
            if (ch >= '0' && ch <= '9') return ch - '0';
            else if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
            else if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
            else return -1;
        }

        public static string Decrypt(string encrypted, string key)
        {
            // This is a simple string deobfuscator that restores the original character
            // order and XORs each character with the key.
            //
            // PARAMETERS:
            //   encrypted = encrypted string
            //   key = encryption key

            if (string.IsNullOrEmpty(encrypted) || string.IsNullOrEmpty(key) || encrypted.Length < 4)
            {
                // Empty input, or input shorter than the header, gives null.
                return null;
            }

            int d1 = GetHexDigit(encrypted[0]);
            int d2 = GetHexDigit(encrypted[1]);
            int d3 = GetHexDigit(encrypted[2]);
            int d4 = GetHexDigit(encrypted[3]);
            if (d1 < 0 || d2 < 0 || d3 < 0 || d4 < 0)
            {
                return null;
            }

            // Packs four digits, most significant first: "000c" gives 12.
            int n = (((d1 << 4) | d2) << 4 | d3) << 4 | d4;

            bool is_byte;
            // The width is inferred from what follows the header: for n = 12, 24 more characters
            // mean two digits each, 48 mean four, and anything else is rejected. A "0000" header
            // with nothing after passes as byte mode and yields an empty string.
            if (encrypted.Length - 4 == n * 2)
            {
                is_byte = true;
            }
            else if (encrypted.Length - 4 == n * 4)
            {
                is_byte = false;
            }
            else
            {
                return null;
            }

            // read each encrypted char of message
            int[] index_table = PseudoRandomNumber.NewShuffleIndexTable(n);
            int[] encrypted_array = new int[n];
            for (int i = 0; i < n; i++)
            {
                if (is_byte)
                {
                    d1 = GetHexDigit(encrypted[4 + i * 2]);
                    d2 = GetHexDigit(encrypted[4 + i * 2 + 1]);
                    // Any non-hex character in the body makes the whole result null.
                    if (d1 < 0 || d2 < 0)
                    {
                        return null;
                    }
                    encrypted_array[i] = d1 << 4 | d2;
                }
                else
                {
                    d1 = GetHexDigit(encrypted[4 + i * 4]);
                    d2 = GetHexDigit(encrypted[4 + i * 4 + 1]);
                    d3 = GetHexDigit(encrypted[4 + i * 4 + 2]);
                    d4 = GetHexDigit(encrypted[4 + i * 4 + 3]);
                    if (d1 < 0 || d2 < 0 || d3 < 0 || d4 < 0)
                    {
                        return null;
                    }
                    encrypted_array[i] = (((d1 << 4) | d2) << 4 | d3) << 4 | d4;
                }
            }
            int[] temp = new int[n];
            for (int i = 0; i < n; i++)
            {
                // Inverse of the scatter in Encrypt: position i reads from slot index_table[i].
                temp[i] = encrypted_array[index_table[i]];
            }

            // decrypt each char of message
            var builder = new StringBuilder();
            for (int i = 0; i < n; i++)
            {
                int x = temp[i];
                for (int j = key.Length - 1; j >= 0; j--)
                {
                    x = x ^ key[j];
                }
                // The XOR result fits in a char because each value came from at most four hex
                // digits.
                builder.Append((char)x);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Starts with no encoded text, so Decrypted returns null until Decrypted or Encrypted is
        /// set.
        /// </summary>
        public EncryptedString(string key = DefaultKey)
        {
            _key = key;
            _encrypted = null;
        }

        public string Encrypted
        {
            get
            {
                return _encrypted;
            }
            set
            {
                _encrypted = value;
            }
        }

        public string Decrypted
        {
            get
            {
                // Decoded on every read; no plain text is kept.
                return Decrypt(_encrypted, _key); 
            }
            set
            {
                // Setting null or empty stores null.
                _encrypted = Encrypt(value, _key);
            }
        }
    }
    #endregion
}
