using System;
using System.Collections.Generic;
using Obnenex;
using static Obnenex.Http;

namespace Isapi.Ipmd.Streaming {

/// <summary>
/// Channel/ [&K.x] {+K.0}
/// </summary>
public partial class Channel {
  #region URI
  private const string UriX = "/ISAPI/Streaming/channels/{0}";
  #endregion
  #region Tags SelfOwner
  /// <summary>
  /// XML tag name for 'StreamingChannel' element
  /// </summary>
  public const string XmlTag = "StreamingChannel";
  #endregion
  #region Tags Text
  private const string XmlTag_id = "id";
  private const string XmlTag_channelName = "channelName";
  private const string XmlTag_enabled = "enabled";
  private const string XmlTag_enableCABAC = "enableCABAC";
  private const string XmlTag_subStreamRecStatus = "subStreamRecStatus";
  #endregion
  #region Properties
  /// <summary>
  /// Stream ID
  /// </summary>
  public string id;
  /// <summary>
  /// Custom channel name. There can be a maximum of 32 bytes.
  /// </summary>
  public string channelName;
  /// <summary>
  /// Enable/Disable channel; false/TRUE by default
  /// </summary>
  public bool enabled;
  /// <summary>
  /// Transport protocol configuration
  /// </summary>
  public Transport transport;
  /// <summary>
  /// Video stream configuration
  /// </summary>
  public Video video;
  /// <summary>
  /// Audio stream configuration
  /// </summary>
  public Audio audio;
  /// <summary>
  /// Whether to support enableCABAC
  /// </summary>
  public bool hasEnableCABAC = false;
  /// <summary>
  /// Whether to enable CABAC; false/TRUE by default
  /// </summary>
  public bool enableCABAC = false;
  /// <summary>
  /// Whether to support subStreamRecStatus
  /// </summary>
  public bool hasSubStreamRecStatus = false;
  /// <summary>
  /// Sub-stream recording status; Enum: ["on", "off"]
  /// </summary>
  public bool subStreamRecStatus = false;
  #endregion
  #region Encode/Decode
  /// <summary>
  /// Writes a channel into the given node, or into a new one, and renames the node to the channel
  /// tag. A null channel yields an empty element, which is not the same as leaving the element out.
  /// </summary>
  public static Obnenex.MyXmlNode Encode (Channel data, Obnenex.MyXmlNode node = null)
  {
    if (node == null)
      node = new Obnenex.MyXmlNode(Channel.XmlTag, null);
    else
      node.Name = Channel.XmlTag;
    if (data == null)
      return node;
    node.WriteString("/" + XmlTag_id, data.id);
    node.WriteString("/" + XmlTag_channelName, data.channelName);
    // Booleans are written in lower case ("true"/"false") because bool.ToString gives
    // "True"/"False".
    node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
    // Transport, video and audio are always added as child elements, even when they are null,
    // because their encoders return an empty element for null data.
    node.AddChild(Transport.Encode(data.transport));
    node.AddChild(Video.Encode(data.video));
    node.AddChild(Audio.Encode(data.audio));
    // Optional values are written only when their "has" flag is set. The flag, not the value,
    // decides whether the tag appears, so false with no flag is omitted, while false with the flag
    // is sent.
    if (data.hasEnableCABAC) 
      node.WriteString("/" + XmlTag_enableCABAC, data.enableCABAC.ToString().ToLower());
    if (data.hasSubStreamRecStatus) 
      node.WriteString("/" + XmlTag_subStreamRecStatus, data.subStreamRecStatus.ToString().ToLower());
    return node;
  }

  /// <summary>
  /// Returns null when the node is missing or carries a different tag name. A missing text tag
  /// leaves its field at the out default, for example null for strings and false for bools.
  /// </summary>
  public static Channel Decode (Obnenex.MyXmlNode node)
  {
    Channel data = null;
    if (node != null && node.Name == Channel.XmlTag) {
      data = new Channel();
      node.TryGetString("/" + XmlTag_id, out data.id);
      node.TryGetString("/" + XmlTag_channelName, out data.channelName);
      node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
      data.transport = Transport.Decode(node.GetChild(Transport.XmlTag));
      data.video = Video.Decode(node.GetChild(Video.XmlTag));
      data.audio = Audio.Decode(node.GetChild(Audio.XmlTag));
      // The result of the Try call becomes the "has" flag, so a channel read from a device and
      // written back keeps the same set of optional tags.
      data.hasEnableCABAC = node.TryGetBool("/" + XmlTag_enableCABAC, out data.enableCABAC);
      data.hasSubStreamRecStatus = node.TryGetBool("/" + XmlTag_subStreamRecStatus, out data.subStreamRecStatus);
    }
    return data;
  }

  #endregion
  #region Request methods

  /// <summary>
  /// Channel/[&K.x] {+K.1} {Request.Get}
  /// </summary>
  public static Response Get (Client client, int id)
  {
    // Get, Write and Delete all address the channel through UriX, where the id fills the {0} slot;
    // for example, id 101 gives "/ISAPI/Streaming/channels/101".
    GetRequest request = new GetRequest(client, id);
    return request.GetResponse();
  }
  /// <summary>
  /// Channel/[&K.x] {+K.1} {Request.Write}
  /// </summary>
  public static Response Write (Client client, int id, Channel data)
  {
    WriteRequest request = new WriteRequest(client, id, data);
    return request.GetResponse();
  }

