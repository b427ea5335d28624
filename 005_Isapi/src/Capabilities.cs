/*
 * Reads the device's security capability limits, three optional counts, from a GET-only resource
 * and maps them between XML and fields. Each count has a companion flag that records whether its
 * element was present. Decode sets the flags from the parse results and Encode writes only flagged
 * counts, so an object that was read can round-trip without gaining elements. Get builds a
 * GetRequest, which parses the body and returns either a typed response with the data or an error.
 */
using System;

using Obnenex;

namespace Isapi {
namespace Ipmd {
namespace Security {
public class Capabilities {
   /// Resource locator
   private const string Uri = "/ISAPI/Security/capabilities";
   /// XML tag to surround this class.
   public const string XmlTag = "SecurityCap";
   /// XML tag 'supportUserNums'
   private const string XmlTag_supportUserNums = "supportUserNums";
   /// XML tag 'userBondIpNums'
   private const string XmlTag_userBondIpNums = "userBondIpNums";
   /// XML tag 'userBondMacNums'
   private const string XmlTag_userBondMacNums = "userBondMacNums";

   /// \brief read-only fields ...
   public bool hasSupportUserNums = false; public int supportUserNums = 0;
   /// <summary>
   /// Read a count only when its has-flag is true. With the flag false the element was absent or
   /// unreadable, whatever number the count holds.
   /// </summary>
   public bool hasUserBondIpNums = false; public int userBondIpNums = 0;
   public bool hasUserBondMacNums = false; public int userBondMacNums = 0;

   /// Encode an instance of class Capabilities to an XML node.
   public static MyXmlNode Encode( Capabilities data, MyXmlNode node = null ) {
      if ( node == null ) node = new MyXmlNode( XmlTag );
      else node.Name = XmlTag;
      if ( data == null ) return node;
      // Example: with hasSupportUserNums true and supportUserNums 32, a supportUserNums element of
      // 32 is written. A false flag skips the element whatever the count is.
      if ( data.hasSupportUserNums ) node.WriteInt( string.Format( "/{0}", XmlTag_supportUserNums ), data.supportUserNums );
      if ( data.hasUserBondIpNums ) node.WriteInt( string.Format( "/{0}", XmlTag_userBondIpNums ), data.userBondIpNums );
      if ( data.hasUserBondMacNums ) node.WriteInt( string.Format( "/{0}", XmlTag_userBondMacNums ), data.userBondMacNums );
      return node;
   }

   /// Decode an XML node to an instance of class Capabilities.
   public static Capabilities Decode( MyXmlNode node ) {
      Capabilities data = null;
      if ( node != null && node.Name == XmlTag ) {
         data = new Capabilities();
         // Each flag takes TryGetInt's result, so it stays false whenever TryGetInt reports
         // failure for that element.
         data.hasSupportUserNums = node.TryGetInt( string.Format( "/{0}", XmlTag_supportUserNums ), out data.supportUserNums );
         data.hasUserBondIpNums = node.TryGetInt( string.Format( "/{0}", XmlTag_userBondIpNums ), out data.userBondIpNums );
         data.hasUserBondMacNums = node.TryGetInt( string.Format( "/{0}", XmlTag_userBondMacNums ), out data.userBondMacNums );
      }
      return data;
   }

   /// Get the SecurityCap
   public static Response Get( Client client ) { return new GetRequest( client ).GetResponse(); }

   // GetRequest //

   public class GetRequest : Request {
      public GetRequest( Client client ) : base( client, client.NewHttpRequest( Obnenex.Http.Methods.GET, Uri ) ) { }
      public override Isapi.Response GetResponse( out Exception catchedException ) {
         using ( Isapi.Response response = base.GetResponse( out catchedException ) ) {
            if ( !response.IsOK() ) return new Isapi.Response( response.Error );
            Capabilities data = Decode( (response as HttpResponse).Data.AsString() );
            // A body that does not parse as XML, or whose root is not SecurityCap, becomes an
            // INT_ISAPI_BAD_CONTENT error instead of a response with null data.
            if ( data == null ) return new Isapi.Response( new Error( Error.Codes.INT_ISAPI_BAD_CONTENT ) );
            return new Response( data );
         }
      }
      static Capabilities Decode( string text ) {
         MyXml xml = new MyXml();
         if ( !xml.ReadText( text ) ) return null;
         return Security.Capabilities.Decode( xml.Root );
      }
      // Response //
      public new class Response : Isapi.Response {
         private Capabilities _data = null;
         public Response( Capabilities data ) : base() { _data = data; }
         public Capabilities Data { get { return _data; } }
      }
   }

}

}
}
}
