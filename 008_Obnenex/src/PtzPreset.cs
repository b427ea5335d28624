using System;
using System.Collections.Generic;
using Logger = Obnenex.SystemLog;


namespace Obnenex
{
    /// <summary>
    /// A preset identified by a number, a name or both. Each part has its own flag, so an unset
    /// part can be told apart from a real 0 or null.
    /// </summary>
    public class PtzPreset : ICloneable
    {
        public const string DefaultTag = "PtzPreset";
        public const string Tag = DefaultTag;
        /// <summary>XML node tag for a preset number.</summary>
        public const string TagNumber = "Number";
        /// <summary>XML node tag for a preset name.</summary>
        public const string TagName = "Name";

        /// <summary>Argument key for a preset number.</summary>
        public const string KeyNumber = "PresetNumber";
        /// <summary>Argument key for a preset name.</summary>
        public const string KeyName = "PresetName";

        /// <summary>
        /// _number and _name may keep old values while their flags are false. The getters hide
        /// those values, but Encode and the copy constructor read the fields directly.
        /// </summary>
        private bool _hasNumber;
        private int _number;
        private bool _hasName;
        private string _name;

        #region Constructors

        public PtzPreset()
        {
            _hasNumber = false;
            _number = 0;

            _hasName = false;
            _name = null;
        }

        public PtzPreset(PtzPreset ptzPreset)
        {
            _hasNumber = ptzPreset._hasNumber;
            _number = ptzPreset._number;

            _hasName = ptzPreset._hasName;
            _name = ptzPreset._name;
        }

        public PtzPreset(int number)
        {
            _hasNumber = true;
            _number = number;

            _hasName = false;
            _name = null;
        }

        public PtzPreset(string name)
        {
            _hasNumber = false;
            _number = 0;

            // An empty name counts as unset, the same as null.
            _hasName = string.IsNullOrEmpty(name) == false;
            _name = name;
        }

        public PtzPreset(int number, string name)
        {
            _hasNumber = true;
            _number = number;

            _hasName = string.IsNullOrEmpty(name) == false;
            _name = name;
        }

        /// <summary>
        /// The flags are stored as given and not checked against the values, so HasName can be true
        /// while the name is null or empty.
        /// </summary>
        public PtzPreset(bool hasNumber, int number, bool hasName, string name)
        {
            _hasNumber = hasNumber;
            _number = number;

            _hasName = hasName;
            _name = name;
        }

        #endregion

        #region ICloneable Members

        /// <summary>Returns a clone of the current object.</summary>
        public virtual object Clone()
        {
            return new PtzPreset(this);
        }

        #endregion

        /// <summary>Returns a string that represents the current object.</summary>
        public override string ToString()
        {
            // At verbose log level the output is wrapped as "PtzPreset( ... )". Otherwise only the
            // argument string is returned.
            if (Logger.LogLevel >= Logger.LogLevels.Verbose)
                return string.Format("{0}( {1} )", DefaultTag, EncodeArguments());
            
            return EncodeArguments();
        }

        #region Data Members

        /// <summary>Has the number value been set?</summary>
        public bool HasNumber
        {
            get { return _hasNumber; }
            set { _hasNumber = value; }
        }

        /// <summary>
        /// Get or set the number value. The number might not
        /// have been set, in which case <see cref="HasNumber"/> is <c>false</c>,
        /// and <c>Number</c> is <c>0</c>.
        /// </summary>
        public int Number
        {
            // Clearing HasNumber and later setting it true again brings back the old stored
            // number.
            get { return _hasNumber ? _number : 0; }
            set
            {
                _number = value; _hasNumber = true;
            }
        }

        /// <summary>Has the name value been set?</summary>
        public bool HasName
        {
            get { return _hasName; }
            set { _hasName = value; }
        }

        /// <summary>
        /// Get or set the name value. The name might not
        /// have been set, in which case <see cref="HasName"/> is <c>false</c>,
        /// and <c>Name</c> is <c>null</c>.
        /// </summary>
        public string Name
        {
            get { return _hasName ? _name : null; }
            set
            {
                // Assigning a name marks it as set even when the value is null or empty.
                _name = value; _hasName = true;
            }
        }

