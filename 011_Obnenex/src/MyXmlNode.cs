using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Obnenex
{
    /// <summary>
    /// An XML element: name, text value, attributes and child elements. A node belongs to at most
    /// one parent; adding it to another parent moves it.
    /// Paths are relative to the node and name child elements separated by '/', with or without a
    /// leading '/': "/child" or "/child/grandchild". The first child with a matching name is
    /// taken at each step; the Write* accessors create the nodes that are missing.
    /// </summary>
    public class MyXmlNode : Resource
    {
        private const char PathSeparator = '/';

        private string _name;
        private string _value;
        private MyXmlNode _parent = null;
        private List<MyXmlNode> _children = new List<MyXmlNode>();
        private Dictionary<string, string> _attributes = new Dictionary<string, string>();
        private bool _disposed = false;

        public MyXmlNode(string tag)
        {
            _name = tag;
            _value = null;
        }

        public MyXmlNode(string tag, string value)
        {
            _name = tag;
            _value = value;
        }

        #region Properties

        /// <summary>
        /// The element name (tag).
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The element's own text; null when it has none.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// The node this one is a child of, or null.
        /// </summary>
        public MyXmlNode Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The child elements in document order.
        /// </summary>
        public List<MyXmlNode> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The attributes by name.
        /// </summary>
        public Dictionary<string, string> Attributes
        {
            get { return _attributes; }
        }

        #endregion

        #region Children

        /// <summary>
        /// Appends child; a child that has another parent is removed from it first. Returns the
        /// child.
        /// </summary>
        public MyXmlNode AddChild(MyXmlNode child)
        {
            if (child == null)
                throw new ArgumentNullException("child");

            if (child._parent != null)
                child._parent._children.Remove(child);

            child._parent = this;
            _children.Add(child);
            return child;
        }

        /// <summary>
        /// The first child with the given name, or null.
        /// </summary>
        public MyXmlNode GetChild(string tag)
        {
            foreach (MyXmlNode child in _children)
            {
                if (child._name == tag)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// All children with the given name, in order; an empty list when there are none.
        /// </summary>
        public List<MyXmlNode> GetChildren(string tag)
        {
            List<MyXmlNode> list = new List<MyXmlNode>();
            foreach (MyXmlNode child in _children)
            {
                if (child._name == tag)
                    list.Add(child);
            }
            return list;
        }

        /// <summary>
        /// Removes child from the children; returns false when it is not a child of this node.
        /// </summary>
        public bool RemoveChild(MyXmlNode child)
        {
            if (child != null && _children.Remove(child))
            {
                child._parent = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes every child with the given name.
        /// </summary>
        public void RemoveChildren(string tag)
        {
            foreach (MyXmlNode child in GetChildren(tag))
                RemoveChild(child);
        }

        /// <summary>
        /// Removes all children.
        /// </summary>
        public void RemoveChildren()
        {
            foreach (MyXmlNode child in _children)
                child._parent = null;
            _children.Clear();
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Adds an attribute; throws when the node already has one of that name.
        /// </summary>
        public void AddAttribute(string name, string value)
        {
            _attributes.Add(name, value);
        }

        /// <summary>
        /// The attribute value; throws KeyNotFoundException when the node has no such attribute.
        /// </summary>
        public string GetAttribute(string name)
        {
            return _attributes[name];
        }

        public bool TryGetAttribute(string name, out string value)
        {
            return _attributes.TryGetValue(name, out value);
        }

        public bool TryGetStringAttribute(string name, out string value)
        {
            return _attributes.TryGetValue(name, out value);
        }

        public bool TryGetIntAttribute(string name, out int value)
        {
            string s;
            value = 0;
            return _attributes.TryGetValue(name, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>
        /// Sets the attribute, adding it or overwriting the existing value.
        /// </summary>
        public void WriteAttribute(string name, string value)
        {
            _attributes[name] = value;
        }

        /// <summary>
        /// Removes the attribute; false when there was none.
        /// </summary>
        public bool RemoveAttribute(string name)
        {
            return _attributes.Remove(name);
        }

        #endregion

        #region Path accessors

        internal static string[] SplitPath(string path)
        {
            if (path == null)
                return new string[0];
            return path.Split(new char[] { PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Follows the names from index on; null when a step is missing. No names give this node.
        /// </summary>
        internal MyXmlNode FindPath(string[] names, int index)
        {
            MyXmlNode node = this;
            for (int i = index; i < names.Length && node != null; i++)
                node = node.GetChild(names[i]);
            return node;
        }

        /// <summary>
        /// Follows the names from index on and creates the missing children.
        /// </summary>
        internal MyXmlNode CreatePath(string[] names, int index)
        {
            MyXmlNode node = this;
            for (int i = index; i < names.Length; i++)
            {
                MyXmlNode child = node.GetChild(names[i]);
                if (child == null)
                    child = node.AddChild(new MyXmlNode(names[i]));
                node = child;
            }
            return node;
        }

        /// <summary>
        /// The node at the relative path, or null.
        /// </summary>
        private MyXmlNode GetNode(string path)
        {
            return FindPath(SplitPath(path), 0);
        }

        internal static bool ParseInt(string s, out int value)
        {
            value = 0;
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        internal static bool ParseDouble(string s, out double value)
        {
            value = 0.0;
            return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        internal static bool ParseBool(string s, out bool value)
        {
            value = false;
            return s != null && bool.TryParse(s, out value);
        }

        internal static string FormatDouble(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static string FormatBool(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>
        /// The text of the node at path ("" for a node without text); false and null when the
        /// node is missing.
        /// </summary>
        public bool TryGetString(string path, out string value)
        {
            MyXmlNode node = GetNode(path);
            value = node != null ? (node._value ?? "") : null;
            return node != null;
        }

        public bool TryGetInt(string path, out int value)
        {
            string s;
            value = 0;
            return TryGetString(path, out s) && ParseInt(s, out value);
        }

        public bool TryGetDouble(string path, out double value)
        {
            string s;
            value = 0.0;
            return TryGetString(path, out s) && ParseDouble(s, out value);
        }

        public bool TryGetBool(string path, out bool value)
        {
            string s;
            value = false;
            return TryGetString(path, out s) && ParseBool(s, out value);
        }

        /// <summary>
        /// Sets the text of the node at path, creating the missing nodes. Returns that node.
        /// </summary>
        public MyXmlNode WriteString(string path, string value)
        {
            MyXmlNode node = CreatePath(SplitPath(path), 0);
            node._value = value;
            return node;
        }

        public MyXmlNode WriteInt(string path, int value)
        {
            return WriteString(path, value.ToString(CultureInfo.InvariantCulture));
        }

        public MyXmlNode WriteDouble(string path, double value)
        {
            return WriteString(path, FormatDouble(value));
        }

        public MyXmlNode WriteBool(string path, bool value)
        {
            return WriteString(path, FormatBool(value));
        }

        #endregion

        #region Clone, text

        /// <summary>
        /// Deep copy of the node, its attributes and its children; the copy has no parent.
        /// </summary>
        public MyXmlNode Clone()
        {
            MyXmlNode clone = new MyXmlNode(_name, _value);
            foreach (KeyValuePair<string, string> attribute in _attributes)
                clone._attributes.Add(attribute.Key, attribute.Value);
            foreach (MyXmlNode child in _children)
                clone.AddChild(child.Clone());
            return clone;
        }

        /// <summary>
        /// The node as indented XML text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, 0, true);
            return sb.ToString();
        }

        private const string Indent = "  ";

        /// <summary>
        /// Writes the element. Elements holding text and child elements are written without
        /// indentation inside, so the text reads back unchanged.
        /// </summary>
        internal void Write(StringBuilder sb, int level, bool indent)
        {
            if (indent)
            {
                for (int i = 0; i < level; i++)
                    sb.Append(Indent);
            }

            sb.Append('<').Append(_name);
            foreach (KeyValuePair<string, string> attribute in _attributes)
            {
                sb.Append(' ').Append(attribute.Key).Append("=\"");
                EscapeAttribute(sb, attribute.Value);
                sb.Append('"');
            }

            if (_children.Count == 0 && string.IsNullOrEmpty(_value))
            {
                sb.Append(" />");
            }
            else if (_children.Count == 0)
            {
                sb.Append('>');
                EscapeText(sb, _value);
                sb.Append("</").Append(_name).Append('>');
            }
            else
            {
                sb.Append('>');
                bool indentChildren = indent && string.IsNullOrEmpty(_value);
                EscapeText(sb, _value);
                foreach (MyXmlNode child in _children)
                {
                    if (indentChildren)
                        sb.Append(Environment.NewLine);
                    child.Write(sb, level + 1, indentChildren);
                }
                if (indentChildren)
                {
                    sb.Append(Environment.NewLine);
                    for (int i = 0; i < level; i++)
                        sb.Append(Indent);
                }
                sb.Append("</").Append(_name).Append('>');
            }
        }

        private static void EscapeText(StringBuilder sb, string s)
        {
            if (s == null)
                return;
            foreach (char c in s)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '\r': sb.Append("&#xD;"); break;
                    default: sb.Append(c); break;
                }
            }
        }

        private static void EscapeAttribute(StringBuilder sb, string s)
        {
            if (s == null)
                return;
            foreach (char c in s)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\r': sb.Append("&#xD;"); break;
                    case '\n': sb.Append("&#xA;"); break;
                    case '\t': sb.Append("&#x9;"); break;
                    default: sb.Append(c); break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Releases the subtree: the children are disposed and the children and attributes
        /// cleared. The node is not taken from its parent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    foreach (MyXmlNode child in _children)
                    {
                        child._parent = null;
                        child.Dispose();
                    }
                    _children.Clear();
                    _attributes.Clear();
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
