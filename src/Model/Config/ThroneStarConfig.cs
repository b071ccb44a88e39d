namespace ETModel
{
    /// <summary>
    /// 神座：Id 为神座品质，MaxSlot 为可放的单位数
    /// </summary>
    public class ThroneStarConfig : IConfig
    {
        public int Id { get; set; }

        public int MaxSlot { get; set; }
    }

    public class ThroneStarConfigCategory : ConfigCategory<ThroneStarConfigCategory, ThroneStarConfig>
    {
        public int GetMaxSlot(int quality) => this.Get(quality)?.MaxSlot ?? 0;
    }
}
