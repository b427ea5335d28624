/*
 * Sends a list of Variable values to set, together with a Write flag, and converts the request to
 * and from XML. Encode hands the list to Variables.EncodeXml and then adds a Write child; Decode
 * expects the list under a child named Variables and rebuilds both.
 */
using Obnenex;
using System.Collections.Generic;

namespace DeviceIO
{
    public class SystemSetParametersCommand : SystemCommand
    {
        public const string Function = "SetParameters";
        public const string TagWrite = "Write";

        List<Variable> _parameters;
        bool _write;

        public SystemSetParametersCommand(List<Variable> parameters, bool write) : base(Function)
        {
            _parameters = parameters;
            _write = write;
        }

        /// <summary>
        /// Generate a string to represent the arguments to the command.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                // Only the first variable is summarised as path=value, with , ... added when more
                // follow. For example, a single variable at Speed with value 5 gives Speed=5, and
                // a null or empty list gives null; the Write flag is not shown.
                if (_parameters == null || _parameters.Count == 0)
                    return null;
                else if (_parameters.Count == 1)
                    return string.Format("{0}={1}", _parameters[0].GetPath('.'), _parameters[0].Value.CastToString().Value);
                else
                    return string.Format("{0}={1}, ...", _parameters[0].GetPath('.'), _parameters[0].Value.CastToString().Value);
            }
        }

        public List<Variable> Parameters
        {
            get { return _parameters; }
        }

        public bool Write
        {
            get { return _write; }
        }

        /// <summary>
        /// Return the command in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode commandNode = base.Encode(log);
            Variables.EncodeXml(commandNode, _parameters);
            // Write is always encoded, so a node produced by Encode never relies on Decode's
            // fallback.
            commandNode.AddChild(new MyXmlNode(TagWrite, _write.ToString()));
            return commandNode;
        }

        public static Command Decode(MyXmlNode commandNode)
        {
            List<Variable> parameters = null;

            MyXmlNode parametersNode = commandNode.GetChild("Variables");
            if (parametersNode != null)
            {
                parameters = Variables.DecodeXml(parametersNode);
            }

            // Although the constructor demands an explicit write value, Decode assumes true when
            // the Write child is absent or its text fails bool.Parse.
            bool write = true;
            MyXmlNode writeNode = commandNode.GetChild(TagWrite);
            if (writeNode != null)
            {
                try
                {
                    write = bool.Parse(writeNode.Value);
                }
                catch { /* ignore */}
            }

            return new SystemSetParametersCommand(parameters, write);
        }
    }
}
