using System;
using System.Text;

namespace Obnenex
{
    /// <summary>
    /// A block of bytes: file data, socket data, or text as UTF-8. In XML it is written as a child
    /// node "BinaryData" holding the bytes as hexadecimal text, with a Length attribute.
    /// </summary>
    public class BinaryData
    {
        private const string XmlTag = "BinaryData";
        private const string XmlAttr_Length = "Length";

        private byte[] _data;

        /// <summary>
        /// Copies count bytes from buffer, starting at offset.
        /// </summary>
        public BinaryData(byte[] buffer, int offset, int count)
        {
            _data = new byte[count];
            Array.Copy(buffer, offset, _data, 0, count);
        }

        /// <summary>
        /// The text as UTF-8 bytes; a null text gives no bytes.
        /// </summary>
        public BinaryData(string text)
        {
            _data = text != null ? Encoding.UTF8.GetBytes(text) : new byte[0];
        }

        /// <summary>
        /// size zero bytes.
        /// </summary>
        public BinaryData(int size)
        {
            _data = new byte[size];
        }

        public byte[] Data
        {
            get { return _data; }
        }

        public int Length
        {
            get { return _data.Length; }
        }

        /// <summary>
        /// The bytes read as UTF-8 text.
        /// </summary>
        public string Text
        {
            get { return Encoding.UTF8.GetString(_data); }
        }

        /// <summary>
        /// The bytes as hexadecimal text, two upper case digits per byte.
        /// </summary>
        public string Encode()
        {
            StringBuilder sb = new StringBuilder(_data.Length * 2);
            foreach (byte b in _data)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        /// <summary>
        /// Adds a BinaryData child to parent.
        /// </summary>
        public void Encode(MyXmlNode parent)
        {
            MyXmlNode node = new MyXmlNode(XmlTag, Encode());
            node.AddAttribute(XmlAttr_Length, _data.Length.ToString());
            parent.AddChild(node);
        }

        /// <summary>
        /// Reads what Encode(MyXmlNode) wrote. Gives null for a null node or text that is no
        /// hexadecimal byte string, or whose length does not match the Length attribute.
        /// </summary>
        public static BinaryData Decode(MyXmlNode node)
        {
            if (node == null)
                return null;

            string hex = node.Value != null ? node.Value.Trim() : "";
            if (hex.Length % 2 != 0)
                return null;

            BinaryData data = new BinaryData(hex.Length / 2);
            for (int i = 0; i < data._data.Length; i++)
            {
                int high = HexDigit(hex[2 * i]);
                int low = HexDigit(hex[2 * i + 1]);
                if (high < 0 || low < 0)
                    return null;
                data._data[i] = (byte)((high << 4) | low);
            }

            int length;
            if (node.TryGetIntAttribute(XmlAttr_Length, out length) && length != data._data.Length)
                return null;

            return data;
        }

        private static int HexDigit(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            return -1;
        }

        /// <summary>
        /// Readable form for logs: the length, then the bytes with printable ASCII shown as is and
        /// other bytes as &lt;XX&gt;.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("BinaryData( Length = {0}, \"", _data.Length);
            foreach (byte b in _data)
            {
                if (b >= 0x20 && b < 0x7F)
                    sb.Append((char)b);
                else
                    sb.AppendFormat("<{0:X2}>", b);
            }
            sb.Append("\" )");
            return sb.ToString();
        }
    }
}
