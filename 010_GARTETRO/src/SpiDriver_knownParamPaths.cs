/*
 * Declares the dotted parameter paths that address device parameters, as string constants grouped
 * by section such as General, Network, VideoInput, AudioInput, SerialPort, PTZ and Storage.
 * Entries without braces name one parameter directly. Entries holding {0}, {1} or {2} are
 * composite-format templates that need one, two or three indices, in that order, before they form
 * a path. The dot separator matches the one Read_Param and Write_Param use when they turn a
 * variable into a path with GetPath('.'), so paths built here and paths taken from variables share
 * one shape. No state or call order is involved; the file only holds compile-time data.
 */
#region

using System;

#endregion

namespace GARTETRO {
    public partial class SpiDriver {
        #region Parameter path Declaration

        // *** READ *** //
        // General
        private const string ParamPath_DeviceName = "General.UnitName";
        /// <summary>
        /// A path is a chain of segments joined by dots, from the section down to the leaf; this
        /// one sits directly under General with no index.
        /// </summary>
        private const string ParamPath_FirmwareVersion = "General.FirmwareVersion";
        /// <summary>
        /// Brand entries nest one level deeper than the other General entries, so CompanyName,
        /// ModelName and ProductType share the General.Brand prefix; changing that prefix means
        /// editing all three strings.
        /// </summary>
        private const string ParamPath_DeviceBrand = "General.Brand.CompanyName";
        ///<summary>
        /// Path to parameter specifying device model name.
        /// </summary>
        private const string ParamPath_DeviceModel = "General.Brand.ModelName";

        private const string ParamPath_ProductType = "General.Brand.ProductType";
        /// <summary>
        /// General capability flags sit under General.Capabilities, apart from plain settings;
        /// IdentifySupported, FirmwareUpgradeSupported, ImageControlSupported and
        /// PrivacyMasksSupported below follow the same shape.
        /// </summary>
        private const string ParamPath_RebootSupported = "General.Capabilities.RebootSupported";
        private const string ParamPath_ProtocolVersion = "General.ProtocolVersion";
        private const string ParamPath_ConfigUrl = "General.ConfigUrl";
        private const string ParamPath_IdentifySupported = "General.Capabilities.IdentifySupported";
        private const string ParamPath_FirmwareUpgradeSupported = "General.Capabilities.FirmwareUpgradeSupported";
        private const string ParamPath_ImageControlSupported = "General.Capabilities.ImageControlSupported";

        // 04.12. Privacy Masks
        private const string ParamPath_PrivacyMasksSupported = "General.Capabilities.PrivacyMasksSupported";

        // 04.18. DateTime
        private const string ParamPath_DateTimeMode = "General.DateTime.Mode";
        /// <summary>
        /// The constant name spells Utc while the path spells UTC; the string, not the name, makes
        /// up the path, so follow the string's letter case when adding related entries.
        /// </summary>
        private const string ParamPath_CurrentUtcDateTime = "General.DateTime.CurrentUTCDateTime";
        
        // Network
        private const string ParamPath_HttpsSupported = "Network.Services.Http.HttpsSupported";
        /// <summary>
        /// HTTP and NTP settings live under Network.Services with no entity index, unlike the
        /// per-interface entries further down.
        /// </summary>
        private const string ParamPath_HttpPort = "Network.Services.Http.Port";
        private const string ParamPath_NtpServerAddress = "Network.Services.Ntp.ServerAddress";
        private const string ParamPath_NtpPollInterval = "Network.Services.Ntp.PollInterval";
        /// <summary>
        /// Network.Services.HostName and Network.HostName two lines below are different paths whose
        /// constant names differ only by Services, so choosing the wrong one addresses another
        /// parameter.
        /// </summary>
        private const string ParamPath_NetworkServicesHostName = "Network.Services.HostName";
        /// <summary>
        /// Paths fixed at Network.1 address one interface directly, and most have a template twin
        /// below: formatting ParamPath_NetworkXDhcp with 1 gives Network.1.Dhcp, the same string as
        /// this constant.
        /// </summary>
        private const string ParamPath_Dhcp = "Network.1.Dhcp";
        /// <summary>
        /// This path carries no index, so it does not equal ParamPath_NetworkXHostName formatted
        /// with any number.
        /// </summary>
        private const string ParamPath_NetworkHostName = "Network.HostName";
        /// <summary>
        /// Count entries such as this one take no index; the templates that follow are the ones
        /// that take an interface index.
        /// </summary>
        private const string ParamPath_NetworkCount = "Network.Capabilities.EntityCount";
        private const string ParamPath_StaticIpAddress = "Network.1.StaticIpAddress";
        private const string ParamPath_StaticSubnetMask = "Network.1.StaticSubnetMask";
        private const string ParamPath_StaticDefaultGateway = "Network.1.StaticDefaultGateway";
        private const string ParamPath_CurrentIpAddress = "Network.1.CurrentIpAddress";
        private const string ParamPath_CurrentSubnetMask = "Network.1.CurrentSubnetMask";
        private const string ParamPath_CurrentDefaultGateway = "Network.1.CurrentDefaultGateway";
        /// <summary>
        /// MacAddress is the last fixed Network.1 entry; prefix lengths exist only as templates
        /// below.
        /// </summary>
        private const string ParamPath_MacAddress = "Network.1.MacAddress";
        /// <summary>
        /// {0} is a composite-format item, so this constant is a template, not a usable path, until
        /// an index is substituted: formatting with 2 gives Network.2.HostName. Left unformatted,
        /// the braces stay in the text.
        /// </summary>
        private const string ParamPath_NetworkXHostName = "Network.{0}.HostName";
        private const string ParamPath_NetworkXMacAddress = "Network.{0}.MacAddress";
        private const string ParamPath_NetworkXDhcp = "Network.{0}.Dhcp";
        private const string ParamPath_NetworkXStaticIpAddress = "Network.{0}.StaticIpAddress";
        private const string ParamPath_NetworkXStaticSubnetMask = "Network.{0}.StaticSubnetMask";
        private const string ParamPath_NetworkXStaticDefaultGateway = "Network.{0}.StaticDefaultGateway";
        private const string ParamPath_NetworkXCurrentIpAddress = "Network.{0}.CurrentIpAddress";
        private const string ParamPath_NetworkXCurrentSubnetMask = "Network.{0}.CurrentSubnetMask";
        private const string ParamPath_NetworkXCurrentDefaultGateway = "Network.{0}.CurrentDefaultGateway";
        /// <summary>
        /// The prefix-length templates have no fixed Network.1 counterpart, unlike the address,
        /// mask and gateway templates above them.
        /// </summary>
        private const string ParamPath_NetworkXCurrentPrefixLength = "Network.{0}.CurrentPrefixLength";
        private const string ParamPath_NetworkXStaticPrefixLength = "Network.{0}.StaticPrefixLength";

