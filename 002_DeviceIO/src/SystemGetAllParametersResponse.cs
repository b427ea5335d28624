/*
 * Carries the list of Variable objects returned for GetAllParameters and maps it to and from XML
 * through Variables.EncodeXml and Variables.DecodeXml. Decode keeps the error code and message it
 * is given by routing them through the private constructor, while the public constructor fixes
 * code 0 and no message.
 */
using Obnenex;
using System.Collections.Generic;

namespace DeviceIO
{
    public class SystemGetAllParametersResponse : SystemResponse
    {
        List<Variable> _parameters;

        public SystemGetAllParametersResponse(List<Variable> parameters) : base(SystemGetAllParametersCommand.Function, 0, null, null)
        {
            _parameters = parameters;
        }

        private SystemGetAllParametersResponse(List<Variable> parameters, int errorCode, string errorMessage) : base(SystemGetAllParametersCommand.Function, errorCode, errorMessage, null)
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
                // Only the first parameter is shown, plus , ... when there are more. For example,
                // two parameters whose first has path Speed and value 5 give Speed=5, ...; a null
                // or empty list yields null.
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
            Variables.EncodeXml(responseNode, _parameters);
            return responseNode;
        }

        public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
        {
            List<Variable> parameters = null;

            // Decode looks for a child literally named Variables; without it, Parameters stays
            // null rather than becoming an empty list.
            MyXmlNode parametersNode = responseNode.GetChild("Variables");
            if (parametersNode != null)
            {
                parameters = Variables.DecodeXml(parametersNode);
            }

            return new SystemGetAllParametersResponse(parameters, errorCode, errorMessage);
        }
    }
}
