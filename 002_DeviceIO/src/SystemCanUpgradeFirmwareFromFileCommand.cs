namespace DeviceIO
{
    /// <summary>
    /// Test whether or not a specified upgrade file (or the default) can be safely applied.
    /// </summary>
    public class SystemCanUpgradeFirmwareFromFileCommand : SystemCommand
    {
        /// <summary>
        /// Command function string.
        /// </summary>
        public const string Function = "CanUpgradeFirmwareFromFile";

        /// <summary>
        /// Command filename tag.
        /// </summary>
        public const string TagFilename = "Filename";

        private string _filename;

        /// <summary>
        /// Filename is optional; null or empty means no file is named, and Encode then sends no
        /// Filename child.
        /// </summary>
        public SystemCanUpgradeFirmwareFromFileCommand(string filename = null)
            : base(Function)
        {
            _filename = filename;
        }

        /// <summary>
        /// Arguments in string form for logging and debugging.
        /// </summary>
        public override string ArgumentsString
        {
            get { return string.Format("{0}", _filename); }
        }

        /// <summary>
        /// Upgrade filename.
        /// </summary>
        public string Filename
        {
            get { return _filename; }
        }

        /// <summary>
        /// Have a filename.
        /// </summary>
        public bool HasFilename()
        {
            // Single test for "no file named", so Encode and callers treat null and empty alike.
            return !string.IsNullOrEmpty(_filename);
        }

        /// <summary>
        /// Encodes the command as an MyXmlNode message.
        /// </summary>
        /// <returns> The encoded node.</returns>
        public override Obnenex.MyXmlNode Encode(Obnenex.Log log = null)
        {
            Obnenex.MyXmlNode callNode = base.Encode(log:log);

            // With no filename the message carries only the function, with no Filename child.
            if (HasFilename())
            {
                callNode.AddChild(new Obnenex.MyXmlNode(TagFilename, Filename));
            }

            return callNode;
        }

        /// <summary>
        /// Decode an AckNode into a command.
        /// </summary>
        /// <param name="responseNode">The node we are decoding.</param>
        /// <returns>Decoded command.</returns>
        public new static Obnenex.Command Decode(Obnenex.MyXmlNode responseNode)
        {
            // Remains null when the message has no Filename child, which round-trips a command
            // built without a filename.
            string FilenameValue = null;

            /*
             * Parse all arguments
             */
            Obnenex.MyXmlNode FilenameNode = responseNode.GetChild(TagFilename);
            if (FilenameNode != null)
            {
                FilenameValue = FilenameNode.Value;
            }

            /*
             * Return decoded command
             */
            return new SystemCanUpgradeFirmwareFromFileCommand(filename:FilenameValue);
        }
    }
}
