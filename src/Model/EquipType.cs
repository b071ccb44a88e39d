using System;

namespace ETModel
{
    /// <summary>
    /// 装备部位（位标志，部位 n 为 1 &lt;&lt; n，n 即道具配置的 ChildType）
    /// </summary>
    [Flags]
    public enum EquipType
    {
        None = 0,
        Weapon = 1 << 1,
        Helmet = 1 << 2,
        Armour = 1 << 3,
        Accessory = 1 << 4,
        All = Weapon | Helmet | Armour | Accessory,
    }
}
