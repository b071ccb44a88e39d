/*
 * Chip sub-kind codes 1 and 2; there is no zero member.
 */
namespace ETModel
{
    /// <summary>
    /// 碎片道具的子类型（ItemConfig.ChildType）
    /// </summary>
    public enum ChipType
    {
        UnitChip = 1,
        Commercial = 2,
    }
}
