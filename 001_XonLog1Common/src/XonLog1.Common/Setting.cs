/*
 * Keeps one cached settings object per type in front of a swappable ISettingsProvider. LoadAsync
 * serves the cache and falls back to ReloadAsync, which asks the provider and replaces the entry.
 * SaveAsync updates the cache first, then hands the object to the provider.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Lanvalor.SS2_Win.Common.Settings;


namespace Lanvalor.SS2_Win.Common
{
    public static class Setting
    {
        static readonly Dictionary<Type, object> _cache = new Dictionary<Type, object>();
        static readonly object         _syncRoot = new object();
        /// <summary>
        /// Until a provider is assigned, loads give default(T), and that value is cached. Replacing
        /// the provider does not clear the cache.
        /// </summary>
        static ISettingsProvider _provider = new NullSettingsProvider();

        public static ISettingsProvider Provider
        {
            get { return _provider; }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));

                _provider = value;
            }
        }

        public static Task<T> LoadAsync<T>()
        {
            Type type = typeof(T);
            lock (_syncRoot)
            {
                object cache;
                if (_cache.TryGetValue(type, out cache))
                {
                    return Task.FromResult<T>((T)cache);
                }
            }

            return ReloadAsync<T>();
        }

        /// <summary>
        /// The lock covers only the cache write, so concurrent loads of one type each call the
        /// provider, and the last one to finish stays cached.
        /// </summary>
        public static async Task<T> ReloadAsync<T>()
        {
            Type type = typeof(T);

            T newValue = await _provider.LoadAsync<T>();
            lock (_syncRoot)
            {
                _cache[type] = newValue;
            }

            return newValue;
        }

        public static Task SaveAsync<T>(T settings)
        {
            Type type = typeof(T);
            lock (_syncRoot)
            {
                _cache[type] = settings;
            }

            return _provider.SaveAsync<T>(settings);
        }

        public static async Task<T> ResetToDefaultsAsync<T>()
        {
            await SaveAsync<T>(_provider.CreateNew<T>());
            return await ReloadAsync<T>();
        }
    }
}
