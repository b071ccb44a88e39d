namespace ETModel
{
    /// <summary>
    /// 通知客户端刷新的数据种类（Player.AddExtraMessage 的 type）
    /// </summary>
    public static class MsgType
    {
        /// <summary>
        /// 英雄数据（value 为单位实例 id）
        /// </summary>
        public const int HeroData = 35;

        /// <summary>
        /// 物品数据（value 为物品实例 id），与穿卸装备时的 36 相同
        /// </summary>
        public const int RefreshItem = 36;
    }
}
