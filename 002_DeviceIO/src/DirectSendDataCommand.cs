/*
 * SendData command of the Direct service carrying optional binary data. Encode adds the data to
 * the base command node only when data is present. Decoding reads the command node's BinaryData
 * child.
 */
using Obnenex;

namespace DeviceIO
{
  public class DirectSendDataCommand : DirectCommand {
    private BinaryData m_data;

    public DirectSendDataCommand(BinaryData data) : base(DirectMessage.SendDataFunction) {
      m_data = data;
    }

    /// <summary>
    /// Null when there is no data, so the command then has no argument text.
    /// </summary>
    public override string ArgumentsString => HasData ? m_data.ToString() : null;

    public bool HasData => m_data != null;

    public BinaryData Data => m_data;

    public override MyXmlNode Encode(Log log = null) {
      MyXmlNode commandNode = base.Encode(log);
      if (HasData) {
        Data.Encode(commandNode);
      }
      return commandNode;
    }

    public static DirectSendDataCommand DecodeDirectSendDataCommand(MyXmlNode commandNode) {
      BinaryData data = BinaryData.Decode(commandNode.GetChild("BinaryData"));
      return new DirectSendDataCommand(data);
    }
  }
}
