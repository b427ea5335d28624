/*
 * Maps an NTPTestResult element whose one child, errorDescription, Encode writes and Decode reads.
 */
using Obnenex;

namespace Isapi.Ipmd
{
  public class NtpTestResult
  {
    public const string XmlTag = "NTPTestResult";
    private const string XmlTag_errorDescription = "errorDescription";

    public static MyXmlNode Encode(NtpTestResult data, MyXmlNode node = null)
    {
      if (node == null)
      {
        node = new MyXmlNode(XmlTag);
      }
      else
      {
        node.Name = XmlTag;
      }
      if (data == null)
      {
        return node;
      }

      node.WriteString('/' + XmlTag_errorDescription, data.errorDescription);

      return node;
    }

    public static NtpTestResult Decode(MyXmlNode node)
    {
      NtpTestResult data = null;
      // Returns null unless the node exists and is named NTPTestResult. The TryGetString result is
      // not kept, so an absent description cannot be told apart from one that was read.
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new NtpTestResult();
        node.TryGetString('/' + XmlTag_errorDescription, out data.errorDescription);
      }
      return data;
    }

    public string errorDescription;
  } // class NtpTestResult
}
