using System;
using System.Collections.Generic;

using Obnenex;


namespace GARTETRO
{
    /// <summary>
    /// Internal (driver) representation of all modules.
    /// </summary>
    public class MxModules : Dictionary<int, MxModule>
    {
        /// <summary>
        /// Add a module.
        /// </summary>
        /// <param name="module">Module to add</param>
        /// <returns>Success indicator</returns>
        public bool AddModule(MxModule module)
        {
            // A null module is logged and refused instead of raising an exception.
            if (module == null)
            {
                SystemLog.Error(String.Format("MxModules.AddModule: invalid argument"));
                return false;
            }
            try
            {
                // Dictionary.Add throws on a duplicate key, so a second module with the same Mid
                // is logged and refused, and the first one stays in place.
                Add(module.Mid, module);
                return true;
            }
            catch (Exception ex)
            {
                SystemLog.Error(String.Format("MxModules.AddModule( {0} ): Exception: {1}", module.Mid, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Add a variable definition to the module it belongs to.
        /// </summary>
        /// <param name="variable">Variable to add</param>
        /// <returns>Success indicator</returns>
        public bool AddVariable(MxVariable variable)
        {
            if (variable == null)
            {
                SystemLog.Error(String.Format("MxModules.AddVariable: invalid argument"));
                return false;
            }
            // A variable can only be added after its module; if the module is not registered yet,
            // the definition is logged and dropped.
            if (TryGetValue(variable.Mid, out MxModule module))
            {
                module.Add(variable);
                return true;
            }
            else
            {
                SystemLog.Error(String.Format("MxModules.AddVariable( {0}, {1}, {2} ): no suitable module found",
                                              variable.Mid, variable.Grp, variable.Var));
                return false;
            }
        }


        /// <summary>
        /// Create new variables from the variable definitions of a module.
        /// This performs specific module addressing.
        /// </summary>
        /// <param name="modAddr">Device address of the module</param>
        /// <param name="mid">The module number</param>
        /// <returns>Newly created variables</returns>
        public List<Variable> NewVariables(int modAddr, int mid)
        {
            // Returns null, not an empty list, when the module number is unknown, so callers must
            // check for null.
            if (TryGetValue(mid, out MxModule module))
            {
                return module.NewVariables(modAddr);
            }
            else
            {
                return null;
            }
        }
    }
}
