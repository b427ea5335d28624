/*
 * Decodes a CPU element into a description string and a utilization integer. The range and unit
 * constants are published for callers, and Decode does not apply them.
 */
using System;
using Obnenex;

namespace Isapi.Ipmd
{
  public class Cpu
  {
    public const string XmlTag = "CPU";
    private const string XmlTag_cpuDescription = "cpuDescription";
    private const string XmlTag_cpuUtilization = "cpuUtilization";
    public const Int32 CpuUtilization_MinValue = 0;
    public const Int32 CpuUtilization_MaxValue = 100;
    public const string CpuUtilization_Unit = "%";

    public static Cpu Decode(MyXmlNode node)
    {
      Cpu data = null;
      if ((node != null) && (node.Name == Cpu.XmlTag))
      {
        data = new Cpu();

        // The leading '/' makes each tag a lookup under this node. The TryGet results are not
        // stored, so nothing tells a missing value apart from one that was read.
        node.TryGetString('/' + XmlTag_cpuDescription, out data.cpuDescription);
        node.TryGetInt('/' + XmlTag_cpuUtilization, out data.cpuUtilization);
      }
      return data;
    }

    public string cpuDescription;
    public int cpuUtilization;
  } // class Cpu
}
