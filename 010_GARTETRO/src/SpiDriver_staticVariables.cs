#region

using System;
using System.Collections.Generic;
using Obnenex;

#endregion

namespace GARTETRO {
    /// <summary>
    ///     GARTETRO driver.
    /// </summary>
    public partial class SpiDriver {
        /// <summary>
        ///     Http client to proccess data by HTTP or HTTPS.
        /// </summary>
        private Obnenex.Http.Client _httpClient;

        /// <summary>
        ///     Wildcard supported tested.
        /// </summary>
        private bool _isWildcardSupportedTested;

        /// <summary>
        ///     Wildcard is supported or not.
        /// </summary>
        private bool _isWildcardSupported;

        /// <summary>
        ///     SPI service for invoking JavaScript API.
        /// </summary>
        private SpiServices _services;

        /// <summary>
        ///     The device initialization progress.
        /// </summary>
        private int _progress;

        /// <summary>
        ///     Wrapper static method
        ///     called by AMC to read parameter.
        /// </summary>
        private static bool Read_Param(Variable variable, out Exception catchedException) {
            // This stays false whenever the driver cannot be resolved or the read reports an
            // error.
            var result = false;

            catchedException = null;
            SpiDriver driver = null;

            try {
                // The root variable's Tag carries the owning driver. A missing or foreign tag
                // leaves the driver null, so the call returns false with no exception reported.
                driver = variable.Root.Tag as SpiDriver;
            }
            catch (Exception) {
                // Ignored
            }

            if (driver != null) {
                var resultVariables = new List<Variable>();
                // A single setting is requested by its full dot-joined path. The values read land
                // in resultVariables, which is not used after this call.
                var paths = new List<string> {variable.GetPath('.')};

                if (Error.IsOK(driver.GetParams("Read_Param", paths, resultVariables, false, out catchedException))) {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        ///     Wrapper static method called by AMC to write parameter.
        /// </summary>
        private static bool Write_Param(Variable variable, Value value, out Exception catchedException) {
            var result = false;

            catchedException = null;
            SpiDriver driver = null;

            try {
                // Resolves the driver the same way as Read_Param; failure here means returning
                // false without reporting an exception.
                driver = variable.Root.Tag as SpiDriver;
            }
            catch (Exception) {
                // Ignored
            }

            if (driver != null) {
                var resultVariables = new List<Variable>();
                // The new value is wrapped in a fresh Variable under the same dotted path, so the
                // device receives only this one setting.
                var setVariables = new List<Variable> {
                    new Variable(variable.GetPath('.'), value)
                };

                if (Error.IsOK(driver.WriteParams("Write_Param", setVariables, resultVariables, out catchedException))) {
                    result = true;
                }
            }
            return result;
        }
    }
}
