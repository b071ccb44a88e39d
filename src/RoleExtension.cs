/*
 * Builds resource box rewards whose amount per box comes from the config row for the player's
 * level, multiplied by the box count. A missing row or a non-positive total gives an empty reward
 * list. Also computes hero bag capacity and queues client refresh messages.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 资源宝箱的内容：按堡垒等级给金币、英雄经验、堡垒经验或粉尘
    /// </summary>
    public static class RoleExtension
    {
        public static RewardInfos GetCoinBox(Player player, int count, bool isShop)
        {
            ResourceBoxConfig config = ResourceBoxConfigCategory.Instance.GetConfig(player.Level);
            // The ?? applies to the whole product, so a missing config makes the nullable product
            // null, which becomes 0. Example: Gold 500 and count 3 give 1500; shop boxes use
            // ShopGold instead.
            return GetBox(CurrencyType.Gold, count * (isShop ? config?.ShopGold : config?.Gold) ?? 0);
        }

        public static RewardInfos GetUnitExpBox(Player player, int count)
        {
            return GetBox(CurrencyType.UnitExp, count * ResourceBoxConfigCategory.Instance.GetConfig(player.Level)?.UnitExp ?? 0);
        }

        public static RewardInfos GetExpBox(Player player, int count)
        {
            return GetBox(CurrencyType.Exp, count * ResourceBoxConfigCategory.Instance.GetConfig(player.Level)?.Exp ?? 0);
        }

        public static RewardInfos GetDustBox(Player player, int count)
        {
            return GetBox(CurrencyType.Dust, count * ResourceBoxConfigCategory.Instance.GetConfig(player.Level)?.Dust ?? 0);
        }

        /// <summary>
        /// 英雄背包容量：基础容量加上 HeroBagLimit 属性加成
        /// </summary>
        public static int GetHeroBagLimit(this Role self)
        {
            return CommonConfig.HeroBagLimit + self.ProfitData.GetIntAttr("HeroBagLimit");
        }

        public static int GetHeroBagLimit(Player player) => player.Role.GetHeroBagLimit();

        /// <summary>
        /// 通知在线的客户端刷新某项数据（模拟支付的通知带上 fake）
        /// </summary>
        public static void AddExtraMessage(this Role self, int type, long value = 0, bool fake = false)
        {
            // Nothing is queued when the role has no player attached.
            self.Player?.Messages.Add(new DData("extra", type, "value", value, "fake", fake));
        }

        private static RewardInfos GetBox(CurrencyType currency, int amount)
        {
            RewardInfos rewardInfos = new RewardInfos();
            // Zero or negative amounts produce no entry, so the list stays empty.
            if (amount > 0)
            {
                rewardInfos.Add((int)currency, amount);
            }
            return rewardInfos;
        }
    }
}
