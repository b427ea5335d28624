#region

using System;

#endregion

namespace GARTETRO {
    /// <summary>
    ///     SPI Device Driver.
    /// </summary>
    public partial class SpiDriver : Driver {
        /// <summary>
        ///     Driver short name for driver identification.
        /// </summary>
        public const string DriverName = "SPI";

        /// <summary>
        ///     String prefix used to recognize errors.
        /// </summary>
        private const string ErrorPrefix = "#error.";

        /// <summary>
        ///     Default timeout value to wait for device reboot.
        /// </summary>
        public const int DefaultSystemRebootTimeout = 5000;
    }
}
