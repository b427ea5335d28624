/*
 * Requests named parameters, optionally with their definitions, and converts the request to and
 * from XML. Encode nests each name as Parameters/Parameter/Name and then adds Read and
 * IncludeDefinitions; Decode walks the same nesting. A null name list omits the Parameters element
 * entirely, while an empty list writes it with no children, so Decode gives back null and an empty
 * list respectively.
 */
using Obnenex;
using System.Collections.Generic;

namespace DeviceIO
{
    public class SystemGetParametersCommand : SystemCommand
    {
        public const string Function = "GetParameters";
        public const string TagParameters = "Parameters";
        public const string TagParameter = "Parameter";
        public const string TagName = "Name";
        public const string TagRead = "Read";
        public const string TagIncludeDefinitions = "IncludeDefinitions";

        List<string> _parameterNames;
        bool _read;
        bool _includeDefinitions;

        /// <summary>
        /// read defaults to true and includeDefinitions to false, the same values Decode falls back
        /// to.
        /// </summary>
        public SystemGetParametersCommand(List<string> parameterNames, bool read = true, bool includeDefinitions = false) : base(Function)
        {
            _parameterNames = parameterNames;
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
                string str = "";
                if (_parameterNames != null && _parameterNames.Count > 0)
                {
                    // Only the first name is shown, with , ... added for more. For example, names
                    // Speed and Mode with the defaults give Speed, ..., True, False, and no names
                    // give , True, False.
                    str = _parameterNames[0] + (_parameterNames.Count == 1 ? "" : ", ...");
                }
                return string.Format("{0}, {1}, {2}", str, _read, _includeDefinitions);
            }
        }

        public List<string> ParameterNames
        {
            get { return _parameterNames; }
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
            if (_parameterNames != null)
            {
                MyXmlNode parametersNode = new MyXmlNode(TagParameters);
                foreach (string parameterName in _parameterNames)
                {
                    // Each name gets its own Parameter wrapper holding a Name child, the layout
                    // Decode expects.
                    MyXmlNode parameterNode = new MyXmlNode(TagParameter);
                    MyXmlNode nameNode = new MyXmlNode(TagName, parameterName);
                    parameterNode.AddChild(nameNode);
                    parametersNode.AddChild(parameterNode);
                }
                commandNode.AddChild(parametersNode);
            }
            // Read and IncludeDefinitions are written even at their defaults.
            commandNode.AddChild(new MyXmlNode(TagRead, _read.ToString()));
            commandNode.AddChild(new MyXmlNode(TagIncludeDefinitions, _includeDefinitions.ToString()));
            return commandNode;
        }

        public static Command Decode(MyXmlNode commandNode)
        {
            List<string> parameterNames = null;
            MyXmlNode parametersNode = commandNode.GetChild(TagParameters);
            if (parametersNode != null)
            {
                parameterNames = new List<string>();
                // A Parameter entry lacking a Name child is dropped, so the decoded list can be
                // shorter than the number of entries.
                List<MyXmlNode> parameterNodes = parametersNode.GetChildren(TagParameter);
                foreach (MyXmlNode parameterNode in parameterNodes)
                {
                    MyXmlNode nameNode = parameterNode.GetChild(TagName);
                    if (nameNode != null)
                    {
                        string name = nameNode.Value;
                        parameterNames.Add(name);
                    }
                }
            }

            bool read = true;
            MyXmlNode readNode = commandNode.GetChild(TagRead);
            if (readNode != null)
            {
                // bool.Parse throws on bad text before assigning, so read keeps its true default.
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
                // IncludeDefinitions instead uses TryParse and falls back to false.
                if (!bool.TryParse(includeDefinitionsNode.Value, out includeDefinitions))
                {
                    includeDefinitions = false;
                }
            }

            return new SystemGetParametersCommand(parameterNames, read, includeDefinitions);
        }
    }
}
