/*
 * Carries one summon's counters, pity thresholds and optional extras by value. The constructor
 * fills the five counter fields and resets the rest: LogCamp 0, HornType.None, not free, and no
 * ExtProps.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 一次召唤的计数与保底：NormalTimes 到 NormalGuard 必出橙色，SpecialTimes 到 SpecialGuard 必出 SpecialCard
    /// </summary>
    public struct DrawParam
    {
        public int NormalTimes;
        public int NormalGuard;
        public int SpecialTimes;
        public int SpecialGuard;
        public int SpecialCard;
        public int LogCamp;
        public HornType HornType;
        public bool IsFree;
        /// <summary>
        /// 额外加在某些英雄上的权重（英雄 id → 权重）
        /// </summary>
        public Dictionary<int, int> ExtProps;

        public DrawParam(int normalTimes, int normalGuard, int specialTimes, int specialGuard, int specialCard)
        {
            this.NormalTimes = normalTimes;
            this.NormalGuard = normalGuard;
            this.SpecialTimes = specialTimes;
            this.SpecialGuard = specialGuard;
            this.SpecialCard = specialCard;
            this.LogCamp = 0;
            this.HornType = HornType.None;
            this.IsFree = false;
            this.ExtProps = null;
        }

        /// <summary>
        /// As a struct method, this changes only the variable it is called on. Calling it on a
        /// copy, such as a value returned from a property, leaves the original untouched.
        /// </summary>
        public void SetExtra(int logCamp, HornType hornType, bool isFree)
        {
            this.LogCamp = logCamp;
            this.HornType = hornType;
            this.IsFree = isFree;
        }
    }
}
