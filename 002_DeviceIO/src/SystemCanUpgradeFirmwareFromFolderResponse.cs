/*
 * Carries a device's yes/no answer on whether firmware can be upgraded from a folder. Encode
 * appends a CanUpgradeFirmware child to the base node. The static Decode reads it back and builds
 * a new instance, keeping only that value.
 */
using System;
using Obnenex;

namespace DeviceIO
{
	/// <summary>
    /// System response CanUpgradeFirmwareFromFolder 
    /// </summary>
    public class SystemCanUpgradeFirmwareFromFolderResponse : SystemResponse
    {
        private const string TagCanUpgradeFirmware= "CanUpgradeFirmware";

        private bool _canUpgradeFirmware;

		/// <summary>
		/// Ties the response to the folder command's Function name, with error code 0 and null for
		/// the other two base arguments.
		/// </summary>
		public SystemCanUpgradeFirmwareFromFolderResponse( bool canUpgradeFirmware ) : base(SystemCanUpgradeFirmwareFromFolderCommand.Function, 0, null, null )
		{
            _canUpgradeFirmware = canUpgradeFirmware;
		}

        public override string ArgumentsString
        {
            get
            {
                return string.Format("{0}", _canUpgradeFirmware);
            }
        }

        public bool CanUpgradeFirmware
		{
			get
			{
				return _canUpgradeFirmware;
			}
		}


        public override MyXmlNode Encode(Log log = null)
		{
			MyXmlNode responseNode= base.Encode( log );
			responseNode.AddChild( new MyXmlNode(TagCanUpgradeFirmware, _canUpgradeFirmware.ToString()) );
			return responseNode;
		}


        public static Obnenex.Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
		{
            bool canUpgradeFirmware= false;

			// No child, or text bool.Parse rejects such as "1", gives false; the "True" or "False"
			// that Encode writes round-trips.
			MyXmlNode canUpgradeFirmwareNode= responseNode.GetChild(TagCanUpgradeFirmware);
			if( canUpgradeFirmwareNode != null )
			{
				try
				{
                    canUpgradeFirmware= bool.Parse(canUpgradeFirmwareNode.Value);
				}
				catch( Exception )
				{
				}
			}

            SystemCanUpgradeFirmwareFromFolderResponse response = new SystemCanUpgradeFirmwareFromFolderResponse(canUpgradeFirmware);

			return response;
		}
    }
}
