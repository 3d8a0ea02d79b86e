/*
 * Thin static wrapper over the current MonkeyCache barrel, so callers cache values by string key
 * without touching the library. Each call resolves Barrel.Current afresh. Application's
 * constructor assigns ApplicationUniqueID as the barrel's application id.
 */
using System;
using MonkeyCache;
using MonkeyCache.LiteDB;

namespace WelvaDex.Core
{
    public static class Caching
    {
        #region constants

        public const string ApplicationUniqueID = "WelvaDexMobileApp";
        #endregion

        private static IBarrel CurrentCacheBarrel
            => Barrel.Current;

        public static T Get<T>(string key)
            => CurrentCacheBarrel.Get<T>(key);

        public static bool Exists(string key)
            => CurrentCacheBarrel.Exists(key);

        /// <summary>
        /// With no expiry given, the entry is stored with TimeSpan.MaxValue and a null ETag, so it
        /// stays until it is emptied by key or by EmptyAll.
        /// </summary>
        public static void Add<T>(string key, T value)
            => Add(key, value, TimeSpan.MaxValue);

        public static void Add<T>(string key, T value, TimeSpan expiresIn)
            => Add(key, value, expiresIn, null);

        public static void Add<T>(string key, T value, TimeSpan expiresIn, string eTag)
            => CurrentCacheBarrel.Add(key, value, expiresIn, eTag);

        /// <summary>
        /// Removes only the listed keys. EmptyExpired and EmptyAll clear by expiry or clear
        /// everything.
        /// </summary>
        public static void Empty(params string[] keys)
            => CurrentCacheBarrel.Empty(keys);

        public static void EmptyExpired()
            => CurrentCacheBarrel.EmptyExpired();

        public static void EmptyAll()
            => CurrentCacheBarrel.EmptyAll();

    }
}
