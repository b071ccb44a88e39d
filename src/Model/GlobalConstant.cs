using System;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 固定常量
    /// </summary>
    public static class GlobalConstant
    {
        /// <summary>
        /// 英雄的装备部位，按部位序号排列
        /// </summary>
        public static readonly EquipType[] EquipTypes = { EquipType.Weapon, EquipType.Helmet, EquipType.Armour, EquipType.Accessory };

        /// <summary>
        /// 共鸣取等级、装备与圣物的最强英雄数
        /// </summary>
        public const int ResonanceTopCount = 5;

        /// <summary>
        /// 共鸣突破前共享等级的上限
        /// </summary>
        public const int ResonanceLevelLimit = 240;

        /// <summary>
        /// 全部全局属性条件
        /// </summary>
        public static readonly GlobalAttrRequire[] AttrRequires = Enum.GetValues<GlobalAttrRequire>().Where(r => r != GlobalAttrRequire.None).ToArray();
    }
}
