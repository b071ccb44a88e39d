namespace ETHotfix
{
    /// <summary>
    /// 地图投放层（与 UnitConfig.UnitSite 同值）
    /// </summary>
    public enum MapSite
    {
        Land = 1,
        Air = 2,
    }
}
