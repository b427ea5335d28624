using Obnenex;

namespace DeviceIO
{
    /// <summary>
    /// Command that renames the device; the new name travels as a single Name child of the command
    /// node.
    /// </summary>
    public class SystemChangeDeviceNameCommand : SystemCommand
    {

        public const string Function = "ChangeDeviceName";
        public const string TagName = "Name";
        string _name;
        public SystemChangeDeviceNameCommand(string name)
            : base(SystemChangeDeviceNameCommand.Function)
        {
            // Null and empty both become "", so Encode and ArgumentsString never see null.
            _name = string.IsNullOrEmpty(name) ? "" : name;
        }

        /// <summary>
        /// Returns command parameters string
        /// </summary>
        public override string ArgumentsString
        {
            get { return string.Format("{0}", _name); }
        }
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Encodes this command into a Commands (message) node.
        /// </summary>
        public override MyXmlNode Encode(Obnenex.Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);
            // Name is always written, even when empty, unlike the optional tags of the other
            // commands.
            commandNode.AddChild(new MyXmlNode(TagName, _name));
            return commandNode;
        }

        /// <summary>
        /// Decodes Commands (request) node 
        /// </summary>
        /// <param name="commandNode">command node to be decoded</param>
        /// <returns>Returns a instance of a Command type</returns>
        public static Obnenex.Command Decode(MyXmlNode commandNode)
        {
            string name = null;

            MyXmlNode nameNode = commandNode.GetChild(TagName);
            // A node without a Name child yields null rather than a command; an empty Name child
            // still yields a command with name "".
            if (nameNode == null)
            {
                return null;
            }
            name = nameNode.Value;
            return new SystemChangeDeviceNameCommand(name);
        }
    }
}
