/*
 * Lets the driver factory scheme build an XSNetDriver for a device and hand out new details built
 * from XSNetDriver.DefaultDetails.
 */
namespace GARTETRO
{
    public class XSNetDriverFactory : Driver.Factory
    {
        public override Driver New(Device device, Driver.Details details)
        {
            return new XSNetDriver(device, details);
        }
        public override bool HasDetails()
        {
            return true;
        }
        public override Driver.Details NewDetails()
        {
            return new Driver.Details(XSNetDriver.DefaultDetails);
        }
    }
}
