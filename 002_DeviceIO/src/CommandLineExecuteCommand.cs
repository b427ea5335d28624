/*
 * Carries an argument list for the CommandLine service's Execute function and converts it to and
 * from XML. Encode appends one Arg child per argument after the base encoding, and Decode rebuilds
 * the array from those children in order, so a round trip keeps the order and values of the
 * arguments.
 */
using System.Collections.Generic;
using System.Text;
using Obnenex;

namespace DeviceIO
{
    public class CommandLineExecuteCommand : CommandLineCommand
    {
        public const string Function = "Execute";

        public const string TagArg = "Arg";

        private string[] _commandLineArgs;

        public CommandLineExecuteCommand(string[] commandLineArgs) : base(Function)
        {
            _commandLineArgs = commandLineArgs;
        }

        /// <summary>
        /// Joins the arguments with single spaces and no quoting, so {"a b", "c"} becomes "a b c"
        /// and cannot be split back into the same arguments.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < _commandLineArgs.Length; i++)
                {
                    if (i > 0)
                    {
                        builder.Append(" ");
                    }
                    builder.Append(_commandLineArgs[i]);
                }
                return builder.ToString();
            }
        }

        public string[] CommandLineArgs
        {
            get { return _commandLineArgs; }
        }

        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode node = base.Encode(log);
            if (_commandLineArgs != null)
            {
                foreach (string arg in _commandLineArgs)
                {
                    node.AddChild(new MyXmlNode(TagArg, arg));
                }
            }
            return node;
        }

        public static Command Decode(MyXmlNode commandNode)
        {
            List<MyXmlNode> argNodes = commandNode.GetChildren(TagArg);
            // Stays null when GetChildren returns null, and Encode then writes no Arg children.
            string[] commandLineArgs = null;
            if (argNodes != null)
            {
                commandLineArgs = new string[argNodes.Count];
                for (int i = 0; i < argNodes.Count; i++)
                {
                    commandLineArgs[i] = argNodes[i].Value;
                }
            }
            return new CommandLineExecuteCommand(commandLineArgs);
        }
    }
}
