namespace DeviceIO
{
    /// <summary>
    /// Creates a backup file.
    /// </summary>
    public class SystemBackupToFileCommand : SystemCommand
    {
        /// <summary>
        /// Command function string.
        /// </summary>
        public const string Function = "BackupToFile";

        /// <summary>
        /// Command filename tag.
        /// </summary>
        public const string TagFilename = "Filename";

        private string _filename;

        /// <summary>
        /// Accepts null or empty; the filename is only checked when encoding.
        /// </summary>
        public SystemBackupToFileCommand(string filename)
            : base(Function)
        {
            _filename = filename;
        }

        /// <summary>
        /// Arguments in string form for logging and debugging.
        /// </summary>
        public override string ArgumentsString
        {
            // A null filename formats as an empty string here, so null and empty log the same.
            get { return string.Format("{0}", _filename); }
        }

        /// <summary>
        /// Backup filename.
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

            // A null or empty filename produces no Filename child at all, so Decode of such a
            // message yields a null filename rather than an empty string.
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
            // Stays null when the Filename child is absent, which mirrors Encode omitting it for
            // null or empty names.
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
            return new SystemBackupToFileCommand(FilenameValue);
        }
    }
}
