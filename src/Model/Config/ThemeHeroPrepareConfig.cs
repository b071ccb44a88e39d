/*
 * Rows name the heroes lent for each stage of a theme. EndInit indexes them by theme and stage No,
 * and callers must check CheckGroups before calling GetGroups.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 新英雄活动每关借给玩家的英雄：Theme 主题第 No 关用 Units，品质 Quality、等级 Level
    /// </summary>
    public class ThemeHeroPrepareConfig : IConfig
    {
        public int Id { get; set; }

        public int Theme { get; set; }

        public int No { get; set; }

        public int[] Units { get; set; }

        public int Quality { get; set; }

        public int Level { get; set; }
    }

    public class ThemeHeroPrepareConfigCategory : ConfigCategory<ThemeHeroPrepareConfigCategory, ThemeHeroPrepareConfig>
    {
        private readonly Dictionary<int, Dictionary<int, ThemeHeroPrepareConfig>> m_Groups = new Dictionary<int, Dictionary<int, ThemeHeroPrepareConfig>>();

        protected override void EndInit()
        {
            this.m_Groups.Clear();
            foreach (IGrouping<int, ThemeHeroPrepareConfig> group in this.Values.GroupBy(c => c.Theme))
            {
                // ToDictionary throws if one theme has two rows with the same No, and
                // initialization fails.
                this.m_Groups[group.Key] = group.ToDictionary(c => c.No);
            }
        }

        /// <summary>
        /// False for a null theme or a theme without rows; in that case GetGroups would throw
        /// KeyNotFoundException.
        /// </summary>
        public bool CheckGroups(Theme theme) => theme != null && this.m_Groups.ContainsKey(theme.ID);

        /// <summary>
        /// 主题各关（键为关卡 No）借给玩家的英雄
        /// </summary>
        public Dictionary<int, ThemeHeroPrepareConfig> GetGroups(Theme theme) => this.m_Groups[theme.ID];
    }
}
