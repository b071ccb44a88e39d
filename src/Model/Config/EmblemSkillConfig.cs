/*
 * Config rows mapping each emblem skill entry to a skill id, with only the base lookup.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 纹章技能
    /// </summary>
    public class EmblemSkillConfig : IConfig
    {
        public int Id { get; set; }
        public int Skill;
    }

    public class EmblemSkillConfigCategory : ConfigCategory<EmblemSkillConfigCategory, EmblemSkillConfig>
    {

    }
}
