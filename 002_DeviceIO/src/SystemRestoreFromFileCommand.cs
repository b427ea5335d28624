using System;

namespace DeviceIO
{
    /// <summary>
    /// Create a system restore from file command.
    /// </summary>
    public class SystemRestoreFromFileCommand : SystemCommand
    {
        /// <summary>
        /// Command function string.
        /// </summary>
        public const string Function = "RestoreFromFile";

        /// <summary>
        /// Command filename tag.
        /// </summary>
        public const string TagFilename = "Filename";

        /// <summary>
        /// Command keep-network-settings tag.
        /// </summary>
        public const string TagKeepNetworkSettings = "KeepNetworkSettings";

        /// <summary>
        /// No getter exposes _keepNetworkSettings; it is only read by ArgumentsString and Encode.
        /// </summary>
        private string _filename;
        private bool _keepNetworkSettings;

        /// <summary>
        /// Restore from file.
        /// </summary>
        /// <param name="filename">Filename.</param>
        /// <param name="keepNetworkSettings">Keep network setting of device true/false.</param>
        public SystemRestoreFromFileCommand(string filename, bool keepNetworkSettings)
            : base(Function)
        {
            _filename = filename;
            _keepNetworkSettings = keepNetworkSettings;
        }

        /// <summary>
        /// Arguments in string form for logging and debugging.
        /// </summary>
        public override string ArgumentsString
        {
            // Shows both arguments, for example "backup.cfg, True"; a null filename leaves just ",
            // True".
            get { return string.Format("{0}, {1}", _filename, _keepNetworkSettings); }
        }

        /// <summary>
        /// Restore file name.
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

            // Null or empty filename omits the child; Decode then restores it as null.
            if (!string.IsNullOrEmpty(_filename))
            {
                callNode.AddChild(new Obnenex.MyXmlNode(TagFilename, _filename));
            }

            // Always written, unlike Filename, so the device sees an explicit true or false even
            // when no filename is sent.
            callNode.AddChild(new Obnenex.MyXmlNode(TagKeepNetworkSettings, _keepNetworkSettings.ToString()));

            return callNode;
        }

        /// <summary>
        /// Decode an AckNode into a command.
        /// </summary>
        /// <param name="responseNode">The node we are decoding.</param>
        /// <returns>Decoded command.</returns>
        public new static Obnenex.Command Decode(Obnenex.MyXmlNode responseNode)
        {
            string FilenameValue = null;
            // False is the fallback both when the child is missing and when its text does not
            // parse.
            bool KeepNetworkSettingsValue = false;

            /*
             * Parse all arguments
             */
            Obnenex.MyXmlNode FilenameNode = responseNode.GetChild(TagFilename);
            if (FilenameNode != null)
            {
                FilenameValue = FilenameNode.Value;
            }

            Obnenex.MyXmlNode KeepNetworkSettingsNode = responseNode.GetChild(TagKeepNetworkSettings);
            if (KeepNetworkSettingsNode != null)
            {
                // bool.Parse accepts only "True" or "False" in any case, with surrounding
                // whitespace allowed; anything else, including null, throws, and that is swallowed
                // here, leaving the value false.
                try
                {
                    KeepNetworkSettingsValue = bool.Parse(KeepNetworkSettingsNode.Value);
                }
                catch (Exception) { }
            }

            /*
             * Return decoded command
             */
            return new SystemRestoreFromFileCommand(FilenameValue, KeepNetworkSettingsValue);
        }
    }
}