        // VideoInput
        private const string ParamPath_VideoInputCount = "VideoInput.Capabilities.EntityCount";
        /// <summary>
        /// Section-wide VideoInput capabilities carry no index; per-input entries take the input as
        /// {0}.
        /// </summary>
        private const string ParamPath_VideoInputRtspSupported = "VideoInput.Capabilities.RtspSupported";
        /// <summary>
        /// One index: formatting with 1 gives VideoInput.1.Capabilities.CodecList.
        /// </summary>
        private const string ParamPath_VideoInputXCodecList = "VideoInput.{0}.Capabilities.CodecList";
        /// <summary>
        /// Two indices, filled in argument order: 1 and 2 give
        /// VideoInput.1.2.Capabilities.StreamCount. Swapping the arguments does not fail; it yields
        /// VideoInput.2.1.Capabilities.StreamCount, a different parameter.
        /// </summary>
        private const string ParamPath_VideoInputXYStreamCount = "VideoInput.{0}.{1}.Capabilities.StreamCount";
        /// <summary>
        /// Three indices; the letters X, Y and Z in the name match {0}, {1} and {2}. Formatting
        /// with 1, 2 and 3 gives VideoInput.1.2.3.Rtsp.Port. Passing only two arguments makes
        /// string.Format throw FormatException.
        /// </summary>
        private const string ParamPath_VideoInputXYZRtspPort = "VideoInput.{0}.{1}.{2}.Rtsp.Port";
        private const string ParamPath_VideoInputXYZRtspIpAddress = "VideoInput.{0}.{1}.{2}.Rtsp.IpAddress";
        private const string ParamPath_VideoInputXYZRtspAbsolutePath = "VideoInput.{0}.{1}.{2}.Rtsp.AbsolutePath";
        /// <summary>
        /// The name puts Capabilities last, but the path puts it in the middle as
        /// VideoInput.Capabilities.DeInterlacing; it is section-wide and differs from the per-input
        /// VideoInput.{0}.DeInterlacing.
        /// </summary>
        private const string ParamPath_VideoInputDeInterlacingCapabilities = "VideoInput.Capabilities.DeInterlacing";
        private const string ParamPath_VideoInputChangeAnalogFormatSupported =
            "VideoInput.Capabilities.ChangeAnalogFormatSupported";

        // 05.01. VideoInput Profile
        // 05.02. Camera Features
        private const string ParamPath_VideoInputRtspKeyFrameRequestMethod =
            "VideoInput.Capabilities.RtspKeyframeRequestMethod";

        /// <summary>
        /// The privacy-mask command list sits under VideoInput.PrivacyMask.Capabilities with no
        /// index, while the masks themselves are addressed per input and per mask further down.
        /// </summary>
        private const string ParamPath_VideoInputPrivacyMaskCommandList =
            "VideoInput.PrivacyMask.Capabilities.CommandList";

        /// <summary>
        /// This count and the command list two lines below belong to the Camera section, not
        /// VideoInput, though they are grouped with the VideoInput entries.
        /// </summary>
        private const string ParamPath_CameraNumberOfImagingDevices = "Camera.ImageControl.Capabilities.EntityCount";

        private const string ParamPath_CameraImageControlCommandList = "Camera.ImageControl.Capabilities.CommandList";

        // 05.03. VideoInput Configuration
        private const string ParamPath_VideoInputRotation = "VideoInput.Capabilities.Rotation";
        /// <summary>
        /// Section-wide flag; the per-input tampering settings are the VideoInput.{0}.Tampering
        /// entries further down.
        /// </summary>
        private const string ParamPath_VideoInputTamperingSupported = "VideoInput.Capabilities.TamperingSupported";
        /// <summary>
        /// Default brightness, contrast, hue and saturation sit under each input's Capabilities,
        /// separate from the live values such as VideoInput.{0}.Brightness in the image-parameter
        /// group.
        /// </summary>
        private const string ParamPath_VideoInputXDefaultBrightness = "VideoInput.{0}.Capabilities.DefaultBrightness";
        private const string ParamPath_VideoInputXDefaultContrast = "VideoInput.{0}.Capabilities.DefaultContrast";
        private const string ParamPath_VideoInputXDefaultHue = "VideoInput.{0}.Capabilities.DefaultHue";
        private const string ParamPath_VideoInputXDefaultSaturation = "VideoInput.{0}.Capabilities.DefaultSaturation";

