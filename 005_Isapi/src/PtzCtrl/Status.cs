/*
 * Reads the PTZ position of one channel from /ISAPI/PTZCtrl/channels/{id}/status. Decode takes a
 * PTZStatus element and pulls elevation, azimuth and absoluteZoom from its AbsoluteHigh child,
 * each with a has-flag recording whether the integer was read. GetRequest formats the channel id
 * into the URI and parses the body as XML. It returns the device error, INVALID_FORMAT, or a
 * GetRequest.Response carrying the Status.
 */
using System;
using Obnenex;

namespace Isapi.PtzCtrl
{
  public class Status
  {
    // -------------------------------- XML --------------------------------

    /// <summary>
    /// URI.
    /// </summary>
    private const string UriX = "/ISAPI/PTZCtrl/channels/{0}/status";

    public const string XmlTag = "PTZStatus";

    private const string XmlTag_AbsoluteHigh = "AbsoluteHigh";
    /// <summary>
    /// These constants are paths. With the leading '/' added in Decode, elevation is looked up at
    /// /AbsoluteHigh/elevation under the PTZStatus node.
    /// </summary>
    private const string XmlTag_elevation = XmlTag_AbsoluteHigh + "/elevation";
    private const string XmlTag_azimuth = XmlTag_AbsoluteHigh + "/azimuth";
    private const string XmlTag_absoluteZoom = XmlTag_AbsoluteHigh + "/absoluteZoom";

    public static Status Decode(MyXmlNode node)
    {
      Status data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new Status();

        // Each flag is the TryGetInt result, so a non-null Status can still have some or all
        // values unread. Callers should check the flags before using the numbers, which default to
        // 0.
        data.hasElevation = node.TryGetInt('/' + XmlTag_elevation, out data.elevation);
        data.hasAzimuth = node.TryGetInt('/' + XmlTag_azimuth, out data.azimuth);
        data.hasAbsoluteZoom = node.TryGetInt('/' + XmlTag_absoluteZoom, out data.absoluteZoom);
      }
      return data;
    }

    public bool hasElevation = false;
    public int elevation = 0;
    public bool hasAzimuth = false;
    public int azimuth = 0;
    public bool hasAbsoluteZoom = false;
    public int absoluteZoom = 0;


    // -------------------------------- Web Client API 函数 --------------------------------

    public static Response Get(Client client, int channelId)
    {
      return (new GetRequest(client, channelId)).GetResponse();
    }


    // -------------------------------- GetRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.ptzCtrl.Status。
    /// 方法 GET。
    /// 示例 https://ip/ISAPI/PTZCtrl/channels/ch_id/status
    /// </summary>
    public class GetRequest : Request
    {
      public GetRequest(Client client, int channelId)
        : base(client, client.NewHttpRequest(Http.Methods.GET, string.Format(Status.UriX, channelId), null))
      {
      } // constructor

      public override Isapi.Response GetResponse(out Exception catchedException)
      {
        // The base response is disposed when the block ends, after its Error or decoded data has
        // been moved into the returned object.
        using (Isapi.Response response = base.GetResponse(out catchedException))
        {
          if (response.IsOK() == false)
          {
            return new Isapi.Response(response.Error);
          }
          // Only a body that parses as XML with a PTZStatus root yields data. Anything else
          // becomes INVALID_FORMAT.
          Status data = Decode((response as HttpResponse).Data.AsString());
          if (data == null)
          {
            return new Isapi.Response(new Error(Error.Codes.INVALID_FORMAT));
          }
          return new GetRequest.Response(data);
        }
      }

      private static Status Decode(string text)
      {
        var xml = new MyXml();
        if (xml.ReadText(text) == false)
        {
          return null;
        }
        return Status.Decode(xml.Root);
      }

      public class Response : Isapi.Response
      {
        private Status _data;

        public Response(Status data) : base()
        {
          this._data = data;
        }

        /// <summary>
        /// 返回解码结果。
        /// </summary>
        public Status Data
        {
          get
          {
            return this._data; 
          }
        }
      } 
    } // class GetRequest
  } // class Status
}
