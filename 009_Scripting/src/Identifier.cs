/*
 * Holds a name and a value type that are fixed at construction and exposed read-only, so
 * identifiers can be matched by name and type.
 */
using System;

namespace Scripting
{
    /// <summary>
    /// The base class for all identifiers.
    /// </summary>
    public class Identifier : Evaluator
    {
        private string _name;
        public string Name
        {
            get { return _name; }
        }

        private Value.Types _type;
        public Value.Types Type
        {
            get { return _type; }
        }

        public Identifier(string name, Value.Types type)
        {
            _name = name;
            _type = type;
        }
    }
}