        /// <summary>
        /// The ModesList entries sit under Capabilities; the matching single values are the Mode
        /// entries in the image-parameter group, such as VideoInput.{0}.BacklightCompensationMode.
        /// </summary>
        private const string ParamPath_VideoInputXBacklightCompensationModesList =
            "VideoInput.{0}.Capabilities.BacklightCompensationModesList";

        private const string ParamPath_VideoInputXImageStabilizationModesList =
            "VideoInput.{0}.Capabilities.ImageStabilizationModesList";

        private const string ParamPath_VideoInputXIrCutFilterModesList =
            "VideoInput.{0}.Capabilities.IrCutFilterModesList";

        private const string ParamPath_VideoInputXWhiteBalanceModesList =
            "VideoInput.{0}.Capabilities.WhiteBalanceModesList";

        private const string ParamPath_VideoInputXWideDynamicRangeModesList =
            "VideoInput.{0}.Capabilities.WideDynamicRangeModesList";

        /// <summary>
        /// The entries from here to WideDynamicRange are per-input settings addressed directly
        /// under VideoInput.{0}, with no Capabilities segment.
        /// </summary>
        private const string ParamPath_VideoInputXActualProfile = "VideoInput.{0}.ActualProfile";
        /// <summary>
        /// Its Attributes twin is ParamPath_VideoInputXAttrBLC, which inserts an Attributes segment
        /// before the same leaf.
        /// </summary>
        private const string ParamPath_VideoInputXBLC = "VideoInput.{0}.BLC";
        private const string ParamPath_VideoInputXColorRollDetection = "VideoInput.{0}.ColorRollDetection";
        private const string ParamPath_VideoInputXDefog = "VideoInput.{0}.Defog";
        private const string ParamPath_VideoInputXExposureArea = "VideoInput.{0}.ExposureArea";
        private const string ParamPath_VideoInputXExposureMode = "VideoInput.{0}.ExposureMode";
        private const string ParamPath_VideoInputXFlickerReduction = "VideoInput.{0}.FlickerReduction";
        private const string ParamPath_VideoInputXGainControlMode = "VideoInput.{0}.GainControlMode";
        private const string ParamPath_VideoInputXManualExposureTime = "VideoInput.{0}.ManualExposureTime";
        private const string ParamPath_VideoInputXManualGain = "VideoInput.{0}.ManualGain";
        private const string ParamPath_VideoInputXManualIris = "VideoInput.{0}.ManualIris";
        private const string ParamPath_VideoInputXMaxExposureTime = "VideoInput.{0}.MaxExposureTime";
        private const string ParamPath_VideoInputXMinExposureTime = "VideoInput.{0}.MinExposureTime";
        private const string ParamPath_VideoInputXMirrorHorizontal = "VideoInput.{0}.MirrorHorizontal";
        private const string ParamPath_VideoInputXMirrorVertical = "VideoInput.{0}.MirrorVertical";
        private const string ParamPath_VideoInputXName = "VideoInput.{0}.Name";
        /// <summary>
        /// Rotate here and Rotation in the image-parameter group are separate leaves, not aliases
        /// of one another.
        /// </summary>
        private const string ParamPath_VideoInputXRotate = "VideoInput.{0}.Rotate";
        private const string ParamPath_VideoInputXScanType = "VideoInput.{0}.ScanType";
        /// <summary>
        /// WhiteBalance, WhiteBalanceMode, WhiteBalanceBlueLevel, WhiteBalanceRedLevel,
        /// WhiteBalanceRGain and WhiteBalanceBGain are six distinct leaves under the same input.
        /// </summary>
        private const string ParamPath_VideoInputXWhiteBalance = "VideoInput.{0}.WhiteBalance";
        private const string ParamPath_VideoInputXWhiteBalanceBlueLevel = "VideoInput.{0}.WhiteBalanceBlueLevel";
        private const string ParamPath_VideoInputXWhiteBalanceRedLevel = "VideoInput.{0}.WhiteBalanceRedLevel";
        private const string ParamPath_VideoInputXWideDynamicRange = "VideoInput.{0}.WideDynamicRange";

