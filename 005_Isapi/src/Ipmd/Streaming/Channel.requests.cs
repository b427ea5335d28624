/*
 * Builds the GET, PUT and DELETE HTTP requests for one streaming channel, each addressed by
 * formatting the channel number into UriX. GET parses the reply body into a Channel through the
 * XML decoder. PUT sends the Channel encoded as XML text. PUT and DELETE pass their reply to
 * StatusResponse for decoding.
 */
using System;
using Obnenex;
using static Obnenex.Http;

namespace Isapi.Ipmd.Streaming {
/// <summary>
/// Channel/[&K.x] {+K.1}
/// </summary>
public partial class Channel {
  /// <summary>
  /// Channel/[&K.x] {+K.1} {Request.Get}
  /// </summary>
  public class GetRequest : Request {
    /// <summary>
    /// The id is formatted straight into the path, so id 101 gives /ISAPI/Streaming/channels/101;
    /// no body is sent.
    /// </summary>
    public GetRequest (Client client, int id) : base(client, client.NewHttpRequest(Methods.Get, string.Format(UriX, id), null))
    {
    }
    public override Isapi.Response GetResponse(out Exception catchedException)
    {
      using (Isapi.Response response = base.GetResponse(out catchedException)) {
        // A failed reply is turned into a response that carries only its Error and no Data.
        if (!response.IsOK())
          return new Isapi.Response(response.Error);
        // The body is read inside the using block, before the base response is disposed.
        Channel data = Decode((response as HttpResponse).Data.AsString());
        // Null covers both text that is not valid XML and a root element not named
        // StreamingChannel.
        if (data == null)
          return new Isapi.Response(new Error(Error.Codes.UnexpectedReply, null, null));
        return new Response(data);
      }
    }
    #region Encode/Decode
    private static Channel Decode (string text)
    {
      MyXml xml = new MyXml();
      if (!xml.ReadText(text))
        return null;
      return Channel.Decode(xml.Root);
    }
    #endregion
    #region Response
    /// <summary>
    /// Get
    /// </summary>
    public class Response : Isapi.Response {
      private Channel _data;
      public Response (Channel data) : base(null) {
        this._data = data;
      }
      /// <summary>
      /// Parsed configuration
      /// </summary>
      public Channel Data {
        get {
          return _data;
        }
      }
    } // Response
    #endregion
  } // GetRequest
  /// <summary>
  /// Channel/[&K.x] {+K.1} {Request.Write}
  /// </summary>
  public class WriteRequest : Request {
    /// <summary>
    /// The XML body is encoded while the request is built, so changes made to data afterwards are
    /// not sent.
    /// </summary>
    public WriteRequest (Client client, int id, Channel data) : base(client, client.NewHttpRequest(Methods.Put, string.Format(UriX, id), new Obnenex.Http.Client.TextContent(Encode(data))))
    {
    }
    public override Response GetResponse (out Exception catchedException)
    {
      using (Response response = base.GetResponse(out catchedException)) {
        return StatusResponse.DecodeResponseStatus(response);
      }
    }
    #region Encode/Decode
    private static string Encode (Channel data)
    {
      MyXml xml = new MyXml();
      // Channel.Encode renames the root to StreamingChannel and fills it; null data still yields
      // an empty element.
      Channel.Encode(data, xml.Root);
      return xml.WriteText(false);
    }
    #endregion
  } // WriteRequest
  /// <summary>
  /// Channel/[&K.x] {+K.1} {Request.Delete}
  /// </summary>
  public class DeleteRequest : Request {
    public DeleteRequest (Client client, int id) : base(client, client.NewHttpRequest(Methods.Delete, string.Format(UriX, id), null))
    {
    }
    public override Response GetResponse (out Exception catchedException)
    {
      using (Response response = base.GetResponse(out catchedException)) {
        return StatusResponse.DecodeResponseStatus(response);
      }
    }
  } // DeleteRequest
} // Channel
} // Namespace
