/*
 * Moves streaming-channel settings between the driver's variable tree and a device reached through
 * ISAPI requests, in both directions. On the write path, a static callback first stores the new
 * value in its variable. It then finds the owning IsapiDriver through variable.Root.Tag and calls
 * an instance writer. Unless write-behind is active, that writer gathers the changed channel
 * variables into ISAPI channel objects, clears their modified flags and sends a write request,
 * returning the response's Error. On the read path, ReceivedIsapiStreamingChannel flattens one
 * device channel into path/value pairs keyed by the channel id and hands them to
 * ReceivedParamValues. The Collect helpers return null when only modified data was asked for and
 * nothing changed, and the writers then send nothing and return a null Error.
 */
using System;
using System.Collections.Generic;
using Isapi;
using NetUtils;
using Obnenex;

namespace GARTETRO
{
    #region Flow/functions

    public partial class IsapiDriver : Driver
    {
        #region Parse/compose IsapiStreamingChannel

        /// <summary>
        /// Static write callback for the whole channel list. If variable.Root.Tag is not an
        /// IsapiDriver, the `as` cast yields null and the call throws a NullReferenceException.
        /// That exception is caught and returned through catchedException with a result of false.
        /// The result is true only when Error.IsOK accepts the Error returned by the instance
        /// writer; any exception from Assign or the write also gives false.
        /// </summary>
        static private bool WriteIsapiStreamingChannels(Variable variable, Obnenex.Value value, out Exception catchedException)
        {
            catchedException = null;
            bool succeeded = false;
            try
            {
                // The new value is stored before the driver is reached, so it is already in the
                // variable when the instance writer gathers the channel variables to send. If the
                // write later fails, the assigned value stays in the variable.
                variable.Value.Assign(value);
                succeeded = Error.IsOK((variable.Root.Tag as IsapiDriver).WriteIsapiStreamingChannels(out catchedException));
            }
            catch (Exception ex)
            {
                catchedException = ex;
            }
            return succeeded;
        }

        /// <summary>
        /// Overload for callers that do not need the exception; it is discarded and only the Error
        /// is returned.
        /// </summary>
        private Error WriteIsapiStreamingChannels(List<Variable> results = null)
        {
            Exception catchedException;
            return WriteIsapiStreamingChannels(out catchedException, results);
        }

