using Obnenex;


namespace GARTETRO
{
    /// <summary>
    /// Instantiate new driver instances.
    /// </summary>
    public class MxDriverFactory : Driver.Factory
    {
        /// <summary>
        /// Instantiate new driver instances.
        /// </summary>
        /// <param name="device">Reference to the actual device the driver instance is to bind to.</param>
        /// <param name="details">Used to instantiate the specific driver type</param>
        /// <returns>New (uninitialized) driver instance</returns>
        public override Driver New(Device device, Driver.Details details)
        {
            // A new driver is created on every call; it stays uninitialized and nothing is cached
            // or shared between calls.
            return new MxDriver(device, details);
        }
    }
}
