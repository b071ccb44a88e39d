/*
 * Computes equipment attribute values from HeroEquipAttrConfig; the HeroEquipEns overload passes
 * that equipment's level, star, awake and SLevel through.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class EquipHelper
    {
        public static Dictionary<string, int> GetEquipAttrs(HeroEquipEns equip)
        {
            return GetEquipAttrs(equip.ClassId, equip.Level, equip.Star, equip.Awake, equip.SLevel);
        }

        /// <summary>
        /// 装备属性：基础值 + 每级成长 ×（等级-1），再按星级、突破、宝石等级各加 StarUp/AwakeUp/StoneUp 百分比
        /// </summary>
        public static Dictionary<string, int> GetEquipAttrs(int classId, int level = 0, int star = 0, int awake = 0, int sLevel = 0)
        {
            Dictionary<string, int> attrs = new Dictionary<string, int>();
            HeroEquipAttrConfig config = HeroEquipAttrConfigCategory.Instance.Get(classId);
            if (config == null)
            {
                return attrs;
            }
            // Multiplier example: star 2 with StarUp 5 and awake 1 with AwakeUp 10 gives 1 +
            // 20/100 = 1.2.
            Fix64 up = Fix64.one + (star * config.StarUp + awake * config.AwakeUp + sLevel * config.StoneUp) / Fix64.hundred;
            // Only indices present in both Attrs and Values are produced; a missing Grows entry
            // means no growth.
            for (int i = 0; i < config.Attrs.Length && i < config.Values.Length; i++)
            {
                int grow = i < config.Grows.Length ? config.Grows[i] : 0;
                // Level 0 or 1 adds no growth. Example: value 100, grow 10, level 5 gives 140, and
                // × 1.2 gives 168.
                attrs[config.Attrs[i]] = ((config.Values[i] + grow * System.Math.Max(0, level - 1)) * up).int_value;
            }
            return attrs;
        }
    }
}
