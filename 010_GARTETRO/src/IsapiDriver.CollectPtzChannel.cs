/*
 * Copies one PTZ channel's settings from the driver's parameter store into an
 * Isapi.PtzCtrl.Channel. CollectIsapiPtzChannel formats each parameter path with the channel id
 * and passes it to CollectVariable. CollectVariable looks the parameter up, applies the
 * modifiedOnly filter, ORs the parameter's Modified flag into the caller's flag, can clear that
 * flag, and can append a copy of the parameter to results.
 */
using System.Collections.Generic;
using Obnenex;
using DeviceIO;

namespace GARTETRO
{
    partial class IsapiDriver
    {
        /// <summary>
        /// Each field is filled on its own. If no value comes back or the cast fails, the exception
        /// is swallowed and the field keeps its default, so a channel with gaps is still returned.
        /// modified is only ever raised, never lowered, so one flag can be carried across several
        /// channels.
        /// </summary>
        Isapi.PtzCtrl.Channel CollectIsapiPtzChannel(int id, ref bool modified, bool modifiedOnly, bool clearModified, List<Variable> results = null)
        {
            Isapi.PtzCtrl.Channel isapiPtzChannel = new Isapi.PtzCtrl.Channel();

            // Presence flag shared by the fields that have no has-flag of their own; each
            // CollectVariable call overwrites it.
            bool hasParam = false;

            // Channel id
            try { isapiPtzChannel.id = CollectVariable(string.Format(ParamPath_PtzChannelsXId, id), ref modified, ref hasParam, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }

            // Enabled
            try { isapiPtzChannel.enabled = CollectVariable(string.Format(ParamPath_PtzChannelsXEnabled, id), ref modified, ref hasParam, modifiedOnly, clearModified, results).CastToBool().Value; } catch { }

            // Video input id
            try { isapiPtzChannel.videoInputID = CollectVariable(string.Format(ParamPath_PtzChannelsXVideoInputId, id), ref modified, ref hasParam, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }

            // Pan/tilt and preset speeds
            try { isapiPtzChannel.panMaxSpeed = CollectVariable(string.Format(ParamPath_PtzChannelsXPanMaxSpeed, id), ref modified, ref isapiPtzChannel.hasPanMaxSpeed, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }
            // Each speed passes its own has-flag, as pan speed does above. The flag records
            // whether the parameter exists with a value, even when modifiedOnly held back the
            // value itself.
            try { isapiPtzChannel.tiltMaxSpeed = CollectVariable(string.Format(ParamPath_PtzChannelsXTiltMaxSpeed, id), ref modified, ref isapiPtzChannel.hasTiltMaxSpeed, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }
            try { isapiPtzChannel.presetSpeed = CollectVariable(string.Format(ParamPath_PtzChannelsXPresetSpeed, id), ref modified, ref isapiPtzChannel.hasPresetSpeed, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }
            try { isapiPtzChannel.autoPatrolSpeed = CollectVariable(string.Format(ParamPath_PtzChannelsXAutoPatrolSpeed, id), ref modified, ref isapiPtzChannel.hasAutoPatrolSpeed, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }
            try { isapiPtzChannel.keyBoardControlSpeed = CollectVariable(string.Format(ParamPath_PtzChannelsXKeyboardControlSpeed, id), ref modified, ref isapiPtzChannel.hasKeyBoardControlSpeed, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }

            // Control protocol
            try { isapiPtzChannel.controlProtocol = CollectVariable(string.Format(ParamPath_PtzChannelsXControlProtocol, id), ref modified, ref hasParam, modifiedOnly, clearModified, results).CastToString().Value; } catch { }

            // Control address
            bool hasControlAddressEnabled = false;
            bool hasControlAddressAddress = false;
            try { isapiPtzChannel.controlAddressEnabled = CollectVariable(string.Format(ParamPath_PtzChannelsXControlAddressEnabled, id), ref modified, ref hasControlAddressEnabled, modifiedOnly, clearModified, results).CastToBool().Value; } catch { }
            try { isapiPtzChannel.controlAddressAddress = CollectVariable(string.Format(ParamPath_PtzChannelsXControlAddressAddress, id), ref modified, ref hasControlAddressAddress, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
            // Both parts must exist for hasControlAddress to be set. For example, an enabled flag
            // with no address leaves it false.
            isapiPtzChannel.hasControlAddress = hasControlAddressEnabled &&  hasControlAddressAddress;

            // Default preset
            try { isapiPtzChannel.defaultPresetID = CollectVariable(string.Format(ParamPath_PtzChannelsXDefaultPresetId, id), ref modified, ref hasParam, modifiedOnly, clearModified, results).CastToString().Value; } catch { }

            // RS-485 parameters
            bool hasRs485Baudrate = false;
            bool hasRs485Databits = false;
            bool hasRs485Parity = false;
            bool hasRs485Stopbits = false;
            bool hasRs485FlowCtrl = false;
            try { isapiPtzChannel.PTZRs485ParaBaudRate = CollectVariable(string.Format(ParamPath_PtzChannelsXRs485Baudrate, id), ref modified, ref hasRs485Baudrate, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }
            try { isapiPtzChannel.PTZRs485ParaDataBits = CollectVariable(string.Format(ParamPath_PtzChannelsXRs485Databits, id), ref modified, ref hasRs485Databits, modifiedOnly, clearModified, results).CastToInt().Value; } catch { }
            try { isapiPtzChannel.PTZRs485ParaParityType = CollectVariable(string.Format(ParamPath_PtzChannelsXRs485Parity, id), ref modified, ref hasRs485Parity, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
            try { isapiPtzChannel.PTZRs485ParaStopBits = CollectVariable(string.Format(ParamPath_PtzChannelsXRs485Stopbits, id), ref modified, ref hasRs485Stopbits, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
            try { isapiPtzChannel.PTZRs485ParaFlowCtrl = CollectVariable(string.Format(ParamPath_PtzChannelsXRs485FlowCtrl, id), ref modified, ref hasRs485FlowCtrl, modifiedOnly, clearModified, results).CastToString().Value; } catch { }
            // All five serial parameters must exist. If only flow control is missing, the flag is
            // false even though the other four fields were filled.
            isapiPtzChannel.hasPTZRs485Para = hasRs485Baudrate
                                           && hasRs485Databits
                                           && hasRs485Parity
                                           && hasRs485Stopbits
                                           && hasRs485FlowCtrl;

            return isapiPtzChannel;
        }


        /// <summary>
        /// Passes the single pattern "PTZ.Channels.*" to SelectParameters and returns that list.
        /// </summary>
        List<Variable> GetPtzChannels()
        {
            return SelectParameters(new List<string> { "PTZ.Channels.*" });
        }


        /// <summary>
        /// Returns null unless the parameter exists with a value and modifiedOnly is false or the
        /// parameter is marked modified. hasParam reflects existence alone. Example: with
        /// modifiedOnly true and Modified false, the result is null, modified is unchanged,
        /// hasParam is true, and the parameter still goes to results.
        /// </summary>
        Value CollectVariable(string paramPath, ref bool modified, ref bool hasParam, bool modifiedOnly, bool clearModified, List<Variable> results = null)
        {
            Value value = null;
            Variable parameter = GetParameterByPath(paramPath);
            hasParam = parameter != null && parameter.HasValue();
            if (hasParam)
            {
                if (!modifiedOnly || parameter.Modified)
                {
                    modified = modified || parameter.Modified;
                    value = parameter.Value;
                    // Modified is cleared only once the value has been taken and folded into
                    // modified, so the change is reported before the mark is dropped.
                    if (clearModified) parameter.Modified = false;
                }

                // Every existing parameter with a value is appended here, including one held back
                // by modifiedOnly, as a new Variable built from its path and current value.
                if (results != null)
                {
                    results.Add(new Variable(parameter.GetPath(), parameter.Value));
                }
            }
            return value;
        }
    }
}
