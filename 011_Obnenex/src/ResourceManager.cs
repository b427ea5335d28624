using System;
using System.Collections.Generic;

namespace Obnenex
{
    /// <summary>
    /// Hands out integer handles for resources, so that a script or a remote peer can refer to an
    /// object by number. Handles are taken from the range [firstHandle, lastHandle] in turn and
    /// are not reused while they are registered. The same resource may be registered more than
    /// once and then has several handles. Thread safe.
    /// </summary>
    public class ResourceManager : IDisposable
    {
        private readonly object _lock = new object();
        private readonly Dictionary<int, Resource> _resources = new Dictionary<int, Resource>();
        private readonly int _firstHandle;
        private readonly int _lastHandle;
        private int _nextHandle;
        private bool _disposed = false;

        public ResourceManager(int firstHandle, int lastHandle = int.MaxValue)
        {
            if (lastHandle < firstHandle)
                throw new ArgumentException(string.Format("ResourceManager: invalid handle range {0}..{1}", firstHandle, lastHandle));

            _firstHandle = firstHandle;
            _lastHandle = lastHandle;
            _nextHandle = firstHandle;
        }

        /// <summary>
        /// Registers the resource and returns its new handle. Throws when every handle of the
        /// range is in use.
        /// </summary>
        public int Register(Resource resource)
        {
            lock (_lock)
            {
                long rangeSize = (long)_lastHandle - (long)_firstHandle + 1;
                if (_resources.Count >= rangeSize)
                    throw new InvalidOperationException("ResourceManager.Register: no free handle");

                while (_resources.ContainsKey(_nextHandle))
                    _nextHandle = _nextHandle < _lastHandle ? _nextHandle + 1 : _firstHandle;

                int handle = _nextHandle;
                _resources.Add(handle, resource);
                _nextHandle = _nextHandle < _lastHandle ? _nextHandle + 1 : _firstHandle;
                return handle;
            }
        }

        /// <summary>
        /// Removes the handle; the resource itself is not disposed. An unknown handle is ignored
        /// and gives false.
        /// </summary>
        public bool Unregister(int handle)
        {
            lock (_lock)
            {
                return _resources.Remove(handle);
            }
        }

        /// <summary>
        /// Returns the resource registered under the handle, or null.
        /// </summary>
        public Resource Find(int handle)
        {
            lock (_lock)
            {
                Resource resource;
                return _resources.TryGetValue(handle, out resource) ? resource : null;
            }
        }

        /// <summary>
        /// True when the handle is currently registered.
        /// </summary>
        public bool IsValidHandle(int handle)
        {
            lock (_lock)
            {
                return _resources.ContainsKey(handle);
            }
        }

        /// <summary>
        /// Unregisters every handle and disposes the resources. A resource registered under
        /// several handles is disposed once. The resources are disposed outside the lock, since
        /// disposing may call back into this manager (for example to unregister a handle).
        /// </summary>
        public void DisposeResources()
        {
            List<Resource> resources;
            lock (_lock)
            {
                resources = new List<Resource>(_resources.Values);
                _resources.Clear();
                _nextHandle = _firstHandle;
            }

            HashSet<Resource> disposed = new HashSet<Resource>(new ReferenceComparer());
            foreach (Resource resource in resources)
            {
                if (resource == null || !disposed.Add(resource))
                    continue;
                try
                {
                    resource.Dispose();
                }
                catch (Exception e)
                {
                    SystemLog.Error(string.Format("ResourceManager.DisposeResources: {0}: {1}", resource.GetType().Name, e.Message));
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    DisposeResources();
                }
                _disposed = true;
            }
        }

        private class ReferenceComparer : IEqualityComparer<Resource>
        {
            public bool Equals(Resource x, Resource y) { return ReferenceEquals(x, y); }
            public int GetHashCode(Resource obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }
    }
}
