/*
 * Factory for CacheKeyMap; each call returns a new map with its own memo.
 */
namespace ETModel
{
    public static class CacheKeys
    {
        public static CacheKeyMap GetBuilder(string prefix)
        {
            return new CacheKeyMap(prefix);
        }
    }
}
