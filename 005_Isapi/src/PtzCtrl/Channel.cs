/*
 * Maps one PTZ channel between its PTZChannel XML element and a plain object, and moves that
 * element to or from the device over HTTP. Encode writes the object into a MyXmlNode and Decode
 * reads one back. Each optional number travels with a has flag, and each optional string with a
 * non-empty test, so only values that were read or set are written. Get, Write and Delete each
 * build a request object whose constructor forms the channel URI and, for Write, the XML body;
 * GetResponse then sends it and turns the reply into a typed result or a status. A channel read by
 * Get can be edited and passed to Write, because Decode sets the same flags that Encode checks.
 */
using System;
using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;
using HttpResponse = Obnenex.Http.Client.Response;

namespace Isapi.PtzCtrl {
    public class Channel {
        /// <summary>Returns a PTZ control channel resource based on its unique identifier.</summary>
        /// <remarks>
        /// These methods allow user to get, set and delete channel information.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        // URI definition
        private const string UriX = "/ISAPI/PTZCtrl/channels/{0}";

        // structure definition
        public const string XmlTag = "PTZChannel";

        // member definition
        private const string XmlTag_id = "id";
        /// <summary>
        /// Read by Decode and always written by Encode, so a channel read and written back
        /// carries its enabled state in the body.
        /// </summary>
        private const string XmlTag_enabled = "enabled";
        private const string XmlTag_videoInputID = "videoInputID";
        /// <summary>
        /// Pan and tilt max speed are decoded with their has flags, and Encode writes them only when
        /// the matching flag is set.
        /// </summary>
        private const string XmlTag_panMaxSpeed = "panMaxSpeed";
        private const string XmlTag_tiltMaxSpeed = "tiltMaxSpeed";
        private const string XmlTag_presetSpeed = "presetSpeed";
        private const string XmlTag_autoPatrolSpeed = "autoPatrolSpeed";
        private const string XmlTag_keyBoardControlSpeed = "keyBoardControlSpeed";
        private const string XmlTag_controlProtocol = "controlProtocol";
        private const string XmlTag_controlAddress = "controlAddress";
        /// <summary>
        /// Read and written relative to controlAddress, as /controlAddress/enabled, so it does not
        /// collide with the channel's own enabled element of the same name.
        /// </summary>
        private const string XmlTag_controlAddressEnabled = "enabled";
        private const string XmlTag_controlAddressAddress = "Address";
        private const string XmlTag_defaultPresetID = "defaultPresetID";
        /// <summary>
        /// Parent element of the serial settings; its five children are written and read only as a
        /// group, guarded by hasPTZRs485Para.
        /// </summary>
        private const string XmlTag_PTZRs485Para = "PTZRs485Para";
        private const string XmlTag_PTZRs485ParaBaudRate = "baudRate";
        private const string XmlTag_PTZRs485ParaDataBits = "dataBits";
        private const string XmlTag_PTZRs485ParaParityType = "parityType";
        private const string XmlTag_PTZRs485ParaStopBits = "stopBits";
        private const string XmlTag_PTZRs485ParaFlowCtrl = "flowCtrl";

        // Required, int, box attribute of ch which is a integer.
        public int id;

        // Required, boolean, whether to enable PTZ
        public bool enabled;

        // Required, int, box attribute of channel which is a integer.
        public int videoInputID;

        // Optional, int, dome speed in pan direction, it is the default speed of pan when performing the command for controlling general pan movement.
        // This node is not supported in 3rd party protocol.
        public bool hasPanMaxSpeed = false;
        public int panMaxSpeed = 0;

        // Optional, int, dome speed in tilt direction, it is the default speed of tilt when performing the command for controlling general tilt movement.
        // This node is not supported in 3rd party protocol.
        public bool hasTiltMaxSpeed = false;
        public int tiltMaxSpeed = 0;

        // Optional, int, 1-100, speed of calling a preset.
        public bool hasPresetSpeed = false;
        /// <summary>
        /// As with the other speeds, setting the value alone changes nothing on the wire; Encode
        /// sends it only when the matching has flag is true.
        /// </summary>
        public int presetSpeed = 0;

        // Optional, int, 1-40, speed of calling an auto patrol, such as scan, frame scan, auto scan, track patrol
        public bool hasAutoPatrolSpeed = false;
        public int autoPatrolSpeed = 0;

