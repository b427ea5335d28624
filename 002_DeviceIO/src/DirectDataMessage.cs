/*
 * A Data message of the Direct service that carries optional binary data. Encode lets the data
 * write itself into the base message node only when data is present. Decoding rebuilds the message
 * from the node's child named BinaryData.
 */
using Obnenex;

namespace DeviceIO
{
  public class DirectDataMessage : Message
  {
    public const string Tag = "DirectDataMessage";

    private BinaryData m_data;

    public DirectDataMessage(BinaryData data) : base(DirectMessage.Service, DirectMessage.DataFunction) {
      m_data = data;
    }

    /// <summary>
    /// Null when there is no data, so the message then has no argument text.
    /// </summary>
    public override string ArgumentsString => HasData ? m_data.ToString() : null;

    public bool HasData => m_data != null;

    public BinaryData Data => m_data;

    public override MyXmlNode Encode(Log log = null) {
      MyXmlNode messageNode = base.Encode(log);
      if (HasData) {
        Data.Encode(messageNode);
      }
      return messageNode;
    }

    public static DirectDataMessage DecodeDirectDataMessage(MyXmlNode messageNode) {
      BinaryData data = BinaryData.Decode(messageNode.GetChild("BinaryData"));
      return new DirectDataMessage(data);
    }
  }
}
