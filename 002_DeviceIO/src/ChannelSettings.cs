/*
 * Base settings type whose Equals treats any two settings as equal.
 */
using Obnenex;

namespace DeviceIO
{
    public class ChannelSettings
    {
        public ChannelSettings() { }

        public virtual bool Equals(ChannelSettings settings)
        {
            return true;
        }
    }
}