        // Optional, int, 1-100, speed of keyboard control
        public bool hasKeyBoardControlSpeed = false;
        public int keyBoardControlSpeed = 0;

        // Optional, string
        public string controlProtocol = null;
        /// <summary>
        /// Decode sets this when a controlAddress child exists. When it is true, Encode writes both
        /// the enabled and Address children; when it is false, the two fields below are left out.
        /// </summary>
        public bool hasControlAddress = false;
        public bool controlAddressEnabled = false;
        public string controlAddressAddress = null;

        // Optional, string, default preset
        public string defaultPresetID = null;
        /// <summary>
        /// Decode sets this when a PTZRs485Para child exists, and Encode writes all five fields
        /// below together only when it is true.
        /// </summary>
        public bool hasPTZRs485Para = false;
        public int PTZRs485ParaBaudRate = 0;
        public int PTZRs485ParaDataBits = 0;
        public string PTZRs485ParaParityType = null;
        public string PTZRs485ParaStopBits = null;
        public string PTZRs485ParaFlowCtrl = null;
        //*********
        #region DO NOT MODIFY ANY CODE IN THIS REGION.

        //
        // Encodes/decodes xml data structure.
        //
        public static Obnenex.MyXmlNode Encode(Channel data, Obnenex.MyXmlNode node = null) {
            //
            if (node == null) {
                // With no node given, a fresh element is built; Channels.Encode relies on this
                // form for each list item.
                node = new Obnenex.MyXmlNode(XmlTag);
            } else {
                // A caller's node, such as the root of a new MyXml, is renamed so the document
                // root becomes PTZChannel.
                node.Name = XmlTag;
            }
            //
            if (data == null) {
                // A null channel yields an empty PTZChannel element rather than null.
                return node;
            }

            // Id, enabled and videoInputID are always written, so an unset value goes out as 0 or false.
            node.WriteInt(string.Format("/{0}", XmlTag_id), data.id);
            // Booleans go out as lowercase true or false, because bool.ToString gives True or
            // False.
            node.WriteString(string.Format("/{0}", XmlTag_enabled), data.enabled.ToString().ToLower());
            node.WriteInt(string.Format("/{0}", XmlTag_videoInputID), data.videoInputID);
            //
            if (data.hasPanMaxSpeed)
                node.WriteInt(string.Format("/{0}", XmlTag_panMaxSpeed), data.panMaxSpeed);
            if (data.hasTiltMaxSpeed)
                node.WriteInt(string.Format("/{0}", XmlTag_tiltMaxSpeed), data.tiltMaxSpeed);
            if (data.hasPresetSpeed)
                node.WriteInt(string.Format("/{0}", XmlTag_presetSpeed), data.presetSpeed);
            if (data.hasAutoPatrolSpeed)
                node.WriteInt(string.Format("/{0}", XmlTag_autoPatrolSpeed), data.autoPatrolSpeed);
            if (data.hasKeyBoardControlSpeed)
                node.WriteInt(string.Format("/{0}", XmlTag_keyBoardControlSpeed), data.keyBoardControlSpeed);
            //
            if (!string.IsNullOrEmpty(data.controlProtocol))
                node.WriteString(string.Format("/{0}", XmlTag_controlProtocol), data.controlProtocol);
            // The flag alone decides; both children are written with whatever the two fields hold
            // at that moment.
            if (data.hasControlAddress) {
                node.WriteString(string.Format("/{0}/{1}", XmlTag_controlAddress, XmlTag_controlAddressEnabled), data.controlAddressEnabled.ToString().ToLower());
                node.WriteString(string.Format("/{0}/{1}", XmlTag_controlAddress, XmlTag_controlAddressAddress), data.controlAddressAddress);
            }
            // Like controlProtocol, defaultPresetID has no has flag: null and empty both mean the
            // element is left out.
            if (!string.IsNullOrEmpty(data.defaultPresetID))
                node.WriteString(string.Format("/{0}", XmlTag_defaultPresetID), data.defaultPresetID);
            //
            if (data.hasPTZRs485Para) {
                // The two integers and three strings are sent together, so a value still at its
                // default, 0 or null, is passed to the writer as it stands.
                node.WriteInt(string.Format("/{0}/{1}", XmlTag_PTZRs485Para, XmlTag_PTZRs485ParaBaudRate), data.PTZRs485ParaBaudRate);
                node.WriteInt(string.Format("/{0}/{1}", XmlTag_PTZRs485Para, XmlTag_PTZRs485ParaDataBits), data.PTZRs485ParaDataBits);
                node.WriteString(string.Format("/{0}/{1}", XmlTag_PTZRs485Para, XmlTag_PTZRs485ParaParityType), data.PTZRs485ParaParityType);
                node.WriteString(string.Format("/{0}/{1}", XmlTag_PTZRs485Para, XmlTag_PTZRs485ParaStopBits), data.PTZRs485ParaStopBits);
                node.WriteString(string.Format("/{0}/{1}", XmlTag_PTZRs485Para, XmlTag_PTZRs485ParaFlowCtrl), data.PTZRs485ParaFlowCtrl);
            }
            //
            return node;
        }
        /// <summary>
        /// Returns null when node is null or its name is not PTZChannel, for example a
        /// PTZChannelList root. GetRequest turns that null into a General error.
        /// </summary>
        public static Channel Decode(Obnenex.MyXmlNode node) {
            Channel data = null;
            //
            if ((node != null) && (node.Name == XmlTag)) {
                data = new Channel();
                //
                node.TryGetInt(string.Format("/{0}", XmlTag_id), out data.id);
                // The results of these reads are ignored, so a missing id, enabled or videoInputID
                // does not fail decoding. Because an out argument is always assigned by the
                // callee, each field ends up with whatever TryGet leaves there, not its
                // initializer.
                node.TryGetBool(string.Format("/{0}", XmlTag_enabled), out data.enabled);
                node.TryGetInt(string.Format("/{0}", XmlTag_videoInputID), out data.videoInputID);
                // Each has flag is the TryGetInt result, so a speed present in the reply is
                // written back by Encode and an absent one is not.
                data.hasPanMaxSpeed = node.TryGetInt(string.Format("/{0}", XmlTag_panMaxSpeed), out data.panMaxSpeed);
                data.hasTiltMaxSpeed = node.TryGetInt(string.Format("/{0}", XmlTag_tiltMaxSpeed), out data.tiltMaxSpeed);
                data.hasPresetSpeed = node.TryGetInt(string.Format("/{0}", XmlTag_presetSpeed), out data.presetSpeed);
                data.hasAutoPatrolSpeed = node.TryGetInt(string.Format("/{0}", XmlTag_autoPatrolSpeed), out data.autoPatrolSpeed);
                data.hasKeyBoardControlSpeed = node.TryGetInt(string.Format("/{0}", XmlTag_keyBoardControlSpeed), out data.keyBoardControlSpeed);
                node.TryGetString(string.Format("/{0}", XmlTag_controlProtocol), out data.controlProtocol);
                // The presence of the child, not its contents, sets hasControlAddress; its enabled
                // and Address values are then read relative to that child.
                MyXmlNode childControlAddress = node.GetChild(XmlTag_controlAddress);
                data.hasControlAddress = (childControlAddress != null);
                if (data.hasControlAddress) {
                    childControlAddress.TryGetBool(string.Format("/{0}", XmlTag_controlAddressEnabled), out data.controlAddressEnabled);
                    childControlAddress.TryGetString(string.Format("/{0}", XmlTag_controlAddressAddress), out data.controlAddressAddress);
                }
                node.TryGetString(string.Format("/{0}", XmlTag_defaultPresetID), out data.defaultPresetID);
                MyXmlNode childPTZRs485Para = node.GetChild(XmlTag_PTZRs485Para);
                data.hasPTZRs485Para = (childPTZRs485Para != null);
                if (data.hasPTZRs485Para) {
                    childPTZRs485Para.TryGetInt(string.Format("/{0}", XmlTag_PTZRs485ParaBaudRate), out data.PTZRs485ParaBaudRate);
                    childPTZRs485Para.TryGetInt(string.Format("/{0}", XmlTag_PTZRs485ParaDataBits), out data.PTZRs485ParaDataBits);
                    childPTZRs485Para.TryGetString(string.Format("/{0}", XmlTag_PTZRs485ParaParityType), out data.PTZRs485ParaParityType);
                    childPTZRs485Para.TryGetString(string.Format("/{0}", XmlTag_PTZRs485ParaStopBits), out data.PTZRs485ParaStopBits);
                    childPTZRs485Para.TryGetString(string.Format("/{0}", XmlTag_PTZRs485ParaFlowCtrl), out data.PTZRs485ParaFlowCtrl);
                }
            }
            return data;
        }
        //
        #endregion
        //*********
        //
        // << GET XML FROM DEVICE FUNCTIONS >>
        //
        public static Response Get(Client client, int channelId) {
            // On success the result is a GetRequest.Response whose Data holds the channel; callers
            // reach it by a cast, as Commands.GetStatus does for Status.
            return (new GetRequest(client, channelId)).GetResponse();
        }
        public class GetRequest : Request {
            /// <summary>
            /// The URI is formed here from channelId, so 1 gives /ISAPI/PTZCtrl/channels/1; no body
            /// is sent.
            /// </summary>
            public GetRequest(Client client, int channelId) : base(client, client.NewHttpRequest(Methods.Get, string.Format(Channel.UriX, channelId))) {
            }
            public override Isapi.Response GetResponse(out Exception catchedException) {
                // The raw reply is disposed when this block ends, so each result carries only the
                // error or the decoded Channel, not the reply.
                using (Isapi.Response response = base.GetResponse(out catchedException)) {
                    // A failed request keeps the device's error and its body is not parsed.
                    if (!response.IsOK()) {
                        return new Isapi.Response(response.Error);
                    }
                    Channel value = Decode((response as HttpResponse).Data.AsString());
                    // Unparsable XML and a root other than PTZChannel both end here as a General
                    // error with no further detail.
                    if (value == null) {
                        return new Isapi.Response(new Error(Error.Codes.General, null, null));
                    }
                    //
                    return new Response(value);
                }
            }
            //
            private static Channel Decode(string text) {
                MyXml xml = new MyXml();
                if (!xml.ReadText(text)) {
                    return null;
                }
                // The Channel qualifier is required: inside GetRequest, the name Decode finds the
                // string overload first, and a MyXmlNode argument does not fit it.
                return Channel.Decode(xml.Root);
            }
            //
            public new class Response : Isapi.Response {
                private Channel _data;
                /// <summary>
                /// Passes null to the base, where the failure paths pass an Error.
                /// </summary>
                public Response(Channel data) : base(null) {
                    _data = data;
                }
                public Channel Data {
                    get { return _data; }
                }
            }
        }
        //
        // << WRITE XML TO DEVICE FUNCTIONS >>
        //
        public static Response Write(Client client, int channelId, Channel data) {
            // Returns the status result from WriteRequest; no channel is read back.
            return (new WriteRequest(client, channelId, data)).GetResponse();
        }
        /// <summary>
        /// The body is encoded while the request is constructed, so changes made to data after that
        /// are not sent; the verb is PUT to the channel URI.
        /// </summary>
        public class WriteRequest : Request {
            public WriteRequest(Client client, int channelId, Channel data)
                                : base(client, client.NewHttpRequest(Methods.Put, string.Format(Channel.UriX, channelId), new TextContent(Encode(data)))) {
            }
            /// <summary>
            /// The reply is reduced to a status result by StatusResponse.DecodeResponseStatus.
            /// </summary>
            public override Response GetResponse(out Exception catchedException) {
                using (Response response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }
            /// <summary>
            /// Because this Encode is nested in WriteRequest, the constructor's unqualified call
            /// binds here and gets text. The Channel qualifier inside reaches the XML overload
            /// instead of recursing.
            /// </summary>
            private static string Encode(Channel data) {
                MyXml xml = new MyXml();
                Channel.Encode(data, xml.Root);
                return xml.WriteText(false);
            }
        }
        //
        // << DELETE ON DEVICE FUNCTIONS >>
        //
        public static Response Delete(Client client, int channelId) {
            return (new DeleteRequest(client, channelId)).GetResponse();
        }
        /// <summary>
        /// Sends a DELETE to the same channel URI with no body; the reply is reduced to a status
        /// result, as in Write.
        /// </summary>
        public class DeleteRequest : Request {
            public DeleteRequest(Client client, int channelId)
                                : base(client, client.NewHttpRequest(Methods.Delete, string.Format(Channel.UriX, channelId))) {
            }
            public override Response GetResponse(out Exception catchedException) {
                using (Response response = base.GetResponse(out catchedException)) {
                    return StatusResponse.DecodeResponseStatus(response);
                }
            }
        }
        //
    }
}
