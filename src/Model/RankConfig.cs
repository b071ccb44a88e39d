namespace ETModel
{
    /// <summary>
    /// 排行榜的辅助：非角色上榜者（如活动中的选项）的榜单标识
    /// </summary>
    public static class RankConfig
    {
        /// <summary>
        /// 类别 type 中第 id 项的榜单标识
        /// </summary>
        public static string ToRankGuid(int id, int type) => ((long)type << 32 | (uint)id).UID();
    }
}
