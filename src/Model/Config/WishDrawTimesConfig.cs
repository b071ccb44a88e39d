/*
 * Keys milestone rewards by (ThemeId, Times) at EndInit. A row's Items array of id-and-count pairs
 * becomes BonusInfo entries through BonusInfo.BuildList.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 心愿抽卡累计次数奖励
    /// </summary>
    public class WishDrawTimesConfig : IConfig
    {
        public int Id { get; set; }

        public int ThemeId { get; set; }

        public int Times { get; set; }

        /// <summary>
        /// 奖励：物品 id 与数量成对
        /// </summary>
        public int[] Items { get; set; }

        public List<BonusInfo> GetBonusInfos() => BonusInfo.BuildList(this.Items);
    }

    public class WishDrawTimesConfigCategory : ConfigCategory<WishDrawTimesConfigCategory, WishDrawTimesConfig>
    {
        private Dictionary<(int, int), WishDrawTimesConfig> m_Times;

        protected override void EndInit()
        {
            // Duplicate (ThemeId, Times) pairs make ToDictionary throw during loading.
            this.m_Times = this.Values.ToDictionary(c => (c.ThemeId, c.Times));
        }

        /// <summary>
        /// A draw count with no reward row yields null, so callers can test any count with Exists
        /// or GetConfig.
        /// </summary>
        public WishDrawTimesConfig GetConfig(int themeId, int times) => this.m_Times.GetValueOrDefault((themeId, times));

        public bool Exists(int themeId, int times) => this.m_Times.ContainsKey((themeId, times));
    }
}
