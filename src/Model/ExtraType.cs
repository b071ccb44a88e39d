namespace ETModel
{
    /// <summary>
    /// 通知客户端刷新的单位养成数据（Player.AddExtraMessage 的 type）
    /// </summary>
    public enum ExtraType
    {
        /// <summary>
        /// 单位重生（value 为单位实例 id）
        /// </summary>
        UpdateRebirthUnit = 40,

        /// <summary>
        /// 星座技能星升级（value 为星座配置 id）
        /// </summary>
        UpdateZodiacStar = 41,
    }
}
