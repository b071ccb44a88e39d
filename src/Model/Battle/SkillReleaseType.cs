/*
 * Release modes of a skill, each with a fixed explicit number.
 */
namespace ETHotfix
{
    /// <summary>
    /// 技能释放方式
    /// </summary>
    public enum SkillReleaseType
    {
        Normal = 0,
        Active = 1,
        MainPassive = 2,
        Passive = 3,
        Summon = 4,
    }
}
