/*
 * Turns the parameter variables of a streaming channel into an ISAPI streaming channel object, and
 * lists RTSP URIs for channels that stream video. CollectIsapiStreamingChannel reads each field by
 * path through CollectVariable and shares one modified flag with its caller. It swallows failures
 * field by field, so a missing or mistyped variable leaves only that field unset. The unicast,
 * multicast, security, video and audio sub-objects are attached only when their gating flags or
 * required fields are present. GetVideoRtspUris walks the channel nodes from GetStreamingChannels
 * and builds one URI for each channel whose camera and video are enabled with an accepted codec.
 */
namespace GARTETRO
{
	using System.Collections.Generic;

	public partial class IsapiDriver : Driver
	{
		/// <summary>
		/// modified goes by ref to every CollectVariable call and is never reset here, so the
		/// caller sees the combined outcome of every field collected, across however many channels
		/// it passes the same flag through.
		/// </summary>
		private Isapi.Ipmd.Streaming.Channel CollectIsapiStreamingChannel(string id, ref bool modified, bool modifiedOnly, bool clearModified, List<Obnenex.Variable> results = null)
		{
			Isapi.Ipmd.Streaming.Channel camera = new Isapi.Ipmd.Streaming.Channel();
			// Shared flag slot for fields that have no presence flag of their own, such as the
			// plain string fields.
			bool childModified = false;

			// Each field is collected in its own try block, so a missing variable or a failed cast
			// leaves only that field at its default and collection goes on.
			try { camera.id = CollectVariable(string.Format(ParamPath_StreamingChannelsXId, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { camera.channelName = CollectVariable(string.Format(ParamPath_StreamingChannelsXChannelName, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { camera.enabled = CollectVariable(string.Format(ParamPath_StreamingChannelsXEnabled, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToBool().Value; } catch { }

			// The transport object is always created, so the channel carries a transport even when
			// none of its fields are found.
			camera.transport = new Isapi.Ipmd.Streaming.Channel.Transport();
			// For optional numbers the has flag is the second ref, and the catch forces it back to
			// false, so a failed read can't leave the field marked as present.
			try { camera.transport.maxPacketSize = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportMaxPacketSize, id), ref modified, ref camera.transport.hasMaxPacketSize, modifiedOnly, clearModified, results).CastToInt().Value; } catch { camera.transport.hasMaxPacketSize = false; }
			try { camera.transport.audioPacketLength = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportAudioPacketLength, id), ref modified, ref camera.transport.hasAudioPacketLength, modifiedOnly, clearModified, results).CastToInt().Value; } catch { camera.transport.hasAudioPacketLength = false; }
			try { camera.transport.audioInboundPacketLength = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportAudioInboundPacketLength, id), ref modified, ref camera.transport.hasAudioInboundPacketLength, modifiedOnly, clearModified, results).CastToInt().Value; } catch { camera.transport.hasAudioInboundPacketLength = false; }
			try { camera.transport.audioInboundPortNo = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportAudioInboundPortNo, id), ref modified, ref camera.transport.hasAudioInboundPortNo, modifiedOnly, clearModified, results).CastToInt().Value; } catch { camera.transport.hasAudioInboundPortNo = false; }
			try { camera.transport.videoSourcePortNo = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportVideoSourcePortNo, id), ref modified, ref camera.transport.hasVideoSourcePortNo, modifiedOnly, clearModified, results).CastToInt().Value; } catch { camera.transport.hasVideoSourcePortNo = false; }
			try { camera.transport.audioSourcePortNo = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportAudioSourcePortNo, id), ref modified, ref camera.transport.hasAudioSourcePortNo, modifiedOnly, clearModified, results).CastToInt().Value; } catch { camera.transport.hasAudioSourcePortNo = false; }
			try { camera.transport.controlProtocolList.streamingTransport = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportControlProtocolListStreamingTransport, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }

			// Unicast settings are built apart from the transport and attached only if the flag
			// from the Enabled variable ends up true; InterfaceID and RtpTransportType don't
			// affect that choice.
			Isapi.Ipmd.Streaming.Channel.Transport.Unicast transportUnicast = new Isapi.Ipmd.Streaming.Channel.Transport.Unicast();
			bool transportUnicastModified = false;
			try { transportUnicast.enabled = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportUnicastEnabled, id), ref modified, ref transportUnicastModified, modifiedOnly, clearModified, results).CastToBool().Value; } catch { }
			try { transportUnicast.interfaceID = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportUnicastInterfaceID, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { transportUnicast.rtpTransportType = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportUnicastRtpTransportType, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			if (transportUnicastModified) camera.transport.unicast = transportUnicast;

			// Multicast follows the same rule: Enabled alone decides whether the sub-object is
			// attached, while its optional numbers keep their own has flags.
			Isapi.Ipmd.Streaming.Channel.Transport.Multicast transportMulticast = new Isapi.Ipmd.Streaming.Channel.Transport.Multicast();
			bool transportMulticastModified = false;
			try { transportMulticast.enabled = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportMulticastEnabled, id), ref modified, ref transportMulticastModified, modifiedOnly, clearModified, results).CastToBool().Value; } catch { }
			try { transportMulticast.userTriggerThreshold = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportMulticastUserTriggerThreshold, id), ref modified, ref transportMulticast.hasUserTriggerThreshold, modifiedOnly, clearModified, results).CastToInt().Value; } catch { transportMulticast.hasUserTriggerThreshold = false; }
			try { transportMulticast.destIPAddress = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportMulticastDestIPAddress, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { transportMulticast.videoDestPortNo = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportMulticastVideoDestPortNo, id), ref modified, ref transportMulticast.hasVideoDestPortNo, modifiedOnly, clearModified, results).CastToInt().Value; } catch { transportMulticast.hasVideoDestPortNo = false; }
			try { transportMulticast.audioDestPortNo = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportMulticastAudioDestPortNo, id), ref modified, ref transportMulticast.hasAudioDestPortNo, modifiedOnly, clearModified, results).CastToInt().Value; } catch { transportMulticast.hasAudioDestPortNo = false; }
			try { transportMulticast.destIPv6Address = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportMulticastDestIPv6Address, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { transportMulticast.ttl = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportMulticastTtl, id), ref modified, ref transportMulticast.hasTtl, modifiedOnly, clearModified, results).CastToInt().Value; } catch { transportMulticast.hasTtl = false; }
			if (transportMulticastModified) camera.transport.multicast = transportMulticast;

			// Security holds only Enabled and is attached only when that flag is set.
			Isapi.Ipmd.Streaming.Channel.Transport.Security transportSecurity = new Isapi.Ipmd.Streaming.Channel.Transport.Security();
			bool transportSecurityModified = false;
			try { transportSecurity.enabled = CollectVariable(string.Format(ParamPath_StreamingChannelsXTransportSecurityEnabled, id), ref modified, ref transportSecurityModified, modifiedOnly, clearModified, results).CastToBool().Value; } catch { }
			if (transportSecurityModified) camera.transport.security = transportSecurity;

			Isapi.Ipmd.Streaming.Channel.Video video = new Isapi.Ipmd.Streaming.Channel.Video();
			// These four local flags only gate the attaching of the video block below; unlike the
			// other video numbers they are not stored on the video object.
			bool hasVideoEnabled = false; bool hasVideoResolutionWidth = false; bool hasVideoResolutionHeight = false; bool hasVideoSVCenabled = false;
			try { video.enabled = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoEnabled, id), ref modified, ref hasVideoEnabled, modifiedOnly, clearModified, results).CastToBool().Value; } catch { hasVideoEnabled = false; }
			try { video.videoInputChannelID = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVideoInputChannelID, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { video.videoCodecType = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVideoCodecType, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { video.videoScanType = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVideoScanType, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { video.videoResolutionWidth = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVideoResolutionWidth, id), ref modified, ref hasVideoResolutionWidth, modifiedOnly, clearModified, results).CastToInt().Value; } catch { hasVideoResolutionWidth = false; }
			try { video.videoResolutionHeight = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVideoResolutionHeight, id), ref modified, ref hasVideoResolutionHeight, modifiedOnly, clearModified, results).CastToInt().Value; } catch { hasVideoResolutionHeight = false; }
			// Position, bit rate, quality and frame settings use the has flags on the video object
			// itself, which are reset to false on failure.
			try { video.videoPositionX = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVideoPositionX, id), ref modified, ref video.hasVideoPositionX, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasVideoPositionX = false; }
			try { video.videoPositionY = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVideoPositionY, id), ref modified, ref video.hasVideoPositionY, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasVideoPositionY = false; }
			try { video.videoQualityControlType = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVideoQualityControlType, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { video.constantBitRate = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoConstantBitRate, id), ref modified, ref video.hasConstantBitRate, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasConstantBitRate = false; }
			try { video.fixedQuality = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoFixedQuality, id), ref modified, ref video.hasFixedQuality, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasFixedQuality = false; }
			try { video.vbrUpperCap = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVbrUpperCap, id), ref modified, ref video.hasVbrUpperCap, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasVbrUpperCap = false; }
			try { video.vbrLowerCap = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoVbrLowerCap, id), ref modified, ref video.hasVbrLowerCap, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasVbrLowerCap = false; }
			try { video.maxFrameRate = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoMaxFrameRate, id), ref modified, ref video.hasMaxFrameRate, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasMaxFrameRate = false; }
			try { video.keyFrameInterval = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoKeyFrameInterval, id), ref modified, ref video.hasKeyFrameInterval, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasKeyFrameInterval = false; }
			try { video.rotationDegree = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoRotationDegree, id), ref modified, ref video.hasRotationDegree, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasRotationDegree = false; }
			try { video.mirrorEnabled = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoMirrorEnabled, id), ref modified, ref video.hasMirrorEnabled, modifiedOnly, clearModified, results).CastToBool().Value; } catch { video.hasMirrorEnabled = false; }
			try { video.snapShotImageType = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoSnapShotImageType, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { video.Mpeg4Profile = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoMpeg4Profile, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { video.H264Profile = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoH264Profile, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { video.GovLength = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoGovLength, id), ref modified, ref video.hasGovLength, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasGovLength = false; }
			// SVCenabled is one of the required fields for the video block, so a failed read here
			// keeps the whole video section out.
			try { video.SVCenabled = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoSVCenabled, id), ref modified, ref hasVideoSVCenabled, modifiedOnly, clearModified, results).CastToBool().Value; } catch { hasVideoSVCenabled = false; }
			try { video.smoothing = CollectVariable(string.Format(ParamPath_StreamingChannelsXVideoSmoothing, id), ref modified, ref video.hasSmoothing, modifiedOnly, clearModified, results).CastToInt().Value; } catch { video.hasSmoothing = false; }
			// Video is attached only when Enabled, width, height and SVCenabled were all flagged
			// and the input channel ID and codec type are non-empty. A channel with every video
			// field except SVCenabled therefore sends no video section at all, not a partial one.
			if (hasVideoEnabled && !string.IsNullOrEmpty(video.videoInputChannelID) && !string.IsNullOrEmpty(video.videoCodecType) && hasVideoResolutionWidth && hasVideoResolutionHeight && hasVideoSVCenabled) camera.video = video;

			// Audio uses a lighter gate: only Enabled needs a flag, plus a non-empty input channel
			// ID and compression type.
			Isapi.Ipmd.Streaming.Channel.Audio audio = new Isapi.Ipmd.Streaming.Channel.Audio();
			bool hasAudioEnabled = false;
			try { audio.enabled = CollectVariable(string.Format(ParamPath_StreamingChannelsXAudioEnabled, id), ref modified, ref hasAudioEnabled, modifiedOnly, clearModified, results).CastToBool().Value; } catch { hasAudioEnabled = false; }
			try { audio.audioInputChannelID = CollectVariable(string.Format(ParamPath_StreamingChannelsXAudioAudioInputChannelID, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { audio.audioCompressionType = CollectVariable(string.Format(ParamPath_StreamingChannelsXAudioAudioCompressionType, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { audio.audioInboundCompressionType = CollectVariable(string.Format(ParamPath_StreamingChannelsXAudioAudioInboundCompressionType, id), ref modified, ref childModified, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
			try { audio.audioBitRate = CollectVariable(string.Format(ParamPath_StreamingChannelsXAudioAudioBitRate, id), ref modified, ref audio.hasAudioBitRate, modifiedOnly, clearModified, results).CastToInt().Value; } catch { audio.hasAudioBitRate = false; }
			// The sampling rate is read as a double, unlike the other audio numbers.
			try { audio.audioSamplingRate = CollectVariable(string.Format(ParamPath_StreamingChannelsXAudioAudioSamplingRate, id), ref modified, ref audio.hasAudioSamplingRate, modifiedOnly, clearModified, results).CastToDouble().Value; } catch { audio.hasAudioSamplingRate = false; }
			try { audio.audioResolution = CollectVariable(string.Format(ParamPath_StreamingChannelsXAudioAudioResolution, id), ref modified, ref audio.hasAudioResolution, modifiedOnly, clearModified, results).CastToInt().Value; } catch { audio.hasAudioResolution = false; }
			// If any of the three required audio values is missing, the audio section is left off
			// and its optional fields are dropped with it.
			if (hasAudioEnabled && !string.IsNullOrEmpty(audio.audioInputChannelID) && !string.IsNullOrEmpty(audio.audioCompressionType)) camera.audio = audio;

			// The channel-level CABAC and sub-stream recording values keep their own has flags on
			// the channel object.
			try { camera.enableCABAC = CollectVariable(string.Format(ParamPath_StreamingChannelsXEnableCABAC, id), ref modified, ref camera.hasEnableCABAC, modifiedOnly, clearModified, results).CastToBool().Value; } catch { camera.hasEnableCABAC = false; }
			try { camera.subStreamRecStatus = CollectVariable(string.Format(ParamPath_StreamingChannelsXSubStreamRecStatus, id), ref modified, ref camera.hasSubStreamRecStatus, modifiedOnly, clearModified, results).CastToBool().Value; } catch { camera.hasSubStreamRecStatus = false; }

			// The object is returned in every case, including when no variable was found; the
			// outcome shows only through modified and the has flags.
			return camera;
		}

		/// <summary>
		/// Selects the parameter nodes matching Streaming.Channels.* with '.' as the path
		/// separator. GetVideoRtspUris treats each result's Name as the channel id.
		/// </summary>
		private List<Obnenex.Variable> GetStreamingChannels()
		{
			return SelectParameters(new List<string>() { "Streaming.Channels.*" }, false, '.');
		}

		/// <summary>
		/// Channels that fail any check are skipped, and no channels gives an empty list.
		/// </summary>
		private List<string> GetVideoRtspUris()
		{
			// Get streaming channel parameters
			List<string> rtspAddresses = new List<string>();
			List<Obnenex.Variable> cameraParameters = GetStreamingChannels();
			// In the condition below each null check comes before its cast and && short-circuits,
			// so a channel missing Enabled, Video.Enabled or Video.VideoCodecType is skipped
			// instead of dereferenced.
			foreach (Obnenex.Variable cameraParameter in cameraParameters)
			{
				// Check camera enabled
				Obnenex.Variable enabledParameter = cameraParameter.GetChildByPath("Enabled", '.');

				// Check video enabled
				Obnenex.Variable videoEnabledParameter = cameraParameter.GetChildByPath("Video.Enabled", '.');

				// Check video codec type
				Obnenex.Variable videoCodecTypeParameter = cameraParameter.GetChildByPath("Video.VideoCodecType", '.');

				// Add to rtsp addresses
				if (enabledParameter != null && enabledParameter.Value.CastToBool().Value && videoEnabledParameter != null && videoEnabledParameter.Value.CastToBool().Value && videoCodecTypeParameter != null)
				{
					string codec = videoCodecTypeParameter.Value.CastToString().Value;
					// The codec match is exact and case-sensitive, so any other codec string,
					// including a differently cased H.264, leaves the channel out.
					if (codec == "MPEG4" || codec == "H.264" || codec == "HK.264")
					{
						// The device address and RTSP port are read once for each accepted
						// channel.
						System.Net.IPAddress deviceAddress = Device.IPAddress;
						int devicePort = GetRtspPort();
						string channelId = cameraParameter.Name;
						string rtspUri = $"rtsp://{deviceAddress}:{devicePort}/streaming/channels/{channelId}";
						rtspAddresses.Add(rtspUri);
					}
				}
			}

			return rtspAddresses;
		}
	}
}
