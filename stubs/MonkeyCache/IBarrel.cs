// Stand-in for package MonkeyCache: the barrel contract the app's cache code calls.
using System;

namespace MonkeyCache
{
    /// <summary>
    /// A key/value store whose entries carry an expiry date and an optional eTag.
    /// </summary>
    public interface IBarrel
    {
        /// <summary>
        /// Stores data under key, replacing any earlier entry; it expires expireIn from now.
        /// </summary>
        void Add<T>(string key, T data, TimeSpan expireIn, string eTag = null);

        /// <summary>
        /// The data stored under key, or default when the key is missing or expired.
        /// </summary>
        T Get<T>(string key);

        /// <summary>
        /// True when key holds an entry that has not expired.
        /// </summary>
        bool Exists(string key);

        void Empty(params string[] key);

        void EmptyExpired();

        void EmptyAll();
    }
}
