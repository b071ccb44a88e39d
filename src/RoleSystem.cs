/*
 * Assorted role and player helpers: tagged error logging, the ladder entry and the explore idle
 * timer. Explore time accrues lazily: BalanceTime marks the last settlement, and ExploreBalance
 * folds the elapsed seconds into BalanceValue, capped by GetExploreMaxTime. A BalanceTime of 0 or
 * less means nothing accrues.
 */
using ETModel;

namespace ETHotfix
{
    public static class RoleSystem
    {
        /// <summary>
        /// 带角色标识的错误日志（疑似作弊、数据异常）
        /// </summary>
        public static void LogError(this Role self, string message)
        {
            // Prefixes the guid and name so each log line can be traced to a role.
            Log.Error($"[{self.Guid}-{self.Name}] {message}");
        }

        /// <summary>
        /// 刚开放探索时的数据：从现在开始累积
        /// </summary>
        public static DData CreateExploreDBase()
        {
            // Starting BalanceTime at now means no time before explore opened is counted.
            return new DData("BalanceTime", DateMgr.Game.Now, "BalanceValue", 0);
        }

        /// <summary>
        /// 加入天梯（排在最后），取回名次
        /// </summary>
        public static async ETTask LoadLadder(this Player player)
        {
            // Nothing is awaited; the rank list is read and changed in place.
            LadderComponent ladder = SingleComponent<LadderComponent>.Instance;
            int index = ladder.Ranks.IndexOf(player.Guid);
            if (index < 0)
            {
                ladder.Ranks.Add(player.Guid);
                index = ladder.Ranks.Count - 1;
            }
            player.Role.LadderInfo.Rank = index + 1;
        }

        /// <summary>
        /// 结算探索：把上次结算以来的时间累积起来，不超过上限
        /// </summary>
        public static void ExploreBalance(this Role self, bool force)
        {
            ExploreInfo explore = self.Explore;
            int now = DateMgr.Game.Now;
            // Unforced calls within the same second are skipped; && binds tighter than ||, so
            // force only affects the second test.
            if (explore.BalanceTime <= 0 || !force && explore.BalanceTime == now)
            {
                return;
            }
            // The sum is taken as a long before capping. Example: BalanceValue 100, last settled
            // at 1000, now 1600, cap 500: 700 is capped to 500.
            long value = (long)explore.BalanceValue + now - explore.BalanceTime;
            int max = self.Player.GetExploreMaxTime();
            explore.BalanceValue = (int)System.Math.Min(value, max);
            explore.BalanceTime = now;
        }

        public static void Refresh(this ExploreInfo self, DData data)
        {
            self.Import(data);
        }

        /// <summary>
        /// 探索挂机时间的上限：基础加上属性加成
        /// </summary>
        public static int GetExploreMaxTime(this Player self)
        {
            return CommonConfig.ExploreMaxTime + self.GetProfitInt("ExploreMaxTime");
        }

        /// <summary>
        /// 清空探索数据（之后按未开放探索处理）
        /// </summary>
        public static void ExploreClear(this Role self)
        {
            // Replaces the explore data with an empty set, and SetDirty marks the change.
            self.Explore.Import(new DData());
            self.Explore.SetDirty();
        }

        /// <summary>
        /// 停留关卡的天数从今天重新计：记下当前关卡与今天
        /// </summary>
        public static void UpdateBattleLevelCache(this Role self)
        {
            // Stores the current total passed level together with today's start time under Other.
            self.Other.Set("BattleLevelCache", new DData("level", self.TotalPassLevel, "time", DateMgr.Game.GetDayStartTime()));
        }

        public static void SetVipLevel(this Role self, int level)
        {
            self.Charge.Level = level;
        }
    }
}
