/*
 * Creates TcpClientChannel objects for ChannelManager.OpenChannel, passing the id and settings
 * through unchanged.
 */
using Obnenex;

namespace DeviceIO
{
    public class TcpClientChannelFactory : ChannelFactory
    {
        public TcpClientChannelFactory()
        {
        }

        public override Channel NewChannel(string id, ChannelSettings settings)
        {
            return new TcpClientChannel(id, settings);
        }
    }
}
