namespace ETModel
{
    /// <summary>
    /// 数据里常用的键
    /// </summary>
    public static class DKey
    {
        /// <summary>
        /// 数量
        /// </summary>
        public const string num = "num";
    }
}
