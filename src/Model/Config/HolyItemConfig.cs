using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 圣物：单位的圣物每级属性与行为树技能
    /// </summary>
    public class HolyItemConfig : IConfig
    {
        public int Id { get; set; }
        public int UnitId;
        public int Level;
        public string[] Attrs = new string[0];
        public int[] Values = new int[0];
        public string Skill;
    }

    public class HolyItemConfigCategory : ConfigCategory<HolyItemConfigCategory, HolyItemConfig>
    {
        private HolyItemConfig GetConfig(int unitId, int level)
        {
            foreach (HolyItemConfig config in this.Values)
            {
                if (config.UnitId == unitId && config.Level == level)
                {
                    return config;
                }
            }
            return null;
        }

        public (string[], int[]) GetAllAttrForLevel(int unitId, int level)
        {
            HolyItemConfig config = this.GetConfig(unitId, level);
            return config == null ? (null, null) : (config.Attrs, config.Values);
        }

        public string GetSkillForLevel(int unitId, int level)
        {
            return this.GetConfig(unitId, level)?.Skill;
        }
    }
}
