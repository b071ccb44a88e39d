/*
 * Encodes enum values as sub keys (category times 1000 plus the enum's integer value) and decodes
 * them through the same category table. GetType and BuildKey derive numeric ids for attribute keys
 * from config data.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// 属性子键编码：类别*1000+枚举值（101 种族、102 职业、103 攻击类型、104 单位类型、105 近远程、106 排、107 列、108 层、109 特殊）
    /// </summary>
    public static class AttrType
    {
        private static readonly Dictionary<Type, int> s_Categories = new Dictionary<Type, int>
        {
            { typeof(UnitRace), 101 }, { typeof(UnitJob), 102 }, { typeof(ETModel.AtkType), 103 }, { typeof(UnitType), 104 },
            { typeof(UnitAtkKind), 105 }, { typeof(UnitFloor), 106 }, { typeof(UnitColumn), 107 }, { typeof(SubUnitSite), 108 },
        };

        public static int GetEnumType<T>(T value) where T : Enum
        {
            // An enum type missing from the table throws KeyNotFoundException. For example,
            // UnitJob value 3 gives 102*1000+3 = 102003.
            return s_Categories[typeof(T)] * 1000 + Convert.ToInt32(value);
        }

        /// <summary>
        /// 已编码的值原样返回，小于 1000 的数为排号
        /// </summary>
        public static int GetEnumType(int value)
        {
            // For example, 2 is read as a UnitFloor and becomes 106002, while 105001 is returned
            // unchanged.
            return value >= 1000 ? value : GetEnumType((UnitFloor)value);
        }

        public static object GetEnum(ExtAttrType type)
        {
            int category = (int)type / 1000;
            foreach (KeyValuePair<Type, int> pair in s_Categories)
            {
                if (pair.Value == category)
                {
                    // Reverses the encoding: 103002 gives category 103 and value 2 of AtkType,
                    // which is Magic. An unknown category returns null.
                    return Enum.ToObject(pair.Key, (int)type % 1000);
                }
            }
            return null;
        }

        /// <summary>
        /// 属性的编号：有分类细分（ExtAttrConfig）的属性为 ExtAttrType.Exist，否则为属性配置 id
        /// </summary>
        public static int GetType(string key)
        {
            // Every call scans all ExtAttrConfig entries. Only if none matches does it fall back
            // to the attribute config id, or to 0 when that lookup returns null.
            foreach (ExtAttrConfig config in ExtAttrConfigCategory.Instance.Values)
            {
                if (config.AttrKey == key)
                {
                    return (int)ExtAttrType.Exist;
                }
            }
            return AttrConfigCategory.Instance.GetConfig(key)?.Id ?? 0;
        }

        public static long BuildKey(int type, int id)
        {
            // The cast to long keeps type*1000000 from overflowing int, e.g. type 3000 and id 7
            // give 3000000007.
            return (long)type * 1000000 + id;
        }
    }
}
