/*
 * Maps the device's list of streaming channels to and from XML and works on that list resource at
 * one fixed path. GET reads all channels, PUT replaces the list, POST adds one channel and DELETE
 * targets the whole list. Encode and Decode wrap each Channel in a StreamingChannelList element
 * and leave per-channel work to Channel's own codec. Each request class builds its HTTP request in
 * its constructor. The read request decodes the body into a typed response, while the others
 * reduce the reply to a status response.
 */
using System;
using System.Collections.Generic;

using Obnenex;

namespace Isapi {
namespace Ipmd {
namespace Streaming {
// *-*- Channels -*-* //

/// \brief Class Channels 
public class Channels : List<Channel> {
   /// Resource locator
   private const string Uri = "/ISAPI/Streaming/channels";
   /// XML tag to surround this class.
   public const string XmlTag = "StreamingChannelList";

   /// Encode an instance of class Channels to an XML node.
   public static MyXmlNode Encode( Channels data, MyXmlNode node = null ) {
      // A supplied node is renamed, so passing a document root turns that root into the list
      // element.
      if ( node == null ) node = new MyXmlNode( XmlTag );
      else node.Name = XmlTag;
      if ( data == null ) return node;
      foreach ( Channel item in data ) node.AddChild( Channel.Encode( item ) );
      return node;
   }

   /// Decode an XML node to an instance of class Channels.
   public static Channels Decode( MyXmlNode node ) {
      Channels data = null;
      if ( node != null && node.Name == XmlTag ) {
         data = new Channels();
         List<MyXmlNode> childNodes = node.GetChildren( Channel.XmlTag );
         // GetChildren's result is checked for null before the loop, because a foreach over null
         // would throw. A missing child collection therefore gives an empty list.
         if ( childNodes != null ) foreach ( MyXmlNode childNode in childNodes ) {
            Channel item = Channel.Decode( childNode );
            // Channels that Channel.Decode rejects are skipped rather than stored as null.
            if ( item != null ) data.Add( item );
         }
      }
      return data;
   }

   /// Get the current Channels
   public static Response Get( Client client ) { return new GetRequest( client ).GetResponse(); }

   /// Write the current Channels
   public static Response Write( Client client, Channels data ) { return new WriteRequest( client, data ).GetResponse(); }

   /// Add a new more Channels
   public static Response Add( Client client, Channel data ) { return new AddRequest( client, data ).GetResponse(); }

   /// Delete all Channels
   public static Response Delete( Client client ) { return new DeleteRequest( client ).GetResponse(); }

   // Request //

   public class GetRequest : Request {
      public GetRequest( Client client ) : base( client, client.NewHttpRequest( Obnenex.Http.Methods.GET, Uri ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Isapi.Response response = base.GetResponse( out catchedException ) ) {
            // A failed HTTP exchange returns its error as is, and the body is never read.
            if ( !response.IsOK() ) return new Isapi.Response( response.Error );
            Channels data = Decode( (response as HttpResponse).Data.AsString() );
            if ( data == null ) return new Isapi.Response( new Error( Error.Codes.INT_ISAPI_BAD_CONTENT ) );
            return new Response( data );
         }
      }
      static Channels Decode( string text ) {
         MyXml xml = new MyXml();
         if ( !xml.ReadText( text ) ) return null;
         return Streaming.Channels.Decode( xml.Root );
      }
      // Response //
      public new class Response : Isapi.Response {
         private Channels _data = null;
         public Response( Channels data ) : base() { _data = data; }
         public Channels Data { get { return _data; } }
      }
   }

   public class WriteRequest : Request {
      public WriteRequest( Client client, Channels data )
      : base( client, client.NewHttpRequest( Obnenex.Http.Methods.PUT, Uri, new Obnenex.Http.Client.TextContent( Encode( data ) ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
      static string Encode( Channels data ) {
         MyXml xml = new MyXml();
         Channels.Encode( data, xml.Root );
         // Sends indented XML without the XML declaration.
         return xml.WriteText( false );
      }
   }

   public class AddRequest : Request {
      /// <summary>
      /// Unlike WriteRequest, the body here holds one Channel element rather than a
      /// StreamingChannelList, and it is posted to the list path.
      /// </summary>
      public AddRequest( Client client, Channel data )
      : base( client, client.NewHttpRequest( Obnenex.Http.Methods.POST, Uri, new Obnenex.Http.Client.TextContent( Encode( data ) ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
      static string Encode( Channel data ) {
         MyXml xml = new MyXml();
         Channel.Encode( data, xml.Root );
         return xml.WriteText( false );
      }
   }

   public class DeleteRequest : Request {
      /// <summary>
      /// No body is sent. The target is the list path itself, not a single channel.
      /// </summary>
      public DeleteRequest( Client client ) : base( client, client.NewHttpRequest( Obnenex.Http.Methods.DELETE, Uri ) ) { }
      public override Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
   }

}

}
}
}
