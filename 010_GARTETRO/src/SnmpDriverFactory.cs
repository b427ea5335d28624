namespace GARTETRO
{
    /// <summary>
    /// Factory registered for SNMP devices.
    /// </summary>
    public class SnmpDriverFactory : Driver.Factory
    {
        public override Driver New(Device device, Driver.Details details)
        {
            return new SnmpDriver(device, details);
        }
        public override bool HasDetails()
        {
            return true;
        }
        public override Driver.Details NewDetails()
        {
            // Each device gets its own copy of the driver's default details (SNMP version and
            // communities).
            return new Driver.Details(SnmpDriver.DefaultDetails);
        }
    }
}
