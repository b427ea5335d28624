/*
 * Reads and writes a device's PTZ settings through ISAPI requests and mirrors them into the
 * driver's parameter variables. The static entry points that take a variable skip the device when
 * the variable isn't invalidated. Otherwise they take the driver from the Tag of the variable's
 * root, build a request object and return its GetResponse result. Incoming capability and channel
 * objects are flattened into path/value pairs, one path per field and channel id, and handed to
 * ReceivedParamValues. Writes run the other way: the new value is assigned to the variable, the
 * channel variables are collected back into ISAPI objects, and a write request is sent unless
 * write-behind is on.
 */
namespace GARTETRO
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public partial class IsapiDriver : Driver
	{
		/// <summary>
		/// A variable that isn't invalidated counts as already current, so true comes back with no
		/// request and a null exception.
		/// </summary>
		private static bool ReadIsapiPtzCapabilities(Obnenex.Variable variable, out Exception catchedException)
		{
			// Is variable invalidated?
			catchedException = null;
			if (!variable.Invalidated)
				return true;

			// Read from device
			return ReadIsapiPtzCapabilities(variable.Root.Tag as IsapiDriver, out catchedException);
		}

		/// <summary>
		/// Overload for callers that don't need the exception; only the success flag is returned.
		/// </summary>
		private static bool ReadIsapiPtzCapabilities(IsapiDriver driver)
		{
			Exception catchedException;
			return ReadIsapiPtzCapabilities(driver, out catchedException);
		}

		/// <summary>
		/// Every capability read ends here. The request object does the transfer and its
		/// GetResponse result is passed through unchanged.
		/// </summary>
		private static bool ReadIsapiPtzCapabilities(IsapiDriver driver, out Exception catchedException)
		{
			IsapiDriver.ReadIsapiPtzCapabilitiesRequest request = new IsapiDriver.ReadIsapiPtzCapabilitiesRequest(driver);
			return request.GetResponse(out catchedException);
		}

		/// <summary>
		/// Only the PTZ channel count is mapped, and only when hasMaxPTZChannleNum is set. results
		/// and includeDefinitions are passed on untouched to ReceivedParamValues.
		/// </summary>
		private void ReceivedIsapiPtzCapabilities(Isapi.PtzCtrl.Capabilities isapiPtzCapabilities, List<Obnenex.Variable> results = null, bool includeDefinitions = false)
		{
			// A null object means nothing arrived, so no parameters are touched.
			if (isapiPtzCapabilities == null)
				return;

			List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>();
			if (isapiPtzCapabilities.hasMaxPTZChannleNum) keyValues.Add(new KeyValuePair<string, string>(ParamPath_PtzCapabilitiesChannelsCount, isapiPtzCapabilities.maxPTZChannleNum.ToString()));

			// When the count flag is unset the list stays empty and ReceivedParamValues is not
			// called, so existing values are left as they were.
			if (keyValues.Count > 0)	ReceivedParamValues(keyValues, results, includeDefinitions);
		}

		/// <summary>
		/// Instance shortcut whose success flag is discarded, so a failed read is silent to the
		/// caller.
		/// </summary>
		private void ReadIsapiPtzCapabilities()
		{
			ReadIsapiPtzCapabilities(this);
		}

		/// <summary>
		/// Same invalidation shortcut as the capability reader, applied to the whole channel list.
		/// </summary>
		private static bool ReadIsapiPtzChannels(Obnenex.Variable variable, out Exception catchedException)
		{
			// Is variable invalidated?
			catchedException = null;
			if (!variable.Invalidated)
				return true;

			// Read from device
			return ReadIsapiPtzChannels(variable.Root.Tag as IsapiDriver, out catchedException);
		}

		private static bool ReadIsapiPtzChannels(IsapiDriver driver)
		{
			Exception catchedException;
			return ReadIsapiPtzChannels(driver, out catchedException);
		}

		private static bool ReadIsapiPtzChannels(IsapiDriver driver, out Exception catchedException)
		{
			IsapiDriver.ReadIsapiPtzChannelsRequest request = new IsapiDriver.ReadIsapiPtzChannelsRequest(driver);
			return request.GetResponse(out catchedException);
		}

		/// <summary>
		/// If the id can't be parsed from the variable's path, false is returned with no exception
		/// set and no request is made.
		/// </summary>
		private static bool ReadIsapiPtzChannel(Obnenex.Variable variable, out Exception catchedException)
		{
			// Is variable invalidated?
			catchedException = null;
			if (!variable.Invalidated)
				return true;

			// Parse ID
			int id;
			if (!TryParseIsapiPtzChannelVariable(variable, out id))
				return false;

			// Read from device
			return ReadIsapiPtzChannel(variable.Root.Tag as IsapiDriver, id, out catchedException);
		}

		/// <summary>
		/// Takes the channel id from the third path item, but only when the path has at least four
		/// items. When the third item is "3", id becomes 3. A non-numeric third item or a shorter
		/// path gives false with id at 0.
		/// </summary>
		private static bool TryParseIsapiPtzChannelVariable(Obnenex.Variable variable, out int id)
		{
			id = 0;
			string[] items = variable.GetPathItems();
			if (items.Length < 4)
				return false;
			if (!int.TryParse(items[2], out id))
				return false;
			
			return true;
		}

		private static bool ReadIsapiPtzChannel(IsapiDriver driver, int id)
		{
			Exception catchedException;
			return ReadIsapiPtzChannels(driver, out catchedException); // Note: reads all PTZ channels rather than the single one
		}

		/// <summary>
		/// Reads a single channel by id through its own request type.
		/// </summary>
		private static bool ReadIsapiPtzChannel(IsapiDriver driver, int id, out Exception catchedException)
		{
			IsapiDriver.ReadIsapiPtzChannelRequest request = new IsapiDriver.ReadIsapiPtzChannelRequest(driver, id);
			return request.GetResponse(out catchedException);
		}

		/// <summary>
		/// Each channel is handed to the per-channel handler, keyed by the channel's own id, so
		/// every channel adds its pairs to the same results list.
		/// </summary>
		private void ReceivedIsapiPtzChannels(Isapi.PtzCtrl.Channels isapiPtzChannels, List<Obnenex.Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiPtzChannels == null)
				return;

			foreach (Isapi.PtzCtrl.Channel isapiPtzChannel in isapiPtzChannels) ReceivedIsapiPtzChannel(isapiPtzChannel.id, isapiPtzChannel, results, includeDefinitions);
		}

		/// <summary>
		/// Maps one channel's fields to parameter paths formatted with id. Each pair is built in
		/// its own try block, so an exception while formatting a path or converting a value drops
		/// only that pair and the others are still reported.
		/// </summary>
		private void ReceivedIsapiPtzChannel(int id, Isapi.PtzCtrl.Channel isapiPtzChannel, List<Obnenex.Variable> results = null, bool includeDefinitions = false)
		{
			if (isapiPtzChannel == null)
				return;

			List<KeyValuePair<string, string>> keyValues = new List<KeyValuePair<string, string>>();
			try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXId, id), isapiPtzChannel.id.ToString())); } catch { }
			try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXEnabled, id), isapiPtzChannel.enabled.ToString())); } catch { }
			try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXVideoInputId, id), isapiPtzChannel.videoInputID.ToString())); } catch { }
			// Optional numeric fields are mapped only when their has flag is set, so an absent
			// field leaves its parameter untouched instead of reporting a default.
			if (isapiPtzChannel.hasPanMaxSpeed)									try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXPanMaxSpeed, id), 				isapiPtzChannel.panMaxSpeed.ToString())); } catch { }
			if (isapiPtzChannel.hasTiltMaxSpeed)								try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXTiltMaxSpeed, id), 				isapiPtzChannel.tiltMaxSpeed.ToString())); } catch { }
			if (isapiPtzChannel.hasPresetSpeed)									try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXPresetSpeed, id), 				isapiPtzChannel.presetSpeed.ToString())); } catch { }
			if (isapiPtzChannel.hasAutoPatrolSpeed)								try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXAutoPatrolSpeed, id), 			isapiPtzChannel.autoPatrolSpeed.ToString())); } catch { }
			if (isapiPtzChannel.hasKeyBoardControlSpeed)						try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXKeyboardControlSpeed, id), 	isapiPtzChannel.keyBoardControlSpeed.ToString())); } catch { }
			// String fields are checked for emptiness instead of a has flag; null or empty strings
			// are not reported.
			if (!string.IsNullOrEmpty(isapiPtzChannel.controlProtocol))			try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXControlProtocol, id), 			isapiPtzChannel.controlProtocol)); } catch { }
			// Both control address values hang on one flag and are reported together.
			if (isapiPtzChannel.hasControlAddress) {
																				try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXControlAddressEnabled, id), 	isapiPtzChannel.controlAddressEnabled.ToString())); } catch { }
																				try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXControlAddressAddress, id), 	isapiPtzChannel.controlAddressAddress)); } catch { }
			}
			if (!string.IsNullOrEmpty(isapiPtzChannel.defaultPresetID))						try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXDefaultPresetId, id), 		isapiPtzChannel.defaultPresetID)); } catch { }
			// The five RS-485 values share hasPTZRs485Para; parity, stop bits and flow control are
			// reported as the strings received.
			if (isapiPtzChannel.hasPTZRs485Para) {
																				try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXRs485Baudrate, id), 		isapiPtzChannel.PTZRs485ParaBaudRate.ToString())); } catch { }
																				try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXRs485Databits, id), 		isapiPtzChannel.PTZRs485ParaDataBits.ToString())); } catch { }
																				try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXRs485Parity, id), 		isapiPtzChannel.PTZRs485ParaParityType)); } catch { }
																				try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXRs485Stopbits, id), 		isapiPtzChannel.PTZRs485ParaStopBits)); } catch { }
																				try { keyValues.Add(new KeyValuePair<string, string>(string.Format(ParamPath_PtzChannelsXRs485FlowCtrl, id), 		isapiPtzChannel.PTZRs485ParaFlowCtrl)); } catch { }
			}

			// Nothing is forwarded when no pair survived, for example when every block threw.
			if (keyValues.Count > 0) ReceivedParamValues(keyValues, results, includeDefinitions);
		}

		/// <summary>
		/// Instance shortcut that reads all channels and ignores both the result and the exception.
		/// </summary>
		private void ReadIsapiPtzChannels()
		{
			Exception catchedException;
			ReadIsapiPtzChannels(this, out catchedException);
		}

		/// <summary>
		/// The new value is assigned to the variable first so the collection step reads it. Success
		/// means the driver's write returned an OK error. If the root's Tag isn't an IsapiDriver,
		/// the cast yields null, the call throws, and the exception is caught and returned with
		/// false.
		/// </summary>
		private static bool WriteIsapiPtzChannels(Obnenex.Variable variable, Obnenex.Value value, out Exception catchedException)
		{
			// Write to device
			catchedException = null;
			bool modified = false;
			try
			{
				variable.Value.Assign(value);
				modified = Obnenex.Error.IsOK((variable.Root.Tag as IsapiDriver).WriteIsapiPtzChannels(out catchedException));
			}
			catch (Exception exception)
			{
				catchedException = exception;
			}
			return modified;
		}

		private Obnenex.Error WriteIsapiPtzChannels(List<Obnenex.Variable> results = null)
		{
			Exception catchedException;
			return WriteIsapiPtzChannels(out catchedException, results);
		}

		/// <summary>
		/// When write-behind is on, or collection finds no modified channel, nothing is sent and
		/// the error stays null. Otherwise the error is whatever the response carries, or a Generic
		/// error when anything throws.
		/// </summary>
		private Obnenex.Error WriteIsapiPtzChannels(out Exception catchedException, List<Obnenex.Variable> results = null)
		{
			Obnenex.Error error = null;
			catchedException = null;
			try
			{
				if (!IsWriteBehind())
				{
					// Collect from variables
					Isapi.PtzCtrl.Channels isapiPtzChannels = CollectIsapiPtzChannels(true, true, results);
					// Null here means modifiedOnly was asked for and no channel variable had
					// changed.
					if (isapiPtzChannels != null)
					{
						// Write to device
						Isapi.Request request = new Isapi.PtzCtrl.Channels.WriteRequest(GetClient(), isapiPtzChannels);
						Isapi.Response response = request.GetResponse(out catchedException);
						if (response != null)
						{
							error = response.Error;
							// Dispose failures are ignored so they can't replace the error already
							// taken from the response.
							try { response.Dispose(); } catch { }
						}
					}
				}
			}
			catch (Exception exception)
			{
				catchedException = exception;
				// Any exception, including one from collection or from building the request,
				// becomes a Generic error, and the exception is handed back.
				error = new Obnenex.Error(Obnenex.Error.Codes.Generic);
			}
			return error;
		}

		/// <summary>
		/// The value is assigned before the id is parsed. A path whose id can't be parsed therefore
		/// keeps the new value in the variable while false is returned without an exception.
		/// </summary>
		private static bool WriteIsapiPtzChannel(Obnenex.Variable variable, Obnenex.Value value, out Exception catchedException)
		{
			// Write to device
			catchedException = null;
			bool modified = false;
			try
			{
				variable.Value.Assign(value);
				int id;
				if (!TryParseIsapiPtzChannelVariable(variable, out id))
					return false;
				modified = Obnenex.Error.IsOK((variable.Root.Tag as IsapiDriver).WriteIsapiPtzChannel(id, out catchedException));
			}
			catch (Exception exception)
			{
				catchedException = exception;
			}
			return modified;
		}

		private Obnenex.Error WriteIsapiPtzChannel(int id, List<Obnenex.Variable> results = null)
		{
			Exception catchedException;
			return WriteIsapiPtzChannel(id, out catchedException, results);
		}

		/// <summary>
		/// Follows the list write, but collects and sends only the channel with this id; a null
		/// from collection means that channel had no modified variable.
		/// </summary>
		private Obnenex.Error WriteIsapiPtzChannel(int id, out Exception catchedException, List<Obnenex.Variable> results = null)
		{
			Obnenex.Error error = null;
			catchedException = null;
			try
			{
				if (!IsWriteBehind())
				{
					// Collect from variables
					Isapi.PtzCtrl.Channel isapiPtzChannel = CollectIsapiPtzChannel(id, true, true, results);
					if (isapiPtzChannel != null)
					{
						// Write to device
						Isapi.Request request = new Isapi.PtzCtrl.Channel.WriteRequest(GetClient(), id, isapiPtzChannel);
						Isapi.Response response = request.GetResponse(out catchedException);
						if (response != null)
						{
							error = response.Error;
							try { response.Dispose(); } catch { }
						}
					}
				}
			}
			catch (Exception exception)
			{
				catchedException = exception;
				error = new Obnenex.Error(Obnenex.Error.Codes.Generic);
			}
			return error;
		}

		/// <summary>
		/// Builds a Channels object from each child of GetPtzChannels whose name parses as an int;
		/// other names are skipped. One modified flag is shared by all channels, so a change in any
		/// channel makes the whole list count as modified.
		/// </summary>
		private Isapi.PtzCtrl.Channels CollectIsapiPtzChannels(bool modifiedOnly, bool clearModified, List<Obnenex.Variable> results = null)
		{
			Isapi.PtzCtrl.Channels isapiPtzChannels = new Isapi.PtzCtrl.Channels();

			bool modified = false;
			foreach (Obnenex.Variable ptzChannel in GetPtzChannels())
			{
				int id;
				if (int.TryParse(ptzChannel.Name, out id)) isapiPtzChannels.Add(CollectIsapiPtzChannel(id, ref modified, modifiedOnly, clearModified, results));
			}

			// With modifiedOnly, an unchanged set yields null so the write is skipped; without it
			// the list is always returned, even when empty. Example: two channels with only
			// channel 2 changed leaves modified true, and both collected entries are in the list.
			return modifiedOnly && !modified ? null : isapiPtzChannels;
		}

		/// <summary>
		/// Single-channel variant with its own modified flag, so only this channel's changes decide
		/// whether null is returned.
		/// </summary>
		private Isapi.PtzCtrl.Channel CollectIsapiPtzChannel(int id, bool modifiedOnly, bool clearModified, List<Obnenex.Variable> results = null)
		{
			bool modified = false;
			Isapi.PtzCtrl.Channel isapiPtzChannel = CollectIsapiPtzChannel(id, ref modified, modifiedOnly, clearModified, results);
			return modifiedOnly && !modified ? null : isapiPtzChannel;
		}
	}
}
