/*
 * Represents the device's NTP server list as a List<NtpServer> and exposes four HTTP operations on
 * the one /ISAPI/System/time/NtpServers URI. Encode nests each item's NTPServer element under an
 * NTPServerList element, and Decode does the reverse, skipping children that fail to decode. Get
 * parses the response body into this list, Write sends the whole list with PUT, Add posts one
 * server, and Delete issues DELETE with no body. Write, Add and Delete return whatever
 * StatusResponse.DecodeResponseStatus makes of the device reply.
 */
using System;
using Obnenex;

namespace Isapi.Ipmd
{
  public class NtpServers : System.Collections.Generic.List<NtpServer>
  {
    // -------------------------------- XML --------------------------------

    /// <summary>
    /// URI.
    /// </summary>
    private const string Uri = "/ISAPI/System/time/NtpServers";

    public const string XmlTag = "NTPServerList";

    public static MyXmlNode Encode(NtpServers data, MyXmlNode node = null)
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

      // Items are appended in list order. A null item still yields an empty NTPServer element,
      // because NtpServer.Encode returns the bare node when its data is null.
      foreach (NtpServer item in data)
      {
        node.AddChild(NtpServer.Encode(item));
      }
      return node;
    }

    public static NtpServers Decode(MyXmlNode node)
    {
      NtpServers data = null;
      if ((node != null) && (node.Name == XmlTag))
      {
        data = new NtpServers();
        // Only children named NTPServer are taken. A null from GetChildren is treated as an empty
        // list, giving an empty NtpServers rather than null.
        System.Collections.Generic.List<MyXmlNode> itemNodes = node.GetChildren(NtpServer.XmlTag); // 子结点
        if (itemNodes != null)
        {
          foreach (MyXmlNode itemNode in itemNodes)
          {
            NtpServer item = NtpServer.Decode(itemNode);
            if (item != null)
            {
              data.Add(item);
            }
          }
        }
      }
      // Null means the node was missing or misnamed. An empty list means a valid NTPServerList
      // with no usable servers.
      return data;
    }


    // -------------------------------- Web Client API 函数 --------------------------------

    public static Response Get(Client client)
    {
      return (new GetRequest(client)).GetResponse();
    }

    public static Response Write(Client client, NtpServers ntpServers)
    {
      return (new WriteRequest(client, ntpServers)).GetResponse();
    }

    public static Response Add(Client client, NtpServer ntpServer)
    {
      return (new AddRequest(client, ntpServer)).GetResponse();
    }

    public static Response Delete(Client client)
    {
      return (new DeleteRequest(client)).GetResponse();
    }


    // -------------------------------- GetRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.Ipmd.NtpServers。
    /// 方法 GET。
    /// 示例 https://ip/ISAPI/System/time/NtpServers
    /// </summary>
    public class GetRequest : Request
    {
      public GetRequest(Client client) : 
        base(client, client.NewHttpRequest(Http.Methods.GET, Uri, null))
      {
      } 

      public override Isapi.Response GetResponse(out Exception catchedException)
      {
        // The using block disposes the base response once its data has been decoded or its Error
        // copied into the new response.
        using (Isapi.Response response = base.GetResponse(out catchedException))
        {
          if (response.IsOK() == false)
          {
            return new Isapi.Response(response.Error);
          }
          // The body is parsed as XML, and then the root must be NTPServerList. Either failure
          // produces null and the INVALID_FORMAT error below.
          NtpServers data = Decode((response as HttpResponse).Data.AsString());
          if (data == null)
          {
            return new Isapi.Response(new Error(Error.Codes.INVALID_FORMAT));
          }
          return new GetRequest.Response(data);
        }
      }

      private static NtpServers Decode(string text)
      {
        var xml = new MyXml();
        if (xml.ReadText(text) == false)
        {
          return null;
        }
        return NtpServers.Decode(xml.Root);
      }

      public class Response : Isapi.Response
      {
        private NtpServers _data;

        public Response(NtpServers data) : base()
        {
          this._data = data;
        }

        /// <summary>
        /// 返回解码结果。
        /// </summary>
        public NtpServers Data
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
    /// 数据结构  Isapi.Ipmd.NtpServers。
    /// 方法 PUT。
    /// 示例 https://ip/ISAPI/System/time/NtpServers
    /// </summary>
    public class WriteRequest : Request
    {
      /// <summary>
      /// The static Encode runs while the base constructor arguments are evaluated. The XML body is
      /// therefore fixed at construction, and later changes to ntpServers are not sent.
      /// </summary>
      public WriteRequest(Client client, NtpServers ntpServers) : 
        base(client, client.NewHttpRequest(Http.Methods.PUT, Uri, 
            new Http.Client.TextContent(Encode(ntpServers))))
      {
      } // constructor

      public override Response GetResponse(out Exception catchedException)
      {
        using (Response response = base.GetResponse(out catchedException))
        {
          // The reply is decoded only as a status, the same way for PUT, POST and DELETE, and no
          // NtpServers data is returned.
          return StatusResponse.DecodeResponseStatus(response);
        }
      }

      private static string Encode(NtpServers ntpServers)
      {
        var xml = new MyXml();
        // Encoding into xml.Root renames the root to NTPServerList and fills it, so the written
        // text has that element as its document root.
        NtpServers.Encode(ntpServers, xml.Root);
        return xml.WriteText(false);
      }
    } // class WriteRequest


    // -------------------------------- AddRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.Ipmd.NtpServers。
    /// 方法 POST。
    /// 示例 https://ip/ISAPI/System/time/NtpServers
    /// </summary>
    public class AddRequest : Request
    {
      public AddRequest(Client client, NtpServer ntpServer) : 
        base(client, client.NewHttpRequest(Http.Methods.POST, Uri, 
            new Http.Client.TextContent(Encode(ntpServer))))
      {
      } 

      public override Response GetResponse(out Exception catchedException)
      {
        using (Response response = base.GetResponse(out catchedException))
        {
          return StatusResponse.DecodeResponseStatus(response);
        }
      }

      private static string Encode(NtpServer ntpServer)
      {
        var xml = new MyXml();
        // Here the document root becomes a single NTPServer element rather than a list, because
        // the POST carries one server.
        NtpServer.Encode(ntpServer, xml.Root);
        return xml.WriteText(false);
      }
    } // class AddRequest


    // -------------------------------- DeleteRequest类 --------------------------------

    /// <summary>
    /// 数据结构  Isapi.Ipmd.NtpServers。
    /// 方法 DELETE。
    /// 示例 https://ip/ISAPI/System/time/NtpServers
    /// </summary>
    public class DeleteRequest : Request
    {
      public DeleteRequest(Client client) : 
        base(client, client.NewHttpRequest(Http.Methods.DELETE, Uri, null)) // 删除全部NTP服务器
      {
      } 

      public override Response GetResponse(out Exception catchedException)
      {
        using (Response response = base.GetResponse(out catchedException))
        {
          return StatusResponse.DecodeResponseStatus(response);
        }
      }

      private static string Encode(NtpServer ntpServer)
      {
        var xml = new MyXml();
        NtpServer.Encode(ntpServer, xml.Root);
        return xml.WriteText(false);
      }
    } // class DeleteRequest
  } // class NtpServers
}
