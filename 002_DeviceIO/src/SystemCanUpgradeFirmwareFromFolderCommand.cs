/*
 * Asks whether firmware can be upgraded from a given folder, and the folder is optional. Encode
 * adds a Folder child only when a folder is set. The static Decode rebuilds the command from that
 * child.
 */
using Obnenex;

namespace DeviceIO
{
   /// <summary>
    /// System command CanUpgradeFirmwareFromFolder 
    /// </summary>
    public class SystemCanUpgradeFirmwareFromFolderCommand : SystemCommand
    {
        public const string Function= "CanUpgradeFirmwareFromFolder";


        public const string TagFolder= "Folder";
        private string _folder;
		
		public SystemCanUpgradeFirmwareFromFolderCommand( string folder= null ) : base(Function)
		{
            _folder= folder;
		}

        /// <summary>
        /// Shows the folder when one is set, and otherwise falls back to the base text.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                if (HasFolder())
                {
                    return string.Format("{0}", _folder);
                }

                return base.ArgumentsString;
            }
        }

        public string Folder
		{
			get
			{
				return _folder;
			}
		}

        /// <summary>
        /// Null and empty both count as no folder.
        /// </summary>
        public bool HasFolder()
        {
            return !string.IsNullOrEmpty(_folder);
        }


        public override MyXmlNode Encode( Log log=null )
		{
			// An empty folder is never written, so a command built with "" comes back from Decode
			// with a null Folder.
			MyXmlNode commandNode= base.Encode(log);
            if (HasFolder())
            {
                commandNode.AddChild(new MyXmlNode(TagFolder, Folder));
            }
			return commandNode;
		}


		public static Obnenex.Command Decode( MyXmlNode responseNode )
		{
            string folder= null;

            MyXmlNode folderNode= responseNode.GetChild(TagFolder);
            if (folderNode != null)
            {
                folder = folderNode.Value;
            }

            return new SystemCanUpgradeFirmwareFromFolderCommand(folder);
		}
	}

    

}
