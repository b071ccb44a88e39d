namespace ETHotfix
{
    /// <summary>
    /// 单位所在层（UnitData.Site 的值），同 SubUnitSite
    /// </summary>
    public static class UnitSite
    {
        public const int Land = (int)SubUnitSite.Land;
        public const int Air = (int)SubUnitSite.Air;
    }
}
