/*
 * Base class for channel users: every hook does nothing, and EnableTransparentMode returns false,
 * declining the request unless a subclass overrides it.
 */
namespace DeviceIO
{
    public class ChannelUser : Obnenex.Resource
    {
        public ChannelUser(){ }

        public virtual void Added(Channel channel) { }
        public virtual void Removed(Channel channel) { }
        public virtual void DataReceived(Channel channel, byte[] buffer, int bytesRead) { }
        public virtual void Finished(Channel channel) { }

        public virtual bool EnableTransparentMode(Channel channel) { return false; }
        public virtual void DisableTransparentMode(Channel channel) { }
    }
}
