/*
 * Holds per-group, per-level skill rows, each with a condition code and a required score.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 星宿组的等级技能与生效条件（AttrType 编码）
    /// </summary>
    public class ZodiacAttrConfig : IConfig
    {
        public int Id { get; set; }
        public int Group;
        public int Level;
        public string Skill;
        public int Cond;

        /// <summary>
        /// 技能星升到该级要的职业图鉴分
        /// </summary>
        public int NeedScore;
    }

    public class ZodiacAttrConfigCategory : ConfigCategory<ZodiacAttrConfigCategory, ZodiacAttrConfig>
    {
        public ZodiacAttrConfig GetConfig(int group, int level)
        {
            // A linear scan over all rows; the first row matching both group and level wins, and
            // null means no row matches.
            foreach (ZodiacAttrConfig config in this.Values)
            {
                if (config.Group == group && config.Level == level)
                {
                    return config;
                }
            }
            return null;
        }
    }
}
