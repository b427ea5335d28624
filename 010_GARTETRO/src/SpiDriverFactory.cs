/*
 * Creates an SpiDriver for a given device and its details when the driver factory asks for a new
 * driver.
 */
using Obnenex;
using static Obnenex.Error;

namespace GARTETRO
{
    public class SpiDriverFactory : Driver.Factory
    {
        public override Driver New(Device device, Driver.Details details)
        {
            return new SpiDriver(device, details);
        }
    }
}
