/*
 * Requests every parameter at once, controlled by two switches, Read and IncludeDefinitions. Both
 * flags are always encoded as True/False children. When a child is absent, Decode restores the
 * constructor's defaults: read true and definitions false.
 */
using Obnenex;

namespace DeviceIO
{
    public class SystemGetAllParametersCommand : SystemCommand
    {
        public const string Function = "GetAllParameters";
        public const string TagRead = "Read";
        public const string TagIncludeDefinitions = "IncludeDefinitions";

        bool _read;
        bool _includeDefinitions;

        /// <summary>
        /// The defaults ask for a read without definitions, the same values Decode falls back to.
        /// </summary>
        public SystemGetAllParametersCommand(bool read = true, bool includeDefinitions = false) : base(Function)
        {
            _read = read;
            _includeDefinitions = includeDefinitions;
        }

        /// <summary>
        /// Generate a string to represent the arguments to the command.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                // For example, the defaults format as True, False.
                return string.Format("{0}, {1}", _read, _includeDefinitions);
            }
        }

        public bool Read
        {
            get { return _read; }
        }

        public bool IncludeDefinitions
        {
            get { return _includeDefinitions; }
        }

        /// <summary>
        /// Return the command in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);
            // Both children are written even at their defaults, so a receiver never relies on
            // Decode's fallbacks.
            commandNode.AddChild(new MyXmlNode(TagRead, _read.ToString()));
            commandNode.AddChild(new MyXmlNode(TagIncludeDefinitions, _includeDefinitions.ToString()));
            return commandNode;
        }

        public static Command Decode(MyXmlNode commandNode)
        {
            // Read starts true; because bool.Parse throws before assigning, bad text such as yes
            // keeps it true rather than turning it false.
            bool read = true;
            MyXmlNode readNode = commandNode.GetChild(TagRead);
            if (readNode != null)
            {
                try
                {
                    read = bool.Parse(readNode.Value);
                }
                catch { /* ignore */}
            }

            bool includeDefinitions = false;
            MyXmlNode includeDefinitionsNode = commandNode.GetChild(TagIncludeDefinitions);
            if (includeDefinitionsNode != null)
            {
                // Unlike Read, a bad IncludeDefinitions value falls back to false, the constructor
                // default.
                if (!bool.TryParse(includeDefinitionsNode.Value, out includeDefinitions))
                {
                    includeDefinitions = false;
                }
            }

            return new SystemGetAllParametersCommand(read, includeDefinitions);
        }
    }
}
