/*
 * Stores a three-bit star mask per stage and unlocks a stage when the one before has any bit set.
 * Sweeps are checked against the full mask and against a diamond cost table indexed by the sweeps
 * made so far.
 */
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 远野之战：每关三颗星（按位记在 TohnoTowerFlag），前一关有星才开放下一关；ProgValue2 为今日已用的挑战次数
    /// </summary>
    public class ThemeTohnoTower : Theme
    {
        public ThemeTohnoTower(ThemeContainer container, string index, DData data) : base(container, index, data)
        {
        }

        private static readonly ThemeFlag TohnoTowerFlag = new ThemeFlag("TohnoTowerFlag");

        public int GetTohnoTowerFlagValue(int no) => TohnoTowerFlag.Get(this, no);

        public void SetTohnoTowerFlagValue(int no, int value) => TohnoTowerFlag.Set(this, no, value);

        /// <summary>
        /// Stages 1 and below are always open.
        /// </summary>
        public bool CheckTohnoTowerUnlock(int no) => no <= 1 || this.GetTohnoTowerFlagValue(no - 1) != 0;

        /// <summary>
        /// 三星通关（三位都是 1）的关才能扫荡，扫荡次数（ProgValue）以花费表为限
        /// </summary>
        public string CheckTohnoTowerSweep(int no)
        {
            // 7 means all three bits are set, so any missing star refuses the sweep.
            if (this.GetTohnoTowerFlagValue(no) != 7)
            {
                return "Theme_TohnoTower_NoSweep";
            }

            // ProgValue indexes the price table. With three prices, sweeps 0 to 2 are priced and
            // the fourth is refused.
            if (this.ProgValue >= CommonConfig.ThemeTohnoTowerCost.Length)
            {
                return "Theme_TohnoTower_NoWipeCount";
            }

            return this.Domain.CheckDiamond(CommonConfig.ThemeTohnoTowerCost[this.ProgValue]) ? null : "NotEnough_Diamond";
        }
    }
}