        #endregion

        #region XML Encoding and Decoding

        /// <summary>
        /// Encode the current object into an XML node, and add it to the parent node.
        /// </summary>
        /// <param name="parentNode">The parent (or owner) node.</param>
        /// <param name="tagName">The node tag.</param>
        public void Encode(MyXmlNode parentNode, string tagName = null)
        {
            // Create a node for the current object and tag it.
            var node = new MyXmlNode(tagName != null ? tagName : DefaultTag);

            // Add each member as a child node to the aforementioned node.
            if (_hasNumber) node.AddChild(new MyXmlNode(TagNumber, _number.ToString()));
            if (_hasName) node.AddChild(new MyXmlNode(TagName, _name));

            // Add the aforementioned node to the parent node.
            parentNode.AddChild(node);
        }

        /// <summary>
        /// Decode a node (and all its child nodes) into a new object.
        /// If the node and/or its child are invalid, <c>null</c> may be returned.
        /// If <paramref name="tagName"/> is non-empty, it must match the node name.
        /// </summary>
        public static PtzPreset Decode(MyXmlNode node, string tagName = null)
        {
            // If node==null, or the tags don't match, or both data members are invalid return null...
            if (node == null || (!string.IsNullOrEmpty(tagName) && node.Name != tagName) )
                return null;

            bool hasNumber = false;
            int number = 0;
            {
                var childNode = node.GetChild(TagNumber);
                // A Number child that fails to parse leaves the number unset rather than failing
                // the decode. TryParse also resets number to 0 in that case.
                if (childNode != null)
                    hasNumber = int.TryParse(childNode.Value, out number);
            }

            bool hasName = false;
            string name = null;
            {
                var childNode = node.GetChild(TagName);
                // A Name child counts as set even when its value is empty. DecodeArguments treats
                // an empty name as unset.
                if (childNode != null)
                {
                    name = childNode.Value;
                    hasName = true;
                }
            }

            // Only the XML decode returns null for an empty preset. DecodeArguments returns a
            // preset with neither part set.
            if (!hasNumber && !hasName)
                return null;

            // Create and return new object from the decoded data members.
            return new PtzPreset(hasNumber, number, hasName, name);
        }

        #endregion

        /// <summary>Get the arguments.</summary>
        public Arguments Arguments
        {
            get
            {
                var arguments = new List<KeyValuePair<string, string>>();

                // The number key comes first, then the name key. A part that is not set adds no
                // key.
                if (HasNumber) arguments.Add(new KeyValuePair<string, string>(KeyNumber, Number.ToString()));
                if (HasName) arguments.Add(new KeyValuePair<string, string>(KeyName, Name));

                return new Arguments(arguments);
            }
        }

        /// <summary>Encode the arguments. Returns an empty string <c>""</c> if there are no arguments.</summary>
        public string EncodeArguments() { return Arguments.ToString(); }

        /// <summary>Encode the arguments from another object, that supports arguments.</summary>
        public static string EncodeArguments(PtzPreset preset)
        {
            // A null preset gives the literal "(null)" instead of throwing.
            return preset != null ? preset.EncodeArguments() : "(null)";
        }

        /// <summary>Decode arguments to a new object.</summary>
        public static PtzPreset DecodeArguments(string encoded)
        {
            return DecodeArguments(Arguments.Decode(encoded));
        }

        /// <summary>Decode arguments to a new object.</summary>
        public static PtzPreset DecodeArguments(Arguments arguments)
        {
            if (arguments == null)
                return null;

            // Get the number.
            string strNumber = arguments.GetValue(KeyNumber);
            int number = 0;
            // A missing, empty or non-integer value leaves the number unset. For example, "12x"
            // gives no number.
            bool hasNumber = !string.IsNullOrEmpty(strNumber) && int.TryParse(strNumber, out number);

            // Get the name.
            string name = arguments.GetValue(KeyName);
            bool hasName = !string.IsNullOrEmpty(name);

            // This is never null for non-null arguments, even when neither key was found.
            return new PtzPreset(hasNumber, number, hasName, name);
        }
    }
}
