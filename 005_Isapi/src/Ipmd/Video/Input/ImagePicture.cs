/*
 * Uploads a bitmap file as the picture of one video input channel by POSTing its raw bytes. Any
 * exception, including a file read error, becomes a Failed error response.
 */
using System;
using System.IO;
using Obnenex;
using static Obnenex.Http;

namespace Isapi.Ipmd.Video.Input {

public class ImagePicture {

  private const string Uri = "/ISAPI/System/Video/inputs/channels/{0}/image/picture";
  
  
  public static Response Upload (Client client, int channelId, string bitmapFilename) {
    try {
      // The whole file is loaded first so that its length can be used to set ContentLength.
      byte[] dataBuffer = File.ReadAllBytes(bitmapFilename);
      Obnenex.Http.Client httpClient = client.NewHttpClient(); 
      httpClient.ContentLength = dataBuffer.Length;
      httpClient.ContentType = "IMAGE/BMP";
      httpClient.KeepAlive = true;

      string uri = string.Format(Uri, channelId);
      Obnenex.Http.Client.Content content = new Obnenex.Http.Client.BinaryContent(dataBuffer);
      Obnenex.Http.Request request = client.NewHttpRequest(httpClient, Methods.Post, uri, content);      
      return Client.GetStatusResponse(request);

    } catch (Exception x) {
      return new Response(new Error(Error.Codes.Failed, null, x));
    }
  }

} // ImagePicture class
} // Namespace
