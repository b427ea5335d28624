/*
 * Tells the device to upgrade firmware from a folder. Encode writes the folder as a Folder child,
 * and the static Decode rebuilds the command from it.
 */
using Obnenex;

namespace DeviceIO
{
   /// <summary>
    /// System command UpgradeFirmwareFromFolder 
    /// </summary>
    public class SystemUpgradeFirmwareFromFolderCommand : SystemCommand
    {
        public const string Function= "UpgradeFirmwareFromFolder";


        public const string TagFolder="Folder";
        private string _folder;
		
		public SystemUpgradeFirmwareFromFolderCommand( string folder ) : base(Function)
		{
            _folder= folder;
		}

        /// <summary>
        /// Always formats the folder, even when none is set, so a null folder shows as an empty
        /// string.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                return string.Format("{0}", _folder);
            }
        }

        public string Folder
		{
			get
			{
				return _folder;
			}
		}


        public override MyXmlNode Encode( Log log=null )
		{
			MyXmlNode commandNode= base.Encode(log);
			// A null or empty folder writes no child, so Decode then passes null to the
			// constructor.
			if( !string.IsNullOrEmpty(_folder) )
			{
				commandNode.AddChild(new MyXmlNode(TagFolder, _folder));
			}
			return commandNode;
		}


		public static Obnenex.Command Decode( MyXmlNode responseNode )
		{
			string folder= null;

			MyXmlNode folderNode= responseNode.GetChild(TagFolder);
			if( folderNode != null )
			{
				folder=folderNode.Value;
			}

            return new SystemUpgradeFirmwareFromFolderCommand(folder);
		}
	}
}
