using System.Collections.Generic;

namespace ETModel
{
    public static class DictionaryExtension
    {
        /// <summary>
        /// 键对应的值，没有时为默认值
        /// </summary>
        public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> self, TKey key)
        {
            return self.TryGetValue(key, out TValue value) ? value : default;
        }
    }
}
