/*
 * Returns the Variable list for the SetParameters function, under error code 0 and no message, and
 * maps it to and from XML through Variables.EncodeXml and Variables.DecodeXml.
 */
using Obnenex;
using System.Collections.Generic;

namespace DeviceIO
{
    public class SystemSetParametersResponse : SystemResponse
    {
        List<Variable> _parameters;

        public SystemSetParametersResponse(List<Variable> parameters) : base(SystemSetParametersCommand.Function, 0, null, null)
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
                // Only the first variable is summarised: for example, Speed=5 for one and Speed=5,
                // ... for several; null or empty gives null.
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
            // Encode adds nothing beyond what Variables.EncodeXml writes, which is why Decode has
            // only one child to look for.
            Variables.EncodeXml(responseNode, _parameters);
            return responseNode;
        }

        public static Response Decode(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog)
        {
            List<Variable> parameters = null;

            // The list is read from a child named Variables; if that child is missing, Parameters
            // stays null, so callers should check before iterating.
            MyXmlNode parametersNode = responseNode.GetChild("Variables");
            if (parametersNode != null)
            {
                parameters = Variables.DecodeXml(parametersNode);
            }

            return new SystemSetParametersResponse(parameters);
        }
    }
}
