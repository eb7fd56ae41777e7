/*
 * Counts references per object in a dictionary shared by every caller using the same T; AddRef
 * starts an unknown object at 1, and Release returns true once the last reference is removed.
 */
using System.Collections.Generic;

namespace LoG
{
    public static class ReferenceCountStore<T> where T : class
    {
        static readonly Dictionary<T, int> _refCount = new Dictionary<T, int>();

        public static void AddRef(T obj)
        {
            _refCount.TryGetValue(obj, out var value);
            _refCount[obj] = value + 1;
        }

        public static bool Release(T obj)
        {
            // The object must have been added before, since the indexer throws
            // KeyNotFoundException otherwise.
            int refCount = _refCount[obj];
            if (refCount == 1)
            {
                _refCount.Remove(obj);
                return true;
            }

            _refCount[obj] = refCount - 1;
            return false;
        }
    }
}
