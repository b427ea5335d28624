/*
 * Maps one device user account, including its bound IP and MAC address lists, to and from XML. It
 * reads, replaces, creates or deletes that account over HTTP at a path built from its numeric ID.
 * Nested classes handle the bound address entries and their list wrappers, and User.Encode and
 * User.Decode call into them so the whole account round-trips as one User element. The password,
 * user level, address lists and inherent attribute are written only when set, so an object read
 * from the device can be sent back without gaining empty elements. Each request class builds its
 * HTTP request in its constructor and then decodes a typed response or reduces the reply to a
 * status.
 */
using System;
using System.Collections.Generic;

using Obnenex;

namespace Isapi {
namespace Ipmd {
namespace Security {
// *-*- User -*-* //

/// \brief Class User 
public class User {
   /// Resource locator
   private const string UriX = "/ISAPI/Security/users/{0}";
   /// XML tag to surround this class.
   public const string XmlTag = "User";
   /// XML tag 'id'
   private const string XmlTag_id = "id";
   /// XML tag 'userName'
   private const string XmlTag_userName = "userName";
   /// XML tag 'password'
   private const string XmlTag_password = "password";
   /// XML tag 'userLevel'
   private const string XmlTag_userLevel = "userLevel";
   /// XML tag 'attribute'
   private const string XmlTag_attribute = "attribute";
   /// XML tag 'inherent'
   private const string XmlTag_inherent = "inherent";

   /// \brief read-write fields ...
   public int id;
   public string userName;
   /// <summary>
   /// The password is written only when non-empty, so a user decoded from a reply without a
   /// password goes back without a password element.
   /// </summary>
   public string password;

   /* Child classes  */

   public class BondIpAddress {
      /// <summary>
      /// An entry of a bound IP address list, made of an id plus an IPv4 and an IPv6 address,
      /// either of which may be left unset.
      /// </summary>
      public const string XmlTag = "bondIpAddress";
      private const string XmlTag_id = "id";
      private const string XmlTag_ipAddress = "ipAddress";
      private const string XmlTag_ipv6Address = "ipv6Address";

      /// \brief read-write fields ...
      public int id;
      /// <summary>
      /// Null or empty addresses are left out when encoding, while the id is always written, even
      /// when it is still 0.
      /// </summary>
      public string ipAddress = null;
      public string ipv6Address = null;

      /// Encode an instance of class BondIpAddress to an XML node.
      public static MyXmlNode Encode( BondIpAddress data, MyXmlNode node = null ) {
         if ( node == null ) node = new MyXmlNode( XmlTag );
         else node.Name = XmlTag;
         if ( data == null ) return node;
         node.WriteInt( string.Format( "/{0}", XmlTag_id ), data.id );
         if ( !string.IsNullOrEmpty( data.ipAddress ) ) node.WriteString( string.Format( "/{0}", XmlTag_ipAddress ), data.ipAddress );
         if ( !string.IsNullOrEmpty( data.ipv6Address ) ) node.WriteString( string.Format( "/{0}", XmlTag_ipv6Address ), data.ipv6Address );
         return node;
      }

      /// Decode an XML node to an instance of class BondIpAddress.
      public static BondIpAddress Decode( MyXmlNode node ) {
         BondIpAddress data = null;
         if ( node != null && node.Name == XmlTag ) {
            data = new BondIpAddress();
            node.TryGetInt( string.Format( "/{0}", XmlTag_id ), out data.id );
            node.TryGetString( string.Format( "/{0}", XmlTag_ipAddress ), out data.ipAddress );
            node.TryGetString( string.Format( "/{0}", XmlTag_ipv6Address ), out data.ipv6Address );
         }
         return data;
      }
   }

   public class BondIpAddresses : List<BondIpAddress> {
      /// <summary>
      /// The wrapper list element for BondIpAddress entries, which a User holds as a child named
      /// bondIpAddressList.
      /// </summary>
      public const string XmlTag = "bondIpAddressList";
      /// Encode an instance of class BondIpAddresses to an XML node.
      public static MyXmlNode Encode( BondIpAddresses data, MyXmlNode node = null ) {
         if ( node == null ) node = new MyXmlNode( XmlTag );
         else node.Name = XmlTag;
         // A null list yields an empty bondIpAddressList element. User.Encode checks for null
         // first, so it never reaches this case.
         if ( data == null ) return node;
         foreach ( BondIpAddress item in data ) node.AddChild( BondIpAddress.Encode( item ) );
         return node;
      }
      /// Decode an XML node to an instance of class BondIpAddresses.
      public static BondIpAddresses Decode( MyXmlNode node ) {
         BondIpAddresses data = null;
         if ( node != null && node.Name == XmlTag ) {
            data = new BondIpAddresses();
            // Only children named bondIpAddress are read, and entries that decode to null are
            // dropped.
            foreach ( MyXmlNode childNode in node.GetChildren( BondIpAddress.XmlTag ) ) {
               BondIpAddress item = BondIpAddress.Decode( childNode );
               if ( item != null ) data.Add( item );
            }
         }
         return data;
      }
   };

