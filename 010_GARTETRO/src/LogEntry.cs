using System.Text;
using Obnenex;

namespace GARTETRO
{
  /// <summary>
  /// Log record class
  /// </summary>
  public class LogEntry
  {
    private LogTask _creator = null;

    //********************************************************************************
    /// <summary>
    /// The XML tag used to identify LogEntry data. The XML tag name must (in English) only
    /// contain valid characters (meaning a-z, A-Z, 0-9 and _). All other characters must be
    /// translated.
    /// </summary>
    public const string Tag = "LogEntry";

    /// <summary>
    /// The XML tag used to identify LogEntry data name. The XML tag name must (in English) only
    /// contain valid characters (meaning a-z, A-Z, 0-9 and _). All other characters must be
    /// translated.
    /// </summary>
    public const string Tag_Name = "Name";


    /// <summary>
    /// The XML tag used to identify LogEntry data. The XML tag name must (in English) only
    /// contain valid characters (meaning a-z, A-Z, 0-9 and _). All other characters must be
    /// translated.
    /// </summary>
    public const string Tag_Data = "Data";

    //********************************************************************************
    /// <summary>
    /// Translate a string to the equivalent name according to the Tag Name rules: (see 
    /// Tag_Name comment)
    /// </summary>
    /// <param name="text">Text language string</param>
    /// <returns>Tag name string</returns>
    protected static string TextToName(string text)
    {
      // Builds a name of the same length as the text, one output character per input character,
      // e.g. "Disk C:" becomes "Disk_C_". Throws if text is null.
      StringBuilder s = new StringBuilder();
      foreach(char ch in text)
      {
        s.Append(GetTagChar(ch));
      }
      return s.ToString();
    }

    //********************************************************************************
    /// <summary>
    /// Get a character to be used in a tag
    /// </summary>
    /// <param name="ch">Parameter character</param>
    /// <returns>Tag character</returns>
    private static char GetTagChar(char ch)
    {
      // char.IsLetterOrDigit accepts any Unicode letter or digit, not only a-z, A-Z and 0-9, so
      // local letters pass through unchanged.
      if(char.IsLetterOrDigit(ch))
      {
        return ch;
      }
      // Spaces, punctuation and every other non-alphanumeric character, including '_' itself, map
      // to '_', so different texts can yield the same name.
      return '_';
    }

    //********************************************************************************
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="creator">Creator class object.</param>
    public LogEntry(LogTask creator)
    {
      _creator = creator;
    }

    //********************************************************************************
    /// <summary>
    /// Get the creator object.
    /// </summary>
    public LogTask Creator
    {
      get
      {
        return _creator;
      }
    }

    //********************************************************************************
    /// <summary>
    /// Get name 
    /// </summary>
    /// <returns>Name. May be null. On languages without local characters, use the same text
    /// as is used for XML tags.</returns>
    public virtual string GetName()
    {
      // The base entry has no name, so HasName is false and EncodeXml writes nothing unless a
      // subclass overrides this.
      return null; 
    }

    //********************************************************************************
    /// <summary>
    /// Check if log entry has name defined.
    /// </summary>
    /// <returns>true if log entry has name.</returns>
    public bool HasName()
    {
      // Only null counts as missing here; an empty name makes this true, yet EncodeXml still skips
      // the entry.
      return (GetName() != null);
    }

    //********************************************************************************
    /// <summary>
    /// Get Data 
    /// </summary>
    /// <returns>Data. May not contain XML illegal chars</returns>
    public virtual string GetData()
    {
      return null; 
    }

    //********************************************************************************
    /// <summary>
    /// Check if log entry has data defined.
    /// </summary>
    /// <returns>true if log entry has data.</returns>
    public bool HasData()
    {
      return (GetData() != null);
    }

    //********************************************************************************
    /// <summary>
    /// Encode Xml.
    /// </summary>
    /// <param name="parentNode">Node for parent element for this object. Can be null.</param>
    /// <returns>Encoded Xml. <c>null</c> if the LogEntry object is empty.</returns>
    public virtual MyXmlNode EncodeXml(MyXmlNode parentNode)
    {
      MyXmlNode node = null;

      // The entry is encoded with or without a parent; it is attached only when a parent is given.
      {
        string name = this.GetName();
        // An entry without a usable name produces no element at all; its data is then never read.
        if(!string.IsNullOrEmpty(name))
        {
          node = new MyXmlNode(Tag, (string)null);

          node.AddChild(new MyXmlNode(Tag_Name, name));

          string data = GetData();
          // Missing data is written as the literal text "(null)" so the element always has a Data
          // child.
          if(data == null)
          {
            data = "(null)";
          }
          node.AddChild(new MyXmlNode(Tag_Data, data));

          // When a parent is given, the node is attached to it before being returned, so callers
          // must not add it again.
          if(parentNode != null)
          {
            parentNode.AddChild(node);
          }
        }
      }

      return node;
    }
  }

}
