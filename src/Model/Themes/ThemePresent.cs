/*
 * Keeps a chosen reward group per tier and derives the draw count from how many tiers are already
 * bonused. The next draw's config is therefore the third category's entry at count + 1, and
 * ClearBonused also resets the draw count and the cost sequence.
 */
using System.Collections.Generic;
using System.Linq;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 百分比进度奖励：每抽一次领一个未领的档（档的奖励组可事先选择），第 n 次抽奖的消耗见抽奖配置第 n 项
    /// </summary>
    public class ThemePresent : Theme
    {
        public ThemePresent(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        private static readonly ThemeFlag s_DrawBonus = new ThemeFlag("DrawBonus");

        /// <summary>
        /// 第 no 档选择的奖励（ThemePresentGroupConfig.Id），0 为未选
        /// </summary>
        public int GetDrawBonus(int no) => s_DrawBonus.Get(this, no);

        public void SetDrawBonus(int no, int group) => s_DrawBonus.Set(this, no, group);

        /// <summary>
        /// 各档（按 No）
        /// </summary>
        public new Dictionary<int, IThemePresentConfig> GetConfigs() => base.GetConfigs().Values.OfType<IThemePresentConfig>().ToDictionary(c => c.No);

        /// <summary>
        /// 清除各档已领（重新开始抽）
        /// </summary>
        public void ClearBonused() => BonusFlag.Clear(this);

        /// <summary>
        /// 已抽的次数
        /// </summary>
        public int GetDrawCount() => this.TotalBonused();

        public string CheckPresentDraw()
        {
            if (this.IsExpired())
            {
                return "Activity_Over";
            }

            // E.g. with 2 tiers claimed, the third draw config is used. A missing entry, or one
            // that is not a draw config, means every draw is used up.
            if (!(this.GetConfig().GetCategory3<ThemeConfigCategory>()?.Get(this.GetDrawCount() + 1) is IThemePresentDrawConfig drawConfig))
            {
                return "Activity_AllBonused";
            }

            // The item check uses the draw config's own item and amount; null means the draw may
            // proceed.
            return this.Domain.CheckCost(drawConfig.DrawItem, drawConfig.DrawNum) ? null : "NotEnough_Item";
        }
    }
}