  /// <summary>
  /// Channel/[&K.x] {+K.1} {Request.Delete}
  /// </summary>
  public static Response Delete (Client client, int id)
  {
    DeleteRequest request = new DeleteRequest(client, id);
    return request.GetResponse();
  }
  #endregion

  #region Classes
  /// <summary>
  /// Channel/Transport [&K.0.x] 
  /// </summary>
  public class Transport {
    #region Tags SelfOwner
    /// <summary>
    /// XML tag name for 'Transport' element
    /// </summary>
    public const string XmlTag = "Transport";
    #endregion
    #region Tags Text
    private const string XmlTag_maxPacketSize = "maxPacketSize";
    private const string XmlTag_audioPacketLength = "audioPacketLength";
    private const string XmlTag_audioInboundPacketLength = "audioInboundPacketLength";
    private const string XmlTag_audioInboundPortNo = "audioInboundPortNo";
    private const string XmlTag_videoSourcePortNo = "videoSourcePortNo";
    private const string XmlTag_audioSourcePortNo = "audioSourcePortNo";
    #endregion
    #region Properties
    /// <summary>
    /// Whether to support maxPacketSize
    /// </summary>
    public bool hasMaxPacketSize = false;
    /// <summary>
    /// Maximum packet size
    /// </summary>
    public int maxPacketSize;
    /// <summary>
    /// Whether to support audioPacketLength
    /// </summary>
    public bool hasAudioPacketLength = false;
    /// <summary>
    /// Audio packet length; 64 by default
    /// </summary>
    public int audioPacketLength;
    /// <summary>
    /// Whether to support audioInboundPacketLength
    /// </summary>
    public bool hasAudioInboundPacketLength = false;
    /// <summary>
    /// Inbound audio packet length; 64 by default
    /// </summary>
    public int audioInboundPacketLength;
    /// <summary>
    /// Whether to support audioInboundPortNo
    /// </summary>
    public bool hasAudioInboundPortNo = false;
    /// <summary>
    /// Inbound audio port
    /// </summary>
    public int audioInboundPortNo;
    /// <summary>
    /// Whether to support videoSourcePortNo
    /// </summary>
    public bool hasVideoSourcePortNo = false;
    /// <summary>
    /// Video source port
    /// </summary>
    public int videoSourcePortNo;
    /// <summary>
    /// Whether to support audioSourcePortNo
    /// </summary>
    public bool hasAudioSourcePortNo = false;
    /// <summary>
    /// Audio source port
    /// </summary>
    public int audioSourcePortNo;
    public ControlProtocolList controlProtocolList;
    public Unicast unicast = null;
    public Multicast multicast = null;
    public Security security = null;
    #endregion
    #region Encode/Decode
    /// <summary>
    /// Unlike the other children, ControlProtocolList is always added, while Unicast, Multicast and
    /// Security are added only when they are not null.
    /// </summary>
    public static Obnenex.MyXmlNode Encode (Transport data, Obnenex.MyXmlNode node = null)
    {
      if (node == null)
        node = new Obnenex.MyXmlNode(Transport.XmlTag, null);
      else
        node.Name = Transport.XmlTag;
      if (data == null)
        return node;
      if (data.hasMaxPacketSize) 
        node.WriteInt("/" + XmlTag_maxPacketSize, data.maxPacketSize);
      if (data.hasAudioPacketLength) 
        node.WriteInt("/" + XmlTag_audioPacketLength, data.audioPacketLength);
      if (data.hasAudioInboundPacketLength) 
        node.WriteInt("/" + XmlTag_audioInboundPacketLength, data.audioInboundPacketLength);
      if (data.hasAudioInboundPortNo) 
        node.WriteInt("/" + XmlTag_audioInboundPortNo, data.audioInboundPortNo);
      if (data.hasVideoSourcePortNo) 
        node.WriteInt("/" + XmlTag_videoSourcePortNo, data.videoSourcePortNo);
      if (data.hasAudioSourcePortNo) 
        node.WriteInt("/" + XmlTag_audioSourcePortNo, data.audioSourcePortNo);
      node.AddChild(ControlProtocolList.Encode(data.controlProtocolList));
      if (data.unicast != null) 
        node.AddChild(Unicast.Encode(data.unicast));
      if (data.multicast != null) 
        node.AddChild(Multicast.Encode(data.multicast));
      if (data.security != null) 
        node.AddChild(Security.Encode(data.security));
      return node;
    }

    public static Transport Decode (Obnenex.MyXmlNode node)
    {
      Transport data = null;
      if (node != null && node.Name == Transport.XmlTag) {
        data = new Transport();
        // Each optional integer records whether it was present, so the integer value zero can be
        // told apart from an absent tag.
        data.hasMaxPacketSize = node.TryGetInt("/" + XmlTag_maxPacketSize, out data.maxPacketSize);
        data.hasAudioPacketLength = node.TryGetInt("/" + XmlTag_audioPacketLength, out data.audioPacketLength);
        data.hasAudioInboundPacketLength = node.TryGetInt("/" + XmlTag_audioInboundPacketLength, out data.audioInboundPacketLength);
        data.hasAudioInboundPortNo = node.TryGetInt("/" + XmlTag_audioInboundPortNo, out data.audioInboundPortNo);
        data.hasVideoSourcePortNo = node.TryGetInt("/" + XmlTag_videoSourcePortNo, out data.videoSourcePortNo);
        data.hasAudioSourcePortNo = node.TryGetInt("/" + XmlTag_audioSourcePortNo, out data.audioSourcePortNo);
        data.controlProtocolList = ControlProtocolList.Decode(node.GetChild(ControlProtocolList.XmlTag));
        data.unicast = Unicast.Decode(node.GetChild(Unicast.XmlTag));
        data.multicast = Multicast.Decode(node.GetChild(Multicast.XmlTag));
        data.security = Security.Decode(node.GetChild(Security.XmlTag));
      }
      return data;
    }

