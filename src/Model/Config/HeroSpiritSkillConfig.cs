namespace ETModel
{
    /// <summary>
    /// 英魂技能（Id 为章节）：升到第 i+1 星要 Needs[i] 个技能材料
    /// </summary>
    public class HeroSpiritSkillConfig : IConfig
    {
        public int Id { get; set; }

        public int[] Needs { get; set; } = new int[0];
    }

    public class HeroSpiritSkillConfigCategory : ConfigCategory<HeroSpiritSkillConfigCategory, HeroSpiritSkillConfig>
    {
    }
}
