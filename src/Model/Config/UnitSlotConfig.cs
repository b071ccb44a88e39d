using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 上阵槽位
    /// </summary>
    public class UnitSlotConfig : IConfig
    {
        public int Id { get; set; }
        public bool Reinforcements;
    }

    public class UnitSlotConfigCategory : ConfigCategory<UnitSlotConfigCategory, UnitSlotConfig>
    {
        public bool IsReinforcements(int slot)
        {
            return this.Get(slot)?.Reinforcements ?? false;
        }
    }
}
