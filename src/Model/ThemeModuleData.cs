namespace ETModel
{
    /// <summary>
    /// 一个活动一期的全服数据（模块里按活动 id 存放）
    /// </summary>
    public class ThemeModuleData : DData
    {
        public int ThemeId { get; set; }

        public long StartTime { get; set; }

        /// <summary>
        /// 活动开放中（Start 到 Stop 之间）
        /// </summary>
        public bool Working { get; set; }

        public int[] GetIntArray(string key) => this.QueryIntArray(key);
    }
}
