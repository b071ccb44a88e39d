namespace ETHotfix
{
    /// <summary>
    /// 技能范围：Circle 以位置为圆心的范围，Single 单体，Area 以首个目标为圆心的范围（Single 以下按单体作用）
    /// </summary>
    public enum SkillScope
    {
        None = 0,
        Circle = 1,
        Single = 2,
        Area = 3,
    }
}
