using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 许愿池特惠礼包每份的奖励（No 与 Group 为 0 的一行）
    /// </summary>
    public class SpringOutingVipDailyConfig : IConfig
    {
        public int Id { get; set; }

        public int No { get; set; }

        public int Group { get; set; }

        /// <summary>
        /// 奖励：物品 id 与数量成对
        /// </summary>
        public int[] Items { get; set; }

        public BonusInfo GetFirstBonus() => BonusInfo.BuildList(this.Items).FirstOrDefault();
    }

    public class SpringOutingVipDailyConfigCategory : ConfigCategory<SpringOutingVipDailyConfigCategory, SpringOutingVipDailyConfig>
    {
        private Dictionary<(int, int), SpringOutingVipDailyConfig> m_Configs2;

        protected override void EndInit()
        {
            this.m_Configs2 = this.Values.ToDictionary(c => (c.No, c.Group));
        }

        public SpringOutingVipDailyConfig GetConfig(int no, int group) => this.m_Configs2.GetValueOrDefault((no, group));
    }
}
