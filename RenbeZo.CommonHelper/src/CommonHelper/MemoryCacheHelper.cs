using System.Runtime.Caching;

/// <summary>
/// The client's in-memory cache: the process-wide MemoryCache.Default, which CommonConst's setters
/// also clear entries from.
/// </summary>
public static class MemoryCacheHelper
{
    public static MemoryCache Default
    {
        get { return MemoryCache.Default; }
    }

    public static void Add(this MemoryCache cache, string key, object value)
    {
        cache.Set(key, value, null);
    }
}
