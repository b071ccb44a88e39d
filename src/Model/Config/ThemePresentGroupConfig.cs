using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励的可选奖励：每组 No 为 0 的一项是未选择时的默认奖励
    /// </summary>
    public class ThemePresentGroupConfig : IConfig
    {
        public int Id { get; set; }

        public int Group { get; set; }

        public int No { get; set; }

        public int ItemId { get; set; }

        public int Num { get; set; }
    }

    public class ThemePresentGroupConfigCategory : ConfigCategory<ThemePresentGroupConfigCategory, ThemePresentGroupConfig>
    {
        private Dictionary<(int, int), ThemePresentGroupConfig> m_Groups;

        protected override void EndInit()
        {
            this.m_Groups = this.Values.ToDictionary(c => (c.Group, c.No));
        }

        public ThemePresentGroupConfig GetConfig(int group, int no) => this.m_Groups.GetValueOrDefault((group, no));
    }
}