        /// <summary>
        /// Attributes entries repeat a setting's leaf under VideoInput.{0}.Attributes: with 1 this
        /// gives VideoInput.1.Attributes.ActualProfile, next to VideoInput.1.ActualProfile. Not
        /// every setting has such a twin.
        /// </summary>
        private const string ParamPath_VideoInputXAttrActualProfile = "VideoInput.{0}.Attributes.ActualProfile";
        /// <summary>
        /// Erase, Load and Store profile entries come in pairs, one setting path and one Attributes
        /// path, each taking only the input index.
        /// </summary>
        private const string ParamPath_VideoInputXEraseProfile = "VideoInput.{0}.EraseProfile";
        private const string ParamPath_VideoInputXAttrEraseProfile = "VideoInput.{0}.Attributes.EraseProfile";
        private const string ParamPath_VideoInputXLoadProfile = "VideoInput.{0}.LoadProfile";
        private const string ParamPath_VideoInputXAttrLoadProfile = "VideoInput.{0}.Attributes.LoadProfile";
        private const string ParamPath_VideoInputXStoreProfile = "VideoInput.{0}.StoreProfile";
        private const string ParamPath_VideoInputXAttrStoreProfile = "VideoInput.{0}.Attributes.StoreProfile";
        private const string ParamPath_VideoInputXAttrBLC = "VideoInput.{0}.Attributes.BLC";
        /// <summary>
        /// The settings for this entry and for Contrast, Saturation and Sharpness appear in the
        /// later image-parameter group, not in the block above.
        /// </summary>
        private const string ParamPath_VideoInputXAttrBrightness = "VideoInput.{0}.Attributes.Brightness";
        private const string ParamPath_VideoInputXAttrColorRollDetection = "VideoInput.{0}.Attributes.ColorRollDetection";
        private const string ParamPath_VideoInputXAttrContrast = "VideoInput.{0}.Attributes.Contrast";
        private const string ParamPath_VideoInputXAttrExposureArea = "VideoInput.{0}.Attributes.ExposureArea";
        private const string ParamPath_VideoInputXAttrFlickerReduction = "VideoInput.{0}.Attributes.FlickerReduction";
        private const string ParamPath_VideoInputXAttrGainControlMode = "VideoInput.{0}.Attributes.GainControlMode";
        /// <summary>
        /// The matching setting is ParamPath_VideoInputXIrCutFilterMode in the image-parameter
        /// group.
        /// </summary>
        private const string ParamPath_VideoInputXAttrIrCutFilterMode = "VideoInput.{0}.Attributes.IrCutFilterMode";
        private const string ParamPath_VideoInputXAttrManualGain = "VideoInput.{0}.Attributes.ManualGain";
        private const string ParamPath_VideoInputXAttrRotate = "VideoInput.{0}.Attributes.Rotate";
        private const string ParamPath_VideoInputXAttrSaturation = "VideoInput.{0}.Attributes.Saturation";
        private const string ParamPath_VideoInputXAttrScanType = "VideoInput.{0}.Attributes.ScanType";
        private const string ParamPath_VideoInputXAttrSharpness = "VideoInput.{0}.Attributes.Sharpness";
        private const string ParamPath_VideoInputXAttrWhiteBalance = "VideoInput.{0}.Attributes.WhiteBalance";
        private const string ParamPath_VideoInputXAttrWhiteBalanceBlueLevel = "VideoInput.{0}.Attributes.WhiteBalanceBlueLevel";
        private const string ParamPath_VideoInputXAttrWhiteBalanceRedLevel = "VideoInput.{0}.Attributes.WhiteBalanceRedLevel";

        // 09.01. Analog VideoInput Configuration
        private const string ParamPath_VideoInputXAnalogFormat = "VideoInput.{0}.AnalogFormat";
        /// <summary>
        /// Analog format is both a per-input setting and an Attributes entry here, and is separate
        /// from VideoOutput.{0}.AnalogFormat.
        /// </summary>
        private const string ParamPath_VideoInputXAttrAnalogFormat = "VideoInput.{0}.Attributes.AnalogFormat";

        // 09.02. VideoInput Image Parameters
        private const string ParamPath_VideoInputXDeInterlacing = "VideoInput.{0}.DeInterlacing";
        private const string ParamPath_VideoInputXVideoSource = "VideoInput.{0}.VideoSource";
        private const string ParamPath_VideoInputXBrightness = "VideoInput.{0}.Brightness";
        private const string ParamPath_VideoInputXContrast = "VideoInput.{0}.Contrast";
        private const string ParamPath_VideoInputXHue = "VideoInput.{0}.Hue";
        private const string ParamPath_VideoInputXSaturation = "VideoInput.{0}.Saturation";
        /// <summary>
        /// Per-input Rotation; the section-wide VideoInput.Capabilities.Rotation is a separate
        /// path, and so is VideoInput.{0}.Rotate.
        /// </summary>
        private const string ParamPath_VideoInputXRotation = "VideoInput.{0}.Rotation";
        /// <summary>
        /// Backlight compensation, image stabilization and wide dynamic range each have a Mode and
        /// a Level entry, while the IR cut filter has only a Mode.
        /// </summary>
        private const string ParamPath_VideoInputXBacklightCompensationMode = "VideoInput.{0}.BacklightCompensationMode";
        private const string ParamPath_VideoInputXBacklightCompensationLevel = "VideoInput.{0}.BacklightCompensationLevel";
        private const string ParamPath_VideoInputXImageStabilizationMode = "VideoInput.{0}.ImageStabilizationMode";
        private const string ParamPath_VideoInputXImageStabilizationLevel = "VideoInput.{0}.ImageStabilizationLevel";
        private const string ParamPath_VideoInputXIrCutFilterMode = "VideoInput.{0}.IrCutFilterMode";
        private const string ParamPath_VideoInputXWhiteBalanceMode = "VideoInput.{0}.WhiteBalanceMode";
        private const string ParamPath_VideoInputXWhiteBalanceRGain = "VideoInput.{0}.WhiteBalanceRGain";
        private const string ParamPath_VideoInputXWhiteBalanceBGain = "VideoInput.{0}.WhiteBalanceBGain";
        private const string ParamPath_VideoInputXWideDynamicRangeMode = "VideoInput.{0}.WideDynamicRangeMode";
        private const string ParamPath_VideoInputXWideDynamicRangeLevel = "VideoInput.{0}.WideDynamicRangeLevel";
        private const string ParamPath_VideoInputXSharpness = "VideoInput.{0}.Sharpness";