    #endregion
    #region Classes

    /// <summary>
    /// Channel/Transport [&K.0.K.x] 
    /// </summary>
    public class ControlProtocolList {
      /// <summary>
      /// Channel/Transport [&K.0.K.x] {Enum}
      /// </summary>
      public static readonly List<string> StreamingTransport_EnumList = new List<string>() { "HTTP", "RTSP", "SHTTP" };

      #region Tags SelfOwner
      /// <summary>
      /// XML tag name for 'ControlProtocolList' element
      /// </summary>
      public const string XmlTag = "ControlProtocolList";
      #endregion
      #region Tags Multiple
      private const string XmlTag_ControlProtocol = "ControlProtocol";
      #endregion
      #region Tags Text
      private const string XmlTag_streamingTransport = "streamingTransport";
      #endregion
      #region Properties
      /// <summary>
      /// Port type; Enum: ["RTSP", "HTTP", "SHTTP"]
      /// </summary>
      public string streamingTransport;
      #endregion
      #region Encode/Decode
      /// <summary>
      /// The list holds exactly one ControlProtocol child, carrying a single streamingTransport
      /// value. Only that one entry is encoded.
      /// </summary>
      public static Obnenex.MyXmlNode Encode (ControlProtocolList data, Obnenex.MyXmlNode node = null)
      {
        if (node == null)
          node = new Obnenex.MyXmlNode(ControlProtocolList.XmlTag, null);
        else
          node.Name = ControlProtocolList.XmlTag;
        if (data == null)
          return node;
        Obnenex.MyXmlNode child = new Obnenex.MyXmlNode(XmlTag_ControlProtocol, null);
        child.WriteString("/" + XmlTag_streamingTransport, data.streamingTransport);
        node.AddChild(child);
        return node;
      }
  
      public static ControlProtocolList Decode (Obnenex.MyXmlNode node)
      {
        ControlProtocolList data = null;
        if (node != null && node.Name == ControlProtocolList.XmlTag) {
          data = new ControlProtocolList();
          // Only the first ControlProtocol child is read; any further entries are ignored. With no
          // child, the list object still exists but streamingTransport stays null.
          MyXmlNode child = node.GetChild(XmlTag_ControlProtocol);
          if (child != null) {
            child.TryGetString("/" + XmlTag_streamingTransport, out data.streamingTransport);
          }
        }
        return data;
      }
      #endregion
    }

    /// <summary>
    /// Channel/Transport [&K.0.K.x] 
    /// </summary>
    public class Unicast {
      /// <summary>
      /// Channel/Transport [&K.0.K.x] {Enum}
      /// </summary>
      public static readonly List<string> RtpTransportType_EnumList = new List<string>() { "RTP/UDP", "RTP/TCP" };

      #region Tags SelfOwner
      /// <summary>
      /// XML tag name for 'Unicast' element
      /// </summary>
      public const string XmlTag = "Unicast";
      #endregion
      #region Tags Text
      private const string XmlTag_enabled = "enabled";
      private const string XmlTag_interfaceID = "interfaceID";
      private const string XmlTag_rtpTransportType = "rtpTransportType";
      #endregion
      #region Properties
      /// <summary>
      /// Enable/Disable unicast; false/TRUE by default
      /// </summary>
      public bool enabled;
      /// <summary>
      /// Network interface ID
      /// </summary>
      public string interfaceID = null;
      /// <summary>
      /// Port type; Enum: ["RTP/UDP", "RTP/TCP"]
      /// </summary>
      public string rtpTransportType = null;
      #endregion
      #region Encode/Decode
      public static Obnenex.MyXmlNode Encode (Unicast data, Obnenex.MyXmlNode node = null)
      {
        if (node == null)
          node = new Obnenex.MyXmlNode(Unicast.XmlTag, null);
        else
          node.Name = Unicast.XmlTag;
        if (data == null)
          return node;
        node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
        // Strings use null-or-empty as their presence test, so an empty string is never written as
        // an empty tag.
        if (!string.IsNullOrEmpty(data.interfaceID)) 
          node.WriteString("/" + XmlTag_interfaceID, data.interfaceID);
        if (!string.IsNullOrEmpty(data.rtpTransportType)) 
          node.WriteString("/" + XmlTag_rtpTransportType, data.rtpTransportType);
        return node;
      }
  
      public static Unicast Decode (Obnenex.MyXmlNode node)
      {
        Unicast data = null;
        if (node != null && node.Name == Unicast.XmlTag) {
          data = new Unicast();
          node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
          node.TryGetString("/" + XmlTag_interfaceID, out data.interfaceID);
          node.TryGetString("/" + XmlTag_rtpTransportType, out data.rtpTransportType);
        }
        return data;
      }
      #endregion
    }

