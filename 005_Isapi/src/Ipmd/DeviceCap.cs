/*
 * Models the capability document that GET /ISAPI/System/capabilities returns, and maps it to and
 * from XML. Decode turns a DeviceCap root into nested capability objects, each decoded by its own
 * class, plus two optional scalars tracked by has-flags. Encode writes the same fields in a fixed
 * order, appending only non-null children and flagged scalars. GetRequest sends the request,
 * parses the body text as XML, and returns either an error response or a GetRequest.Response
 * carrying the decoded object.
 */
using System;
using Obnenex;

namespace Isapi.Ipmd
{
  public class DeviceCap
  {
    /// <summary>
    /// URI.
    /// </summary>
    private const string Uri = "/ISAPI/System/capabilities";

    public const string XmlTag = "DeviceCap";
    private const string XmlTag_voicetalkNums = "voicetalkNums";
    private const string XmlTag_isSupportSnapshot = "isSupportSnapshot";

    public static MyXmlNode Encode(DeviceCap data, MyXmlNode node = null)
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

      // Output order follows these statements, not the field order. Each nested Encode gets no
      // target node, so it creates its own element named by its tag.
      if (data.sysCap != null) node.AddChild(SysCap.Encode(data.sysCap));
      if (data.hasVoicetalkNums) node.WriteInt('/' + XmlTag_voicetalkNums, data.voicetalkNums);
      // The bool is lower-cased, so true is written as "true" rather than the "True" that
      // bool.ToString gives.
      if (data.hasIsSupportSnapshot) node.WriteString('/' + XmlTag_isSupportSnapshot,
        data.isSupportSnapshot.ToString().ToLower());
      if (data.securityCap != null) node.AddChild(SecurityCap.Encode(data.securityCap));
      if (data.eventCap != null) node.AddChild(EventCap.Encode(data.eventCap));
      if (data.imageCap != null) node.AddChild(ImageCap.Encode(data.imageCap));
      if (data.racmCap != null) node.AddChild(RacmCap.Encode(data.racmCap));
      if (data.smartCap != null) node.AddChild(SmartCap.Encode(data.smartCap));
      if (data.wlAlarmCap != null) node.AddChild(WLAlarmCap.Encode(data.wlAlarmCap));

      return node;
    }

    public static DeviceCap Decode(MyXmlNode node)
    {
      DeviceCap data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new DeviceCap();
        // SysCap, SmartCap and WLAlarmCap are looked up by literal names, while the others use
        // their class's XmlTag. For the shown cap classes, a missing child decodes to null.
        data.sysCap = Ipmd.SysCap.Decode(node.GetChild("SysCap"));
        // Each has-flag holds the TryGet result, so Encode can later omit the element instead of
        // writing the default 0 or false.
        data.hasVoicetalkNums = node.TryGetInt('/' + XmlTag_voicetalkNums, out data.voicetalkNums);
        data.hasIsSupportSnapshot = node.TryGetBool('/' + XmlTag_isSupportSnapshot, out data.isSupportSnapshot);
        data.securityCap = Ipmd.SecurityCap.Decode(node.GetChild(Ipmd.SecurityCap.XmlTag));
        data.eventCap = Ipmd.EventCap.Decode(node.GetChild(Ipmd.EventCap.XmlTag));
        data.imageCap = Ipmd.ImageCap.Decode(node.GetChild(Ipmd.ImageCap.XmlTag));
        data.racmCap = Ipmd.RacmCap.Decode(node.GetChild(Ipmd.RacmCap.XmlTag));
        data.smartCap = Ipmd.SmartCap.Decode(node.GetChild("SmartCap"));
        data.wlAlarmCap = Ipmd.WLAlarmCap.Decode(node.GetChild("WLAlarmCap"));
      }
      return data;
    }

    public SysCap sysCap = null;
    public bool hasVoicetalkNums = false;
    public Int32 voicetalkNums = 0;
    public bool hasIsSupportSnapshot = false;
    public bool isSupportSnapshot = false;
    public SecurityCap securityCap = null;
    public EventCap eventCap = null;
    public ImageCap imageCap = null;
    public RacmCap racmCap = null;
    public SmartCap smartCap = null;
    public WLAlarmCap wlAlarmCap = null;

    public static Response Get(Client client)
    {
      return (new GetRequest(client)).GetResponse();
    }

    // -------------------------------- GetRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.ipmd.DeviceCap。
    /// 方法 GET。
    /// 示例 https://ip/ISAPI/System/capabilities
    /// </summary>
    public class GetRequest : Request
    {
      public GetRequest(Client client)
        : base(client, client.NewHttpRequest(Http.Methods.GET, Uri, null))
      {
      } // constructor

      public override Isapi.Response GetResponse(out Exception catchedException)
      {
        // The base response is disposed when this block ends. Only the decoded DeviceCap or the
        // copied Error reaches the returned object.
        using (Isapi.Response response = base.GetResponse(out catchedException))
        {
          if (response.IsOK() == false)
          {
            return new Isapi.Response(response.Error);
          }
          // A successful base response must be an HttpResponse, because the result of the as-cast
          // is used without a null check.
          DeviceCap data = Decode((response as HttpResponse).Data.AsString());
          if (data == null)
          {
            // A body that is not valid XML, or whose root is not named DeviceCap, ends here.
            return new Isapi.Response(new Error(Error.Codes.INVALID_FORMAT));
          }
          return new GetRequest.Response(data);
        }
      }

      private static DeviceCap Decode(string text)
      {
        var xml = new MyXml();
        if (xml.ReadText(text) == false)
        {
          return null;
        }
        return DeviceCap.Decode(xml.Root);
      }

      public class Response : Isapi.Response
      {
        private DeviceCap _data;

        public Response(DeviceCap data) : base()
        {
          this._data = data;
        } 

        /// <summary>
        /// 返回解码结果。
        /// </summary>
        public DeviceCap Data
        {
          get
          {
            return this._data; 
          }
        }
      } // class Response
    } // class GetRequest
  } // class DeviceCap
}
