/*
 * Base for the cache services: each subclass reads and writes through the shared Barrel.Current
 * store and must supply Clear, which Factory.CleanCompleteCache calls on every concrete subclass.
 */
using System.Collections.Generic;
using System.Linq;
using MonkeyCache;
using MonkeyCache.LiteDB;

namespace WelvaDex.App.Caching
{
    public abstract class CacheBaseService : ICacheService
    {
        /// <summary>
        /// Read on every access, so all subclasses use whichever barrel is current at the moment of
        /// the call.
        /// </summary>
        protected IBarrel Cache => Barrel.Current;

        protected void appendCacheObjectToList<T>(IList<T> list, T obj)
        {
            var newList = list.ToList();
            newList.Add(obj);

            list = newList;
        }

        public abstract void Clear();
    }
}