    /// <summary>
    /// Channel/Transport [&K.0.K.x] 
    /// </summary>
    public class Multicast {
      #region Tags SelfOwner
      /// <summary>
      /// XML tag name for 'Multicast' element
      /// </summary>
      public const string XmlTag = "Multicast";
      #endregion
      #region Tags Text
      private const string XmlTag_enabled = "enabled";
      private const string XmlTag_userTriggerThreshold = "userTriggerThreshold";
      private const string XmlTag_destIPAddress = "destIPAddress";
      private const string XmlTag_videoDestPortNo = "videoDestPortNo";
      private const string XmlTag_audioDestPortNo = "audioDestPortNo";      
      private const string XmlTag_destIPv6Address = "destIPv6Address";
      private const string XmlTag_ttl = "ttl";
      #endregion
      #region Properties
      /// <summary>
      /// Enable/Disable multicast; false/TRUE by default
      /// </summary>
      public bool enabled;
      /// <summary>
      /// Whether to support userTriggerThreshold
      /// </summary>
      public bool hasUserTriggerThreshold = false;
      /// <summary>
      /// User trigger threshold; 
      /// </summary>
      public int userTriggerThreshold = 0;
      /// <summary>
      /// Multicast destination IP address
      /// </summary>
      public string destIPAddress = null;
      /// <summary>
      /// Whether to support videoDestPortNo
      /// </summary>
      public bool hasVideoDestPortNo = false;
      /// <summary>
      /// Video destination port; 
      /// </summary>
      public int videoDestPortNo = 0;
      /// <summary>
      /// Whether to support audioDestPortNo
      /// </summary>
      public bool hasAudioDestPortNo = false;
      /// <summary>
      /// Audio destination port; 
      /// </summary>
      public int audioDestPortNo = 0;      
      /// <summary>
      /// Multicast destination IPv6 address
      /// </summary>
      public string destIPv6Address = null;
      /// <summary>
      /// Whether to support ttl
      /// </summary>
      public bool hasTtl = false;
      /// <summary>
      /// Time to Live
      /// </summary>
      public int ttl = 0;
      #endregion
      #region Encode/Decode
      public static Obnenex.MyXmlNode Encode (Multicast data, Obnenex.MyXmlNode node = null)
      {
        if (node == null)
          node = new Obnenex.MyXmlNode(Multicast.XmlTag, null);
        else
          node.Name = Multicast.XmlTag;
        if (data == null)
          return node;
        // The enabled flag is always written, even when it is false, since it has no "has" flag of
        // its own.
        node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
        if (data.hasUserTriggerThreshold) 
          node.WriteInt("/" + XmlTag_userTriggerThreshold, data.userTriggerThreshold);
        if (!string.IsNullOrEmpty(data.destIPAddress)) 
          node.WriteString("/" + XmlTag_destIPAddress, data.destIPAddress);
        if (data.hasVideoDestPortNo) 
          node.WriteInt("/" + XmlTag_videoDestPortNo, data.videoDestPortNo);
        if (data.hasAudioDestPortNo) 
          node.WriteInt("/" + XmlTag_audioDestPortNo, data.audioDestPortNo);        
        if (!string.IsNullOrEmpty(data.destIPv6Address)) 
          node.WriteString("/" + XmlTag_destIPv6Address, data.destIPv6Address);
        if (data.hasTtl) 
          node.WriteInt("/" + XmlTag_ttl, data.ttl);
        return node;
      }
  
      public static Multicast Decode (Obnenex.MyXmlNode node)
      {
        Multicast data = null;
        if (node != null && node.Name == Multicast.XmlTag) {
          data = new Multicast();
          node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
          data.hasUserTriggerThreshold = node.TryGetInt("/" + XmlTag_userTriggerThreshold, out data.userTriggerThreshold);
          node.TryGetString("/" + XmlTag_destIPAddress, out data.destIPAddress);
          data.hasVideoDestPortNo = node.TryGetInt("/" + XmlTag_videoDestPortNo, out data.videoDestPortNo);
          data.hasAudioDestPortNo = node.TryGetInt("/" + XmlTag_audioDestPortNo, out data.audioDestPortNo);
          node.TryGetString("/" + XmlTag_destIPv6Address, out data.destIPv6Address);
          data.hasTtl = node.TryGetInt("/" + XmlTag_ttl, out data.ttl);
        }
        return data;
      }
      #endregion
    }

    /// <summary>
    /// Channel/Transport [&K.0.K.x] 
    /// </summary>
    public class Security {
      #region Tags SelfOwner
      /// <summary>
      /// XML tag name for 'Security' element
      /// </summary>
      public const string XmlTag = "Security";
      #endregion
      #region Tags Text
      private const string XmlTag_enabled = "enabled";
      #endregion
      #region Properties
      /// <summary>
      /// Enable/Disable security; false/TRUE by default
      /// </summary>
      public bool enabled;
      #endregion
      #region Encode/Decode
      public static Obnenex.MyXmlNode Encode (Security data, Obnenex.MyXmlNode node = null)
      {
        if (node == null)
          node = new Obnenex.MyXmlNode(Security.XmlTag, null);
        else
          node.Name = Security.XmlTag;
        if (data == null)
          return node;
        node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
        return node;
      }
  
      public static Security Decode (Obnenex.MyXmlNode node)
      {
        Security data = null;
        if (node != null && node.Name == Security.XmlTag) {
          data = new Security();
          node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
        }
        return data;
      }
      #endregion
    }
    #endregion
  } // Transport


