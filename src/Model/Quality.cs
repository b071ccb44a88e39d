/*
 * Quality ids shared by units and items; of the four red-plus tiers, only 41 has a name.
 */
namespace ETModel
{
    /// <summary>
    /// 品质（单位与道具共用）；红色之后有 41..44 四档红+，其后是金色与钻石
    /// 数值不按大小排序，比较请用 QualityExtension
    /// </summary>
    public enum Quality
    {
        None = 0,
        Blue = 1,
        Purple = 2,
        Orange = 3,
        Red = 4,
        RedPlus = 41,
        Gold = 5,
        Diamond = 6,
    }
}
