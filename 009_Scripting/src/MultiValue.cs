/*
 * A Value subclass that reports Types.MultiValue and answers true to IsMultiValue, adding no state
 * or operators of its own.
 */
using System;

namespace Scripting
{
    public class MultiValue : Value
    {
        public override Types Type { get { return Types.MultiValue; } }

        public override bool IsMultiValue()
        {
            return true;
        }

        public MultiValue()
            : base()
        {
        }
    }
}
