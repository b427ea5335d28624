/*
 * Provides the variable read hook for the first network: it returns true for a still-valid
 * variable and otherwise reads through the root's driver.
 */
using System;
using Isapi;
using Obnenex;

namespace GARTETRO
{
    public partial class IsapiDriver : Driver
    {
        private static bool ReadNetwork1(Obnenex.Variable variable, out System.Exception catchedException)
        {
            catchedException = null;
            if (!variable.Invalidated)
            {
                return true;
            }

            return ReadNetwork1(variable.Root.Tag as IsapiDriver, out catchedException);
        }
    }
}
