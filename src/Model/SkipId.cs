namespace ETModel
{
    /// <summary>
    /// 跳过战斗的功能解锁 id（UnlockConfig）
    /// </summary>
    public static class SkipId
    {
        public const int Theme_HeroPlay = 170;
    }
}
