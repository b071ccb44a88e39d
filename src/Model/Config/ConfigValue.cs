/*
 * Reads a numeric public field named by key from any config object through reflection, caching the
 * FieldInfo per type and name; GetField finds fields only, so a property such as Id reads as zero.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace ETHotfix
{
    /// <summary>
    /// 按属性名读配置行上的数值字段（没有该字段时为 0）
    /// </summary>
    public static class ConfigValue
    {
        private static readonly ConcurrentDictionary<(Type, string), FieldInfo> s_Fields = new ConcurrentDictionary<(Type, string), FieldInfo>();

        public static Fix64 Get(object config, string key)
        {
            if (config == null || key == null)
            {
                return Fix64.zero;
            }
            // The cache also stores null for a missing field, so later misses skip reflection, and
            // a missing field or a non-numeric value returns zero.
            FieldInfo field = s_Fields.GetOrAdd((config.GetType(), key), k => k.Item1.GetField(k.Item2));
            object value = field?.GetValue(config);
            switch (value)
            {
                case Fix64 fix:
                    return fix;
                case int i:
                    return i;
                case long l:
                    return l;
                case float f:
                    return f;
            }
            return Fix64.zero;
        }
    }
}
