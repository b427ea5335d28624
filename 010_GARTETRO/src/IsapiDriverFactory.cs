/*
 * Factory override that returns a new IsapiDriver built from the given device and details.
 */
namespace GARTETRO
{
    public class IsapiDriverFactory : Driver.Factory
    {
        public override Driver New(Device device, Driver.Details details)
        {
            return new IsapiDriver(device, details);
        }
    }
}
