/*
 * Overrides the upgrade bonus so it walks all configs and treats each paid one as bought.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 每日礼包：各档可单买；升级（VIP 商品）一次买下全部付费档，每档记一次购买
    /// </summary>
    public class ThemeDailyGift : Theme, IShopPurchasable
    {
        public ThemeDailyGift(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public override List<BonusInfo> GetUpgradeBonus()
        {
            List<BonusInfo> bonusInfos = new List<BonusInfo>();
            foreach (ThemeConfig config in this.GetConfigs().Values)
            {
                // Each call adds 1 to the progress of every non-free tier while collecting its
                // bonuses, so calling it twice for one upgrade counts each tier twice. Free tiers
                // are skipped entirely.
                if (!config.IsFree())
                {
                    this.AddProgress(config.No, 1);
                    bonusInfos.AddRange(config.GetBonusInfos());
                }
            }
            return bonusInfos;
        }
    }
}
