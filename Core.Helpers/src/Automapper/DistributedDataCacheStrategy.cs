/*
 * Caches values in an IDistributedCache under string keys, in two formats: Get, Set and their
 * async forms store camel-case JSON text through the injected converter, while SetFast and GetFast
 * store MessagePack bytes. A reader has to use the format its writer used, because a JSON entry
 * cannot be read by GetFast and a MessagePack entry cannot be read by the JSON paths. Writes
 * without a time limit share one 60-minute sliding expiration, and the overload that takes minutes
 * uses an absolute one instead. Some paths time each step with one stopwatch, restarted between
 * steps, and log only the steps that pass a threshold.
 */
using Core.Helpers.General;
using MessagePack;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Core.Helpers.Automapper
{
    public class DistributedDataCacheStrategy : ICacheStrategy
    {
        public const string SqlSchema = "dbo";
        public const string TableName = "Sessions";

        private readonly IDistributedCache cache;
        private readonly IJsonConverter jsonConverter;
        private readonly ILogger<DistributedDataCacheStrategy> logger;

        /// <summary>
        /// Shared by every write that takes no ttl, so each read of an entry pushes its expiry 60
        /// more minutes out.
        /// </summary>
        private readonly DistributedCacheEntryOptions options = new()
        {
            SlidingExpiration = TimeSpan.FromMinutes(60)
        };

        public DistributedDataCacheStrategy(
            IDistributedCache distributedCache,
            IJsonConverter jsonConverter,
            ILogger<DistributedDataCacheStrategy> logger)
        {
            cache = distributedCache;
            this.jsonConverter = jsonConverter;
            this.logger = logger;
        }

        // Logs slow data fetching and slow model conversion.
        public T Get<T>(string key)
        {
            var sw = Stopwatch.StartNew();

            var value = cache.GetString(key);
            // A missing entry and one holding only whitespace both yield default(T), and no timing
            // is logged for that lookup.
            if (string.IsNullOrWhiteSpace(value))
            {
                return default;
            }

            // Fetches over 20 ms are logged here. The restart below keeps the fetch time out of
            // the conversion figure, which is logged past 25 ms.
            if (sw.ElapsedMilliseconds > 20)
                logger.LogInformation("func: {func} {ms}", "distDataCache.getString", sw.ElapsedMilliseconds);

            sw.Restart();

            var model = jsonConverter.ConvertToModelFast<T>(value);

            if (sw.ElapsedMilliseconds > 25)
                logger.LogInformation("func: {func} {ms}", "distDataCache.convertToModel", sw.ElapsedMilliseconds);

            return model;
        }

        public void Set<T>(string key, T value)
        {
            var str = jsonConverter.SerializeObjectAsCamelCaseFast(value);
            cache.SetString(key, str, options);
        }

        public async Task<T> GetAsync<T>(string key)
        {
            var value = await cache.GetStringAsync(key);
            if (string.IsNullOrWhiteSpace(value))
            {
                return default;
            }

            return jsonConverter.ConvertToModelFast<T>(value);
        }

        public async Task SetAsync<T>(string key, T value)
        {
            var sw = Stopwatch.StartNew();
            var str = jsonConverter.SerializeObjectAsCamelCaseFast(value);
            if (sw.ElapsedMilliseconds > 25)
                logger.LogInformation("func: {func} {ms} ms.", "distCache.jsonConverter", sw.ElapsedMilliseconds);

            sw.Restart();
            await cache.SetStringAsync(key, str, options);
            if (sw.ElapsedMilliseconds > 25)
                logger.LogInformation("func: {func} {ms} ms.", "distCache.SetStringAsync", sw.ElapsedMilliseconds);
        }

        /// <summary>
        /// The entry expires ttlMinutes after this write however often it is read. For example, 15
        /// gives a fixed 15-minute life with no sliding.
        /// </summary>
        public async Task SetAsync<T>(string key, T value, long ttlMinutes)
        {
            var cachePolicy = new DistributedCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(ttlMinutes)
            };
            await cache.SetStringAsync(key, jsonConverter.SerializeObjectAsCamelCaseFast(value), cachePolicy);
        }

        /// <summary>
        /// Returns the raw stored text without JSON conversion, or null when nothing is stored
        /// under the key.
        /// </summary>
        public async Task<string> GetAsStringAsync(string key)
        {
            return await cache.GetStringAsync(key);
        }

        public void Remove(string key)
        {
            cache.Remove(key);
        }

        public async Task RemoveAsync(string key)
        {
            await cache.RemoveAsync(key);
        }

        public void SetFast<T>(string key, T value)
        {
            // The bytes go straight into the cache with the same sliding options, so T must be
            // serializable by MessagePack.
            var bytes = MessagePackSerializer.Serialize(value);

            cache.Set(key, bytes, options);
        }

        public T GetFast<T>(string key)
        {
            var value = cache.Get(key);
            // Only a null byte array counts as a miss here; an empty one is passed on to the
            // deserializer.
            if (value == null)
            {
                return default;
            }

            return MessagePackSerializer.Deserialize<T>(value);
        }
    }
}
