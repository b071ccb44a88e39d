/*
 * Indexes wish heroes by (ThemeId, Hero) once in EndInit, so both lookups are single dictionary
 * hits.
 */
using System.Collections.Generic;
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 心愿抽卡可选的心愿英雄与它的保底抽数（心愿即英雄 id）
    /// </summary>
    public class WishDrawHeroConfig : IConfig
    {
        public int Id { get; set; }

        public int ThemeId { get; set; }

        public int Hero { get; set; }

        public int GuradTimes { get; set; }
    }

    public class WishDrawHeroConfigCategory : ConfigCategory<WishDrawHeroConfigCategory, WishDrawHeroConfig>
    {
        private Dictionary<(int, int), WishDrawHeroConfig> m_Wishes;

        protected override void EndInit()
        {
            // ToDictionary throws when two rows share the same theme and hero, so loading fails on
            // such duplicates.
            this.m_Wishes = this.Values.ToDictionary(c => (c.ThemeId, c.Hero));
        }

        /// <summary>
        /// Returns null for a pair not in the table.
        /// </summary>
        public WishDrawHeroConfig GetConfig(int themeId, int hero) => this.m_Wishes.GetValueOrDefault((themeId, hero));

        public bool Exists(int themeId, int hero) => this.m_Wishes.ContainsKey((themeId, hero));
    }
}
