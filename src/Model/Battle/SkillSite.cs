namespace ETHotfix
{
    /// <summary>
    /// 技能可选目标层：Land/Air 可相加，All 全部，Castle 城堡
    /// </summary>
    public enum SkillSite
    {
        Land = 1,
        Air = 2,
        All = 3,
        Castle = 4,
    }
}
