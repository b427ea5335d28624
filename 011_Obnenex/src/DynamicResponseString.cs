/*
 * Delegate signature for building a Response from an XML node, function name, error details and a
 * log.
 */
namespace Obnenex
{
    public delegate Response DecodeResponse(MyXmlNode responseNode, string function, int errorCode, string errorMessage, Log responseLog);
}
