namespace ETModel
{
    /// <summary>
    /// 消耗道具 id（按 int 传给 CheckCost）
    /// </summary>
    public static class CostType
    {
        public const int Gold = 1001;
        public const int Diamond = 1002;
        public const int ArtisanExp = 1098;
    }
}
