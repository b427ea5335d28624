/*
 * Supplies the driver factory that creates a DcDriver for a device and its details.
 */
namespace GARTETRO
{
	public class DcDriverFactory : Driver.Factory
	{
		override public Driver New(Device device, Driver.Details details)
		{
			return new DcDriver(device, details);
		}
	}
}
