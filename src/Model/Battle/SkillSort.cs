/*
 * Secondary target ordering choices; None is zero, the enum's default value.
 */
namespace ETHotfix
{
    /// <summary>
    /// 目标二段排序
    /// </summary>
    public enum SkillSort
    {
        None = 0,
        LowHp = 1,
        HighHp = 2,
    }
}
