/*
 * Reads a device's full parameter set through a long series of GetParams batches, each a short
 * list of path strings, and collects every answer in one shared results list. Fixed paths come
 * first; then counts fetched by earlier batches (networks, video and audio inputs and outputs,
 * serial ports, PTZ units, output pins, serial PTZ units, storage playback sessions) decide how
 * many indexed batches follow. Video inputs go deepest: per input, its codec list drives per-codec
 * batches, each codec's stream count drives per-stream batches, and text overlay, motion ROI and
 * privacy mask counts drive their own loops. A failed batch doesn't stop the walk; the method
 * keeps going and returns the first error it recorded.
 */
#region Using directives

using System.Collections.Generic;

using Obnenex;
using NetUtils;
using Isapi;


#endregion

namespace GARTETRO
{
    public partial class SpiDriver : Driver
    {
        /// <summary>
        /// Walks the device's parameter tree by explicit, enumerated paths, passing results and
        /// includeDefinitions unchanged to every GetParams call. Order matters: each count is read
        /// with ParamIntValue only after the batch that requested it, so moving a count read above
        /// its GetParams call, or dropping its path from that batch, changes how many indexed
        /// batches run. Returns the first error any batch reported, or null if no batch reported
        /// one.
        /// </summary>
        private Error UpdateAllParametersWithoutWildcard(List<Variable> results, bool includeDefinitions)
        {
            // Holds the result to be returned; it starts null and is set at most once, to the
            // first batch error seen.
            Error e1 = null;
            // Holds the result of the latest GetParams call, overwritten by each batch before it
            // is compared with e1.
            Error e2 = null;

            // One list is reused for every batch, so each batch starts with Clear; otherwise paths
            // from earlier batches would be requested again.
            List<string> list = new List<string>();

            // ****************
            // CORE
            // ****************

            list.Clear();

            // First core batch: identity fields followed by the unindexed network settings, both
            // static and current addressing.
            list.Add(ParamPath_DeviceBrand);
            list.Add(ParamPath_DeviceModel);
            list.Add(ParamPath_ProductType);
            list.Add(ParamPath_DeviceName);

            // These unindexed network paths are fetched on their own here; the indexed loop
            // further down only covers network numbers from 2 upward.
            list.Add(ParamPath_Dhcp);
            list.Add(ParamPath_StaticIpAddress);
            list.Add(ParamPath_StaticSubnetMask);
            list.Add(ParamPath_StaticDefaultGateway);
            list.Add(ParamPath_CurrentIpAddress);
            list.Add(ParamPath_CurrentSubnetMask);
            list.Add(ParamPath_CurrentDefaultGateway);
            list.Add(ParamPath_MacAddress);

            // Every call passes the same label string, the current path batch, the shared results
            // list and the caller's includeDefinitions flag.
            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
            // Keeps only the first failure. While e1 still passes Error.IsOK, an e2 that
            // Error.IsError flags replaces it; once e1 holds an error, later failures are dropped.
            // Example: batches returning OK, error A, then error B leave e1 as A.
            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            // Second core batch: firmware and protocol details, feature flags and the date/time
            // settings.
            list.Clear();

            // The feature flags fetched here (reboot, identify, firmware upgrade, image control,
            // privacy masks) are only requested; nothing later in this method reads them.
            list.Add(ParamPath_FirmwareVersion);
            list.Add(ParamPath_ProtocolVersion);
            list.Add(ParamPath_ConfigUrl);
            list.Add(ParamPath_RebootSupported);
            list.Add(ParamPath_IdentifySupported);
            list.Add(ParamPath_FirmwareUpgradeSupported);
            list.Add(ParamPath_ImageControlSupported);
            list.Add(ParamPath_PrivacyMasksSupported);
            list.Add(ParamPath_DateTimeMode);
            list.Add(ParamPath_CurrentUtcDateTime);

            // A failure here does not skip the following batches; every batch is attempted
            // whatever happened before.
            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            // Third core batch; it carries the network count that the loop just below needs, so it
            // has to run before that count is read.
            list.Clear();

            // The network count requested here is read back with ParamIntValue right after this
            // batch.
            list.Add(ParamPath_NetworkCount);
            list.Add(ParamPath_HttpsSupported);
            list.Add(ParamPath_HttpPort);

            list.Add(ParamPath_NtpServerAddress);
            list.Add(ParamPath_NtpPollInterval);

            list.Add(ParamPath_NetworkHostName);
            list.Add(ParamPath_NetworkServicesHostName);

            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            // we are ready to query the network parameters
            int networkCount = ParamIntValue(ParamPath_NetworkCount, 0, false);
            // Indexed networks start at 2: with a count of 0 or 1 the loop body never runs, and
            // with a count of 3 it fetches networks 2 and 3. A count the read can't produce falls
            // back to the 0 passed in, which also skips the loop.
            for (int n = 2; n <= networkCount; n++)
            {
                list.Clear();

                // Each template gets the network number as its single format argument.
                list.Add(string.Format(ParamPath_NetworkXHostName, n));
                list.Add(string.Format(ParamPath_NetworkXMacAddress, n));

                list.Add(string.Format(ParamPath_NetworkXDhcp, n));
                list.Add(string.Format(ParamPath_NetworkXStaticIpAddress, n));
                list.Add(string.Format(ParamPath_NetworkXStaticSubnetMask, n));
                list.Add(string.Format(ParamPath_NetworkXStaticDefaultGateway, n));
                
                list.Add(string.Format(ParamPath_NetworkXCurrentIpAddress, n));
                list.Add(string.Format(ParamPath_NetworkXCurrentSubnetMask, n));
                list.Add(string.Format(ParamPath_NetworkXCurrentDefaultGateway, n));

                list.Add(string.Format(ParamPath_NetworkXCurrentPrefixLength, n));
                list.Add(string.Format(ParamPath_NetworkXStaticPrefixLength, n));

                // One GetParams call per network, so one network's failure doesn't keep the others
                // from being requested.
                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            }

            // ****************
            // Input / output counts
            // ****************

            list.Clear();

            // Batch of device-wide counts; every loop from here to the storage section is bounded
            // by one of these values, so this batch has to come before the count reads below.
            list.Add(ParamPath_VideoInputCount);
            list.Add(ParamPath_VideoOutputCount);
            list.Add(ParamPath_AudioInputCount);
            list.Add(ParamPath_AudioOutputCount);
            list.Add(ParamPath_SerialPortCount);
            list.Add(ParamPath_PtzCount);
            list.Add(ParamPath_InputPinCount);
            list.Add(ParamPath_OutputPinCount);
            
            list.Add(ParamPath_SerialPtzCount);

            // A few video input flags are requested here and again in the card-level video input
            // batch below.
            list.Add(ParamPath_VideoInputRtspSupported);
            list.Add(ParamPath_VideoInputRtspKeyFrameRequestMethod);

            list.Add(ParamPath_VideoInputRotation);

            list.Add(ParamPath_VideoInputTamperingSupported);

            list.Add(ParamPath_CustomEventsList);
            list.Add(ParamPath_StorageSupported);

            // If this batch fails, the count reads below may find nothing and fall back to 0,
            // which skips the loops they bound.
            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            // Each count is read with 0 as its default, so a missing count turns its loop into a
            // no-op rather than an error.
            int videoInputCount = ParamIntValue(ParamPath_VideoInputCount, 0, false);
            int videoOutputCount = ParamIntValue(ParamPath_VideoOutputCount, 0, false);
            int audioInputCount = ParamIntValue(ParamPath_AudioInputCount, 0, false);
            int audioOutputCount = ParamIntValue(ParamPath_AudioOutputCount, 0, false);
            int serialPortCount = ParamIntValue(ParamPath_SerialPortCount, 0, false);
            int ptzCount = ParamIntValue(ParamPath_PtzCount, 0, false);

            // The input pin count is read here but bounds no loop in this method; only the output
            // pin count drives a loop below.
            int inputPinCount = ParamIntValue(ParamPath_InputPinCount, 0, false);
            int outputPinCount = ParamIntValue(ParamPath_OutputPinCount, 0, false);

            // Bounds the serial PTZ loop near the end of the method.
            int serialPtzCount = ParamIntValue(ParamPath_SerialPtzCount, 0, false);

            // ****************
            // Video input (card)
            // ****************

            list.Clear();

            // Card-level video input settings, fetched once rather than per input.
            list.Add(ParamPath_VideoInputDeInterlacingCapabilities);
            list.Add(ParamPath_VideoInputChangeAnalogFormatSupported);

            list.Add(ParamPath_VideoInputRtspSupported);
            list.Add(ParamPath_VideoInputRtspKeyFrameRequestMethod);
            
            list.Add(ParamPath_VideoInputPrivacyMaskCommandList);

            list.Add(ParamPath_CameraNumberOfImagingDevices);
            list.Add(ParamPath_CameraImageControlCommandList);

            list.Add(ParamPath_VideoInputRotation);

            list.Add(ParamPath_VideoInputTamperingSupported);

            // Sent before the per-input loop, but no value from this batch feeds any loop bound.
            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            // Video inputs are numbered from 1 to videoInputCount inclusive. Each input issues
            // eight fixed batches, then the codec, text overlay, motion ROI, image quality and
            // privacy mask batches, whose number depends on counts read during this iteration.
            for (int n = 1; n <= videoInputCount; n++)
            {
                list.Clear();

                // The codec list requested here is read back later in the same iteration, after
                // the fixed batches, to drive the per-codec loop.
                list.Add(string.Format(ParamPath_VideoInputXCodecList, n));

                list.Add(string.Format(ParamPath_VideoInputXDefaultBrightness, n));
                list.Add(string.Format(ParamPath_VideoInputXDefaultContrast, n));
                list.Add(string.Format(ParamPath_VideoInputXDefaultHue, n));
                list.Add(string.Format(ParamPath_VideoInputXDefaultSaturation, n));

                list.Add(string.Format(ParamPath_VideoInputXBacklightCompensationModesList, n));
                list.Add(string.Format(ParamPath_VideoInputXImageStabilizationModesList, n));
                list.Add(string.Format(ParamPath_VideoInputXIrCutFilterModesList, n));
                list.Add(string.Format(ParamPath_VideoInputXWhiteBalanceModesList, n));
                list.Add(string.Format(ParamPath_VideoInputXWideDynamicRangeModesList, n));

                // Fixed batches stay split into groups of about a dozen paths each rather than one
                // large request.
                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                list.Clear();

                // Current image settings of input n: profile, exposure, gain, iris and related
                // values.
                list.Add(string.Format(ParamPath_VideoInputXActualProfile, n));
                list.Add(string.Format(ParamPath_VideoInputXBLC, n));
                list.Add(string.Format(ParamPath_VideoInputXColorRollDetection, n));
                list.Add(string.Format(ParamPath_VideoInputXDefog, n));
                list.Add(string.Format(ParamPath_VideoInputXExposureArea, n));
                list.Add(string.Format(ParamPath_VideoInputXExposureMode, n));
                list.Add(string.Format(ParamPath_VideoInputXFlickerReduction, n));
                list.Add(string.Format(ParamPath_VideoInputXGainControlMode, n));
                list.Add(string.Format(ParamPath_VideoInputXManualExposureTime, n));
                list.Add(string.Format(ParamPath_VideoInputXManualGain, n));
                list.Add(string.Format(ParamPath_VideoInputXManualIris, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                list.Clear();

                list.Add(string.Format(ParamPath_VideoInputXMaxExposureTime, n));
                list.Add(string.Format(ParamPath_VideoInputXMinExposureTime, n));
                list.Add(string.Format(ParamPath_VideoInputXMirrorHorizontal, n));
                list.Add(string.Format(ParamPath_VideoInputXMirrorVertical, n));
                list.Add(string.Format(ParamPath_VideoInputXName, n));
                list.Add(string.Format(ParamPath_VideoInputXRotate, n));
                list.Add(string.Format(ParamPath_VideoInputXScanType, n));
                list.Add(string.Format(ParamPath_VideoInputXWhiteBalance, n));
                list.Add(string.Format(ParamPath_VideoInputXWhiteBalanceBlueLevel, n));
                list.Add(string.Format(ParamPath_VideoInputXWhiteBalanceRedLevel, n));
                list.Add(string.Format(ParamPath_VideoInputXWideDynamicRange, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                list.Clear();

                // Profile attribute paths: actual, erase, load and store.
                list.Add(string.Format(ParamPath_VideoInputXAttrActualProfile, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrEraseProfile, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrLoadProfile, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrStoreProfile, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                list.Clear();

                // Attribute paths for the individual image controls, formatted with the same input
                // number.
                list.Add(string.Format(ParamPath_VideoInputXAttrBLC, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrBrightness, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrColorRollDetection, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrExposureArea, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrFlickerReduction, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrGainControlMode, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrIrCutFilterMode, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrManualGain, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrRotate, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrSaturation, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrScanType, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrSharpness, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrWhiteBalance, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrWhiteBalanceBlueLevel, n));
                list.Add(string.Format(ParamPath_VideoInputXAttrWhiteBalanceRedLevel, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                list.Clear();

                // Analog format, deinterlacing, source and basic picture values of input n.
                list.Add(string.Format(ParamPath_VideoInputXAnalogFormat, n));
                list.Add(string.Format(ParamPath_VideoInputXDeInterlacing, n));
                list.Add(string.Format(ParamPath_VideoInputXVideoSource, n));
                list.Add(string.Format(ParamPath_VideoInputXBrightness, n));
                list.Add(string.Format(ParamPath_VideoInputXContrast, n));
                list.Add(string.Format(ParamPath_VideoInputXHue, n));
                list.Add(string.Format(ParamPath_VideoInputXSaturation, n));
                list.Add(string.Format(ParamPath_VideoInputXRotation, n));
                list.Add(string.Format(ParamPath_VideoInputXBacklightCompensationMode, n));
                list.Add(string.Format(ParamPath_VideoInputXBacklightCompensationLevel, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                list.Clear();

                // Stabilization, IR cut filter, white balance, wide dynamic range, sharpness and
                // tampering values of input n.
                list.Add(string.Format(ParamPath_VideoInputXImageStabilizationMode, n));
                list.Add(string.Format(ParamPath_VideoInputXImageStabilizationLevel, n));
                list.Add(string.Format(ParamPath_VideoInputXIrCutFilterMode, n));
                list.Add(string.Format(ParamPath_VideoInputXWhiteBalanceMode, n));
                list.Add(string.Format(ParamPath_VideoInputXWhiteBalanceRGain, n));
                list.Add(string.Format(ParamPath_VideoInputXWhiteBalanceBGain, n));
                list.Add(string.Format(ParamPath_VideoInputXWideDynamicRangeMode, n));
                list.Add(string.Format(ParamPath_VideoInputXWideDynamicRangeLevel, n));
                list.Add(string.Format(ParamPath_VideoInputXSharpness, n));

                list.Add(string.Format(ParamPath_VideoInputXTamperingEnabled, n));
                list.Add(string.Format(ParamPath_VideoInputXTamperingTriggerDuration, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                list.Clear();

                // The text overlay count is requested in this batch and read after the codec
                // section to bound the overlay loop.
                list.Add(string.Format(ParamPath_VideoInputXTextOverlayCount, n));

                list.Add(string.Format(ParamPath_VideoInputXSvaAlarmEnable, n));
                list.Add(string.Format(ParamPath_VideoInputXSvaCameraType, n));
                list.Add(string.Format(ParamPath_VideoInputXSvaFilename, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                // ****************
                // Video input codecs
                // ****************

                List<string> codecs = ParamListValue(string.Format(ParamPath_VideoInputXCodecList, n), null, false);
                // If the codec list comes back as null (its default), the whole codec and stream
                // section for this input is skipped; an empty list skips it as well because
                // foreach runs zero times.
                if (codecs != null)
                {
                    // Each codec string returned by the device is put straight into the path
                    // templates as the second format argument.
                    foreach (string codec in codecs)
                    {
                        list.Clear();

                        // Templates here take the input number first and the codec second.
                        list.Add(string.Format(ParamPath_VideoInputXYStreamCount, n, codec));
                        list.Add(string.Format(ParamPath_VideoInputXYConnectionTypeList, n, codec));
                        list.Add(string.Format(ParamPath_VideoInputXYBitRateModeSupported, n, codec));
                        list.Add(string.Format(ParamPath_VideoInputXYSupportedProfiles, n, codec));

                        // Requests the codec's stream count, which is read back right after this
                        // call to bound the stream loop.
                        e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                        if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                        // ****************
                        // Video input codec streams
                        // ****************

                        int streamCount = ParamIntValue(string.Format(ParamPath_VideoInputXYStreamCount, n, codec), 0, false);
                        // Streams are numbered from 1 per codec. Example: an input with 2 codecs,
                        // each reporting 3 streams, issues 2 × (1 + 3 × 3) = 20 GetParams calls in
                        // this section.
                        for (int s = 1; s <= streamCount; s++)
                        {
                            list.Clear();

                            // Stream templates take three format arguments in order: input number,
                            // codec, stream number.
                            list.Add(string.Format(ParamPath_VideoInputXYZBitRateModeSupported, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZFrameRateList, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZMinBitrate, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZMaxBitrate, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZResolutionList, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZFrameRate, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZQuality, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZResolution, n, codec, s));

                            // RTSP endpoint paths for this stream go in the same batch as its
                            // encoding limits and current settings.
                            list.Add(string.Format(ParamPath_VideoInputXYZRtspPort, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZRtspIpAddress, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZRtspAbsolutePath, n, codec, s));

                            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                            list.Clear();

                            // Second stream batch: bit rate mode, GOP, quality, profile and smart
                            // codec settings.
                            list.Add(string.Format(ParamPath_VideoInputXYZBitRateModePriority, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZBitRateMode, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZBitrate, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZGopSize, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZImageQuality, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZSupportedProfiles, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZProfile, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZDynamicGop, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZDynamicGopMaximumLength, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZSmartCodec, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZSmartCodecLevel, n, codec, s));

                            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                            list.Clear();

                            // Third stream batch: the analytics and OSD flags for this stream.
                            list.Add(string.Format(ParamPath_VideoInputXSvaSupported, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZSvaSupported, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZSvaOsdSupported, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZSvaOsdConfigurationEnable, n, codec, s));
                            list.Add(string.Format(ParamPath_VideoInputXYZSvaOsdEventEnable, n, codec, s));

                            // The failure rule is the same as for every batch: e1 stays at the
                            // first error already recorded.
                            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                        }
                    }
                }

                // ****************
                // Video input text overlay slots
                // ****************

                int textOverlays = ParamIntValue(string.Format(ParamPath_VideoInputXTextOverlayCount, n), 0, false);
                // Overlay slots are numbered from 1 up to the count fetched in the earlier fixed
                // batch; each slot takes two batches.
                for (int ol = 1; ol <= textOverlays; ol++)
                {
                    list.Clear();

                    // Overlay templates take the input number, then the slot number.
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYBorderOutlineColor, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYBorderOutlineTransparency, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYEnable, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYFontName, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYFontSize, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYRenderMode, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYRotationAngle, n, ol));

                    e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                    if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                    // Second overlay batch: text content, colors, transparency and position with
                    // its anchor points.
                    list.Clear();

                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYText, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYTextColor, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYTextTransparency, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYTransparency, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYXPosition, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYXPositionAnchorPoint, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYYPosition, n, ol));
                    list.Add(string.Format(ParamPath_VideoInputXTextOverlayYYPositionAnchorPoint, n, ol));

                    e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                    if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;
                }

                // ****************
                // Video input motion detector (ROIs)
                // ****************

                list.Clear();

                // The ROI count sent in this batch is read straight after this call to bound the
                // ROI loop.
                list.Add(string.Format(ParamPath_VideoInputXMotionSupported, n));
                list.Add(string.Format(ParamPath_VideoInputXMotionRoiCount, n));
                list.Add(string.Format(ParamPath_VideoInputXMotionMaskSupported, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                int motionRoiCount = ParamIntValue(string.Format(ParamPath_VideoInputXMotionRoiCount, n), 0, false);
                // ROIs are numbered from 1; each one takes a single batch of six paths.
                for (int ml = 1; ml <= motionRoiCount; ml++)
                {
                    list.Clear();

                    // ROI templates take the input number, then the ROI number.
                    list.Add(string.Format(ParamPath_VideoInputXMotionRoiYEnabled, n, ml));
                    list.Add(string.Format(ParamPath_VideoInputXMotionRoiYPosition, n, ml));
                    list.Add(string.Format(ParamPath_VideoInputXMotionRoiYMotionOnThreshold, n, ml));
                    list.Add(string.Format(ParamPath_VideoInputXMotionRoiYMotionOffThreshold, n, ml));
                    list.Add(string.Format(ParamPath_VideoInputXMotionRoiYSensitivity, n, ml));
                    list.Add(string.Format(ParamPath_VideoInputXMotionRoiYMask, n, ml));

                    e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                    if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                }

                // ****************
                // Video input image quality
                // ****************

                list.Clear();

                // The image quality batch also carries the privacy mask count, which bounds the
                // mask loop below.
                list.Add(string.Format(ParamPath_VideoInputXImageQualitySupported, n));

                list.Add(string.Format(ParamPath_VideoInputXImageQualityContrast, n));
                list.Add(string.Format(ParamPath_VideoInputXImageQualityContrastThresholdHigh, n));
                list.Add(string.Format(ParamPath_VideoInputXImageQualityContrastThresholdLow, n));

                list.Add(string.Format(ParamPath_VideoInputXImageQualityFocus, n));
                list.Add(string.Format(ParamPath_VideoInputXImageQualityFocusThresholdLow, n));

                list.Add(string.Format(ParamPath_VideoInputXImageQualityExposure, n));
                list.Add(string.Format(ParamPath_VideoInputXImageQualityExposureThresholdHigh, n));
                list.Add(string.Format(ParamPath_VideoInputXImageQualityExposureThresholdLow, n));

                list.Add(string.Format(ParamPath_VideoInputXImageQualitySNR, n));
                list.Add(string.Format(ParamPath_VideoInputXImageQualitySNRThresholdLow, n));

                // Placed in this batch so that the mask count is available once this call returns.
                list.Add(string.Format(ParamPath_VideoInputXPrivacyMaskCount, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                // ****************
                // Video input privacy masks
                // ****************

                int privacyMasks = ParamIntValue(string.Format(ParamPath_VideoInputXPrivacyMaskCount, n), 0, false);
                // The mask count was requested in the image quality batch above, so this read
                // depends on that call coming first. Masks are numbered from 1, one batch each.
                for (int pm = 1; pm <= privacyMasks; pm++)
                {
                    list.Clear();

                    // Mask templates take the input number, then the mask number.
                    list.Add(string.Format(ParamPath_VideoInputXPrivacyMaskYColor, n, pm));
                    list.Add(string.Format(ParamPath_VideoInputXPrivacyMaskYEnable, n, pm));
                    list.Add(string.Format(ParamPath_VideoInputXPrivacyMaskYHeight, n, pm));
                    list.Add(string.Format(ParamPath_VideoInputXPrivacyMaskYWidth, n, pm));
                    list.Add(string.Format(ParamPath_VideoInputXPrivacyMaskYXPosition, n, pm));
                    list.Add(string.Format(ParamPath_VideoInputXPrivacyMaskYYPosition, n, pm));

                    e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                    if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

                }
            }

            // ****************
            // Video output (card)
            // ****************

            list.Clear();

            // Card-level video output flag, fetched once whether or not any outputs exist.
            list.Add(ParamPath_VideoOutputChangeAnalogFormatSupported);

            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            // Video outputs are numbered from 1; each issues one batch and has no nested loops.
            for (int n = 1; n <= videoOutputCount; n++)
            {
                list.Clear();

                // Output templates take only the output number.
                list.Add(string.Format(ParamPath_VideoOutputXCodecList, n));
                list.Add(string.Format(ParamPath_VideoOutputXConnectionTypeList, n));

                list.Add(string.Format(ParamPath_VideoOutputXAnalogFormat, n));

                list.Add(string.Format(ParamPath_VideoOutputXOsdScreenTopText, n));
                list.Add(string.Format(ParamPath_VideoOutputXOsdScreenBottomText, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;
            }

            // ****************
            // Audio input (card)
            // ****************

            for (int n = 1; n <= audioInputCount; n++)
            {
                // One batch per audio input, numbered from 1, covering lists, current values, RTSP
                // endpoint, alarm and AAC settings.
                list.Clear();

                list.Add(string.Format(ParamPath_AudioInputXCodecList, n));
                list.Add(string.Format(ParamPath_AudioInputXInputTypeList, n));
                list.Add(string.Format(ParamPath_AudioInputXConnectionTypeList, n));

                list.Add(string.Format(ParamPath_AudioInputXGain, n));
                list.Add(string.Format(ParamPath_AudioInputXCodec, n));
                list.Add(string.Format(ParamPath_AudioInputXInputType, n));
                
                list.Add(string.Format(ParamPath_AudioInputXRtspPort, n));
                list.Add(string.Format(ParamPath_AudioInputXRtspIpAddress, n));
                list.Add(string.Format(ParamPath_AudioInputXRtspAbsolutePath, n));

                list.Add(string.Format(ParamPath_AudioInputXAlarmEnabled, n));
                list.Add(string.Format(ParamPath_AudioInputXAlarmThreshold, n));

                // The AAC options and current AAC values go in the same batch as the rest of the
                // input.
                list.Add(string.Format(ParamPath_AudioInputXAacSamplingRates, n));
                list.Add(string.Format(ParamPath_AudioInputXAacBitRateList, n));
                list.Add(string.Format(ParamPath_AudioInputXAacTransportFormat, n));
                list.Add(string.Format(ParamPath_AudioInputXAacSamplingRate, n));
                list.Add(string.Format(ParamPath_AudioInputXAacBitRate, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;
            }

            // ****************
            // Audio output (card)
            // ****************

            for (int n = 1; n <= audioOutputCount; n++)
            {
                // One batch per audio output, numbered from 1.
                list.Clear();

                list.Add(string.Format(ParamPath_AudioOutputXCodecList, n));
                list.Add(string.Format(ParamPath_AudioOutputXConnectionTypeList, n));

                list.Add(string.Format(ParamPath_AudioOutputXCodec, n));
                list.Add(string.Format(ParamPath_AudioOutputXGain, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;
            }

            // ****************
            // Serial port (card)
            // ****************

            for (int n = 1; n <= serialPortCount; n++)
            {
                // One batch per serial port, numbered from 1; the mode list goes alongside the
                // line settings.
                list.Clear();

                list.Add(string.Format(ParamPath_SerialPortXModeList, n));

                list.Add(string.Format(ParamPath_SerialPortXPort, n));
                list.Add(string.Format(ParamPath_SerialPortXMode, n));
                list.Add(string.Format(ParamPath_SerialPortXSpeed, n));
                list.Add(string.Format(ParamPath_SerialPortXParity, n));
                list.Add(string.Format(ParamPath_SerialPortXDataBits, n));
                list.Add(string.Format(ParamPath_SerialPortXStopBits, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            }

            // ****************
            // PTZ (card)
            // ****************

            for (int n = 1; n <= ptzCount; n++)
            {
                // One batch per PTZ unit, numbered from 1.
                list.Clear();

                // The command list goes in the same batch as the preset, aux and pattern counts
                // and the linked video input.
                list.Add(string.Format(ParamPath_PtzXCommandList, n));

                list.Add(string.Format(ParamPath_PtzXPresetNumber, n));
                list.Add(string.Format(ParamPath_PtzXAuxNumber, n));
                list.Add(string.Format(ParamPath_PtzXPatternNumber, n));
                list.Add(string.Format(ParamPath_PtzXPositionMode, n));
                list.Add(string.Format(ParamPath_PtzXVideoInputId, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            }

            // ****************
            // OutputPin state
            // ****************

            for (int n = 1; n <= outputPinCount; n++)
            {
                // Each output pin gets its own single-path batch, so N pins mean N GetParams
                // calls.
                list.Clear();

                list.Add(string.Format(ParamPath_OutputPinXState, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            }

            // ****************
            // Serial PTZ (card)
            // ****************

            for (int n = 1; n <= serialPtzCount; n++)
            {
                // One batch per serial PTZ unit, numbered from 1; it holds the protocol, address
                // and the linked serial port and video input.
                list.Clear();

                list.Add(string.Format(ParamPath_SerialPtzXProtocol, n));
                list.Add(string.Format(ParamPath_SerialPtzXAddress, n));
                list.Add(string.Format(ParamPath_SerialPtzXSerialPortId, n));
                list.Add(string.Format(ParamPath_SerialPtzXVideoInputId, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            }

            // ****************
            // Storage
            // ****************

            list.Clear();

            // The maximum concurrent playback session count fetched here bounds the loop just
            // below.
            list.Add(ParamPath_StorageMaxConcurrentPlaybackSessions);
            list.Add(ParamPath_StorageConnectionTypeList);

            e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
            if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            // Read with 0 as its default, so a device without this value skips the session loop.
            int storageSessions = ParamIntValue(ParamPath_StorageMaxConcurrentPlaybackSessions, 0, false);
            // Sessions are numbered from 1 to the maximum, each with its own RTSP endpoint batch.
            // Example: a maximum of 4 issues 4 more calls.
            for (int n = 1; n <= storageSessions; n++)
            {
                list.Clear();

                // Session templates take only the session number.
                list.Add(string.Format(ParamPath_StorageXRtspPort, n));
                list.Add(string.Format(ParamPath_StorageXRtspIpAddress, n));
                list.Add(string.Format(ParamPath_StorageXRtspAbsolutePath, n));

                e2 = GetParams("UpdateAllParametersWithoutWildcard", list, results, includeDefinitions);
                if (Error.IsOK(e1) && Error.IsError(e2)) e1 = e2;

            }

            // Returns null when no batch was flagged by Error.IsError; otherwise returns the first
            // such error. The values of every batch, successful or not, have already been handed
            // to results.
            return e1;
        }
    }
}
