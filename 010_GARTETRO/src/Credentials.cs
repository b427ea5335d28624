//##########################################################################
using System;
using System.Collections.Generic;
using Obnenex;
//##########################################################################
namespace GARTETRO
{
    /// <summary>
    /// Holds one username/password pair in which null and empty both mean "not set". The properties
    /// turn an unset value into "", and the Has* tests reject empty values on either side. Encode
    /// and Decode map the pair to and from a node with one Username child and one Password child.
    /// </summary>
    public class Credentials : ICloneable
    {
        // XML tags
        public const String XmlTag = "Credentials";
        /// <summary>
        /// Encode writes these child tag names and Decode looks them up, so renaming one on a
        /// single side stops encoded credentials from decoding.
        /// </summary>
        private const String XmlTag_Username = "Username";
        private const String XmlTag_Password = "Password";

        // members
        private String _username; // device username
        /// <summary>
        /// Every check in this class uses String.IsNullOrEmpty, so a null password and an empty
        /// password behave the same way.
        /// </summary>
        private String _password; // device password
        //--------------------------------------------------------------------------
        public Credentials()
        {
            // With both fields null, HasUsername() and HasPassword() return false and both
            // properties return "".
            _username = null;
            _password = null;
        }
        //--------------------------------------------------------------------------
        public Credentials(Credentials credentials)
        {
            // preserve null entities
            _username = credentials._username;
            // Copies the raw fields rather than the properties, so a null stays null instead of
            // becoming "". The argument must not be null, because its fields are read directly.
            _password = credentials._password;
        }
        //--------------------------------------------------------------------------
        public Credentials(String username, String password)
        {
            // No validation is done: null, empty or any other value is stored exactly as given.
            _username = username; _password = password;
        }
        //--------------------------------------------------------------------------
        public virtual object Clone()
        {
            // Returns an object built by the copy constructor, so callers cast the result back, as
            // CredentialsList.Copy does with "as Credentials".
            return new Credentials(this);
        }
        //--------------------------------------------------------------------------
        public String Username
        {
            get
            {
                // Callers can compare against the result without a null check, but this makes a
                // null username and an empty one impossible to tell apart.
                if (String.IsNullOrEmpty(_username) == false) return _username;
                return "";
            }
        }
        //--------------------------------------------------------------------------
        public String Password
        {
            get
            {
                if (String.IsNullOrEmpty(_password) == false) return _password;
                return "";
            }
        }
        //--------------------------------------------------------------------------
        public bool HasUsername()
        {
            return String.IsNullOrEmpty(_username) == false;
        }
        //--------------------------------------------------------------------------
        public bool HasPassword()
        {
            return String.IsNullOrEmpty(_password) == false;
        }
        //--------------------------------------------------------------------------
        public bool HasUsername(String username)
        {
            // An empty or null argument never matches, even when the stored username is also
            // empty. The comparison is ordinal and case-sensitive: a stored "admin" does not match
            // "Admin".
            return HasUsername() == true && String.IsNullOrEmpty(username) == false &&
                _username == username;
        }
        //--------------------------------------------------------------------------
        public bool HasPassword(String password)
        {
            return HasPassword() == true && String.IsNullOrEmpty(password) == false &&
                _password == password;
        }
        //--------------------------------------------------------------------------
        public bool Has(String username, String password)
        {
            // Both values must be non-empty and equal to the stored ones, so an account stored
            // without a password never matches here.
            return HasUsername(username) == true && HasPassword(password) == true;
        }
        //--------------------------------------------------------------------------


