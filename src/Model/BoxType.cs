/*
 * Box kind codes numbered 1 to 6; there is no zero member.
 */
namespace ETModel
{
    /// <summary>
    /// 宝箱类型：Gift 全部给予，其余按权重抽一项
    /// </summary>
    public enum BoxType
    {
        Gift = 1,
        Removal = 2,
        Restrict = 3,
        Point = 4,
        Random = 5,
        SpecialRandom = 6,
    }
}