   public class BondMacAddress {
      /// <summary>
      /// An entry of a bound MAC address list, with the same layout as BondIpAddress: an id plus
      /// one optional value.
      /// </summary>
      public const string XmlTag = "bondMacAddress";
      private const string XmlTag_id = "id";
      private const string XmlTag_macAddress = "macAddress";

      /// \brief read-write fields ...
      public int id;
      public string macAddress = null;

      /// Encode an instance of class BondMacAddress to an XML node.
      public static MyXmlNode Encode( BondMacAddress data, MyXmlNode node = null ) {
         if ( node == null ) node = new MyXmlNode( XmlTag );
         else node.Name = XmlTag;
         if ( data == null ) return node;
         node.WriteInt( string.Format( "/{0}", XmlTag_id ), data.id );
         // A null or empty MAC address omits its element, but the id is still written.
         if ( !string.IsNullOrEmpty( data.macAddress ) ) node.WriteString( string.Format( "/{0}", XmlTag_macAddress ), data.macAddress );
         return node;
      }

      /// Decode an XML node to an instance of class BondMacAddress.
      public static BondMacAddress Decode( MyXmlNode node ) {
         BondMacAddress data = null;
         if ( node != null && node.Name == XmlTag ) {
            data = new BondMacAddress();
            node.TryGetInt( string.Format( "/{0}", XmlTag_id ), out data.id );
            node.TryGetString( string.Format( "/{0}", XmlTag_macAddress ), out data.macAddress );
         }
         return data;
      }
   }

   public class BondMacAddresses : List<BondMacAddress> {
      /// <summary>
      /// The wrapper element for BondMacAddress entries, placed under the User as
      /// bondMacAddressList.
      /// </summary>
      public const string XmlTag = "bondMacAddressList";
      /// Encode an instance of class BondMacAddresses to an XML node.
      public static MyXmlNode Encode( BondMacAddresses data, MyXmlNode node = null ) {
         if ( node == null ) node = new MyXmlNode( XmlTag );
         else node.Name = XmlTag;
         if ( data == null ) return node;
         foreach ( BondMacAddress item in data ) node.AddChild( BondMacAddress.Encode( item ) );
         return node;
      }
      /// Decode an XML node to an instance of class BondMacAddresses.
      public static BondMacAddresses Decode( MyXmlNode node ) {
         BondMacAddresses data = null;
         if ( node != null && node.Name == XmlTag ) {
            data = new BondMacAddresses();
            foreach ( MyXmlNode childNode in node.GetChildren( BondMacAddress.XmlTag ) ) {
               BondMacAddress item = BondMacAddress.Decode( childNode );
               // Rejected entries are dropped rather than stored as null.
               if ( item != null ) data.Add( item );
            }
         }
         return data;
      }
   }

   /* Static methods for normal XML operations */

   /// Encode an instance of class User to an XML node.
   public static MyXmlNode Encode( User data, MyXmlNode node = null ) {
      if ( node == null ) node = new MyXmlNode( XmlTag );
      else node.Name = XmlTag;
      if ( data == null ) return node;
      // id and userName are written every time, while each later part depends on its own value.
      node.WriteInt( string.Format( "/{0}", XmlTag_id ), data.id );
      node.WriteString( string.Format( "/{0}", XmlTag_userName ), data.userName );
      if ( !string.IsNullOrEmpty( data.password ) ) node.WriteString( string.Format( "/{0}", XmlTag_password ), data.password );
      // A null list writes nothing, but an empty non-null list still writes an empty list element.
      if ( data.bondIpAddressList != null ) node.AddChild( BondIpAddresses.Encode( data.bondIpAddressList ) );
      if ( data.bondMacAddressList != null ) node.AddChild( BondMacAddresses.Encode( data.bondMacAddressList ) );
      if ( !string.IsNullOrEmpty( data.userLevel ) ) node.WriteString( string.Format( "/{0}", XmlTag_userLevel ), data.userLevel );
      // bool.ToString gives True or False, so the value is lowercased to true or false. It lands
      // in an inherent element nested under attribute.
      if ( data.hasInherent ) node.WriteString( string.Format( "/{0}/{1}", XmlTag_attribute, XmlTag_inherent ), data.inherent.ToString().ToLower() );
      return node;
   }

