namespace ETModel
{
    /// <summary>
    /// Redis 键名
    /// </summary>
    public static class RedisConst
    {
        /// <summary>
        /// 玩家的某类数据：{guid}:{type}
        /// </summary>
        public static string GenerateKey(string guid, string type) => $"{guid}:{type}";

        /// <summary>
        /// 某条推送的待推送玩家：{prefix}:{id}
        /// </summary>
        public static string PUSH_KEY(string prefix, int id) => $"{prefix}:{id}";
    }
}
