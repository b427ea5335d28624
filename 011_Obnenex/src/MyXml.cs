using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Obnenex
{
    /// <summary>
    /// An XML document held as a tree of MyXmlNode under Root. Read from text, a file or one
    /// document at a time from a stream; written as indented text.
    /// Paths name the root first: "ResponseStatus/statusCode" (a leading '/' is allowed). A
    /// document whose root has no name yet takes the name from the first path it is written to.
    /// </summary>
    public class MyXml : Resource
    {
        private const string XmlDeclaration = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        private MyXmlNode _root;
        private bool _disposed = false;

        /// <summary>
        /// An empty document whose root has no name yet.
        /// </summary>
        public MyXml()
        {
            _root = new MyXmlNode(null);
        }

        /// <summary>
        /// An empty document with the given root name (null: no name yet).
        /// </summary>
        public MyXml(string rootName)
        {
            _root = new MyXmlNode(rootName);
        }

        public MyXmlNode Root
        {
            get { return _root; }
        }

        #region Reading

        private static XmlReaderSettings NewReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            return settings;
        }

        /// <summary>
        /// Builds the tree of the document that the reader gives. Throws XmlException on bad XML.
        /// </summary>
        private static MyXmlNode Parse(XmlReader reader)
        {
            MyXmlNode root = null;
            Stack<MyXmlNode> open = new Stack<MyXmlNode>();

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                    {
                        MyXmlNode node = new MyXmlNode(reader.Name);
                        bool isEmpty = reader.IsEmptyElement;
                        if (reader.MoveToFirstAttribute())
                        {
                            do
                            {
                                node.Attributes[reader.Name] = reader.Value;
                            }
                            while (reader.MoveToNextAttribute());
                            reader.MoveToElement();
                        }

                        if (open.Count == 0)
                            root = node;
                        else
                            open.Peek().AddChild(node);

                        if (isEmpty)
                            node.Value = "";
                        else
                            open.Push(node);
                        break;
                    }
                    case XmlNodeType.Text:
                    case XmlNodeType.CDATA:
                    case XmlNodeType.SignificantWhitespace:
                        if (open.Count > 0)
                        {
                            MyXmlNode node = open.Peek();
                            node.Value = node.Value == null ? reader.Value : node.Value + reader.Value;
                        }
                        break;
                    case XmlNodeType.EndElement:
                    {
                        MyXmlNode node = open.Pop();
                        if (node.Value == null && node.Children.Count == 0)
                            node.Value = "";
                        break;
                    }
                }
            }

            if (root == null)
                throw new XmlException("No root element");
            return root;
        }

        private void SetRoot(MyXmlNode root)
        {
            _root = root;
        }

        /// <summary>
        /// Replaces the document with the parsed text. On bad text false is returned and the
        /// document is left as it was.
        /// </summary>
        public bool ReadText(string text)
        {
            if (text == null)
                return false;
            try
            {
                // A byte order mark or whitespace left before the declaration is not part of the
                // document.
                using (StringReader stringReader = new StringReader(text.TrimStart('\uFEFF', ' ', '\t', '\r', '\n')))
                using (XmlReader reader = XmlReader.Create(stringReader, NewReaderSettings()))
                {
                    SetRoot(Parse(reader));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the document with the file's contents; false when the file cannot be read or
        /// parsed, leaving the document as it was.
        /// </summary>
        public bool ReadFile(string filename)
        {
            try
            {
                using (XmlReader reader = XmlReader.Create(filename, NewReaderSettings()))
                {
                    SetRoot(Parse(reader));
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Bytes read from a stream past the end of a document, kept for the next ReadStream
        /// call on the same stream.
        /// </summary>
        private class StreamRest
        {
            public byte[] Buffer = new byte[0];
            public int Offset = 0;
            public int Count = 0;
        }

        private static readonly ConditionalWeakTable<Stream, StreamRest> _streamRests = new ConditionalWeakTable<Stream, StreamRest>();

        private const int StreamBufferSize = 8192;

        /// <summary>
        /// Reads exactly one XML document from the stream (for example a TCP connection on which
        /// documents follow each other with nothing between them) and replaces this document with
        /// it. Bytes of a following document that arrive with it are kept for the next call on the
        /// same stream.
        /// Returns true when a document was read. Returns false with exception null when the
        /// stream ends before a document starts (graceful close), and false with the exception
        /// when reading fails, the stream ends inside a document (XmlException) or the document
        /// is not well formed (XmlException).
        /// </summary>
        public bool ReadStream(Stream stream, out Exception exception)
        {
            exception = null;
            try
            {
                StreamRest rest;
                lock (_streamRests)
                {
                    rest = _streamRests.GetValue(stream, s => new StreamRest());
                }

                MemoryStream document = new MemoryStream();
                DocumentScanner scanner = new DocumentScanner();

                while (true)
                {
                    if (rest.Count == 0)
                    {
                        if (rest.Buffer.Length < StreamBufferSize)
                            rest.Buffer = new byte[StreamBufferSize];
                        rest.Offset = 0;
                        rest.Count = stream.Read(rest.Buffer, 0, rest.Buffer.Length);
                        if (rest.Count <= 0)
                        {
                            rest.Count = 0;
                            if (!scanner.Started)
                                return false;   // gracefully closed
                            throw new XmlException("Unexpected end of stream inside an XML document");
                        }
                    }

                    int skipped;
                    int used = scanner.Scan(rest.Buffer, rest.Offset, rest.Count, out skipped);
                    document.Write(rest.Buffer, rest.Offset + skipped, used - skipped);
                    rest.Offset += used;
                    rest.Count -= used;

                    if (scanner.Finished)
                        break;
                }

                document.Position = 0;
                using (XmlReader reader = XmlReader.Create(document, NewReaderSettings()))
                {
                    SetRoot(Parse(reader));
                }
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        /// <summary>
        /// Finds where a document ends in a byte stream by following its markup: the start and
        /// end tags (quoted attribute values may hold '>'), comments, CDATA sections, processing
        /// instructions and a DOCTYPE. The document ends with the end of its root element. Text
        /// is not looked into, so any ASCII compatible encoding (UTF-8) works. Whitespace before
        /// the document is skipped.
        /// </summary>
        private class DocumentScanner
        {
            private enum States
            {
                Prolog,         // before anything but whitespace
                Content,        // outside markup
                TagOpen,        // after '<'
                StartTag,       // inside <name ...
                StartTagQuote,  // inside a quoted attribute value
                EndTag,         // inside </name ...
                Bang,           // after "<!"
                Comment,        // inside <!-- ... -->
                CData,          // inside <![CDATA[ ... ]]>
                Declaration,    // inside <!DOCTYPE ...> or another <! ... >
                DeclarationQuote,
                PI,             // inside <? ... ?>
                Done
            }

            private States _state = States.Prolog;
            private int _depth = 0;
            private bool _rootStarted = false;
            private byte _quote = 0;
            private byte _previous = 0;
            private readonly StringBuilder _bang = new StringBuilder();
            private int _match = 0;             // characters of the closing sequence seen
            private int _declarationBrackets = 0;

            public bool Started { get { return _state != States.Prolog; } }
            public bool Finished { get { return _state == States.Done; } }

            private static bool IsWhitespace(byte b)
            {
                return b == ' ' || b == '\t' || b == '\r' || b == '\n';
            }

            /// <summary>
            /// Scans up to count bytes and returns how many were used (all of them unless the
            /// document ends inside the block); the first skipped of them are whitespace before
            /// the document.
            /// </summary>
            public int Scan(byte[] buffer, int offset, int count, out int skipped)
            {
                skipped = 0;
                for (int i = 0; i < count; i++)
                {
                    byte b = buffer[offset + i];
                    Step(b);
                    if (_state == States.Prolog)
                        skipped = i + 1;
                    _previous = b;
                    if (_state == States.Done)
                        return i + 1;
                }
                return count;
            }

            private void EndOfElement()
            {
                if (_rootStarted && _depth == 0)
                    _state = States.Done;
                else
                    _state = States.Content;
            }

            private void Step(byte b)
            {
                switch (_state)
                {
                    case States.Prolog:
                        // whitespace and a UTF-8 byte order mark may come first
                        if (IsWhitespace(b) || b == 0xEF || b == 0xBB || b == 0xBF)
                            break;
                        _state = States.Content;
                        goto case States.Content;

                    case States.Content:
                        if (b == '<')
                            _state = States.TagOpen;
                        break;

                    case States.TagOpen:
                        if (b == '/')
                            _state = States.EndTag;
                        else if (b == '?')
                        {
                            _state = States.PI;
                            _match = 0;
                        }
                        else if (b == '!')
                        {
                            _state = States.Bang;
                            _bang.Length = 0;
                        }
                        else
                            _state = States.StartTag;
                        break;

                    case States.StartTag:
                        if (b == '"' || b == '\'')
                        {
                            _quote = b;
                            _state = States.StartTagQuote;
                        }
                        else if (b == '>')
                        {
                            _rootStarted = true;
                            if (_previous != '/')
                                _depth++;
                            EndOfElement();
                        }
                        break;

                    case States.StartTagQuote:
                        if (b == _quote)
                            _state = States.StartTag;
                        break;

                    case States.EndTag:
                        if (b == '>')
                        {
                            _depth--;
                            EndOfElement();
                        }
                        break;

                    case States.Bang:
                        _bang.Append((char)b);
                        if (_bang.ToString() == "--")
                        {
                            _state = States.Comment;
                            _match = 0;
                        }
                        else if (_bang.ToString() == "[CDATA[")
                        {
                            _state = States.CData;
                            _match = 0;
                        }
                        else if (!"--".StartsWith(_bang.ToString(), StringComparison.Ordinal)
                            && !"[CDATA[".StartsWith(_bang.ToString(), StringComparison.Ordinal))
                        {
                            _state = States.Declaration;
                            _declarationBrackets = 0;
                            goto case States.Declaration;
                        }
                        break;

                    case States.Comment:
                        // ends with "-->"
                        if (b == '-')
                            _match = Math.Min(_match + 1, 2);
                        else if (b == '>' && _match == 2)
                            _state = States.Content;
                        else
                            _match = 0;
                        break;

                    case States.CData:
                        // ends with "]]>"
                        if (b == ']')
                            _match = Math.Min(_match + 1, 2);
                        else if (b == '>' && _match == 2)
                            _state = States.Content;
                        else
                            _match = 0;
                        break;

                    case States.Declaration:
                        if (b == '"' || b == '\'')
                        {
                            _quote = b;
                            _state = States.DeclarationQuote;
                        }
                        else if (b == '[')
                            _declarationBrackets++;
                        else if (b == ']')
                            _declarationBrackets--;
                        else if (b == '>' && _declarationBrackets <= 0)
                            _state = States.Content;
                        break;

                    case States.DeclarationQuote:
                        if (b == _quote)
                            _state = States.Declaration;
                        break;

                    case States.PI:
                        // ends with "?>"
                        if (b == '>' && _previous == '?')
                            _state = States.Content;
                        break;
                }
            }
        }

        #endregion

        #region Writing

        /// <summary>
        /// The document as indented XML text, with or without the XML declaration
        /// (version 1.0, utf-8). A root without a name gives no element.
        /// </summary>
        public string WriteText(bool includeXmlDeclaration = true)
        {
            StringBuilder sb = new StringBuilder();
            if (includeXmlDeclaration)
                sb.Append(XmlDeclaration);
            if (!string.IsNullOrEmpty(_root.Name))
            {
                if (includeXmlDeclaration)
                    sb.Append(Environment.NewLine);
                _root.Write(sb, 0, true);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the document with its declaration to the file as UTF-8; false on failure.
        /// </summary>
        public bool WriteFile(string filename)
        {
            try
            {
                File.WriteAllText(filename, WriteText(true) + Environment.NewLine, new UTF8Encoding(false));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override string ToString()
        {
            return WriteText(false);
        }

        #endregion

        #region Path accessors

        /// <summary>
        /// The node at the path, whose first name must be the root's; null when missing.
        /// </summary>
        private MyXmlNode FindNode(string path)
        {
            string[] names = MyXmlNode.SplitPath(path);
            if (names.Length == 0 || names[0] != _root.Name)
                return null;
            return _root.FindPath(names, 1);
        }

        /// <summary>
        /// The node at the path, creating what is missing. A root without a name takes the first
        /// name; a path naming another root throws ArgumentException.
        /// </summary>
        private MyXmlNode CreateNode(string path)
        {
            string[] names = MyXmlNode.SplitPath(path);
            if (names.Length == 0)
                throw new ArgumentException(string.Format("MyXml: empty path '{0}'", path));
            if (string.IsNullOrEmpty(_root.Name))
                _root.Name = names[0];
            else if (names[0] != _root.Name)
                throw new ArgumentException(string.Format("MyXml: path '{0}' does not start with the root '{1}'", path, _root.Name));
            return _root.CreatePath(names, 1);
        }

        /// <summary>
        /// The text at the path; null when the node is missing.
        /// </summary>
        public string GetString(string path)
        {
            string value;
            TryGetString(path, out value);
            return value;
        }

        /// <summary>
        /// The integer at the path; 0 when the node is missing or holds no integer.
        /// </summary>
        public int GetInt(string path)
        {
            int value;
            TryGetInt(path, out value);
            return value;
        }

        public bool TryGetString(string path, out string value)
        {
            MyXmlNode node = FindNode(path);
            value = node != null ? (node.Value ?? "") : null;
            return node != null;
        }

        public bool TryGetInt(string path, out int value)
        {
            string s;
            value = 0;
            return TryGetString(path, out s) && MyXmlNode.ParseInt(s, out value);
        }

        public bool TryGetDouble(string path, out double value)
        {
            string s;
            value = 0.0;
            return TryGetString(path, out s) && MyXmlNode.ParseDouble(s, out value);
        }

        public bool TryGetBool(string path, out bool value)
        {
            string s;
            value = false;
            return TryGetString(path, out s) && MyXmlNode.ParseBool(s, out value);
        }

        public void WriteString(string path, string value)
        {
            CreateNode(path).Value = value;
        }

        public void WriteInt(string path, int value)
        {
            CreateNode(path).Value = value.ToString(CultureInfo.InvariantCulture);
        }

        public void WriteDouble(string path, double value)
        {
            CreateNode(path).Value = MyXmlNode.FormatDouble(value);
        }

        public void WriteBool(string path, bool value)
        {
            CreateNode(path).Value = MyXmlNode.FormatBool(value);
        }

        #endregion

        /// <summary>
        /// Deep copy of the document.
        /// </summary>
        public MyXml Clone()
        {
            MyXml clone = new MyXml();
            clone._root = _root.Clone();
            return clone;
        }

        /// <summary>
        /// Releases the tree, unless the root has been added to another node meanwhile.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing && _root != null && _root.Parent == null)
                {
                    _root.Dispose();
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
