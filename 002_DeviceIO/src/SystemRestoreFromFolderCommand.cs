/*
 * Describes a request to restore from a folder, with switches to keep the current network settings
 * and SSL certificates. Encode writes the folder only when it is non-empty and always writes both
 * switches as True/False. Decode reads them back, defaulting each switch to false and the folder
 * to null when its child is missing.
 */
using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// Describes the SystemRestoreFromFolder command.
    /// </summary>
    public class SystemRestoreFromFolderCommand : SystemCommand
    {
        public const string Function = "RestoreFromFolder";
        public const string TagFolder = "Folder";
        public const string TagKeepNetworkSettings = "KeepNetworkSettings";
        public const string TagKeepSslCertificates = "KeepSslCertificates";

        string _folder;
        bool _keepNetworkSettings;
        bool _keepSslCertificates;

        public SystemRestoreFromFolderCommand(string folder, bool keepNetworkSettings, bool keepSslCertificates) : base(Function)
        {
            _folder = folder;
            _keepNetworkSettings = keepNetworkSettings;
            _keepSslCertificates = keepSslCertificates;
        }

        /// <summary>
        /// Generate a string to represent the arguments to the command.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                // For example, folder Backup1 keeping network settings only gives Backup1, True,
                // False; a null folder prints as empty.
                return string.Format("{0}, {1}, {2}", _folder, _keepNetworkSettings, _keepSslCertificates);
            }
        }

        public string Folder
        {
            get { return _folder; }
        }

        public bool KeepNetworkSettings
        {
            get { return _keepNetworkSettings; }
        }

        public bool KeepSslCertificates
        {
            get { return _keepSslCertificates; }
        }

        /// <summary>
        /// Return the command in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);
            // An empty folder is left out like a null one, so it comes back from Decode as null.
            if (!string.IsNullOrEmpty(_folder))
            {
                commandNode.AddChild(new MyXmlNode(TagFolder, _folder));
            }
            // Both switches are written even when false, so a receiver never falls back on
            // Decode's defaults.
            commandNode.AddChild(new MyXmlNode(TagKeepNetworkSettings, _keepNetworkSettings.ToString()));
            commandNode.AddChild(new MyXmlNode(TagKeepSslCertificates, _keepSslCertificates.ToString()));
            return commandNode;
        }

        public static Command Decode(MyXmlNode responseNode)
        {
            string folder = null;
            MyXmlNode folderNode = responseNode.GetChild(TagFolder);
            if (folderNode != null)
            {
                folder = folderNode.Value;
            }

            // Both switches default to false when their child is absent, the same value a
            // bool.Parse failure leaves in place.
            bool keepNetworkSettings = false;
            MyXmlNode keepNetworkSettingsNode = responseNode.GetChild(TagKeepNetworkSettings);
            if (keepNetworkSettingsNode != null)
            {
                try
                {
                    // bool.Parse accepts True or false in any case, with surrounding spaces; text
                    // like 1 throws, is caught, and keeps the false default.
                    keepNetworkSettings = bool.Parse(keepNetworkSettingsNode.Value);
                }
                catch { /* ignore */}
            }

            bool keepSslCertificates = false;
            MyXmlNode keepSslCertificatesNode = responseNode.GetChild(TagKeepSslCertificates);
            if (keepSslCertificatesNode != null)
            {
                try
                {
                    keepSslCertificates = bool.Parse(keepSslCertificatesNode.Value);
                }
                catch { /* ignore */}
            }


            return new SystemRestoreFromFolderCommand(folder, keepNetworkSettings, keepSslCertificates);
        }
    }
}