  /// <summary>
  /// Channel/[&K.x] {+K.0} {Stream(Video)}
  /// </summary>
  public class Video {
    /// <summary>
    /// Channel/[&K.x] {+K.0} {Stream(Video)} {Enum}
    /// </summary>
    public static readonly List<string> VideoCodecType_EnumList = new List<string>() { "MPEG4", "MJPEG", "3GP", "H.264", "HK.264", "MPNG" };
    /// <summary>
    /// Channel/[&K.x] {+K.0} {Stream(Video)} {Enum}
    /// </summary>
    public static readonly List<string> VideoScanType_EnumList = new List<string>() { "progressive", "interlaced" };
    /// <summary>
    /// Channel/[&K.x] {+K.0} {Stream(Video)} {Enum}
    /// </summary>
    public static readonly List<string> VideoQualityControlType_EnumList = new List<string>() { "CBR", "VBR" };
    /// <summary>
    /// Channel/[&K.x] {+K.0} {Stream(Video)} {Enum}
    /// </summary>
    public static readonly List<string> SnapShotImageType_EnumList = new List<string>() { "JPEG", "GIF", "PNG" };
    /// <summary>
    /// Channel/[&K.x] {+K.0} {Stream(Video)} {Enum}
    /// </summary>
    public static readonly List<string> Mpeg4Profile_EnumList = new List<string>() { "SP", "ASP" };
    /// <summary>
    /// Channel/[&K.x] {+K.0} {Stream(Video)} {Enum}
    /// </summary>
    public static readonly List<string> H264Profile_EnumList = new List<string>() { "Baseline", "Main", "High", "Extended" };