        /// <summary>
        /// Tampering settings take only the input index, under a literal Tampering segment.
        /// </summary>
        private const string ParamPath_VideoInputXTamperingEnabled = "VideoInput.{0}.Tampering.Enabled";
        private const string ParamPath_VideoInputXTamperingTriggerDuration = "VideoInput.{0}.Tampering.TriggerDuration";
        /// <summary>
        /// This two-index capability list sits at the {1} level, while the frame-rate, bitrate and
        /// resolution capabilities below sit one level deeper at {2}.
        /// </summary>
        private const string ParamPath_VideoInputXYConnectionTypeList = "VideoInput.{0}.{1}.Capabilities.ConnectionTypeList";
        private const string ParamPath_VideoInputXYZFrameRateList = "VideoInput.{0}.{1}.{2}.Capabilities.FrameRateList";
        private const string ParamPath_VideoInputXYZMinBitrate = "VideoInput.{0}.{1}.{2}.Capabilities.MinBitrate";
        private const string ParamPath_VideoInputXYZMaxBitrate = "VideoInput.{0}.{1}.{2}.Capabilities.MaxBitrate";
        private const string ParamPath_VideoInputXYZResolutionList = "VideoInput.{0}.{1}.{2}.Capabilities.ResolutionList";
        /// <summary>
        /// BitRateModeSupported appears at two depths: this template takes two indices, and the
        /// next one takes three. Formatting this one with three arguments silently ignores the
        /// third, and formatting the next with two throws FormatException.
        /// </summary>
        private const string ParamPath_VideoInputXYBitRateModeSupported = "VideoInput.{0}.{1}.Capabilities.BitRateModeSupported";
        private const string ParamPath_VideoInputXYZBitRateModeSupported = "VideoInput.{0}.{1}.{2}.Capabilities.BitRateModeSupported";
        /// <summary>
        /// Stream settings from here on take all three indices, with the leaf directly after {2}
        /// and no Capabilities segment.
        /// </summary>
        private const string ParamPath_VideoInputXYZFrameRate = "VideoInput.{0}.{1}.{2}.FrameRate";
        private const string ParamPath_VideoInputXYZQuality = "VideoInput.{0}.{1}.{2}.Quality";
        private const string ParamPath_VideoInputXYZResolution = "VideoInput.{0}.{1}.{2}.Resolution";
        private const string ParamPath_VideoInputXYZBitRateModePriority = "VideoInput.{0}.{1}.{2}.BitRateModePriority";
        private const string ParamPath_VideoInputXYZBitRateMode = "VideoInput.{0}.{1}.{2}.BitRateMode";
        private const string ParamPath_VideoInputXYZBitrate = "VideoInput.{0}.{1}.{2}.Bitrate";
        private const string ParamPath_VideoInputXYZGopSize = "VideoInput.{0}.{1}.{2}.GopSize";
        private const string ParamPath_VideoInputXYZImageQuality = "VideoInput.{0}.{1}.{2}.ImageQuality";
        /// <summary>
        /// The two-index SupportedProfiles has no Capabilities segment, while the three-index one
        /// on the next line does.
        /// </summary>
        private const string ParamPath_VideoInputXYSupportedProfiles = "VideoInput.{0}.{1}.SupportedProfiles";
        private const string ParamPath_VideoInputXYZSupportedProfiles = "VideoInput.{0}.{1}.{2}.Capabilities.SupportedProfiles";
        private const string ParamPath_VideoInputXYZProfile = "VideoInput.{0}.{1}.{2}.Profile";
        private const string ParamPath_VideoInputXYZDynamicGop = "VideoInput.{0}.{1}.{2}.DynamicGop";
        private const string ParamPath_VideoInputXYZDynamicGopMaximumLength = "VideoInput.{0}.{1}.{2}.DynamicGopMaximumLength";
        private const string ParamPath_VideoInputXYZSmartCodec = "VideoInput.{0}.{1}.{2}.SmartCodec";
        private const string ParamPath_VideoInputXYZSmartCodecLevel = "VideoInput.{0}.{1}.{2}.SmartCodecLevel";
        /// <summary>
        /// The OSD capability sits at the three-index level under SvaOsd.Capabilities, while
        /// ParamPath_VideoInputXSvaSupported takes one index under Sva.Capabilities.
        /// </summary>
        private const string ParamPath_VideoInputXYZSvaOsdSupported = "VideoInput.{0}.{1}.{2}.SvaOsd.Capabilities.SvaOsdSupported";
        private const string ParamPath_VideoInputXYZSvaOsdConfigurationEnable = "VideoInput.{0}.{1}.{2}.SvaOsd.ConfigurationEnable";
        private const string ParamPath_VideoInputXYZSvaOsdEventEnable = "VideoInput.{0}.{1}.{2}.SvaOsd.EventEnable";
        private const string ParamPath_VideoInputXSvaSupported = "VideoInput.{0}.Sva.Capabilities.SvaSupported";
        private const string ParamPath_VideoInputXYZSvaSupported = "VideoInput.{0}.{1}.{2}.Capabilities.SvaSupported";

