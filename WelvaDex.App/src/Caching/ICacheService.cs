/*
 * Common contract for cache services: a single Clear method that empties their cached data.
 */
namespace WelvaDex.App.Caching
{
    public interface ICacheService
    {
        void Clear();
    }
}