    #region Tags SelfOwner
    /// <summary>
    /// XML tag name for 'Video' element
    /// </summary>
    public const string XmlTag = "Video";
    #endregion
    #region Tags Text
    private const string XmlTag_enabled = "enabled";
    private const string XmlTag_videoInputChannelID = "videoInputChannelID";
    private const string XmlTag_videoCodecType = "videoCodecType";
    private const string XmlTag_videoScanType = "videoScanType";
    private const string XmlTag_videoResolutionWidth = "videoResolutionWidth";
    private const string XmlTag_videoResolutionHeight = "videoResolutionHeight";
    private const string XmlTag_videoPositionX = "videoPositionX";
    private const string XmlTag_videoPositionY = "videoPositionY";
    private const string XmlTag_videoQualityControlType = "videoQualityControlType";
    private const string XmlTag_constantBitRate = "constantBitRate";
    private const string XmlTag_fixedQuality = "fixedQuality";
    private const string XmlTag_vbrUpperCap = "vbrUpperCap";
    private const string XmlTag_vbrLowerCap = "vbrLowerCap";
    private const string XmlTag_maxFrameRate = "maxFrameRate";
    private const string XmlTag_keyFrameInterval = "keyFrameInterval";
    private const string XmlTag_rotationDegree = "rotationDegree";
    private const string XmlTag_mirrorEnabled = "mirrorEnabled";
    private const string XmlTag_snapShotImageType = "snapShotImageType";
    private const string XmlTag_Mpeg4Profile = "Mpeg4Profile";
    private const string XmlTag_H264Profile = "H264Profile";
    private const string XmlTag_GovLength = "GovLength";
    private const string XmlTag_SVCenabled = "SVC/enabled";
    private const string XmlTag_smoothing = "smoothing";
    #endregion
    #region Limits
    public const string ConstantBitRate_Unit = "kbps";
    public const int FixedQuality_MinValue = 0;
    public const int FixedQuality_MaxValue = 100;
    public const string FixedQuality_Unit = "%";
    public const string VbrUpperCap_Unit = "kbps";
    public const string VbrLowerCap_Unit = "kbps";
    public const string MaxFrameRate_Unit = "1/100 fps";
    public const string KeyFrameInterval_Unit = "ms";
    public const int RotationDegree_MinValue = 0;
    public const int RotationDegree_MaxValue = 360;
    public const string RotationDegree_Unit = "deg";
    #endregion
    #region Properties
    /// <summary>
    /// Enable/Disable video component; false/TRUE by default
    /// </summary>
    public bool enabled;
    /// <summary>
    /// ID number of associated video input channel.
    /// </summary>
    public string videoInputChannelID;
    /// <summary>
    /// Video compression type; Enum: ["MPEG4", "MJPEG", "3GP", "H.264", "HK.264", "MPNG"]
    /// </summary>
    public string videoCodecType;
    /// <summary>
    /// Scan type; Enum: ["progressive", "interlaced"]; progressive by default
    /// </summary>
    public string videoScanType = null;
    /// <summary>
    /// Video resolution width (pixels)
    /// </summary>
    public int videoResolutionWidth;
    /// <summary>
    /// Video resolution height (pixels)
    /// </summary>
    public int videoResolutionHeight;
    /// <summary>
    /// Video horizontal position(pixel level)
    /// </summary>
    public bool hasVideoPositionX = false;
    public int videoPositionX = 0;
    /// <summary>
    /// Video vertical position (pixel level)
    /// </summary>
    public bool hasVideoPositionY = false;
    public int videoPositionY = 0;
    /// <summary>
    /// Bit rate control type; Enum: ["CBR", "VBR"]; CBR by default
    /// </summary>
    public string videoQualityControlType = null;
    /// <summary>
    /// Constant bit rate; should be integer in the range [32 , 16384]; unit is 'kbps'; 
    /// </summary>
    public bool hasConstantBitRate = false;
    /// <summary>
    /// Constant bit rate; should be integer in the range [32 , 16384]; unit is 'kbps'; 
    /// </summary>
    public int constantBitRate = 0;
    /// <summary>
    /// Video quality in VBR mode; should be integer in the range [0 , 100]; unit is '%'; 60 by default
    /// </summary>
    public bool hasFixedQuality = false;
    /// <summary>
    /// Video quality in VBR mode; should be integer in the range [0 , 100]; unit is '%'; 60 by default
    /// </summary>
    public int fixedQuality = 0;
    /// <summary>
    /// Maximum video bit rate; should be integer in the range [32 , 16384]; unit is 'kbps'; 2048 by default
    /// </summary>
    public bool hasVbrUpperCap = false;
    /// <summary>
    /// Maximum video bit rate; should be integer in the range [32 , 16384]; unit is 'kbps'; 2048 by default
    /// </summary>
    public int vbrUpperCap = 0;
    /// <summary>
    /// Minimum video bit rate; should be integer in the range [32 , 16384]; unit is 'kbps'; 2048 by default
    /// </summary>
    public bool hasVbrLowerCap = false;
    /// <summary>
    /// Minimum video bit rate; should be integer in the range [32 , 16384]; unit is 'kbps'; 2048 by default
    /// </summary>
    public int vbrLowerCap = 0;
    /// <summary>
    /// Maximum frame rate. should be integer in the range [17 , 3600]; unit is '1/100 fps';0 by default
    /// </summary>
    public bool hasMaxFrameRate = false;
    /// <summary>
    /// Maximum frame rate. should be integer in the range [17 , 3600]; unit is '1/100 fps'; 0 by default
    /// </summary>
    public int maxFrameRate = 0;
    /// <summary>
    /// Key frame interval for H.264; should be integer in the range [0 , 3600000]; unit is 'ms'; 4000 by default
    /// </summary>
    public bool hasKeyFrameInterval = false;
    /// <summary>
    /// Key frame interval for H.264; should be integer in the range [0 , 3600000]; unit is 'ms'; 4000 by default
    /// </summary>
    public int keyFrameInterval = 0;
    /// <summary>
    /// Rotation degree; should be integer in the range [0 , 360]; unit is 'deg'; 0 by default
    /// </summary>
    public bool hasRotationDegree = false;
    /// <summary>
    /// Rotation degree; should be integer in the range [0 , 360]; unit is 'deg'; 0 by default
    /// </summary>
    public int rotationDegree = 0;
    /// <summary>
    /// Whether to support mirrorEnabled
    /// </summary>
    public bool hasMirrorEnabled = false;
    /// <summary>
    /// Mirror enabled; false/TRUE by default 
    /// </summary>
    public bool mirrorEnabled = false;
    /// <summary>
    /// SnapShotImageType type; Enum: ["JPEG", "GIF", "PNG"]
    /// </summary>
    public string snapShotImageType = null;
    /// <summary>
    /// MPEG-4 encoding profile; Enum: ["SP", "ASP"]
    /// </summary>
    public string Mpeg4Profile = null;
    /// <summary>
    /// H.264 encoding profile; Enum: ["Baseline", "Main", "High", "Extended"]
    /// </summary>
    public string H264Profile = null;
    /// <summary>
    /// Whether to support GovLength
    /// </summary>
    public bool hasGovLength = false;
    /// <summary>
    /// H.264/H.265 encoding GOV length; should be integer in the range [1 , 400]
    /// </summary>
    public int GovLength = 0;
    /// <summary>
    /// SVC configuration; SVC status: enabled or disabled; false/TRUE by default
    /// </summary>
    public bool SVCenabled;
    /// <summary>
    /// Whether to support smoothing
    /// </summary>
    public bool hasSmoothing = false;
    /// <summary>
    /// Smoothing; should be integer in the range [0 , 100]; unit is '%'; 50 by default
    /// </summary>
    public int smoothing = 0;
    #endregion
    #region Encode/Decode
    /// <summary>
    /// Enabled, channel ID, codec, width, height and SVC/enabled are always written. Every other
    /// field depends on its flag or on a non-empty string.
    /// </summary>
    public static Obnenex.MyXmlNode Encode (Video data, Obnenex.MyXmlNode node = null)
    {
      if (node == null)
        node = new Obnenex.MyXmlNode(Video.XmlTag, null);
      else
        node.Name = Video.XmlTag;
      if (data == null)
        return node;
      node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
      node.WriteString("/" + XmlTag_videoInputChannelID, data.videoInputChannelID);
      node.WriteString("/" + XmlTag_videoCodecType, data.videoCodecType);
      if (!string.IsNullOrEmpty(data.videoScanType)) 
        node.WriteString("/" + XmlTag_videoScanType, data.videoScanType);
      node.WriteInt("/" + XmlTag_videoResolutionWidth, data.videoResolutionWidth);
      node.WriteInt("/" + XmlTag_videoResolutionHeight, data.videoResolutionHeight);
      if (data.hasVideoPositionX) 
        node.WriteInt("/" + XmlTag_videoPositionX, data.videoPositionX);
      if (data.hasVideoPositionY) 
        node.WriteInt("/" + XmlTag_videoPositionY, data.videoPositionY);
      if (!string.IsNullOrEmpty(data.videoQualityControlType)) 
        node.WriteString("/" + XmlTag_videoQualityControlType, data.videoQualityControlType);
      if (data.hasConstantBitRate) 
        node.WriteInt("/" + XmlTag_constantBitRate, data.constantBitRate);
      if (data.hasFixedQuality) 
        node.WriteInt("/" + XmlTag_fixedQuality, data.fixedQuality);
      if (data.hasVbrUpperCap) 
        node.WriteInt("/" + XmlTag_vbrUpperCap, data.vbrUpperCap);
      if (data.hasVbrLowerCap) 
        node.WriteInt("/" + XmlTag_vbrLowerCap, data.vbrLowerCap);
      if (data.hasMaxFrameRate) 
        node.WriteInt("/" + XmlTag_maxFrameRate, data.maxFrameRate);
      if (data.hasKeyFrameInterval) 
        node.WriteInt("/" + XmlTag_keyFrameInterval, data.keyFrameInterval);
      if (data.hasRotationDegree) 
        node.WriteInt("/" + XmlTag_rotationDegree, data.rotationDegree);
      if (data.hasMirrorEnabled) 
        node.WriteString("/" + XmlTag_mirrorEnabled, data.mirrorEnabled.ToString().ToLower());
      if (!string.IsNullOrEmpty(data.snapShotImageType)) 
        node.WriteString("/" + XmlTag_snapShotImageType, data.snapShotImageType);
      if (!string.IsNullOrEmpty(data.Mpeg4Profile)) 
        node.WriteString("/" + XmlTag_Mpeg4Profile, data.Mpeg4Profile);
      if (!string.IsNullOrEmpty(data.H264Profile)) 
        node.WriteString("/" + XmlTag_H264Profile, data.H264Profile);
      if (data.hasGovLength) 
        node.WriteInt("/" + XmlTag_GovLength, data.GovLength);
      // The tag path holds a slash, so the value is written as an enabled element nested inside an
      // SVC element.
      node.WriteString("/" + XmlTag_SVCenabled, data.SVCenabled.ToString().ToLower());
      if (data.hasSmoothing) 
        node.WriteInt("/" + XmlTag_smoothing, data.smoothing);
      return node;
    }

