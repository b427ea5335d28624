/*
 * Wraps a Device given at construction, keeping it in a private field.
 */
using Obnenex;

namespace GARTETRO
{
    public class DeviceXml
    {
        private Device _device;

        public DeviceXml(Device device)
        {
            _device = device;
        }
    }
}
