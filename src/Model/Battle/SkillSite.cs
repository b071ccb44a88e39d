namespace ETHotfix
{
    /// <summary>
    /// 技能可选目标层：Land/Air 可相加，All 全部，Castle 城堡，Self 释放者，SkillBindUnit 技能绑定的单位
    /// </summary>
    public enum SkillSite
    {
        Land = 1,
        Air = 2,
        All = 3,
        Castle = 4,
        Self = 5,
        SkillBindUnit = 6,
    }
}