        /// <summary>
        /// Text overlays are indexed per input by {0} and per overlay by {1}: 1 and 3 give
        /// VideoInput.1.TextOverlay.3.Text through ParamPath_VideoInputXTextOverlayYText.
        /// </summary>
        private const string ParamPath_VideoInputXTextOverlayCount = "VideoInput.{0}.TextOverlay.Capabilities.EntityCount";
        private const string ParamPath_VideoInputXTextOverlayYBorderOutlineColor = "VideoInput.{0}.TextOverlay.{1}.BorderOutlineColor";
        private const string ParamPath_VideoInputXTextOverlayYBorderOutlineTransparency = "VideoInput.{0}.TextOverlay.{1}.BorderOutlineTransparency";
        private const string ParamPath_VideoInputXTextOverlayYEnable = "VideoInput.{0}.TextOverlay.{1}.Enable";
        private const string ParamPath_VideoInputXTextOverlayYFontName = "VideoInput.{0}.TextOverlay.{1}.FontName";
        private const string ParamPath_VideoInputXTextOverlayYFontSize = "VideoInput.{0}.TextOverlay.{1}.FontSize";
        private const string ParamPath_VideoInputXTextOverlayYRenderMode = "VideoInput.{0}.TextOverlay.{1}.RenderMode";
        private const string ParamPath_VideoInputXTextOverlayYRotationAngle = "VideoInput.{0}.TextOverlay.{1}.RotationAngle";
        private const string ParamPath_VideoInputXTextOverlayYText = "VideoInput.{0}.TextOverlay.{1}.Text";
        private const string ParamPath_VideoInputXTextOverlayYTextColor = "VideoInput.{0}.TextOverlay.{1}.TextColor";
        private const string ParamPath_VideoInputXTextOverlayYTextTransparency = "VideoInput.{0}.TextOverlay.{1}.TextTransparency";
        private const string ParamPath_VideoInputXTextOverlayYTransparency = "VideoInput.{0}.TextOverlay.{1}.Transparency";
        /// <summary>
        /// In this name Y marks the overlay index, and the X that follows starts the leaf XPosition
        /// rather than another placeholder; the path holds only {0} and {1}.
        /// </summary>
        private const string ParamPath_VideoInputXTextOverlayYXPosition = "VideoInput.{0}.TextOverlay.{1}.XPosition";
        private const string ParamPath_VideoInputXTextOverlayYXPositionAnchorPoint = "VideoInput.{0}.TextOverlay.{1}.XPositionAnchorPoint";
        /// <summary>
        /// The first Y is the overlay index and the second begins the leaf YPosition.
        /// </summary>
        private const string ParamPath_VideoInputXTextOverlayYYPosition = "VideoInput.{0}.TextOverlay.{1}.YPosition";
        private const string ParamPath_VideoInputXTextOverlayYYPositionAnchorPoint = "VideoInput.{0}.TextOverlay.{1}.YPositionAnchorPoint";

        /// <summary>
        /// The Sva configuration entries take only the input index, under Sva.Configuration.
        /// </summary>
        private const string ParamPath_VideoInputXSvaAlarmEnable = "VideoInput.{0}.Sva.Configuration.AlarmEnable";
        private const string ParamPath_VideoInputXSvaCameraType = "VideoInput.{0}.Sva.Configuration.CameraType";
        private const string ParamPath_VideoInputXSvaFilename = "VideoInput.{0}.Sva.Configuration.Filename";

        private const string ParamPath_VideoInputXMotionSupported = "VideoInput.{0}.Motion.Capabilities.MotionSupported";
        /// <summary>
        /// The ROI templates below take the input as {0} and the region as {1}, after a literal ROI
        /// segment: 1 and 2 give VideoInput.1.Motion.ROI.2.Sensitivity.
        /// </summary>
        private const string ParamPath_VideoInputXMotionRoiCount = "VideoInput.{0}.Motion.Capabilities.RoiCount";
        private const string ParamPath_VideoInputXMotionMaskSupported = "VideoInput.{0}.Motion.Capabilities.MaskSupported";
        private const string ParamPath_VideoInputXMotionRoiYEnabled = "VideoInput.{0}.Motion.ROI.{1}.Enabled";
        private const string ParamPath_VideoInputXMotionRoiYPosition = "VideoInput.{0}.Motion.ROI.{1}.Position";
        private const string ParamPath_VideoInputXMotionRoiYMotionOnThreshold = "VideoInput.{0}.Motion.ROI.{1}.MotionOnThreshold";
        private const string ParamPath_VideoInputXMotionRoiYMotionOffThreshold = "VideoInput.{0}.Motion.ROI.{1}.MotionOffThreshold";
        private const string ParamPath_VideoInputXMotionRoiYSensitivity = "VideoInput.{0}.Motion.ROI.{1}.Sensitivity";
        private const string ParamPath_VideoInputXMotionRoiYMask = "VideoInput.{0}.Motion.ROI.{1}.Mask";

        private const string ParamPath_VideoInputXImageQualitySupported = "VideoInput.{0}.ImageQuality.Capabilities.ImageQualitySupported";
        private const string ParamPath_VideoInputXImageQualityContrast = "VideoInput.{0}.ImageQuality.Contrast";
        /// <summary>
        /// Contrast and Exposure have both High and Low threshold entries, while Focus and SNR have
        /// only Low.
        /// </summary>
        private const string ParamPath_VideoInputXImageQualityContrastThresholdHigh = "VideoInput.{0}.ImageQuality.ContrastThresholdHigh";
        private const string ParamPath_VideoInputXImageQualityContrastThresholdLow = "VideoInput.{0}.ImageQuality.ContrastThresholdLow";
        private const string ParamPath_VideoInputXImageQualityFocus = "VideoInput.{0}.ImageQuality.Focus";
        private const string ParamPath_VideoInputXImageQualityFocusThresholdLow = "VideoInput.{0}.ImageQuality.FocusThresholdLow";
        private const string ParamPath_VideoInputXImageQualityExposure = "VideoInput.{0}.ImageQuality.Exposure";
        private const string ParamPath_VideoInputXImageQualityExposureThresholdHigh = "VideoInput.{0}.ImageQuality.ExposureThresholdHigh";
        private const string ParamPath_VideoInputXImageQualityExposureThresholdLow = "VideoInput.{0}.ImageQuality.ExposureThresholdLow";
        private const string ParamPath_VideoInputXImageQualitySNR = "VideoInput.{0}.ImageQuality.SNR";
        private const string ParamPath_VideoInputXImageQualitySNRThresholdLow = "VideoInput.{0}.ImageQuality.SNRThresholdLow";

