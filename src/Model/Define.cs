namespace ETModel
{
    /// <summary>
    /// 全局开关
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// 结算时把出战队伍与战斗版本回给前端，供其校验打过的怪物
        /// </summary>
        public const bool CheckTeam = true;
    }
}
