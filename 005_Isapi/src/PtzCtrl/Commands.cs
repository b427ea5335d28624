using Obnenex;
using static Obnenex.Http;
using static Obnenex.Http.Client;
using HttpResponse = Obnenex.Http.Client.Response;

namespace Isapi.PtzCtrl {
    /// <summary>
    /// Convenience entry points that build request bodies and send them at once.
    /// </summary>
    public static class Commands {
        /// <summary>Performs a continuous movement on a PTZ device.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of the PTZ channel, and both pan and tilt moving speed should be specified for more precise PTZ instead of the unique ID only
        /// as specified by the URI.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        public static Response ContinuousMovePanTilt(Client client, int channelId, int pan, int tilt) {
            // Only pan and tilt are flagged, so zoom is left out of the body rather than sent as
            // 0.
            Continuous c = new Continuous();
            c.hasPan = true;
            c.pan = pan;
            c.hasTilt = true;
            c.tilt = tilt;
            return ContinuousMove(client, channelId, c);
        }
        public static Response ContinuousMoveZoom(Client client, int channelId, int zoom) {
            // Only zoom is flagged, so pan and tilt are not sent.
            Continuous c = new Continuous();
            c.hasZoom = true;
            c.zoom = zoom;
            return ContinuousMove(client, channelId, c);
        }
        public static Response ContinuousMove(Client client, int channelId, int pan, int tilt, int zoom) {
            Continuous c = new Continuous();
            c.hasPan = true;
            c.pan = pan;
            c.hasTilt = true;
            c.tilt = tilt;
            c.hasZoom = true;
            c.zoom = zoom;
            return ContinuousMove(client, channelId, c);
        }
        public static Response ContinuousMove(Client client, int channelId, Continuous data) {
            return (new Continuous.WriteRequest(client, channelId, data)).GetResponse();
        }

        /// <summary>Performs an absolute movement on a PTZ device.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of the PTZ channel, and both pan, tilt and zoom should be specified, or the defaulting value, '0' will be used.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        public static Response AbsoluteMovePanTilt(Client client, int channelId, int pan, int tilt) {
            // Pan and tilt map to azimuth and elevation; zoom is left out because its flag stays
            // false.
            Absolute d = new Absolute();
            d.hasAzimuth = true;
            d.azimuth = pan;
            d.hasElevation = true;
            d.elevation = tilt;
            return AbsoluteMove(client, channelId, d);
        }
        public static Response AbsoluteMoveZoom(Client client, int channelId, int zoom) {
            // Only the absolute zoom is flagged, so azimuth and elevation are not sent.
            Absolute d = new Absolute();
            d.hasAbsoluteZoom = true;
            d.absoluteZoom = zoom;
            return AbsoluteMove(client, channelId, d);
        }
        public static Response AbsoluteMove(Client client, int channelId, int pan, int tilt, int zoom) {
            Absolute d = new Absolute();
            d.hasAzimuth = true;
            d.azimuth = pan;
            d.hasElevation = true;
            d.elevation = tilt;
            d.hasAbsoluteZoom = true;
            d.absoluteZoom = zoom;
            return AbsoluteMove(client, channelId, d);
        }
        public static Response AbsoluteMove(Client client, int channelId, Absolute data) {
            return (new Absolute.WriteRequest(client, channelId, data)).GetResponse();
        }


        /// <summary>Gets a PTZ status based on its channel ID.</summary>
        /// <remarks>
        /// To get the current status of a PTZ device, especially the current pan, tilt and zoom values ( = current position) of the device, which can be used as the start position prior to a continues move action (that specifies both a direction and speed), so the PTZ device can try to move towards the final destination automatically.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        public static Response GetStatus(Client client, int channelId, out Status status) {
            // Status stays null on any failure, including a response that is not a
            // Status.GetRequest.Response.
            status = null;
            Response response = (new Status.GetRequest(client, channelId)).GetResponse();
            if (response != null) {
                Status.GetRequest.Response tResponse = response as Status.GetRequest.Response;
                if (tResponse != null) {
                    status = (tResponse).Data;
                }
            }
            return response;
        }

        /// <summary>Calls a PTZ preset defined.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of PTZ channel, and the unique ID of PTZ preset.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        public static Response GotoPreset(Client client, int channelId, string presetId) {
            // Sends a PUT with no body; presetId is put into the path as given, without escaping.
            return Client.GetStatusResponse(client.NewHttpRequest(Methods.Put, string.Format("/ISAPI/PTZCtrl/channels/{0}/presets/{1}/goto", channelId, presetId)));
        }

        /// <summary>Sets PTZ status information to a specific preset.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of preset, and each preset ID can be only used for once.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        public static Response SetPreset(Client client, int channelId, string presetId) {
            // Example: presetId "3" gives name "Preset3", enabled true.
            Preset data = new Preset { enabled = true, id = presetId, presetName = string.Format("Preset{0}", presetId) };
            return SetPreset(client, channelId, presetId, data);
        }
        public static Response SetPreset(Client client, int channelId, string presetId, Preset data) {
            return (new Preset.WriteRequest(client, channelId, presetId, data)).GetResponse();
        }

        /// <summary>Deletes a PTZ preset defined.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of PTZ channel, and the unique ID of PTZ preset.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        public static Response ClearPreset(Client client, int channelId, string presetId) {
            // Removes the preset at channel and presetId; it does not touch the home position.
            return (new Preset.DeleteRequest(client, channelId, presetId)).GetResponse();
        }

        /// <summary>Sets the home position of the PTZ device.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of PTZ channel.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        public static Response SetHomePosition(Client client, int channelId) {
            // PUT with no body stores the current position as home.
            return (new HomePosition.WriteRequest(client, channelId)).GetResponse();
        }

        /// <summary>Calls the home position of the PTZ device.</summary>
        /// <remarks>
        /// This request needs to be used together with the unique ID of PTZ channel.
        /// <para>This interface has been tested on ipNC_v3.1.3 build130419.</para>
        /// </remarks>
        public static Response GotoHomePosition(Client client, int channelId) {
            // Uses a separate URI ending in goto, so setting and calling home never share a
            // request.
            return (new HomePositionGoto.WriteRequest(client, channelId)).GetResponse();
        }

    }
}