    public static Video Decode (Obnenex.MyXmlNode node)
    {
      Video data = null;
      if (node != null && node.Name == Video.XmlTag) {
        data = new Video();
        node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
        node.TryGetString("/" + XmlTag_videoInputChannelID, out data.videoInputChannelID);
        node.TryGetString("/" + XmlTag_videoCodecType, out data.videoCodecType);
        node.TryGetString("/" + XmlTag_videoScanType, out data.videoScanType);
        // Width and height have no presence flags, so a missing tag decodes as 0 and is then
        // written back as 0.
        node.TryGetInt("/" + XmlTag_videoResolutionWidth, out data.videoResolutionWidth);
        node.TryGetInt("/" + XmlTag_videoResolutionHeight, out data.videoResolutionHeight);
        data.hasVideoPositionX = node.TryGetInt("/" + XmlTag_videoPositionX, out data.videoPositionX);
        data.hasVideoPositionY = node.TryGetInt("/" + XmlTag_videoPositionY, out data.videoPositionY);
        node.TryGetString("/" + XmlTag_videoQualityControlType, out data.videoQualityControlType);
        data.hasConstantBitRate = node.TryGetInt("/" + XmlTag_constantBitRate, out data.constantBitRate);
        data.hasFixedQuality = node.TryGetInt("/" + XmlTag_fixedQuality, out data.fixedQuality);
        data.hasVbrUpperCap = node.TryGetInt("/" + XmlTag_vbrUpperCap, out data.vbrUpperCap);
        data.hasVbrLowerCap = node.TryGetInt("/" + XmlTag_vbrLowerCap, out data.vbrLowerCap);
        data.hasMaxFrameRate = node.TryGetInt("/" + XmlTag_maxFrameRate, out data.maxFrameRate);
        data.hasKeyFrameInterval = node.TryGetInt("/" + XmlTag_keyFrameInterval, out data.keyFrameInterval);
        data.hasRotationDegree = node.TryGetInt("/" + XmlTag_rotationDegree, out data.rotationDegree);
        data.hasMirrorEnabled = node.TryGetBool("/" + XmlTag_mirrorEnabled, out data.mirrorEnabled);
        node.TryGetString("/" + XmlTag_snapShotImageType, out data.snapShotImageType);
        node.TryGetString("/" + XmlTag_Mpeg4Profile, out data.Mpeg4Profile);
        node.TryGetString("/" + XmlTag_H264Profile, out data.H264Profile);
        data.hasGovLength = node.TryGetInt("/" + XmlTag_GovLength, out data.GovLength);
        node.TryGetBool("/" + XmlTag_SVCenabled, out data.SVCenabled);
        data.hasSmoothing = node.TryGetInt("/" + XmlTag_smoothing, out data.smoothing);
      }
      return data;
    }

    #endregion
  } // Video


