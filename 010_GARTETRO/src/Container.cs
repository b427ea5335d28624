/*
 * Builds a user container that hands itself to Functions.AddTo during construction.
 */
using Obnenex;
using Scripting;

namespace GARTETRO
{
    public class Container : UserContainer
    {
        public Container()
            : base()
        {
            Functions.AddTo(this);
        }
    }
}
