/*
 * Keeps textures keyed by path in a MemoryCache limited to 5 percent of physical memory, and every
 * access takes one shared lock. When the cache drops an entry, the removal callback queues the
 * texture instead of disposing it. GetTexturesToDispose hands that queue to the caller and empties
 * it. Remove is the exception: it disposes its texture at once.
 */
using SharpDX.Toolkit.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Caching;

namespace ZENRITIX.CoreModules.Graphics
{
    public static class TextureCache
    {
        static TextureCache()
        {
            NameValueCollection config = new NameValueCollection();
            // MemoryCache reads this setting by name, and evictions it makes under memory pressure
            // fire the removal callback.
            config.Add("PhysicalMemoryLimitPercentage", "5");

            internalMemoryCache = new MemoryCache("TextureCache", config);

            // One policy instance is shared by every entry, so each texture gets the same removal
            // callback and no expiry.
            internalCacheItemPolicy = new CacheItemPolicy();
            internalCacheItemPolicy.RemovedCallback = OnEntryRemoved;

            texturesToDispose = new List<Texture2DBase>();
        }

        private static object cacheLock = new object();
        private static MemoryCache internalMemoryCache;

        private static CacheItemPolicy internalCacheItemPolicy;
        public static List<Texture2DBase> texturesToDispose;

        private static void OnEntryRemoved(CacheEntryRemovedArguments args)
        {            
            Texture2DBase texture = (Texture2DBase)args.CacheItem.Value;
            lock (cacheLock)
            {
                // Capture the texture so we can dispose of it in the UI thread
                texturesToDispose.Add(texture);
            }
        }

        public static List<Texture2DBase> GetTexturesToDispose()
        {
            lock (cacheLock)
            {
                // A copy is returned so the caller can dispose the textures outside the lock while
                // the callback keeps queuing new ones.
                List<Texture2DBase> copy = new List<Texture2DBase>();
                copy.AddRange(texturesToDispose);

                texturesToDispose.Clear();
                return copy;
            }
        }

        public static void Add(string path, Texture2DBase texture)
        {
            lock(cacheLock)
            {
                // A path already cached keeps its first texture; the new texture is not stored and
                // remains the caller's to dispose.
                if (!internalMemoryCache.Contains(path))
                {
                    internalMemoryCache.Add(path, texture, internalCacheItemPolicy);
                }
            }
        }

        public static void Remove(string path)
        {
            lock(cacheLock)
            {
                if (internalMemoryCache.Contains(path))
                {
                    Texture2D textureToDispose = (Texture2D)internalMemoryCache.Get(path);
                    textureToDispose.Dispose();
                    // Removing the entry fires the removal callback, which may queue this texture;
                    // the next line takes it back out.
                    internalMemoryCache.Remove(path);
                    // Already disposed above, so it must not be queued for disposal again
                    texturesToDispose.Remove(textureToDispose);
                }                
            }
        }

        public static Texture2D Get(string path)
        {
            lock (cacheLock)
            {
                // Returns null when the path is absent or has been evicted.
                return (Texture2D)internalMemoryCache.Get(path);
            }
        }

        public static bool ContainsKey(string path)
        {
            lock(cacheLock)
            {
                return internalMemoryCache.Contains(path);
            }
        }
    }
}