  /// <summary>
  /// Channel/[&K.x] {+K.0} {Stream(Audio)}
  /// </summary>
  public class Audio {
    /// <summary>
    /// Channel/[&K.x] {+K.0} {Stream(Audio)} {Enum}
    /// </summary>
    public static readonly List<string> AudioCompressionType_EnumList = new List<string>() { "G.711alaw", "G.711ulaw", "G.726", "G.729", "G.729a", "G.729b", "PCM", "MP3", "AC3", "AAC", "ADPCM", "MP2L2" };
    /// <summary>
    /// Channel/[&K.x] {+K.0} {Stream(Audio)} {Enum}
    /// </summary>
    public static readonly List<string> AudioInboundCompressionType_EnumList = new List<string>() { "G.711alaw", "G.711ulaw", "G.726", "G.729", "G.729a", "G.729b", "PCM", "MP3", "AC3", "AAC", "ADPCM", "MP2L2" };

    #region Tags SelfOwner
    /// <summary>
    /// XML tag name for 'Audio' element
    /// </summary>
    public const string XmlTag = "Audio";
    #endregion
    #region Tags Text
    private const string XmlTag_enabled = "enabled";
    private const string XmlTag_audioInputChannelID = "audioInputChannelID";
    private const string XmlTag_audioCompressionType = "audioCompressionType";
    private const string XmlTag_audioInboundCompressionType = "audioInboundCompressionType";
    private const string XmlTag_audioBitRate = "audioBitRate";
    private const string XmlTag_audioSamplingRate = "audioSamplingRate";
    private const string XmlTag_audioResolution = "audioResolution";
    #endregion
    #region Limits
    public const string AudioBitRate_Unit = "kbps";
    public const string AudioSamplingRate_Unit = "kHz";
    public const string AudioResolution_Unit = "bits";
    #endregion
    #region Properties
    /// <summary>
    /// Enable/Disable audio component; false/TRUE by default
    /// </summary>
    public bool enabled;
    /// <summary>
    /// ID number of associated audio input channel.
    /// </summary>
    public string audioInputChannelID;
    /// <summary>
    /// Audio compression type; 
    /// </summary>
    public string audioCompressionType;
    /// <summary>
    /// Audio encoding format for incoming audio stream; the global setting will be configured if the tag is not configured.
    /// </summary>
    public string audioInboundCompressionType = null;
    /// <summary>
    /// Whether to support audioBitRate
    /// </summary>
    public bool hasAudioBitRate = false;
    /// <summary>
    /// Audio bit rate (kbps)
    /// </summary>
    public int audioBitRate = 0;
    /// <summary>
    /// Whether to support audioSamplingRate
    /// </summary>
    public bool hasAudioSamplingRate = false;
    /// <summary>
    /// Audio sampling rate (kHz)
    /// </summary>
    public double audioSamplingRate;
    /// <summary>
    /// Whether to support audioResolution
    /// </summary>
    public bool hasAudioResolution = false;
    /// <summary>
    /// Sampling resolution (bits)
    /// </summary>
    public int audioResolution = 0;
    #endregion
    #region Encode/Decode
    public static Obnenex.MyXmlNode Encode (Audio data, Obnenex.MyXmlNode node = null)
    {
      if (node == null)
        node = new Obnenex.MyXmlNode(Audio.XmlTag, null);
      else
        node.Name = Audio.XmlTag;
      if (data == null)
        return node;
      node.WriteString("/" + XmlTag_enabled, data.enabled.ToString().ToLower());
      node.WriteString("/" + XmlTag_audioInputChannelID, data.audioInputChannelID);
      node.WriteString("/" + XmlTag_audioCompressionType, data.audioCompressionType);
      if (!string.IsNullOrEmpty(data.audioInboundCompressionType)) 
        node.WriteString("/" + XmlTag_audioInboundCompressionType, data.audioInboundCompressionType);
      if (data.hasAudioBitRate) 
        node.WriteInt("/" + XmlTag_audioBitRate, data.audioBitRate);
      // The sampling rate is written with three decimals and a '.' separator, regardless of
      // culture; for example, 16 is written as "16.000".
      if (data.hasAudioSamplingRate) 
        node.WriteString("/" + XmlTag_audioSamplingRate, ValueString.DoubleToString(data.audioSamplingRate, 3, '.'));
      if (data.hasAudioResolution) 
        node.WriteInt("/" + XmlTag_audioResolution, data.audioResolution);
      return node;
    }

    public static Audio Decode (Obnenex.MyXmlNode node)
    {
      Audio data = null;
      if (node != null && node.Name == Audio.XmlTag) {
        data = new Audio();
        node.TryGetBool("/" + XmlTag_enabled, out data.enabled);
        node.TryGetString("/" + XmlTag_audioInputChannelID, out data.audioInputChannelID);
        node.TryGetString("/" + XmlTag_audioCompressionType, out data.audioCompressionType);
        node.TryGetString("/" + XmlTag_audioInboundCompressionType, out data.audioInboundCompressionType);
        data.hasAudioBitRate = node.TryGetInt("/" + XmlTag_audioBitRate, out data.audioBitRate);
        // The sampling rate counts as present only if the tag exists and its text also parses as a
        // double. Text that does not parse leaves the flag false, so the tag is dropped on the
        // next write.
        string buffer; data.hasAudioSamplingRate = node.TryGetString("/" + XmlTag_audioSamplingRate, out buffer) && new ValueString(buffer).TryToDouble(out data.audioSamplingRate);
        data.hasAudioResolution = node.TryGetInt("/" + XmlTag_audioResolution, out data.audioResolution);
      }
      return data;
    }

    #endregion
  } // Audio
  #endregion
}

} // Namespace
