/*
 * Extends ThemeFrontGift with a selected unit id and a bonus list that merges the gift tier's
 * rewards with that unit's extra items.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 英雄助力礼包：先选一个英雄（HeroBoostGiftUnitConfig），买礼包时在礼包奖励之外给这个英雄的助力奖励
    /// </summary>
    public class ThemeHeroBoostGift : ThemeFrontGift
    {
        public ThemeHeroBoostGift(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        public int SelectUnit { get => this.m_Data.QueryInt("SelectUnit"); set => this.Set("SelectUnit", value); }

        public List<BonusInfo> GetHeroBoostBonus(int no)
        {
            // Copies into a new list so appending the unit items leaves the config's own list
            // untouched; a missing tier starts from an empty list.
            List<BonusInfo> infos = new List<BonusInfo>(this.GetConfig(no)?.GetBonusInfos() ?? new List<BonusInfo>());
            // The unit config is found by this theme's ID, the selected unit and the tier No.
            infos.AddRange(BonusInfo.BuildList(HeroBoostGiftUnitConfigCategory.Instance.GetConfig(this.ID, this.SelectUnit, no)?.Items));
            return infos;
        }
    }
}
