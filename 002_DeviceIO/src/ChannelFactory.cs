/*
 * Base factory; NewChannel returns null unless a subclass overrides it.
 */
using Obnenex;

namespace DeviceIO
{
    public class ChannelFactory
    {
        public ChannelFactory() { }

        public virtual Channel NewChannel(string id, ChannelSettings settings)
        {
            return null;
        }
    }
}
