/*
 * Maps the device's list of admin access protocol entries to and from XML, and reads or replaces
 * the whole list over HTTP at one fixed resource path. Encode and Decode wrap each AdminAccess in
 * an AdminAccessProtocolList element and hand each entry to AdminAccess's own codec. Get sends a
 * GET, parses the body with Decode and returns a typed response holding the list. Write encodes
 * the list into the body of a PUT and turns the reply into a status response.
 */
using System;
using System.Collections.Generic;

using Obnenex;

namespace Isapi {
namespace Ipmd {
namespace Security {
public class AdminAccesses : List<AdminAccess> {
   /// Resource locator
   private const string Uri = "/ISAPI/Security/adminAccesses";
   /// XML tag to surround this class.
   public const string XmlTag = "AdminAccessProtocolList";

   /// Encode an instance of class AdminAccesses to an XML node.
   public static MyXmlNode Encode( AdminAccesses data, MyXmlNode node = null ) {
      // A supplied node, such as a document root, is renamed rather than replaced, so the caller's
      // own node ends up holding the list.
      if ( node == null ) node = new MyXmlNode( XmlTag );
      else node.Name = XmlTag;
      // A null list still yields an empty AdminAccessProtocolList element rather than null.
      if ( data == null ) return node;
      foreach ( AdminAccess item in data ) node.AddChild( AdminAccess.Encode( item ) );
      return node;
   }

   /// Decode an XML node to an instance of class AdminAccesses.
   public static AdminAccesses Decode( MyXmlNode node ) {
      AdminAccesses data = null;
      // No node, or a root with any other name, gives null, which GetRequest reports as bad
      // content. A matching root with no entries gives an empty list.
      if ( node != null && node.Name == XmlTag ) {
         data = new AdminAccesses();
         foreach ( MyXmlNode childNode in node.GetChildren( AdminAccess.XmlTag ) ) {
            AdminAccess item = AdminAccess.Decode( childNode );
            // Entries that AdminAccess.Decode rejects are dropped, so the list can be shorter than
            // the number of child elements.
            if ( item != null ) data.Add( item );
         }
      }
      return data;
   }

   /// Get the current AdminAccesses
   public static Response Get( Client client ) { return new GetRequest( client ).GetResponse(); }

   /// Write the current AdminAccesses
   public static Response Write( Client client, AdminAccesses data ) { return new WriteRequest( client, data ).GetResponse(); }

   // GetRequest //

   public class GetRequest : Request {
      public GetRequest( Client client ) : base( client, client.NewHttpRequest( Obnenex.Http.Methods.GET, Uri ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Isapi.Response response = base.GetResponse( out catchedException ) ) {
            if ( !response.IsOK() ) return new Isapi.Response( response.Error );
            AdminAccesses data = Decode( (response as HttpResponse).Data.AsString() );
            if ( data == null ) return new Isapi.Response( new Error( Error.Codes.INT_ISAPI_BAD_CONTENT ) );
            return new Response( data );
         }
      }
      static AdminAccesses Decode( string text ) {
         MyXml xml = new MyXml();
         if ( !xml.ReadText( text ) ) return null;
         return Security.AdminAccesses.Decode( xml.Root );
      }
      // Response //
      public new class Response : Isapi.Response {
         private AdminAccesses _data = null;
         public Response( AdminAccesses data ) : base() { _data = data; }
         public AdminAccesses Data { get { return _data; } }
      }
   }

   public class WriteRequest : Request {
      public WriteRequest( Client client, AdminAccesses data )
      : base( client, client.NewHttpRequest( Obnenex.Http.Methods.PUT, Uri, new Obnenex.Http.Client.TextContent( Encode( data ) ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
      /// <summary>
      /// This is static because it runs inside the base-constructor argument list, where no
      /// instance exists yet. The request body is therefore fixed when the request object is built.
      /// </summary>
      static string Encode( AdminAccesses data ) {
         MyXml xml = new MyXml();
         AdminAccesses.Encode( data, xml.Root );
         return xml.WriteText( false );
      }
   }

}

}
}
}