        /// <summary>
        /// Returns a null Error in three cases: write-behind is active, nothing was modified, or
        /// GetResponse returned no response. In the last case catchedException may still carry the
        /// failure reported by GetResponse. Any exception thrown inside the method becomes an
        /// IOError, with the exception stored in catchedException.
        /// </summary>
        private Error WriteIsapiStreamingChannels(out Exception catchedException, List<Variable> results = null)
        {
            Error error = null;
            catchedException = null;
            try
            {
                // In write-behind mode nothing is collected or sent here. Because collection is
                // skipped, the modified flags are left as they are.
                if (!IsWriteBehind())
                {
                    // The modified flags are cleared as part of collection, before the request is
                    // sent, not after a successful response. The optional results list is passed
                    // through to the collector unchanged.
                    var isapiStreamingChannels = CollectIsapiStreamingChannels(
                        modifiedOnly: true, clearModified: true, results: results);

                    // A null result means modifiedOnly was set and no channel variable reported a
                    // change, so no request is made.
                    if (isapiStreamingChannels != null)
                    {
                        // The request carries the whole channel list, not only the changed
                        // channels. If GetResponse gives back null, error stays null and the only
                        // trace of the failure is what GetResponse put in catchedException.
                        var response = new Isapi.Ipmd.Streaming.Channels.WriteRequest(GetClient(),
                            isapiStreamingChannels).GetResponse(out catchedException);
                        if (response != null)
                        {
                            // The Error is read before Dispose. Any exception Dispose throws is
                            // swallowed, so it cannot replace the error already taken from the
                            // response.
                            error = response.Error;
                            try
                            {
                                response.Dispose();
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from collection, request creation or GetResponse all end here.
                catchedException = ex;
                // Every exception is mapped to the same IOError code, whatever its type; the
                // exception itself is the only detail kept.
                error = new Error(Error.Codes.IOError);
            }
            return error;
        }

        /// <summary>
        /// Reads all channels through the static overload, passing this driver. The out exception
        /// is dropped, so a read failure is invisible to the caller.
        /// </summary>
        private void ReadIsapiStreamingChannels()
        {
            Exception catchedException;
            ReadIsapiStreamingChannels(this, out catchedException);
        }

        /// <summary>
        /// Turns one device channel into (parameter path, text value) pairs. Each path is built
        /// with string.Format from a ParamPath_StreamingChannelsX… format and the channel id. An
        /// empty id or a null channel returns at once without reporting anything.
        /// </summary>
        private void ReceivedIsapiStreamingChannel(string id, Isapi.Ipmd.Streaming.Channel isapiStreamingChannel,
            List<Variable> results = null, bool includeDefinitions = false)
        {
            if (string.IsNullOrEmpty(id) || isapiStreamingChannel == null)
            {
                return;
            }

            // Each field is added inside its own try block, so an exception while reading one
            // field drops only that pair. For example, if transport.controlProtocolList is null,
            // the NullReferenceException at the streamingTransport entry is caught and the
            // remaining transport fields are still reported.
            List<KeyValuePair<string, string>> parameterValues = new List<KeyValuePair<string, string>>();
            try
            {
                // The path uses the id argument, but the value is the channel's own id field. The
                // two can differ, and a null field is added as a null value.
                parameterValues.Add(new KeyValuePair<string, string>(
                    string.Format(ParamPath_StreamingChannelsXId, id), isapiStreamingChannel.id));
            }
            catch { }
            try
            {
                parameterValues.Add(new KeyValuePair<string, string>(
                    string.Format(ParamPath_StreamingChannelsXChannelName, id), isapiStreamingChannel.channelName));
            }
            catch { }
            try
            {
                parameterValues.Add(new KeyValuePair<string, string>(
                    string.Format(ParamPath_StreamingChannelsXEnabled, id), isapiStreamingChannel.enabled.ToString()));
            }
            catch { }

            // A null transport skips the whole transport group, including the unicast, multicast
            // and security sub-groups below it.
            if (isapiStreamingChannel.transport != null)
            {
                try
                {
                    // Optional numeric fields are reported only when their has… flag is set, so a
                    // value the flag does not mark as present never reaches ReceivedParamValues.
                    if (isapiStreamingChannel.transport.hasMaxPacketSize)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportMaxPacketSize, id), isapiStreamingChannel.transport.maxPacketSize.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.transport.hasAudioPacketLength)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportAudioPacketLength, id), isapiStreamingChannel.transport.audioPacketLength.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.transport.hasAudioInboundPacketLength)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportAudioInboundPacketLength, id), isapiStreamingChannel.transport.audioInboundPacketLength.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.transport.hasAudioInboundPortNo)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportAudioInboundPortNo, id), isapiStreamingChannel.transport.audioInboundPortNo.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.transport.hasVideoSourcePortNo)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportVideoSourcePortNo, id), isapiStreamingChannel.transport.videoSourcePortNo.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.transport.hasAudioSourcePortNo)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportAudioSourcePortNo, id), isapiStreamingChannel.transport.audioSourcePortNo.ToString()));
                    }
                }
                catch { }
                try
                {
                    // This pair has no null check. It relies on the surrounding try when
                    // controlProtocolList is null, and a null streamingTransport is added as a
                    // null value.
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXTransportControlProtocolListStreamingTransport, id), isapiStreamingChannel.transport.controlProtocolList.streamingTransport));
                }
                catch { }
                // The unicast enabled state is always reported when the unicast object exists. Its
                // string fields are reported only when they are non-empty.
                if (isapiStreamingChannel.transport.unicast != null)
                {
                    try
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportUnicastEnabled, id), isapiStreamingChannel.transport.unicast.enabled.ToString()));
                    }
                    catch { }
                    try
                    {
                        if (!string.IsNullOrEmpty(isapiStreamingChannel.transport.unicast.interfaceID))
                        {
                            parameterValues.Add(new KeyValuePair<string, string>(
                                string.Format(ParamPath_StreamingChannelsXTransportUnicastInterfaceID, id), isapiStreamingChannel.transport.unicast.interfaceID));
                        }
                    }
                    catch { }
                    try
                    {
                        if (!string.IsNullOrEmpty(isapiStreamingChannel.transport.unicast.rtpTransportType))
                        {
                            parameterValues.Add(new KeyValuePair<string, string>(
                                string.Format(ParamPath_StreamingChannelsXTransportUnicastRtpTransportType, id), isapiStreamingChannel.transport.unicast.rtpTransportType));
                        }
                    }
                    catch { }
                }
                // Multicast follows the same pattern: enabled is always reported, strings only
                // when non-empty, and numbers only when their has… flag is set.
                if (isapiStreamingChannel.transport.multicast != null)
                {
                    try
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportMulticastEnabled, id), isapiStreamingChannel.transport.multicast.enabled.ToString()));
                    }
                    catch { }
                    try
                    {
                        if (isapiStreamingChannel.transport.multicast.hasUserTriggerThreshold)
                        {
                            parameterValues.Add(new KeyValuePair<string, string>(
                                string.Format(ParamPath_StreamingChannelsXTransportMulticastUserTriggerThreshold, id), isapiStreamingChannel.transport.multicast.userTriggerThreshold.ToString()));
                        }
                    }
                    catch { }
                    try
                    {
                        if (!string.IsNullOrEmpty(isapiStreamingChannel.transport.multicast.destIPAddress))
                        {
                            parameterValues.Add(new KeyValuePair<string, string>(
                                string.Format(ParamPath_StreamingChannelsXTransportMulticastDestIPAddress, id), isapiStreamingChannel.transport.multicast.destIPAddress));
                        }
                    }
                    catch { }
                    try
                    {
                        if (isapiStreamingChannel.transport.multicast.hasVideoDestPortNo)
                        {
                            parameterValues.Add(new KeyValuePair<string, string>(
                                string.Format(ParamPath_StreamingChannelsXTransportMulticastVideoDestPortNo, id), isapiStreamingChannel.transport.multicast.videoDestPortNo.ToString()));
                        }
                    }
                    catch { }
                    try
                    {
                        if (isapiStreamingChannel.transport.multicast.hasAudioDestPortNo)
                        {
                            parameterValues.Add(new KeyValuePair<string, string>(
                                string.Format(ParamPath_StreamingChannelsXTransportMulticastAudioDestPortNo, id), isapiStreamingChannel.transport.multicast.audioDestPortNo.ToString()));
                        }
                    }
                    catch { }
                    try
                    {
                        if (!string.IsNullOrEmpty(isapiStreamingChannel.transport.multicast.destIPv6Address))
                        {
                            parameterValues.Add(new KeyValuePair<string, string>(
                                string.Format(ParamPath_StreamingChannelsXTransportMulticastDestIPv6Address, id), isapiStreamingChannel.transport.multicast.destIPv6Address));
                        }
                    }
                    catch { }
                    try
                    {
                        if (isapiStreamingChannel.transport.multicast.hasTtl)
                        {
                            parameterValues.Add(new KeyValuePair<string, string>(
                                string.Format(ParamPath_StreamingChannelsXTransportMulticastTtl, id), isapiStreamingChannel.transport.multicast.ttl.ToString()));
                        }
                    }
                    catch { }
                }
                // Security contributes a single pair, its enabled state, and only when the
                // security object is present.
                if (isapiStreamingChannel.transport.security != null)
                {
                    try
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXTransportSecurityEnabled, id), isapiStreamingChannel.transport.security.enabled.ToString()));
                    }
                    catch { }
                }
            }

            // A null video object skips every video field.
            if (isapiStreamingChannel.video != null)
            {
                try
                {
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXVideoEnabled, id), isapiStreamingChannel.video.enabled.ToString()));
                }
                catch { }
                try
                {
                    // The input channel id and the codec type are added without an emptiness
                    // check, unlike videoScanType below, so a null string is reported as a null
                    // value.
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXVideoVideoInputChannelID, id), isapiStreamingChannel.video.videoInputChannelID));
                }
                catch { }
                try
                {
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXVideoVideoCodecType, id), isapiStreamingChannel.video.videoCodecType));
                }
                catch { }
                try
                {
                    if (!string.IsNullOrEmpty(isapiStreamingChannel.video.videoScanType))
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoVideoScanType, id), isapiStreamingChannel.video.videoScanType));
                    }
                }
                catch { }
                try
                {
                    // Width and height have no has… flag and are reported whenever video is
                    // present.
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXVideoVideoResolutionWidth, id), isapiStreamingChannel.video.videoResolutionWidth.ToString()));
                }
                catch { }
                try
                {
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXVideoVideoResolutionHeight, id), isapiStreamingChannel.video.videoResolutionHeight.ToString()));
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasVideoPositionX)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoVideoPositionX, id), isapiStreamingChannel.video.videoPositionX.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasVideoPositionY)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoVideoPositionY, id), isapiStreamingChannel.video.videoPositionY.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (!string.IsNullOrEmpty(isapiStreamingChannel.video.videoQualityControlType))
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoVideoQualityControlType, id), isapiStreamingChannel.video.videoQualityControlType));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasConstantBitRate)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoConstantBitRate, id), isapiStreamingChannel.video.constantBitRate.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasFixedQuality)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoFixedQuality, id), isapiStreamingChannel.video.fixedQuality.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasVbrUpperCap)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoVbrUpperCap, id), isapiStreamingChannel.video.vbrUpperCap.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasVbrLowerCap)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoVbrLowerCap, id), isapiStreamingChannel.video.vbrLowerCap.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasMaxFrameRate)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoMaxFrameRate, id), isapiStreamingChannel.video.maxFrameRate.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasKeyFrameInterval)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoKeyFrameInterval, id), isapiStreamingChannel.video.keyFrameInterval.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasRotationDegree)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoRotationDegree, id), isapiStreamingChannel.video.rotationDegree.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasMirrorEnabled)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoMirrorEnabled, id), isapiStreamingChannel.video.mirrorEnabled.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (!string.IsNullOrEmpty(isapiStreamingChannel.video.snapShotImageType))
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoSnapShotImageType, id), isapiStreamingChannel.video.snapShotImageType));
                    }
                }
                catch { }
                try
                {
                    if (!string.IsNullOrEmpty(isapiStreamingChannel.video.Mpeg4Profile))
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoMpeg4Profile, id), isapiStreamingChannel.video.Mpeg4Profile));
                    }
                }
                catch { }
                try
                {
                    if (!string.IsNullOrEmpty(isapiStreamingChannel.video.H264Profile))
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoH264Profile, id), isapiStreamingChannel.video.H264Profile));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasGovLength)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoGovLength, id), isapiStreamingChannel.video.GovLength.ToString()));
                    }
                }
                catch { }
                // SVCenabled is reported without a presence flag, unlike the neighbouring optional
                // fields.
                try
                {
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXVideoSVCenabled, id), isapiStreamingChannel.video.SVCenabled.ToString()));
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.video.hasSmoothing)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXVideoSmoothing, id), isapiStreamingChannel.video.smoothing.ToString()));
                    }
                }
                catch { }
            }

            // A null audio object skips every audio field.
            if (isapiStreamingChannel.audio != null)
            {
                try
                {
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXAudioEnabled, id), isapiStreamingChannel.audio.enabled.ToString()));
                }
                catch { }
                try
                {
                    // The input channel id and the compression type are added unconditionally.
                    // Only the inbound compression type is checked for emptiness.
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXAudioAudioInputChannelID, id), isapiStreamingChannel.audio.audioInputChannelID));
                }
                catch { }
                try
                {
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXAudioAudioCompressionType, id), isapiStreamingChannel.audio.audioCompressionType));
                }
                catch { }
                try
                {
                    if (!string.IsNullOrEmpty(isapiStreamingChannel.audio.audioInboundCompressionType))
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXAudioAudioInboundCompressionType, id), isapiStreamingChannel.audio.audioInboundCompressionType));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.audio.hasAudioBitRate)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXAudioAudioBitRate, id), isapiStreamingChannel.audio.audioBitRate.ToString()));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.audio.hasAudioSamplingRate)
                    {
                        // The sampling rate is the one value in this method that is formatted
                        // through ValueString.DoubleToString, with the arguments 3 and '.', rather
                        // than ToString.
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXAudioAudioSamplingRate, id), ValueString.DoubleToString(isapiStreamingChannel.audio.audioSamplingRate, 3, '.')));
                    }
                }
                catch { }
                try
                {
                    if (isapiStreamingChannel.audio.hasAudioResolution)
                    {
                        parameterValues.Add(new KeyValuePair<string, string>(
                            string.Format(ParamPath_StreamingChannelsXAudioAudioResolution, id), isapiStreamingChannel.audio.audioResolution.ToString()));
                    }
                }
                catch { }
            }
            // CABAC and the sub-stream recording status belong to the channel itself. They are
            // reported even when transport, video and audio are all null.
            try
            {
                if (isapiStreamingChannel.hasEnableCABAC)
                {
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXEnableCABAC, id), isapiStreamingChannel.enableCABAC.ToString()));
                }
            }
            catch { }
            try
            {
                if (isapiStreamingChannel.hasSubStreamRecStatus)
                {
                    parameterValues.Add(new KeyValuePair<string, string>(
                        string.Format(ParamPath_StreamingChannelsXSubStreamRecStatus, id), isapiStreamingChannel.subStreamRecStatus.ToString()));
                }
            }
            catch { }

            // The collected pairs are passed on only when at least one was added. results and
            // includeDefinitions go to ReceivedParamValues unchanged.
            if (parameterValues.Count > 0)
            {
                ReceivedParamValues(parameterValues, results, includeDefinitions);
            }
        }

        /// <summary>
        /// Static write callback for a single channel. The channel id comes from
        /// TryParseIsapiStreamingChannelVariable. If no id can be derived, it returns false, but
        /// the value assigned just before is kept in the variable and nothing is sent.
        /// </summary>
        static private bool WriteIsapiStreamingChannel(Variable variable, Obnenex.Value value, out Exception catchedException)
        {
            catchedException = null;
            bool succeeded = false;
            try
            {
                variable.Value.Assign(value);
                string id;
                if (!TryParseIsapiStreamingChannelVariable(variable, out id))
                {
                    return false;
                }
                // As in the list callback, a Root.Tag that is not an IsapiDriver makes this line
                // throw. The exception is caught and returned with a result of false.
                succeeded = Error.IsOK((variable.Root.Tag as IsapiDriver).WriteIsapiStreamingChannel(id, out catchedException));
            }
            catch (Exception ex)
            {
                catchedException = ex;
            }
            return succeeded;
        }

        /// <summary>
        /// Overload for callers that do not need the exception; it is discarded and only the Error
        /// is returned.
        /// </summary>
        private Error WriteIsapiStreamingChannel(string id, List<Variable> results = null)
        {
            Exception catchedException;
            return WriteIsapiStreamingChannel(id, out catchedException, results);
        }

        /// <summary>
        /// Writes one channel, chosen by id. It gives a null Error in the same cases as the list
        /// writer: write-behind, no modification, or no response.
        /// </summary>
        private Error WriteIsapiStreamingChannel(string id, out Exception catchedException, List<Variable> results = null)
        {
            Error error = null;
            catchedException = null;
            try
            {
                if (!IsWriteBehind())
                {
                    // Collection runs, and clears the modified flags, before the id is parsed into
                    // a number. So a later parse failure still leaves those flags cleared.
                    var isapiStreamingChannel = CollectIsapiStreamingChannel(
                        id, modifiedOnly: true, clearModified: true, results: results);

                    if (isapiStreamingChannel != null)
                    {
                        // The id must parse as an integer. For example, "101" becomes 101, while
                        // "main" throws a FormatException, which the catch below turns into an
                        // IOError.
                        var response = new Isapi.Ipmd.Streaming.Channel.WriteRequest(GetClient(),
                            int.Parse(id), isapiStreamingChannel).GetResponse(out catchedException);
                        if (response != null)
                        {
                            error = response.Error;
                            try
                            {
                                response.Dispose();
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                catchedException = ex;
                error = new Error(Error.Codes.IOError);
            }
            return error;
        }

        /// <summary>
        /// Builds a Channels list from every variable returned by GetStreamingChannels, using each
        /// variable's Name as the channel id. The entry returned by the ref overload is added for
        /// every variable, whatever that call reports.
        /// </summary>
        private Isapi.Ipmd.Streaming.Channels CollectIsapiStreamingChannels(bool modifiedOnly, bool clearModified,
            List<Variable> results = null)
        {
            Isapi.Ipmd.Streaming.Channels isapiStreamingChannels = new Isapi.Ipmd.Streaming.Channels();
            // One flag is shared by reference across all the per-channel calls. So once any
            // channel sets it, the whole list is returned. For example, with three channels where
            // only the second changed, all three entries are sent.
            bool isapiStreamingChannelModified = false;
            foreach (var variable in GetStreamingChannels())
            {
                isapiStreamingChannels.Add(
                    CollectIsapiStreamingChannel(variable.Name, ref isapiStreamingChannelModified,
                    modifiedOnly, clearModified, results));
            }
            // Without modifiedOnly the list is always returned, even when it is empty. With
            // modifiedOnly, a flag still false after the loop yields null, which the list writer
            // treats as nothing to send.
            return (!modifiedOnly || isapiStreamingChannelModified) ? isapiStreamingChannels : null;
        }

        /// <summary>
        /// Single-channel wrapper around the ref overload. It starts a fresh modified flag for this
        /// id and applies the same null-when-unchanged rule as the list version.
        /// </summary>
        private Isapi.Ipmd.Streaming.Channel CollectIsapiStreamingChannel(string id, bool modifiedOnly, bool clearModified,
            List<Variable> results = null)
        {
            bool isapiStreamingChannelModified = false;
            Isapi.Ipmd.Streaming.Channel isapiStreamingChannel = CollectIsapiStreamingChannel(
                id, ref isapiStreamingChannelModified, modifiedOnly, clearModified,
                results);
            // With modifiedOnly set and no change detected for this id, null is returned, and
            // WriteIsapiStreamingChannel then skips its request.
            return (!modifiedOnly || isapiStreamingChannelModified) ? isapiStreamingChannel : null;
        }

        #endregion Parse/compose IsapiStreamingChannel
    }

    #endregion Flow/functions
}
