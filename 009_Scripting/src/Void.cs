/*
 * A stateless Value subclass that reports Types.Void and true from IsVoid; Clone simply builds a
 * fresh instance because there is nothing to copy.
 */
using System;

namespace Scripting
{
    public class Void : Value
    {
        public override object Clone()
        {
            return new Void();
        }

        public override Types Type { get { return Types.Void; } }

        public override bool IsVoid()
        {
            return true;
        }

        public Void()
            : base()
        {
        }
    }
}
