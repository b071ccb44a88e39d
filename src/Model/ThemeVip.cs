namespace ETModel
{
    /// <summary>
    /// 可升级 VIP 的进度活动：非 VIP 领基础奖励，VIP 领全部（已领基础的补领 VIP 部分），VIP 领取记在 VipBonusFlag
    /// </summary>
    public class ThemeVip : Theme, IShopPurchasable, IPlayRewardable
    {
        public ThemeVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public bool IsVipBonused(int no) => VipBonusFlag.Check(this, no);

        public bool IsAllVipBonused()
        {
            int maxNo = this.GetMaxNo();
            return VipBonusFlag.FirstFalse(this, maxNo) > maxNo;
        }
    }
}
