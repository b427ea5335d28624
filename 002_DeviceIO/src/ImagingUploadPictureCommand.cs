/*
 * Builds and parses the XML form of an imaging UploadPicture command, which carries a video input
 * number, a channel number and a file name. Encode extends the node made by the base command with
 * one child per field. The static Decode reads those children back and returns null instead of
 * throwing when a field is missing or malformed.
 */
using Obnenex;

namespace DeviceIO {
/**
 * Camera imaging command: UploadPicture.
 */
public class ImagingUploadPictureCommand : ImagingCommand {
public const string Function = "UploadPicture";

public const string TagVideoInput = "VideoInput";
public const string TagChannel = "Channel";
public const string TagFilename = "Filename";

int _videoInput;
int _channel;
string _filename;
public ImagingUploadPictureCommand(int videoInput, int channel, string filename) : base(Function) {
  _videoInput = videoInput;
  _channel = channel;
  _filename = filename;
}

public int VideoInput { get { return _videoInput; }}
public int Channel { get { return _channel; }}
public string Filename { get { return _filename; }}

/// <summary>
/// Numbers are written as decimal text through int.ToString; for example, video input 1 and channel
/// 0 give child values "1" and "0". The Filename child is added only when the name is non-empty.
/// </summary>
public override MyXmlNode Encode(Log log = null) {
  MyXmlNode commandNode = base.Encode(log);
  commandNode.AddChild(new MyXmlNode(TagVideoInput, _videoInput.ToString()));
  commandNode.AddChild(new MyXmlNode(TagChannel, _channel.ToString()));
  if (!string.IsNullOrEmpty(_filename)) {
    commandNode.AddChild(new MyXmlNode(TagFilename, _filename));
  }
  return commandNode;
}

/**
 * Decode structure from command node.
 */
public static Command Decode(MyXmlNode commandNode) {
  MyXmlNode videoInputNode = commandNode.GetChild(TagVideoInput);
  if (videoInputNode == null) return null;
  int videoInput;
  if (!int.TryParse(videoInputNode.Value, out videoInput)) { // machine format!
    return null;
  }
  MyXmlNode channelNode = commandNode.GetChild(TagChannel);
  if (channelNode == null) return null;
  int channel;
  if (!int.TryParse(channelNode.Value, out channel)) { // machine format!
    return null;
  }
  MyXmlNode filenameNode = commandNode.GetChild(TagFilename);
  string filename = null;
  if (filenameNode != null) {
    filename = filenameNode.Value;
  }
  // A filename is required here, so a node without a Filename child, or with an empty one, decodes
  // to null.
  if (string.IsNullOrEmpty(filename)) return null;
  return new ImagingUploadPictureCommand(videoInput, channel, filename);
}
}

}
