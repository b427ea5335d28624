/*
 * Maps the device's full user list to and from XML and works on the list resource at one fixed
 * path. GET reads all users, PUT replaces the list, POST adds one user and DELETE targets the
 * whole list. Encode and Decode wrap each User in a UserList element and leave every per-user
 * detail, including bound addresses and optional fields, to User's codec. The read request decodes
 * the body into a typed response holding the list, and the other requests reduce the reply to a
 * status response.
 */
using System;
using System.Collections.Generic;

using Obnenex;

namespace Isapi {
namespace Ipmd {
namespace Security {
public class Users : List<User> {
   /// Resource locator
   private const string Uri = "/ISAPI/Security/users";
   /// XML tag to surround this class.
   public const string XmlTag = "UserList";

   /// Encode an instance of class Users to an XML node.
   public static MyXmlNode Encode( Users data, MyXmlNode node = null ) {
      // A supplied node is renamed to UserList, so encoding into a document root makes that root
      // the list.
      if ( node == null ) node = new MyXmlNode( XmlTag );
      else node.Name = XmlTag;
      if ( data == null ) return node;
      // Each user is encoded into a fresh User element and added as a child, so optional parts are
      // left out per entry, according to what each user has set.
      foreach ( User item in data ) node.AddChild( User.Encode( item ) );
      return node;
   }

   /// Decode an XML node to an instance of class Users.
   public static Users Decode( MyXmlNode node ) {
      Users data = null;
      if ( node != null && node.Name == XmlTag ) {
         data = new Users();
         // Only User children are read, and rejected ones are skipped. A UserList with no users
         // decodes to an empty list, not null.
         foreach ( MyXmlNode childNode in node.GetChildren( User.XmlTag ) ) {
            User item = User.Decode( childNode );
            if ( item != null ) data.Add( item );
         }
      }
      return data;
   }

   /// Get the current Users
   public static Response Get( Client client ) { return new GetRequest( client ).GetResponse(); }

   /// Write the current Users
   public static Response Write( Client client, Users data ) { return new WriteRequest( client, data ).GetResponse(); }

   /// Add a new more Users
   public static Response Add( Client client, User data ) { return new AddRequest( client, data ).GetResponse(); }

   /// Delete all Users
   public static Response Delete( Client client ) { return new DeleteRequest( client ).GetResponse(); }

   // GetRequest //

   public class GetRequest : Request {
      public GetRequest( Client client ) : base( client, client.NewHttpRequest( Obnenex.Http.Methods.GET, Uri ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Isapi.Response response = base.GetResponse( out catchedException ) ) {
            if ( !response.IsOK() ) return new Isapi.Response( response.Error );
            Users data = Decode( (response as HttpResponse).Data.AsString() );
            if ( data == null ) return new Isapi.Response( new Error( Error.Codes.INT_ISAPI_BAD_CONTENT ) );
            // The decoded list is built into the typed response before the using block disposes
            // the raw reply.
            return new Response( data );
         }
      }
      static Users Decode( string text ) {
         MyXml xml = new MyXml();
         if ( !xml.ReadText( text ) ) return null;
         return Security.Users.Decode( xml.Root );
      }
      // Response //
      public new class Response : Isapi.Response {
         private Users _data = null;
         public Response( Users data ) : base() { _data = data; }
         public Users Data { get { return _data; } }
      }
   }

   public class WriteRequest : Request {
      public WriteRequest( Client client, Users data )
      : base( client, client.NewHttpRequest( Obnenex.Http.Methods.PUT, Uri, new Obnenex.Http.Client.TextContent( Encode( data ) ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
      static string Encode( Users data ) {
         MyXml xml = new MyXml();
         Users.Encode( data, xml.Root );
         return xml.WriteText( false );
      }
   }

   public class AddRequest : Request {
      /// <summary>
      /// The body is a single User element, not a UserList, and it is posted to the list path.
      /// </summary>
      public AddRequest( Client client, User data )
      : base( client, client.NewHttpRequest( Obnenex.Http.Methods.POST, Uri, new Obnenex.Http.Client.TextContent( Encode( data ) ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
      /// <summary>
      /// This is static because it is called in the base-constructor argument list, before the
      /// instance exists.
      /// </summary>
      static string Encode( User data ) {
         MyXml xml = new MyXml();
         User.Encode( data, xml.Root );
         return xml.WriteText( false );
      }
   }

   public class DeleteRequest : Request {
      /// <summary>
      /// No body is sent, and the DELETE goes to the list path itself.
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