        // XML encoder/decoder
        //--------------------------------------------------------------------------
        public MyXmlNode Encode(MyXmlNode parentNode)
        {
            // Encode reads the properties, so an unset field is written as an empty value. It
            // decodes back as "" rather than null, which the Has* methods still treat as unset.
            MyXmlNode credentialsNode = new MyXmlNode(XmlTag);
            credentialsNode.AddChild(new MyXmlNode(XmlTag_Username, Username));
            credentialsNode.AddChild(new MyXmlNode(XmlTag_Password, Password));
            // Appends the new node to parentNode, which must not be null, and returns the child so
            // the caller can extend it.
            parentNode.AddChild(credentialsNode);
            return credentialsNode;
        }
        //--------------------------------------------------------------------------
        public static Credentials Decode(MyXmlNode credentialsNode)
        {
            // Returns null for a missing node or a wrong tag rather than throwing;
            // CredentialsList.Decode relies on this to skip bad entries.
            if (credentialsNode == null || credentialsNode.Name != XmlTag)
                return null;

            MyXmlNode usernameNode = credentialsNode.GetChild(XmlTag_Username);
            if (usernameNode == null) return null;
            // Both children must be present, but their values are taken as they are, so an empty
            // Username still decodes successfully.
            String username = usernameNode.Value;

            MyXmlNode passwordNode = credentialsNode.GetChild(XmlTag_Password);
            if (passwordNode == null) return null;
            String password = passwordNode.Value;

            return new Credentials(username, password);
        }
        //--------------------------------------------------------------------------
    }
    //##########################################################################
    public class CredentialsList : List<Credentials>, ICloneable
    {
        /// <summary>
        /// Tag of the list node; each child of that node is encoded under Credentials.XmlTag.
        /// </summary>
        public const String XmlTag = "CredentialsList";
        //--------------------------------------------------------------------------
        public CredentialsList() : base()
        {
        }
        //--------------------------------------------------------------------------
        public CredentialsList(CredentialsList credentialsList)
        {
            // Fills the new list with clones of the source's entries; a null source gives an empty
            // list.
            Copy(credentialsList);
        }
        //--------------------------------------------------------------------------
        public virtual object Clone()
        {
            return new CredentialsList(this);
        }
        //--------------------------------------------------------------------------
        public void Copy(CredentialsList credentialsList)
        {
            // Clears first, so Copy replaces the current contents instead of appending to them.
            Clear();
            if (credentialsList != null)
                foreach (Credentials credentials in credentialsList)
                    Add(credentials.Clone() as Credentials);
        }
        //--------------------------------------------------------------------------
        public void Remove(String username, String password)
        {
            // When either argument is null, nothing is removed. Entries are compared through the
            // properties, so Remove("admin", "") also removes an entry whose username is "admin"
            // and whose password is null.
            if (username != null && password != null)
            {
                // The index moves forward only when nothing is removed, because RemoveAt shifts
                // the later items down into the current slot. Count is read again on every pass.
                for (int index = 0; index < Count;)
                {
                    if (this[index].Username == username && this[index].Password == password)
                        RemoveAt(index);
                    else
                        ++index;
                }
            }
        }
        //--------------------------------------------------------------------------
        public bool Has(String username, String password)
        {
            // An empty or null username never matches anything.
            if (String.IsNullOrEmpty(username) == true) return false;

            foreach (Credentials credentials in this)
            {
                if (credentials.Username == username)
                {
                    // A null password works as a wildcard, matching any entry with that username.
                    // An empty password matches an entry with no password, whereas Credentials.Has
                    // rejects an empty value.
                    if (password == null || credentials.Password == password)
                        return true;
                }
            }
            return false;
        }
        //--------------------------------------------------------------------------


        // XML encoder/decoder
        //--------------------------------------------------------------------------
        public MyXmlNode Encode(MyXmlNode parentNode)
        {
            MyXmlNode credentialsListNode = new MyXmlNode(XmlTag);

            // Each entry appends its own Credentials child under the list node, in list order.
            foreach (Credentials credentials in this) credentials.Encode(credentialsListNode);

            parentNode.AddChild(credentialsListNode);
            return credentialsListNode;
        }
        //--------------------------------------------------------------------------
        public static CredentialsList Decode(MyXmlNode credentialsListNode)
        {
            // A missing or misnamed node gives null, but a list node with no children gives an
            // empty list.
            if (credentialsListNode == null || credentialsListNode.Name != XmlTag)
                return null;

            CredentialsList credentialsList = new CredentialsList();
            foreach (var credentialsNode in credentialsListNode.GetChildren(Credentials.XmlTag))
            {
                Credentials credentials = Credentials.Decode(credentialsNode);
                // Entries that fail to decode are dropped without notice, so the result can hold
                // fewer items than the node has children.
                if (credentials != null) credentialsList.Add(credentials);
            }

            return credentialsList;
        }
        //--------------------------------------------------------------------------
    }
    //##########################################################################
}
//##########################################################################
