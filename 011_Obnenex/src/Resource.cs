using System;

namespace Obnenex
{
    /// <summary>
    /// Base of every object that a ResourceManager can hold under an integer handle (XML documents
    /// and nodes, files, mutexes, events, threads, devices, ...). Subclasses release what they own
    /// by overriding Dispose(bool) and calling the base.
    /// </summary>
    public class Resource : IDisposable
    {
        public Resource()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base owns nothing; subclasses release what they own and call the base.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
