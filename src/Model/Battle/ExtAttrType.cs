/*
 * Each value follows the stated encoding: for example 105002 is category 105 times 1000 plus 2.
 */
namespace ETHotfix
{
    /// <summary>
    /// 扩展属性的单位匹配类型，值为 AttrType 编码（类别*1000+枚举值）
    /// </summary>
    public enum ExtAttrType
    {
        Exist = 100000,
        SP_Summon = 109001,
        AtkKind_Close = 105001,
        AtkKind_Remote = 105002,
        US_Land = 108001,
        US_Air = 108002,
    }
}
