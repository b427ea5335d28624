/*
 * Holds an application name and a list of log lines, built either from an XML tree with a
 * SystemLog root or directly from values, and writes them back as XML of the same shape. A command
 * is valid only when it has a lines list, and GetXml returns null otherwise.
 */
using System;
using System.Collections.Generic;

namespace Obnenex
{
  // Console system log request command
  public class RcSystemLogCommand
  {
    public const string Tag = "SystemLog";
    public const string TagApplication = "Application";
    public const string TagLine = "Line";

    // Result
    private string m_application = null;
    private List<string> m_lines = null;

    // Construction from XML
    public RcSystemLogCommand(MyXml xml)
    {
      if(xml.Root.Name == Tag)
      {
        // Assign values
        foreach(MyXmlNode node in xml.Root.Children)
        {
          if(node.Name == TagLine)
          {
            // The list is created lazily, so it stays null when no Line child exists.
            if(m_lines == null)
            {
              m_lines = new List<string>();
            }
            m_lines.Add(node.Value);
          }
          else if(node.Name == TagApplication)
          {
            // If several Application children appear, the last one wins.
            m_application = node.Value;
          }
        }
      }
    }

    // Constructor from lines
    public RcSystemLogCommand(string application, List<string> lines)
    {
      m_application = application;
      // The list is stored by reference; passing null makes the command invalid.
      m_lines = lines;
    }

    // Query
    public bool IsValid()
    {
      return m_lines != null;
    }

    // Getting application
    public string Application
    {
      get { return m_application; }
    }

    // Getting lines
    public List<string> Lines
    {
      get { return m_lines; }
    }

    // Converting
    public MyXml GetXml()
    {
      MyXml xml = null;

      // Check validity
      if(IsValid())
      {
        xml = new MyXml(Tag);

        // Check for application
        if(!string.IsNullOrEmpty(m_application))
        {
          MyXmlNode info = new MyXmlNode(TagApplication, null);
          info.Value = m_application;
          xml.Root.AddChild(info);
        }

        // Check for lines
        foreach(string line in m_lines)
        {
          MyXmlNode input = new MyXmlNode(TagLine, null);
          input.Value = line;
          xml.Root.AddChild(input);
        }
      }
      return xml;
    }
  }
}
