/*
 * Delegate signature for turning an XML node and function name into a Command.
 */
namespace Obnenex
{
    public delegate Command DecodeCommand(MyXmlNode commandNode, string function);
}
