namespace ETHotfix
{
    /// <summary>
    /// 非上阵的单位数据（如军队的子单位），不带装备等养成
    /// </summary>
    public class CommonUnitData : UnitData
    {
    }
}
