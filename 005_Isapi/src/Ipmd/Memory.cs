/*
 * Decodes a Memory element into a description and two doubles, one for memory usage and one for
 * available memory.
 */
using System;
using Obnenex;

namespace Isapi.Ipmd
{
  public class Memory
  {
    public const string XmlTag = "Memory";
    private const string XmlTag_memoryDescription = "memoryDescription";
    private const string XmlTag_memoryUsage = "memoryUsage";
    private const string XmlTag_memoryAvailable = "memoryAvailable";
    public static Memory Decode(MyXmlNode node)
    {
      Memory data = null;
      if ((node != null) && (node.Name == Memory.XmlTag))
      {
        data = new Memory();

        String text;
        node.TryGetString('/' + XmlTag_memoryDescription, out data.memoryDescription);
        bool ok;
        // Both numbers are read as text and converted by ValueString.TryToDouble. The && skips the
        // conversion when the element is absent, so the field keeps its default of 0.
        ok = (node.TryGetString('/' + XmlTag_memoryUsage, out text) == true) &&
          new ValueString(text).TryToDouble(out data.memoryUsage);
        ok = (node.TryGetString('/' + XmlTag_memoryAvailable, out text) == true) &&
          new ValueString(text).TryToDouble(out data.memoryAvailable);
      }
      return data;
    }

    public string memoryDescription;
    public double memoryUsage;
    public double memoryAvailable;
  } // class Memory
}
