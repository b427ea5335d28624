/*
 * Carries the Variable list returned for GetParameters under that command's function name, and
 * maps it to and from XML through Variables.EncodeXml and Variables.DecodeXml. The public
 * constructor fixes error code 0 and no message.
 */
using Obnenex;
using System.Collections.Generic;

namespace DeviceIO
{
    public class SystemGetParametersResponse : SystemResponse
    {
        List<Variable> _parameters;

        public SystemGetParametersResponse(List<Variable> parameters) : base(SystemGetParametersCommand.Function, 0, null, null)
        {
            _parameters = parameters;
        }

        /// <summary>
        /// Generate a string to represent the arguments to the response.
        /// </summary>
        public override string ArgumentsString
        {
            get
            {
                // Shows only the first parameter as path=value, adding , ... if there are more; a
                // null or empty list gives null.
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

        /// <summary>
        /// Return the response in XML format.
        /// </summary>
        public override MyXmlNode Encode(Log log = null)
        {
            MyXmlNode responseNode = base.Encode(log);
            // The list is handed to Variables.EncodeXml as it is, even when null.
            Variables.EncodeXml(responseNode, _parameters);
            return responseNode;
        }

        public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
        {
            List<Variable> parameters = null;

            // Without a child named Variables, Parameters comes back null rather than as an empty
            // list.
            MyXmlNode parametersNode = responseNode.GetChild("Variables");
            if (parametersNode != null)
            {
                parameters = Variables.DecodeXml(parametersNode);
            }

            return new SystemGetParametersResponse(parameters);
        }
    }
}
