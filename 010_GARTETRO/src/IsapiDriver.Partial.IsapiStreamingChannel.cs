/*
 * Reads streaming-channel settings from the device. The static entry points return true for
 * variables that are not invalidated. Otherwise they find the driver through variable.Root.Tag and
 * send either a request for all channels or one for a single id. Received channels are handed one
 * by one to ReceivedIsapiStreamingChannel, keyed by each channel's id.
 */
using System;
using System.Collections.Generic;
using Obnenex;
using IsapiStreaming = Isapi.Ipmd.Streaming;

namespace GARTETRO
{
	public partial class IsapiDriver : Driver
    {
        #region Read

        #region Batch

        private static bool ReadIsapiStreamingChannels(Obnenex.Variable variable, out Exception catchedException)
        {
            catchedException = null;
            if (!variable.Invalidated)
            {
                return true;
            }
            // The "as" cast passes null on when the root tag is not an IsapiDriver.
            return ReadIsapiStreamingChannels(variable.Root.Tag as IsapiDriver, out catchedException);
        }
        private static bool ReadIsapiStreamingChannels(IsapiDriver driver)
        {
            Exception catchedException;
            return ReadIsapiStreamingChannels(driver, out catchedException);
        }
        private static bool ReadIsapiStreamingChannels(IsapiDriver driver, out Exception catchedException)
        {
            ReadIsapiStreamingChannelsRequest request = new ReadIsapiStreamingChannelsRequest(driver);
            return request.GetResponse(out catchedException);
        }

        /// <summary>
        /// A null collection is ignored. Otherwise each channel is forwarded with the same results
        /// list and includeDefinitions flag.
        /// </summary>
        private void ReceivedIsapiStreamingChannels(
            IsapiStreaming.Channels isapiStreamingChannels,
            List<Variable> results = null,
            bool includeDefinitions = false
        )
        {
            if (isapiStreamingChannels == null)
            {
                return;
            }
            foreach (IsapiStreaming.Channel isapiStreamingChannel in isapiStreamingChannels)
            {
                ReceivedIsapiStreamingChannel(isapiStreamingChannel.id, isapiStreamingChannel, results, includeDefinitions);
            }
        }

        #endregion // Batch

        #region Singular

        /// <summary>
        /// A path that cannot be parsed returns false, with no request and no exception.
        /// </summary>
        private static bool ReadIsapiStreamingChannel(Obnenex.Variable variable, out Exception catchedException)
        {
            catchedException = null;
            if (!variable.Invalidated)
            {
                return true;
            }
            string id;
            if (!TryParseIsapiStreamingChannelVariable(variable, out id))
            {
                return false;
            }
            return ReadIsapiStreamingChannel(variable.Root.Tag as IsapiDriver, id, out catchedException);
        }

        /// <summary>
        /// Needs at least four path items and takes index 2 as the channel id. For example,
        /// {"Streaming","Channel","101","Name"} gives "101". On failure id stays "" instead of
        /// null.
        /// </summary>
        private static bool TryParseIsapiStreamingChannelVariable(Variable variable, out string id)
        {
            id = "";
            string[] pathItems = variable.GetPathItems();
            if (pathItems.Length < 4)
            {
                return false;
            }
            id = pathItems[2];
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Convenience overload that throws away the request's exception.
        /// </summary>
        private static bool ReadIsapiStreamingChannel(IsapiDriver driver, string id)
        {
            Exception catchedException;
            return ReadIsapiStreamingChannel(driver, id, out catchedException);
        }
        private static bool ReadIsapiStreamingChannel(IsapiDriver driver, string id, out Exception catchedException)
        {
            ReadIsapiStreamingChannelRequest request = new ReadIsapiStreamingChannelRequest(driver, id);
            return request.GetResponse(out catchedException);
        }

        #endregion // Singular

        #endregion // Read
    }
}
