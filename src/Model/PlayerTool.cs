namespace ETModel
{
    /// <summary>
    /// 有名字的道具 id
    /// </summary>
    public static class PlayerTool
    {
        /// <summary>
        /// 英魂技能升星的材料
        /// </summary>
        public const int HeroSpiritSkill = 1452;
    }
}
