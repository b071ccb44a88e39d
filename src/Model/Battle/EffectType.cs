/*
 * Buff effect categories as plain sequential codes, not flags meant to combine.
 */
namespace ETHotfix
{
    /// <summary>
    /// Buff 效果分类
    /// </summary>
    public enum EffectType
    {
        None = 0,
        Good = 1,
        Shield = 2,
        LastCure = 3,
        AttrUp = 4,
        Bad = 5,
        Control = 6,
        AttrDown = 7,
        LastDamage = 8,
    }
}