   /// Decode an XML node to an instance of class User.
   public static User Decode( MyXmlNode node ) {
      User data = null;
      if ( node != null && node.Name == XmlTag ) {
         data = new User();
         node.TryGetInt( string.Format( "/{0}", XmlTag_id ), out data.id );
         node.TryGetString( string.Format( "/{0}", XmlTag_userName ), out data.userName );
         node.TryGetString( string.Format( "/{0}", XmlTag_password ), out data.password );
         // BondIpAddresses.Decode returns null unless it is handed a node named bondIpAddressList.
         // Whenever GetChild yields no such node, the field stays null and Encode later skips it.
         data.bondIpAddressList = BondIpAddresses.Decode( node.GetChild( BondIpAddresses.XmlTag ) );
         data.bondMacAddressList = BondMacAddresses.Decode( node.GetChild( BondMacAddresses.XmlTag ) );
         node.TryGetString( string.Format( "/{0}", XmlTag_userLevel ), out data.userLevel );
         // hasInherent records whether attribute/inherent parsed as a bool, and that decides
         // whether Encode writes it back.
         data.hasInherent = node.TryGetBool( string.Format( "/{0}/{1}", XmlTag_attribute, XmlTag_inherent ), out data.inherent );
      }
      return data;
   }

   /// Get the current User matching the given user ID.
   /// \param id - user ID
   public static Response Get( Client client, int id ) { return new GetRequest( client, id ).GetResponse(); }

   /// Write the current User for the matching user ID.
   /// \param id - user ID
   public static Response Write( Client client, int id, User data ) { return new WriteRequest( client, id, data ).GetResponse(); }

   /// Add a new User entry in the internal table.
   /// \param id - user ID
   public static Response Add( Client client, int id, User data ) { return new AddRequest( client, id, data ).GetResponse(); }

   /// Delete a (custom added) user entry only.
   /// \param id - user ID
   public static Response Delete( Client client, int id ) { return new DeleteRequest( client, id ).GetResponse(); }

   /// \brief read-write fields ...
   public BondIpAddresses bondIpAddressList = null;
   /// <summary>
   /// A null list here means it was absent or never set, and Encode writes a list only when its
   /// field is non-null.
   /// </summary>
   public BondMacAddresses bondMacAddressList = null;
   public string userLevel = null;
   /// <summary>
   /// inherent counts only while hasInherent is true. Setting inherent alone does not make Encode
   /// write it.
   /// </summary>
   public bool hasInherent = false; public bool inherent = false;

   // GetRequest //

   public class GetRequest : Request {
      /// <summary>
      /// The int id is formatted into the path, so id 3 gives /ISAPI/Security/users/3.
      /// </summary>
      public GetRequest( Client client, int id ) : base( client, client.NewHttpRequest( Obnenex.Http.Methods.GET, string.Format( UriX, id ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Isapi.Response response = base.GetResponse( out catchedException ) ) {
            if ( !response.IsOK() ) return new Isapi.Response( response.Error );
            User data = Decode( (response as HttpResponse).Data.AsString() );
            // Unparsable XML, or a root other than User, becomes an INT_ISAPI_BAD_CONTENT error.
            if ( data == null ) return new Isapi.Response( new Error( Error.Codes.INT_ISAPI_BAD_CONTENT ) );
            return new Response( data );
         }
      }
      static User Decode( string text ) {
         MyXml xml = new MyXml();
         if ( !xml.ReadText( text ) ) return null;
         return Security.User.Decode( xml.Root );
      }
      // Response //
      public new class Response : Isapi.Response {
         private User _data = null;
         public Response( User data ) : base() { _data = data; }
         public User Data { get { return _data; } }
      }
   }

   public class WriteRequest : Request {
      public WriteRequest( Client client, int id, User data )
      : base( client, client.NewHttpRequest( Obnenex.Http.Methods.PUT, string.Format( UriX, id ), new Obnenex.Http.Client.TextContent( Encode( data ) ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
      /// <summary>
      /// This is static because it runs in the base-constructor arguments before the request object
      /// exists. The encoded body is fixed at construction.
      /// </summary>
      static string Encode( User data ) {
         MyXml xml = new MyXml();
         User.Encode( data, xml.Root );
         return xml.WriteText( false );
      }
   }

   public class AddRequest : Request {
      /// <summary>
      /// Sends the same per-ID path and full User body as WriteRequest, but with POST.
      /// </summary>
      public AddRequest( Client client, int id, User data )
      : base( client, client.NewHttpRequest( Obnenex.Http.Methods.POST, string.Format( UriX, id ), new Obnenex.Http.Client.TextContent( Encode( data ) ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
      static string Encode( User data ) {
         MyXml xml = new MyXml();
         User.Encode( data, xml.Root );
         return xml.WriteText( false );
      }
   }

   public class DeleteRequest : Request {
      /// <summary>
      /// No body is sent. Only the ID in the path selects the user.
      /// </summary>
      public DeleteRequest( Client client, int id ) : base( client, client.NewHttpRequest( Obnenex.Http.Methods.DELETE, string.Format( UriX, id ) ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Response response = base.GetResponse( out catchedException ) ) {
            return StatusResponse.DecodeResponseStatus( response );
         }
      }
   }

}

}
}
}
