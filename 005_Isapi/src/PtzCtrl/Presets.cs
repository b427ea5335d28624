/*
 * Represents the PTZ preset list of one channel as a List<Preset> and exposes GET, PUT, POST and
 * DELETE on /ISAPI/PTZCtrl/channels/{id}/presets. Each request constructor formats the channel id
 * into UriX, so every request targets exactly one channel. Encode nests each item's element under
 * a PTZPresetList element, and Decode reads children named PTZPreset, skipping any that fail to
 * decode. Get returns the parsed list, Write sends the whole list, Add posts a single Preset, and
 * Delete sends no body; these three return the status as decoded by
 * StatusResponse.DecodeResponseStatus.
 */
using System;
using Obnenex;

namespace Isapi.PtzCtrl
{
  public class Presets : System.Collections.Generic.List<Preset>
  {
    // -------------------------------- XML --------------------------------

    /// <summary>
    /// URI.
    /// </summary>
    private const string UriX = "/ISAPI/PTZCtrl/channels/{0}/presets";

    public const string XmlTag = "PTZPresetList";

    public static MyXmlNode Encode(Presets data, MyXmlNode node = null)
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

      foreach (Preset item in data)
      {
        // Preset.Encode gets no target node, so each item's element is created by Preset itself
        // and appended in list order.
        node.AddChild(Preset.Encode(item));
      }
      return node;
    }

    public static Presets Decode(MyXmlNode node)
    {
      Presets data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new Presets();
        // Children are selected by the literal name PTZPreset. A null from GetChildren yields an
        // empty Presets, and items for which Preset.Decode returns null are skipped.
        System.Collections.Generic.List<MyXmlNode> itemNodes = node.GetChildren("PTZPreset"); // 子结点
        if (itemNodes != null)
        {
          foreach (MyXmlNode itemNode in itemNodes)
          {
            Preset item = Preset.Decode(itemNode);
            if (item != null)
            {
              data.Add(item);
            }
          }
        }
      }
      // Returns null only when the node is missing or not named PTZPresetList.
      return data;
    }

    // -------------------------------- Web Client API 函数 --------------------------------

    public static Response Get(Client client, int channelId)
    {
      // Each wrapper builds one request object and calls GetResponse on it, and the request type
      // decides how the reply becomes a Response.
      return (new GetRequest(client, channelId)).GetResponse();
    }

    public static Response Write(Client client, int channelId, Presets data)
    {
      return (new WriteRequest(client, channelId, data)).GetResponse();
    }

    public static Response Add(Client client, int channelId, Preset data)
    {
      return (new AddRequest(client, channelId, data)).GetResponse();
    }

    public static Response Delete(Client client, int channelId)
    {
      return (new DeleteRequest(client, channelId)).GetResponse();
    }


    // -------------------------------- GetRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.ptzCtrl.Presets。
    /// 方法 GET。
    /// 示例 https://ip/ISAPI/PTZCtrl/channels/ch_id/presets
    /// </summary>
    public class GetRequest : Request
    {
      public GetRequest(Client client, int channelId)
        : base(client, client.NewHttpRequest(Http.Methods.GET, string.Format(Presets.UriX, channelId), null))
      {
      } // constructor

      public override Isapi.Response GetResponse(out Exception catchedException)
      {
        // The base response is disposed at the end of the block. Only the decoded Presets or the
        // copied Error reaches the returned object.
        using (Isapi.Response response = base.GetResponse(out catchedException))
        {
          if (response.IsOK() == false)
          {
            return new Isapi.Response(response.Error);
          }
          // A parse failure and a wrong root name both surface as INVALID_FORMAT, while a device
          // error is passed on with its own Error.
          Presets data = Decode((response as HttpResponse).Data.AsString());
          if (data == null)
          {
            return new Isapi.Response(new Error(Error.Codes.INVALID_FORMAT));
          }
          return new GetRequest.Response(data);
        }
      }

      private static Presets Decode(string text)
      {
        var xml = new MyXml();
        if (xml.ReadText(text) == false)
        {
          return null;
        }
        return Presets.Decode(xml.Root);
      }

      public class Response : Isapi.Response
      {
        private Presets _data;

        public Response(Presets data) : base()
        {
          this._data = data;
        } // constructor

        /// <summary>
        /// 返回解码结果。
        /// </summary>
        public Presets Data
        {
          get
          {
            return this._data;
          }
        }
      } // class Response
    } // class GetRequest


    // -------------------------------- WriteRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.ptzCtrl.Presets。
    /// 方法 PUT。
    /// 示例 https://ip/ISAPI/PTZCtrl/channels/ch_id/presets
    /// </summary>
    public class WriteRequest : Request
    {
      /// <summary>
      /// Encode runs while the base constructor arguments are evaluated, so the PUT body is the
      /// list as it stands at construction.
      /// </summary>
      public WriteRequest(Client client, int channelId, Presets data) : 
        // constructor
        base(client, client.NewHttpRequest(Http.Methods.PUT, string.Format(Presets.UriX, channelId), 
          new Http.Client.TextContent(Encode(data))))
      {
      } 

      public override Response GetResponse(out Exception catchedException)
      {
        using (Response response = base.GetResponse(out catchedException))
        {
          // The reply carries only a status, which DecodeResponseStatus turns into the returned
          // Response. Nothing is decoded into Presets.
          return StatusResponse.DecodeResponseStatus(response);
        }
      }

      private static string Encode(Presets data)
      {
        var xml = new MyXml();
        // Encode renames xml.Root to PTZPresetList and fills it, making the list element the
        // document root of the text that is sent.
        Presets.Encode(data, xml.Root);
        return xml.WriteText(false);
      }
    } // class WriteRequest


    // -------------------------------- AddRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.ptzCtrl.Presets。
    /// 方法 POST。
    /// 示例 https://ip/ISAPI/PTZCtrl/channels/ch_id/presets
    /// </summary>
    public class AddRequest : Request
    {
      public AddRequest(Client client, int channelId, Preset data)
        : base(client, client.NewHttpRequest(Http.Methods.POST, string.Format(Presets.UriX, channelId), 
          new Http.Client.TextContent(Encode(data))))
      {
      } // constructor

      public override Response GetResponse(out Exception catchedException)
      {
        using (Response response = base.GetResponse(out catchedException))
        {
          return StatusResponse.DecodeResponseStatus(response);
        }
      }

      private static string Encode(Preset data)
      {
        var xml = new MyXml();
        // For POST, the document root is a single Preset element rather than a list.
        Preset.Encode(data, xml.Root);
        return xml.WriteText(false);
      }
    } // class AddRequest


    // -------------------------------- DeleteRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.ptzCtrl.Presets。
    /// 方法 DELETE。
    /// 示例 https://ip/ISAPI/PTZCtrl/channels/ch_id/presets
    /// </summary>
    public class DeleteRequest : Request
    {
      public DeleteRequest(Client client, int channelId) : 
        // constructor
        base(client, client.NewHttpRequest(Http.Methods.DELETE, string.Format(Presets.UriX, channelId), null))
      {
      } // constructor

      public override Response GetResponse(out Exception catchedException)
      {
        using (Response response = base.GetResponse(out catchedException))
        {
          return StatusResponse.DecodeResponseStatus(response);
        }
      }
    } // class DeleteRequest
  } // class Presets
}
