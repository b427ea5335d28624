namespace DeviceIO
{
    /// <summary>
    /// Create a system upgrade firmware from file command.
    /// </summary>
    public class SystemUpgradeFirmwareFromFileCommand : SystemCommand
    {
        /// <summary>
        /// Command function string.
        /// </summary>
        public const string Function = "UpgradeFirmwareFromFile";

        /// <summary>
        /// Command filename tag.
        /// </summary>
        public const string TagFilename = "Filename";

        /// <summary>
        /// Command keep-network-settings tag.
        /// </summary>
        public const string TagKeepNetworkSettings = "KeepNetworkSettings";

        /// <summary>
        /// Only the filename is stored; TagKeepNetworkSettings is declared above but this class
        /// never writes or reads it.
        /// </summary>
        private string _filename;

        /// <summary>
        /// Upgrade firmware from file.
        /// </summary>
        /// <param name="filename">Filename.</param>
        public SystemUpgradeFirmwareFromFileCommand(string filename)
            : base(Function)
        {
            _filename = filename;
        }

        /// <summary>
        /// Arguments in string form for logging and debugging.
        /// </summary>
        public override string ArgumentsString
        {
            // Null formats as an empty string, so a missing filename logs as blank.
            get { return string.Format("{0}", _filename); }
        }

        /// <summary>
        /// Upgrade file name.
        /// </summary>
        public string Filename
        {
            get { return _filename; }
        }

        /// <summary>
        /// Encodes the command as an MyXmlNode message.
        /// </summary>
        /// <returns> The encoded node.</returns>
        public override Obnenex.MyXmlNode Encode(Obnenex.Log log = null)
        {
            Obnenex.MyXmlNode callNode = base.Encode(log: log);

            // Null or empty filename leaves the message without a Filename child, so the device
            // receives only the function name.
            if (!string.IsNullOrEmpty(_filename))
            {
                callNode.AddChild(new Obnenex.MyXmlNode(TagFilename, _filename));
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
            // Null when the Filename child is absent; an empty child value is kept as given rather
            // than turned into null.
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
            return new SystemUpgradeFirmwareFromFileCommand(FilenameValue);
        }
    }
}
