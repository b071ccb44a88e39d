namespace ETHotfix
{
    /// <summary>
    /// 技能类型：0 为普通/特性技能
    /// </summary>
    public enum SkillType
    {
        Normal = 0,
        Summon = 1,
        Shoot = 2,
        Link = 3,
    }
}
