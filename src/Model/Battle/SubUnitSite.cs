namespace ETHotfix
{
    /// <summary>
    /// 单位所在层：地面或空中（与 UnitConfig.UnitSite 同值）
    /// </summary>
    public enum SubUnitSite
    {
        Land = 1,
        Air = 2,
    }
}
