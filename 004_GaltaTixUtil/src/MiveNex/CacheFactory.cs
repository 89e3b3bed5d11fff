/*
 * Gives the whole process one shared cache store. The store reads and writes the default
 * MemoryCache with entries that never expire by time.
 */
using System.Runtime.Caching;

namespace MiveNex.Cache.Factory
{
    /// <summary>
    /// 缓存工厂
    /// </summary>
    public static class CacheFactory
    {
        /// <summary>
        /// Because the field is static and readonly, every Cache() call returns this same instance.
        /// </summary>
        private static readonly MemoryCacheStore store = new MemoryCacheStore();

        public static MemoryCacheStore Cache()
        {
            return store;
        }
    }

    /// <summary>
    /// 进程内缓存
    /// </summary>
    public class MemoryCacheStore
    {
        /// <summary>
        /// 读缓存,没有或类型不符时返回默认值
        /// </summary>
        public T GetCache<T>(string cacheKey)
        {
            object value = MemoryCache.Default.Get(cacheKey);
            // A missing key yields null, which fails the type test, so the caller gets default(T).
            // For a value type that default is 0 or false, which can't be told apart from a stored
            // default.
            return value is T ? (T)value : default(T);
        }

        public void WriteCache<T>(T value, string cacheKey)
        {
            // Set overwrites any entry under the same key. With infinite absolute expiration, the
            // entry stays until it is removed or trimmed under memory pressure.
            MemoryCache.Default.Set(cacheKey, value, ObjectCache.InfiniteAbsoluteExpiration);
        }
    }
}
