using System;
using System.Collections.Generic;

using Obnenex;
using Token = GARTETRO.MxCsvFile.Token;


namespace GARTETRO
{
    /// <summary>
    /// Internal (driver) representation of modules.
    /// </summary>
    public class MxModule : List<MxVariable>
    {
        /// <summary>
        /// MCD module identifier
        /// </summary>
        private int _mid;

        /// <summary>
        /// MCD product description (short)
        /// </summary>
        private String _prd;

        /// <summary>
        /// MCD product description (medium)
        /// </summary>
        private String _dsc;

        /// <summary>
        /// MCD time module came out
        /// </summary>
        private String _art;

        /// <summary>
        /// Arbitrary unit, higher number indicates newer module
        /// </summary>
        private String _releaseDate;


        /// <summary>
        /// Parse a module from config file line.
        /// </summary>
        /// <param name="line">The config line to parse.</param>
        /// <returns>Parsed module</returns>
        public static MxModule Parse(MxCsvFile.Line line)
        {
            // A line must hold at least fourteen fields; fewer makes Parse return null rather than
            // throw.
            List<Token> items = line.Items;
            if (items == null)
            {
                return null;
            }

            int itemCount = items.Count;
            if (itemCount == 0)
            {
                return null;
            }

            int index = 0;

            // Module number (mid)
            int mid;
            if (index < itemCount)
            {
                // The module number must lie strictly between 0 and 65535, so 1 to 65534; anything
                // else, or a non-numeric field, rejects the whole line.
                if (!Int32.TryParse(items[index].Text, out mid) || (mid <= 0) || (mid >= 65535))
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
            index++;

            // Product (prd)
            String prd;
            if (index < itemCount)
            {
                prd = items[index].Text;
            }
            else
            {
                return null;
            }
            index++;

            // Product description (dsc)
            String dsc;
            if (index < itemCount)
            {
                dsc = items[index].Text;
            }
            else
            {
                return null;
            }
            index++;

            // Fields four and five are required but not stored.
            if (index >= itemCount)
            {
                return null;
            }
            index++;

            if (index >= itemCount)
            {
                return null;
            }
            index++;

            // Date when module was (to be released) (art)
            String art;
            if (index < itemCount)
            {
                art = items[index].Text;
            }
            else
            {
                return null;
            }
            index++;

            // Fields seven and eight are required but not stored.
            if (index >= itemCount)
            {
                return null;
            }
            index++;

            if (index >= itemCount)
            {
                return null;
            }
            index++;

            // Release date
            String releaseDate;
            if (index < itemCount)
            {
                releaseDate = items[index].Text;
            }
            else
            {
                return null;
            }
            index++;

            // Fields ten to twelve are required but not stored; fields after the fourteenth are
            // ignored.
            if (index >= itemCount)
            {
                return null;
            }
            index++;

            if (index >= itemCount)
            {
                return null;
            }
            index++;

            if (index >= itemCount)
            {
                return null;
            }
            index++;

            return new MxModule(mid, prd, dsc, art, releaseDate);
        }

        /// <summary>
        /// Parse a module from config file line.
        /// </summary>
        /// <param name="line">The config line to parse.</param>
        /// <param name="module">Parsed module</param>
        /// <returns>Success indicator</returns>
        public static bool TryParse(MxCsvFile.Line line, out MxModule module)
        {
            try
            {
                // Parse reports a malformed line by returning null, not by throwing; that counts as
                // an unparsable line.
                module = MxModule.Parse(line);
                return module != null;
            }
            catch
            {
                module = null;
                return false;
            }
        }


        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="mid">MCD module identifier</param>
        /// <param name="prd">MCD product description (short)</param>
        /// <param name="dsc">MCD product description (medium)</param>
        /// <param name="art">MCD time module came out</param>
        /// <param name="releaseDate">Arbitrary unit, higher number indicates newer module</param>
        public MxModule(int mid, String prd, String dsc, String art, String releaseDate)
        {
            _mid = mid;
            _prd = prd;
            _dsc = dsc;
            _art = art;
            _releaseDate = releaseDate;
        }


        /// <summary>
        /// MCD module identifier
        /// </summary>
        public int Mid
        {
            get { return _mid; }
        }

        /// <summary>
        /// MCD product description (short)
        /// </summary>
        public String Prd
        {
            get { return _prd; }
        }

        /// <summary>
        /// MCD product description (medium)
        /// </summary>
        public String Dsc
        {
            get { return _dsc; }
        }

        /// <summary>
        /// MCD time module came out
        /// </summary>
        public String Art
        {
            get { return _art; }
        }

        /// <summary>
        /// Arbitrary unit, higher number indicates newer module
        /// </summary>
        public String ReleaseDate
        {
            get { return _releaseDate; }
        }


        /// <summary>
        /// Create new variables from the variable definitions of this module.
        /// This performs specific module addressing.
        /// </summary>
        /// <param name="modAddr">Device address of the module</param>
        /// <returns>Newly created variables</returns>
        public List<Variable> NewVariables(int modAddr)
        {
            List<Variable> retVal = new List<Variable>();

            // Variables are created in the order their definitions were added to this module.
            foreach (MxVariable f in this)
            {
                Variable.Definition definition = f.GetDefinition();
                // Definitions that yield no Variable.Definition are skipped, so the result may be
                // shorter than the module's variable count.
                if (definition != null)
                {
                    // The per-variable default value takes priority; only when it is missing is a
                    // fresh value built from the definition.
                    Value value = f.GetDefaultValue();
                    if (value == null)
                    {
                        value = definition.NewValue();
                    }
                    // The parameter name joins device address, module number, group and variable,
                    // so the same module at two addresses gives distinct names.
                    Variable variable = new Variable(MxRequest.MakeParamName(modAddr, _mid, f.Grp, f.Var), value, definition);
                    retVal.Add(variable);
                }
            }

            return retVal;
        }
    }
}
