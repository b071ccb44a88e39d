/*
 * Config rows for equipment awakening levels, with their exp and equipment needs; MaxAwake reuses
 * the base category's MaxId.
 */
namespace ETModel
{
    /// <summary>
    /// 装备觉醒：Id 为觉醒等级，升到该级的经验；第 1 级用 NeedEquip 件同名装备解锁
    /// </summary>
    public class EquipAwakeConfig : IConfig
    {
        public int Id { get; set; }

        public int Exp { get; set; }

        public int NeedEquip { get; set; }
    }

    public class EquipAwakeConfigCategory : ConfigCategory<EquipAwakeConfigCategory, EquipAwakeConfig>
    {
        public int MaxAwake => this.MaxId;
    }
}
