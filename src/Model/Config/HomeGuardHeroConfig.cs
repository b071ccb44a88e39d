/*
 * Maps a unit id to its home guard main skill and flags the heroes that are granted when home
 * guard opens.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 家园守卫英雄的主技能（Id 为单位）
    /// </summary>
    public class HomeGuardHeroConfig : IConfig
    {
        public int Id { get; set; }
        public int MainSkill;

        /// <summary>
        /// 开放家园守卫时就给的英雄
        /// </summary>
        public bool IsStar;

        public int Unit => this.Id;
    }

    public class HomeGuardHeroConfigCategory : ConfigCategory<HomeGuardHeroConfigCategory, HomeGuardHeroConfig>
    {
        public int GetMainSKill(int unitId)
        {
            // If Get returns null for an unknown unit, the result falls back to 0 instead of a
            // skill id.
            return this.Get(unitId)?.MainSkill ?? 0;
        }
    }
}
