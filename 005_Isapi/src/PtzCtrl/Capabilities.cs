/*
 * Reads the device's PTZ control capabilities, here only maxPTZChannleNum, with an HTTP GET and
 * decodes the PTZCtrlCap XML reply. Get builds a GetRequest. Its GetResponse checks the transport
 * result, parses the body, and returns either an error response or a nested Response carrying the
 * decoded object. Encode and Decode map the object to and from a node, with a has-flag recording
 * whether the value was present.
 */
using Obnenex;

namespace Isapi.PtzCtrl {
    public class Capabilities {
		private const string Uri                     = "/ISAPI/PTZCtrl/capabilities";

		public const string XmlTag                   = "PTZCtrlCap";
		private const string XmlTag_maxPTZChannleNum = "maxPTZChannleNum";

        //--- Encode/Decode ----------------------------------------------------
        
		public static MyXmlNode Encode(Capabilities data, MyXmlNode node = null) {
			if (node == null) {
				node = new MyXmlNode(Capabilities.XmlTag);
				}
			else {   
				node.Name = Capabilities.XmlTag;
				}

			if (data == null) {
				return node;
				}

			if (data.hasMaxPTZChannleNum) node.WriteInt   (string.Format("/{0}", XmlTag_maxPTZChannleNum), data.maxPTZChannleNum);

			return node;
			}

		public static Capabilities Decode(MyXmlNode node) {
			Capabilities capabilities = null;

			// A missing node, or a root with another name, yields null, which GetResponse reports
			// as a device malfunction.
			if (node != null && node.Name == Capabilities.XmlTag) {
				capabilities = new Capabilities();

				capabilities.hasMaxPTZChannleNum   = node.TryGetInt   (string.Format("/{0}", XmlTag_maxPTZChannleNum), out capabilities.maxPTZChannleNum);
				}

			return capabilities;
			}   

		//--- HTTP requests --------------------------------
		public static Response Get(Client client) {
			var request = new GetRequest(client);
			return request.GetResponse();
			}

		//--- Data -------------------------------------------------------------

		public bool hasMaxPTZChannleNum = false;
		public int  maxPTZChannleNum = 0;
		
		//--- HTTP requests ----------------------------------------------------
        #region HTTP requests
        //----------------------------------------------------------------------
        public class GetRequest : Request {
            public GetRequest(Client client) :
                base(client, client.NewHttpRequest(
                    Obnenex.Http.Methods.GET, Uri
                ))
            {
                    }

            public override Isapi.Response GetResponse(out System.Exception catchedException) {

                using (var httpResponse = base.GetResponse(out catchedException)) {
                    // A failed request passes its error through unchanged; the body is read only
                    // for OK responses.
                    if (!httpResponse.IsOK()) {
                        return new Isapi.Response(httpResponse.Error);
                        }

                    // The body is read as text before the using block disposes the HTTP response.
                    var decodedData = Decode((httpResponse as HttpResponse).Data.AsString());
                    if (decodedData == null) {
                        return new Isapi.Response(new Obnenex.Error(Obnenex.Error.Codes.DeviceMalfunction));
                        }

                    // Inside GetRequest, Response names the nested class below, so this creates
                    // the data-carrying result; callers must cast to GetRequest.Response to reach
                    // Data.
                    return new Response(decodedData);
                    }
                }

            #region imp
            private static Capabilities Decode(string text) {
                var xml = new MyXml();
                // Unparsable text returns null instead of throwing, so bad XML also ends up
                // reported as a device malfunction.
                if (!xml.ReadText(text)) {
                    return null;
                    }

                return Capabilities.Decode(xml.Root);
                    }

            public class Response : Isapi.Response {
                private Capabilities _data;
                public Response(Capabilities data) : base(null) {
                    _data = data;
                    }

                public Capabilities Data { get { return _data; } }
                }
            #endregion
            }
        #endregion
        }
    }
