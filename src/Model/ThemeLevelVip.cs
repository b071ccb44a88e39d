/*
 * A level-pass theme. Bought pass groups are bits in GroupVip, and paid-level claims are numbered
 * flags in VipBonusFlag. A level counts as finished once progress reaches that level's condition.
 */
namespace ETModel
{
    /// <summary>
    /// 等级通行证：活动分表列出通行证组（No 0 为免费组，其余组各有充值商品），
    /// 各组的等级奖励在分表 2（ThemeVipPassGroupConfig，组为通行证组、No 为等级，Cond 为所需进度）
    /// </summary>
    public class ThemeLevelVip : Theme, IShopPurchasable, IPlayRewardable
    {
        public ThemeLevelVip(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        public bool IsGroupVip(int group) => BitsHelper.CheckBit(this.GroupVip, group);

        public bool IsVipBonused(int no) => VipBonusFlag.Check(this, no);

        /// <summary>
        /// 付费组 group 第 no 级在 VipBonusFlag 中的编号
        /// </summary>
        public int GetLevelVipNo(int group, int no) => group * 1000 + no;

        public override bool IsFinish(int no)
        {
            // Looks up level no in group 0 of the second table; a missing table or row counts as
            // unfinished. Example: Cond 50 with ProgValue 50 is finished.
            ThemeConfig config = this.GetConfig().GetCategory2<ThemeVipPassGroupConfigCategory>()?.GetConfig(no, 0);
            return config != null && this.ProgValue >= config.Cond;
        }
    }
}
