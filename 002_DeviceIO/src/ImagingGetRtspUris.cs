/*
 * Carries a request for the RTSP URIs of one video input, filtered by a list of codecs, and the
 * reply that lists the URIs. Both convert to and from MyXmlNode trees. The command writes an
 * optional VideoInput child and an optional Codecs wrapper with one Codec child per entry, and its
 * static Decode reads the same tags back. The response writes a RtspUris wrapper with one RtspUri
 * child per URI and decodes it the same way. Both pass the function name "GetRtspUris" to their
 * base classes, so the request and its reply carry the same tag.
 */
using System.Collections.Generic;
using System.Text;
using Obnenex;

namespace DeviceIO
{
  public class ImagingGetRtspUrisCommand : ImagingCommand
  {
    /// <summary>
    /// The list is stored by reference, so later changes to the caller's list show up in Codecs and
    /// in Encode.
    /// </summary>
    public ImagingGetRtspUrisCommand(int videoInput, List<string> codecs)
      : base(Function)
    {
      _videoInput = videoInput;
      _codecs = codecs;
    }

    public override string ArgumentsString
    {
      get
      {
        // Example: input 2 with codecs H264 and MJPEG gives "2, H264,MJPEG", and a null or empty
        // list gives "2, (empty)".
        return string.Format("{0}, {1}", _videoInput, StringListToString(_codecs));
      }
    }

    private static string StringListToString(List<string> stringList)
    {
      if (stringList == null || stringList.Count == 0)
        return "(empty)";
      else
      {
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        foreach (string item in stringList)
        {
          // A comma goes only between items, so a single item gets no separator.
          if (result.Length > 0)
            result.Append(",");
          result.Append(item);
        }
        return result.ToString();
      }
    }

    public int VideoInput { get { return _videoInput; } }
    public List<string> Codecs { get { return _codecs; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode node = base.Encode(log);
      // Zero or negative inputs are left out of the XML, and Decode then reports -1, so an input
      // of 0 comes back as -1.
      if (_videoInput > 0)
        node.AddChild(new MyXmlNode(TagVideoInput, _videoInput.ToString()));
      // A null list writes no Codecs node, while an empty list writes an empty Codecs wrapper;
      // Decode keeps this difference as null versus an empty list.
      if (_codecs != null)
      {
        MyXmlNode codecsNode = new MyXmlNode(TagCodecs, null);
        foreach (string codec in _codecs)
        {
          codecsNode.AddChild(new MyXmlNode(TagCodec, codec));
        }
        node.AddChild(codecsNode);
      }
      return node;
    }

    public static Command Decode(MyXmlNode commandNode)
    {
      // -1 stands for an absent VideoInput value or one that does not parse as an int.
      int videoInput = -1;
      MyXmlNode videoInputNode = commandNode.GetChild(TagVideoInput);
      if (videoInputNode != null)
      {
        if (!int.TryParse(videoInputNode.Value, out videoInput))
          videoInput = -1;
      }
      List<string> codecs = null;
      MyXmlNode codecsNode = commandNode.GetChild(TagCodecs);
      if (codecsNode != null)
      {
        codecs = new List<string>();
        List<MyXmlNode> codecNodes = codecsNode.GetChildren(TagCodec);
        if (codecNodes != null)
        {
          foreach (MyXmlNode codecNode in codecNodes)
          {
            codecs.Add(codecNode.Value);
          }
        }
      }
      return new ImagingGetRtspUrisCommand(videoInput, codecs);
    }

    public const string Function = "GetRtspUris";

    public const string TagVideoInput = "VideoInput";
    public const string TagCodecs = "Codecs";
    public const string TagCodec = "Codec";

    private int _videoInput;
    private List<string> _codecs;
  }

  public class ImagingGetRtspUrisResponse : ImagingResponse
  {
    /// <summary>
    /// Error code 0 and a null message are passed to the base, so any response built here reports
    /// success.
    /// </summary>
    public ImagingGetRtspUrisResponse(List<string> rtspUris)
      : base(ImagingGetRtspUrisCommand.Function, 0, null)
    {
      _rtspUris = rtspUris;
    }

    public override string ArgumentsString
    {
      get
      {
        // Only the first URI is shown, with ", ..." added when more follow; no URIs gives null.
        if (_rtspUris == null || _rtspUris.Count == 0)
          return null;
        else if (_rtspUris.Count == 1)
          return string.Format("{0}", _rtspUris[0]);
        else
          return string.Format("{0}, ...", _rtspUris[0]);
      }
    }

    public List<string> RtspUris { get { return _rtspUris; } }

    public override MyXmlNode Encode(Log log = null)
    {
      MyXmlNode node = base.Encode(log);
      if (_rtspUris != null)
      {
        MyXmlNode urisNode = new MyXmlNode(TagRtspUris, null);
        foreach (string rtspUri in _rtspUris)
        {
          urisNode.AddChild(new MyXmlNode(TagRtspUri, rtspUri));
        }
        node.AddChild(urisNode);
      }
      return node;
    }

    public static Response Decode(MyXmlNode responseNode)
    {
      List<string> rtspUris = null;
      MyXmlNode urisNode = responseNode.GetChild(TagRtspUris);
      if (urisNode != null)
      {
        rtspUris = new List<string>();
        List<MyXmlNode> rtspUriNodes = urisNode.GetChildren(TagRtspUri);
        foreach (MyXmlNode rtspUriNode in rtspUriNodes)
        {
          rtspUris.Add(rtspUriNode.Value);
        }
      }
      return new ImagingGetRtspUrisResponse(rtspUris);
    }

    public const string TagRtspUris = "RtspUris";
    public const string TagRtspUri = "RtspUri";

    private List<string> _rtspUris;
  }
}
