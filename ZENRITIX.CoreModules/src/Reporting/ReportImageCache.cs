/*
 * Holds image streams in a static MemoryCache keyed by path. Add keeps the first stream stored for
 * a path, Get returns null for a missing or evicted path, and Clear swaps in a fresh cache and
 * disposes the old one.
 */
using System;
using System.IO;
using System.Runtime.Caching;

namespace ZENRITIX.CoreModules.Reporting
{
    public class ReportImageCache
    {

        static MemoryCache internalMemoryCache;
        static CacheItemPolicy internalCacheItemPolicy;

        #region Constructor

        static ReportImageCache()
        {
            Clear();

            internalCacheItemPolicy = new CacheItemPolicy();
        }

        public static void Add(string path, MemoryStream imageStream)
        {
            if (!internalMemoryCache.Contains(path))
            {
                internalMemoryCache.Add(path, imageStream, internalCacheItemPolicy);
            }
        }

        public static MemoryStream Get(string path)
        {
            return (MemoryStream)internalMemoryCache.Get(path);
        }

        public static Boolean ContainsKey(string path)
        {
            return internalMemoryCache.Contains(path);
        }

        public static void Clear()
        {
            MemoryCache oldCache = internalMemoryCache;
            // The cache is capped at 5 percent of physical memory, so entries can be evicted under
            // memory pressure even though the policy sets no expiration.
            internalMemoryCache = new MemoryCache("TextureCache", new System.Collections.Specialized.NameValueCollection() { { "PhysicalMemoryLimitPercentage", "5" } });
            if (oldCache != null)
            {
                oldCache.Dispose();
            }
        }
        #endregion
    }
}
