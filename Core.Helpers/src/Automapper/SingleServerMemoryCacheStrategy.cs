/*
 * Keeps cached values as live objects in one MemoryCache shared by every instance in the process,
 * behind the same interface as the distributed strategy. Nothing is serialized, so the Fast
 * methods just call Set and Get, and the async methods complete at once.
 */
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Threading.Tasks;

namespace Core.Helpers.Automapper
{
    public class SingleServerMemoryCacheStrategy : ICacheStrategy
    {
        /// <summary>
        /// Each entry declares size 1, so the limit of 10240 caps the cache at 10240 entries, and
        /// the library does not add an entry that would exceed it.
        /// </summary>
        private static readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions { SizeLimit = 10240 });
        /// <summary>
        /// Five-minute sliding expiry: each read of an entry extends its life by five minutes.
        /// </summary>
        private static readonly MemoryCacheEntryOptions _defaultCachePolicy = new MemoryCacheEntryOptions { SlidingExpiration = TimeSpan.FromMinutes(5), Size = 1 };

        public T Get<T>(string key)
        {
            return _cache.Get<T>(key);
        }

        public Task<T> GetAsync<T>(string key)
        {
            return Task.FromResult(Get<T>(key));
        }

        public void Set<T>(string key, T value)
        {
            _cache.Set(key, value, _defaultCachePolicy);
        }

        public Task SetAsync<T>(string key, T value)
        {
            _cache.Set(key, value, _defaultCachePolicy);
            return Task.CompletedTask;
        }

        public Task SetAsync<T>(string key, T value, long ttlMinutes)
        {
            // Absolute expiry replaces the sliding one. Size 1 is still needed, because a cache
            // with a size limit throws on entries that set no size.
            var policy = new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(ttlMinutes), Size = 1 };
            _cache.Set(key, value, policy);
            return Task.CompletedTask;
        }

        public Task<string> GetAsStringAsync(string key)
        {
            // Returns null when the key is absent.
            var value = _cache.Get<string>(key);
            return Task.FromResult(value);
        }

        public void Remove(string key)
        {
            _cache.Remove(key);
        }

        public Task RemoveAsync(string key)
        {
            _cache.Remove(key);
            return Task.CompletedTask;
        }
        public void SetFast<T>(string key, T value)
        {
            Set(key, value);
        }
        public T GetFast<T>(string key)
        {
            return Get<T>(key);
        }
    }
}
