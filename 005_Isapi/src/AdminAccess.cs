using System;
using System.Collections.Generic;

using Obnenex;

namespace Isapi {
namespace Ipmd {
namespace Security {
// *-*- Adminaccess -*-* //

/// \brief Class AdminAccess 
public class AdminAccess {
   /// Resource locator
   private const string UriX = "/ISAPI/Security/adminAccesses/{0}";
   /// XML tag to surround this class.
   public const string XmlTag = "AdminAccessProtocol";
   /// XML tag 'id'
   private const string XmlTag_id = "id";
   /// List for [UI] selectable strings
   public readonly static List<string> Protocol_EnumList = new List<string>() { "HTTP", "HTTPS", "RTSP", "DEV_MANAGE" };
   /// XML tag 'protocol'
   private const string XmlTag_protocol = "protocol";
   /// XML tag 'portNo'
   private const string XmlTag_portNo = "portNo";

   /// \brief read-write fields ...
   public string id;
   public string protocol;
   public int portNo;

   /// Encode an instance of class AdminAccess to an XML node.
   public static MyXmlNode Encode( AdminAccess data, MyXmlNode node = null ) {
      // Reusing a caller's node renames it to AdminAccessProtocol.
      if ( node == null ) node = new MyXmlNode( XmlTag );
      else node.Name = XmlTag;
      if ( data == null ) return node;
      // id and protocol are written even when null, unlike the optional fields in User.
      node.WriteString( string.Format( "/{0}", XmlTag_id ), data.id );
      node.WriteString( string.Format( "/{0}", XmlTag_protocol ), data.protocol );
      // portNo is always written; an unset instance sends port 0.
      node.WriteInt( string.Format( "/{0}", XmlTag_portNo ), data.portNo );
      return node;
   }

   /// Decode an XML node to an instance of class AdminAccess.
   public static AdminAccess Decode( MyXmlNode node ) {
      AdminAccess data = null;
      if ( node != null && node.Name == XmlTag ) {
         data = new AdminAccess();
         // Missing tags leave fields at their defaults: null strings and port 0; the Try results
         // are ignored, so presence cannot be told apart from zero.
         node.TryGetString( string.Format( "/{0}", XmlTag_id ), out data.id );
         node.TryGetString( string.Format( "/{0}", XmlTag_protocol ), out data.protocol );
         node.TryGetInt( string.Format( "/{0}", XmlTag_portNo ), out data.portNo );
      }
      return data;
   }

   /// Get the current AdminAccess matching the given console access protocol entry.
   /// \param id - console access protocol ID
   public static Response Get( Client client, string id ) { return new GetRequest( client, id ).GetResponse(); }

   /// Write the current AdminAccess for the matching console access protocol entry
   /// \param id - console access protocol ID
   public static Response Write( Client client, string id, AdminAccess data ) { return new WriteRequest( client, id, data ).GetResponse(); }

   // GetRequest //

   public class GetRequest : Request {
      /// <summary>
      /// The id is inserted into the path as given, with no escaping; a null id gives a path ending
      /// in a slash.
      /// </summary>
      public GetRequest( Client client, string id ) : base( client, client.NewHttpRequest( Obnenex.Http.Methods.GET, string.Format( UriX, id ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Isapi.Response response = base.GetResponse( out catchedException ) ) {
            if ( !response.IsOK() ) return new Isapi.Response( response.Error );
            // The body is decoded before the using block disposes the response.
            AdminAccess data = Decode( (response as HttpResponse).Data.AsString() );
            // A body whose root is not AdminAccessProtocol gives INT_ISAPI_BAD_CONTENT.
            if ( data == null ) return new Isapi.Response( new Error( Error.Codes.INT_ISAPI_BAD_CONTENT ) );
            return new Response( data );
         }
      }
      static AdminAccess Decode( string text ) {
         MyXml xml = new MyXml();
         if ( !xml.ReadText( text ) ) return null;
         return Security.AdminAccess.Decode( xml.Root );
      }
      // Response //
      public new class Response : Isapi.Response {
         private AdminAccess _data = null;
         public Response( AdminAccess data ) : base() { _data = data; }
         public AdminAccess Data { get { return _data; } }
      }
   }

   public class WriteRequest : Request {
      public WriteRequest( Client client, string id, AdminAccess data )
      : base( client, client.NewHttpRequest( Obnenex.Http.Methods.PUT, string.Format( UriX, id ), new Obnenex.Http.Client.TextContent( Encode( data ) ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            // PUT yields only a status document, decoded here.
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
      static string Encode( AdminAccess data ) {
         MyXml xml = new MyXml();
         AdminAccess.Encode( data, xml.Root );
         return xml.WriteText( false );
      }
   }

}

}
}
}