        /// <summary>
        /// Privacy masks are indexed per input by {0} and per mask by {1}; Color, Enable, Height,
        /// Width and the positions all share that shape.
        /// </summary>
        private const string ParamPath_VideoInputXPrivacyMaskCount = "VideoInput.{0}.PrivacyMask.Capabilities.EntityCount";
        private const string ParamPath_VideoInputXPrivacyMaskYColor = "VideoInput.{0}.PrivacyMask.{1}.Color";
        private const string ParamPath_VideoInputXPrivacyMaskYEnable = "VideoInput.{0}.PrivacyMask.{1}.Enable";
        private const string ParamPath_VideoInputXPrivacyMaskYHeight = "VideoInput.{0}.PrivacyMask.{1}.Height";
        private const string ParamPath_VideoInputXPrivacyMaskYWidth = "VideoInput.{0}.PrivacyMask.{1}.Width";
        /// <summary>
        /// As with the overlays, the X after Y starts the leaf XPosition; only {0} and {1} are
        /// placeholders.
        /// </summary>
        private const string ParamPath_VideoInputXPrivacyMaskYXPosition = "VideoInput.{0}.PrivacyMask.{1}.XPosition";
        private const string ParamPath_VideoInputXPrivacyMaskYYPosition = "VideoInput.{0}.PrivacyMask.{1}.YPosition";

        // VideoOutput
        private const string ParamPath_VideoOutputCount = "VideoOutput.Capabilities.EntityCount";

        // AudioInput
        private const string ParamPath_AudioInputCount = "AudioInput.Capabilities.EntityCount";
        /// <summary>
        /// Audio input RTSP entries take one index and sit directly under the input, unlike the
        /// three-index VideoInput RTSP entries.
        /// </summary>
        private const string ParamPath_AudioInputXRtspPort = "AudioInput.{0}.Rtsp.Port";
        private const string ParamPath_AudioInputXRtspIpAddress = "AudioInput.{0}.Rtsp.IpAddress";
        private const string ParamPath_AudioInputXRtspAbsolutePath = "AudioInput.{0}.Rtsp.AbsolutePath";

        // 06.01. VideoOutput Profile
        private const string ParamPath_VideoOutputChangeAnalogFormatSupported = "VideoOutput.Capabilities.ChangeAnalogFormatSupported";
        /// <summary>
        /// VideoOutput capability lists take the output index, under VideoOutput.{0}.Capabilities.
        /// </summary>
        private const string ParamPath_VideoOutputXCodecList = "VideoOutput.{0}.Capabilities.CodecList";
        private const string ParamPath_VideoOutputXConnectionTypeList = "VideoOutput.{0}.Capabilities.ConnectionTypeList";

        // 06.02. VideoOutput Configuration
        private const string ParamPath_VideoOutputXAnalogFormat = "VideoOutput.{0}.AnalogFormat";
        /// <summary>
        /// The top and bottom OSD text settings are per output and differ only in their leaf.
        /// </summary>
        private const string ParamPath_VideoOutputXOsdScreenTopText = "VideoOutput.{0}.OsdScreenTopText";
        private const string ParamPath_VideoOutputXOsdScreenBottomText = "VideoOutput.{0}.OsdScreenBottomText";

        // 07.01. AudioInput Profile
        private const string ParamPath_AudioInputXCodecList = "AudioInput.{0}.Capabilities.CodecList";
        /// <summary>
        /// Audio input capability lists are per input, while the selected values are the Gain,
        /// Codec and InputType entries below.
        /// </summary>
        private const string ParamPath_AudioInputXInputTypeList = "AudioInput.{0}.Capabilities.InputTypeList";
        private const string ParamPath_AudioInputXConnectionTypeList = "AudioInput.{0}.Capabilities.ConnectionTypeList";

        //07.02. AudioInput Configuration
        private const string ParamPath_AudioInputXGain = "AudioInput.{0}.Gain";
        private const string ParamPath_AudioInputXCodec = "AudioInput.{0}.Codec";
        private const string ParamPath_AudioInputXInputType = "AudioInput.{0}.InputType";
        private const string ParamPath_AudioInputXAlarmEnabled = "AudioInput.{0}.Alarm.Enabled";
        private const string ParamPath_AudioInputXAlarmThreshold = "AudioInput.{0}.Alarm.Threshold";
        /// <summary>
        /// AAC capabilities use the plural SamplingRates and BitRateList, while the chosen values
        /// use the singular SamplingRate and BitRate; SamplingRates and SamplingRate differ by one
        /// letter.
        /// </summary>
        private const string ParamPath_AudioInputXAacSamplingRates = "AudioInput.{0}.AAC.Capabilities.SamplingRates";
        private const string ParamPath_AudioInputXAacBitRateList = "AudioInput.{0}.AAC.Capabilities.BitRateList";
        private const string ParamPath_AudioInputXAacTransportFormat = "AudioInput.{0}.AAC.Capabilities.TransportFormat";
        private const string ParamPath_AudioInputXAacSamplingRate = "AudioInput.{0}.AAC.SamplingRate";
        private const string ParamPath_AudioInputXAacBitRate = "AudioInput.{0}.AAC.BitRate";

