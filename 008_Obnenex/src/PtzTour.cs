using System;
using System.Collections.Generic;
using Logger = Obnenex.SystemLog;


namespace Obnenex
{
    /// <summary>
    /// A tour identified by a number, a name or both, with a flag per part. Compare puts null
    /// before any tour. When both tours have numbers it returns their difference, so tours 3 and 7
    /// give -4. Next it compares names with string.Compare, which is culture-sensitive. As a last
    /// step it compares ToString output, which changes with the log level.
    /// </summary>
    public class PtzTour : ICloneable
    {
        public const string DefaultTag = "PtzTour";
        public const string Tag = DefaultTag;
        /// <summary>XML node tag for a tour number.</summary>
        public const string TagNumber = "Number";
        /// <summary>XML node tag for a tour name.</summary>
        public const string TagName = "Name";

        /// <summary>Argument key for a tour number.</summary>
        public const string KeyNumber = "TourNumber";
        /// <summary>Argument key for a tour name.</summary>
        public const string KeyName = "TourName";

        /// <summary>
        /// _number and _name may keep old values while their flags are false. The getters hide
        /// those values, but Encode and the copy constructor read the fields directly.
        /// </summary>
        private bool _hasNumber;
        private int _number;
        private bool _hasName;
        private string _name;

        #region Constructors

        public PtzTour()
        {
            _hasNumber = false;
            _number = 0;

            _hasName = false;
            _name = null;
        }

        public PtzTour(PtzTour ptzTour)
        {
            _hasNumber = ptzTour._hasNumber;
            _number = ptzTour._number;

            _hasName = ptzTour._hasName;
            _name = ptzTour._name;
        }

        public PtzTour(int number)
        {
            _hasNumber = true;
            _number = number;

            _hasName = false;
            _name = null;
        }

        public PtzTour(string name)
        {
            _hasNumber = false;
            _number = 0;

            // An empty name counts as unset, the same as null.
            _hasName = string.IsNullOrEmpty(name) == false;
            _name = name;
        }

        public PtzTour(int number, string name)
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
        public PtzTour(bool hasNumber, int number, bool hasName, string name)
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
            return new PtzTour(this);
        }

        #endregion

        /// <summary>Returns a string that represents the current object.</summary>
        public override string ToString()
        {
            // At verbose log level the output is wrapped as "PtzTour( ... )". Otherwise only the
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
        public static PtzTour Decode(MyXmlNode node, string tagName = null)
        {
            // If node==null, or the tags don't match, or both data members are invalid return null...
            if (node == null || (!string.IsNullOrEmpty(tagName) && node.Name != tagName))
                return null;

            bool hasNumber = false;
            int number = 0;
            {
                var childNode = node.GetChild(TagNumber);
                // A Number child that fails to parse leaves the number unset rather than failing
                // the decode.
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

            // Only the XML decode returns null for an empty tour. DecodeArguments returns a tour
            // with neither part set.
            if (!hasNumber && !hasName)
                return null;

            // Create and return new object from the decoded data members.
            return new PtzTour(hasNumber, number, hasName, name);
        }

        #endregion

        /// <summary>
        /// Compare two structures.
        /// </summary>
        /// <returns>
        /// This method compares <paramref name="ptzTour1"/> and <paramref name="ptzTour2"/> by performing several tests.
        /// The method returns:
        /// <list type="bullet">
        /// <item><description>Zero (0) if the two structures are considered to be equal,</description></item>
        /// <item><description>A negative value if <paramref name="ptzTour1"/> is considered to be smaller than <paramref name="ptzTour2"/>,</description></item>
        /// <item><description>A positive value if <paramref name="ptzTour1"/> is considered to be larger than <paramref name="ptzTour2"/>.</description></item>
        /// </list>
        /// </returns>
        public static int Compare(PtzTour ptzTour1, PtzTour ptzTour2)
        {
            // Special case, one (or the other) or both are null.
            if (ptzTour1 == null || ptzTour2 == null)
                return ptzTour1 != null ? 1 : ptzTour2 != null ? -1 : 0;

            // If both tours have number, return their difference.
            if (ptzTour1.HasNumber && ptzTour2.HasNumber)
                return ptzTour1.Number - ptzTour2.Number;

            // If both tours have names, compare them alphabetically.
            if (ptzTour1.HasName && ptzTour2.HasName)
                return string.Compare(ptzTour1.Name, ptzTour2.Name);

            // Compare them alphabetically in string representation (as a last-ditch).
            return ptzTour1.ToString().CompareTo(ptzTour2.ToString());
        }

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
        public static string EncodeArguments(PtzTour tour)
        {
            // A null tour gives the literal "(null)" instead of throwing.
            return tour != null ? tour.EncodeArguments() : "(null)";
        }

        /// <summary>Decode arguments to a new object.</summary>
        public static PtzTour DecodeArguments(string encoded)
        {
            return DecodeArguments(Arguments.Decode(encoded));
        }

        /// <summary>Decode arguments to a new object.</summary>
        public static PtzTour DecodeArguments(Arguments arguments)
        {
            if (arguments == null)
                return null;

            // Get the number.
            string strNumber = arguments.GetValue(KeyNumber);
            int number = 0;
            // A missing, empty or non-integer value leaves the number unset.
            bool hasNumber = !string.IsNullOrEmpty(strNumber) && int.TryParse(strNumber, out number);

            // Get the name.
            string name = arguments.GetValue(KeyName);
            bool hasName = !string.IsNullOrEmpty(name);

            // This is never null for non-null arguments, even when neither key was found.
            return new PtzTour(hasNumber, number, hasName, name);
        }
    }
}
