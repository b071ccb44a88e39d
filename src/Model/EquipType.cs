using System;

namespace ETModel
{
    /// <summary>
    /// 装备部位（按位，1 左移部位序号）
    /// </summary>
    [Flags]
    public enum EquipType
    {
    }
}
