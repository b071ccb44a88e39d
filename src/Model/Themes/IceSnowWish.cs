/*
 * Tracks which wish rows are picked through a per-row flag, and uses the VIP state to decide both
 * whether a row is locked and how many picks are allowed.
 */
using System.Linq;

namespace ETModel
{
    /// <summary>
    /// 冰雪祝愿：从祝愿奖励（主题表的行）中选几项；付费行（IsCharge）购买后才能选，
    /// 可选数为 CommonConfig.IceSnowWishSelectCount（[0] 未购买，[1] 已购买）
    /// </summary>
    public class IceSnowWish : Theme
    {
        public IceSnowWish(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        private static readonly ThemeFlag BonusSelect = new ThemeFlag("BonusSelect");

        public bool CheckBonusSelect(int id) => BonusSelect.Check(this, id);

        public void SetBonusSelect(int id, bool flag) => BonusSelect.Set(this, id, flag ? 1 : 0);

        /// <summary>
        /// A row missing from the table counts as unlocked; only a charged row seen before the VIP
        /// purchase is locked.
        /// </summary>
        public bool CheckBonusLock(int id) => this.GetCategory().Get(id)?.IsCharge == true && !this.IsVip;

        public int GetSelectBonusCount() => ETHotfix.CommonConfig.IceSnowWishSelectCount[this.IsVip ? 1 : 0];

        /// <summary>
        /// Counts every row of the category whose selection flag is set, so the result can be
        /// compared against GetSelectBonusCount.
        /// </summary>
        public int GetSelectedCount() => this.GetCategory().Keys.Count(this.CheckBonusSelect);
    }
}
