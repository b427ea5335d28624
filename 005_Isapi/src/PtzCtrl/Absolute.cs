/*
 * Maps the absolute PTZ position (elevation, azimuth, zoom) to and from a PTZData XML node and
 * sends it to one channel with an HTTP PUT. Each value has its own has-flag: Encode writes only
 * the flagged values, and Decode sets each flag by whether that element could be read. Write
 * builds a WriteRequest, whose constructor serializes the data into the request body. Its
 * GetResponse then turns the device reply into a status response.
 */
using Obnenex;

namespace Isapi.PtzCtrl {
    public class Absolute {
		/// <summary>
		/// Formatted with the channel id, e.g. channel 2 gives /ISAPI/PTZCtrl/channels/2/absolute.
		/// </summary>
		private const string UriX                = "/ISAPI/PTZCtrl/channels/{0}/absolute";

		public const string XmlTag               = "PTZData";
		private const string XmlTag_AbsoluteHigh = "AbsoluteHigh";
		
		private const string XmlTag_elevation    = "AbsoluteHigh/elevation";
		private const string XmlTag_azimuth      = "AbsoluteHigh/azimuth";
		private const string XmlTag_absoluteZoom = "AbsoluteHigh/absoluteZoom";

        //--- Encode/Decode ----------------------------------------------------
        
		public static MyXmlNode Encode(Absolute data, MyXmlNode node = null) {
			// A node passed in by the caller is renamed to PTZData and filled in place; null data
			// yields just the empty element.
			if (node == null) {
				node = new MyXmlNode(Absolute.XmlTag);
				}
			else {   
				node.Name = Absolute.XmlTag;
				}

			if (data == null) {
				return node;
				}

			// Example: with only hasAzimuth set and azimuth 900, one azimuth element with value
			// 900 is written under AbsoluteHigh.
			if (data.hasElevation) node.WriteInt   (string.Format("/{0}", XmlTag_elevation), data.elevation);
			if (data.hasAzimuth  ) node.WriteInt   (string.Format("/{0}", XmlTag_azimuth  ), data.azimuth  );
			if (data.hasAbsoluteZoom  ) node.WriteInt   (string.Format("/{0}", XmlTag_absoluteZoom  ), data.absoluteZoom  );

			return node;
			}

		public static Absolute Decode(MyXmlNode node) {
			Absolute absolute = null;

			// A null node, or a node with any other name, gives null rather than an empty object.
			if (node != null && node.Name == Absolute.XmlTag) {
				absolute = new Absolute();

				absolute.hasElevation   = node.TryGetInt   (string.Format("/{0}", XmlTag_elevation), out absolute.elevation);
				absolute.hasAzimuth     = node.TryGetInt   (string.Format("/{0}", XmlTag_azimuth  ), out absolute.azimuth);
				absolute.hasAbsoluteZoom = node.TryGetInt   (string.Format("/{0}", XmlTag_absoluteZoom  ), out absolute.absoluteZoom);
				}

			return absolute;
			}   

		//--- HTTP requests --------------------------------
		public static Response Write(Client client, int channelId, Absolute data) {
			var request = new WriteRequest(client, channelId, data);
			return request.GetResponse();
			}

		//--- Data -------------------------------------------------------------

		public bool hasElevation = false;
		public int  elevation = 0;
		
		public bool hasAzimuth = false;
		public int  azimuth = 0;

		public bool hasAbsoluteZoom = false;
		public int  absoluteZoom = 0;
		
		//--- HTTP requests ----------------------------------------------------
        #region HTTP requests
        //----------------------------------------------------------------------

        public class WriteRequest : Request { public WriteRequest(
                Client client, int channelId, Absolute data
                ): base(
		        client,
		        client.NewHttpRequest(
		            Obnenex.Http.Methods.Put,
		            string.Format(Absolute.UriX, channelId),
                    new Obnenex.Http.Client.TextContent(Encode(data))
		            )
		        )
		        {
		        }

		    public override Response GetResponse(out System.Exception catchedException) {

                // The raw HTTP response is disposed once its body has been decoded, so the
                // returned status response holds only parsed data.
                using (var httpResponse = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(httpResponse);
                    }
		        }

		    #region imp
		    private static string Encode(Absolute data) {
                var xml = new MyXml();
				// Qualified because this nested Encode hides the outer overloads of the same name.
				Absolute.Encode(data, xml.Root);

				return xml.WriteText(false);
				}
		    #endregion
		    }
		#endregion
		}
    }