        // 08.01. AudioOutput Profile
        private const string ParamPath_AudioOutputCount = "AudioOutput.Capabilities.EntityCount";
        /// <summary>
        /// Audio output lists are per output, under AudioOutput.{0}.Capabilities.
        /// </summary>
        private const string ParamPath_AudioOutputXCodecList = "AudioOutput.{0}.Capabilities.CodecList";
        private const string ParamPath_AudioOutputXConnectionTypeList = "AudioOutput.{0}.Capabilities.ConnectionTypeList";

        // 08.02. AudioOutput Configuration
        private const string ParamPath_AudioOutputXCodec = "AudioOutput.{0}.Codec";
        private const string ParamPath_AudioOutputXGain = "AudioOutput.{0}.Gain";

        // SerialPort
        private const string ParamPath_SerialPortCount = "SerialPort.Capabilities.EntityCount";
        /// <summary>
        /// The mode list sits under Capabilities, and the chosen mode is ParamPath_SerialPortXMode;
        /// the line settings that follow are per port.
        /// </summary>
        private const string ParamPath_SerialPortXModeList = "SerialPort.{0}.Capabilities.ModeList";
        private const string ParamPath_SerialPortXPort = "SerialPort.{0}.Port";
        private const string ParamPath_SerialPortXMode = "SerialPort.{0}.Mode";
        private const string ParamPath_SerialPortXSpeed = "SerialPort.{0}.Speed";
        private const string ParamPath_SerialPortXParity = "SerialPort.{0}.Parity";
        private const string ParamPath_SerialPortXDataBits = "SerialPort.{0}.DataBits";
        private const string ParamPath_SerialPortXStopBits = "SerialPort.{0}.StopBits";

        // Ptz
        private const string ParamPath_PtzCount = "PTZ.Capabilities.EntityCount";
        /// <summary>
        /// The section segment is PTZ in upper case, though the constant names spell Ptz.
        /// </summary>
        private const string ParamPath_PtzXCommandList = "PTZ.{0}.Capabilities.CommandList";
        private const string ParamPath_PtzXVideoInputId = "PTZ.{0}.VideoInputId";
        private const string ParamPath_PtzXPresetNumber = "PTZ.{0}.Capabilities.PresetNumber";
        private const string ParamPath_PtzXAuxNumber = "PTZ.{0}.Capabilities.AuxNumber";
        private const string ParamPath_PtzXPatternNumber = "PTZ.{0}.Capabilities.PatternNumber";
        /// <summary>
        /// Position mode sits one level down under a literal Position segment, unlike the other PTZ
        /// settings.
        /// </summary>
        private const string ParamPath_PtzXPositionMode = "PTZ.{0}.Position.Mode";

        // 11.00. Input/Output
        private const string ParamPath_InputPinCount = "InputPin.Capabilities.EntityCount";
        /// <summary>
        /// Output pins have a per-pin State template, while input pins have only their count here.
        /// </summary>
        private const string ParamPath_OutputPinCount = "OutputPin.Capabilities.EntityCount";
        private const string ParamPath_OutputPinXState = "OutputPin.{0}.State";

        // 11.05. Custom Event
        public const string ParamPath_CustomEventsList = "CustomEvents.Capabilities.EventList";

        // 13.01. SerialPtz Section
        private const string ParamPath_SerialPtzCount = "SerialPTZ.Capabilities.EntityCount";
        /// <summary>
        /// The section segment is SerialPTZ in upper case; each entry takes the serial PTZ index as
        /// {0}.
        /// </summary>
        private const string ParamPath_SerialPtzXProtocol = "SerialPTZ.{0}.Protocol";
        private const string ParamPath_SerialPtzXAddress = "SerialPTZ.{0}.Address";
        private const string ParamPath_SerialPtzXSerialPortId = "SerialPTZ.{0}.SerialPortId";
        private const string ParamPath_SerialPtzXVideoInputId = "SerialPTZ.{0}.VideoInputId";

        // 05.05. Sd Card
        private const string ParamPath_StorageSupported = "Storage.Capabilities.StorageSupported";
        /// <summary>
        /// Storage RTSP entries sit under Storage.{0}.Capabilities.Rtsp, one level deeper than the
        /// AudioInput Rtsp entries, so swapping the section name in an audio template does not
        /// produce them.
        /// </summary>
        private const string ParamPath_StorageXRtspPort = "Storage.{0}.Capabilities.Rtsp.Port";
        private const string ParamPath_StorageXRtspIpAddress = "Storage.{0}.Capabilities.Rtsp.IpAddress";
        private const string ParamPath_StorageXRtspAbsolutePath = "Storage.{0}.Capabilities.Rtsp.AbsolutePath";
        private const string ParamPath_StorageMaxConcurrentPlaybackSessions =
            "Storage.Capabilities.MaxConcurrentPlaybackSessions";

        /// <summary>
        /// Section-wide storage entry with no index, like StorageSupported and
        /// MaxConcurrentPlaybackSessions.
        /// </summary>
        private const string ParamPath_StorageConnectionTypeList = "Storage.Capabilities.ConnectionTypeList";
        #endregion
    }
}
