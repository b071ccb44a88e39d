/*
 * Small helpers on a role: random generators seeded from the actor id, dirty markers for later
 * syncing, shop lookup, achievement state and the remaining race tower attempts. Achievement
 * completion combines a stored flag with the record values kept by RoleRecordSystem.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 角色的杂项：随机数、需同步标记、成就、势力塔次数、商店
    /// </summary>
    public static class RoleProfileSystem
    {
        /// <summary>
        /// 由角色与 seed 决定的随机数，每次相同
        /// </summary>
        public static RandomX GetRandom(this Role self, long seed)
        {
            // XOR of actor id and seed gives each role its own stream per seed; the same pair
            // always yields the same sequence.
            return RandomX.Get(self.ActorId ^ seed);
        }

        /// <summary>
        /// 由角色、seed 与当天决定的随机数，每天变化一次
        /// </summary>
        public static RandomX GetDailyRandom(this Role self, long seed = 0)
        {
            // Adding the day start time changes the seed once per game day and keeps it fixed
            // within the day.
            return RandomX.Get((self.ActorId ^ seed) + DateMgr.Game.GetDayStartTime());
        }

        public static void SetActionDirty(this Role self, int action)
        {
            // Bits are OR-ed in, so several actions accumulate until the flags are cleared
            // elsewhere.
            self.ActionDirty |= action;
        }

        public static void SetHeroPowerRankDirty(this Role self, int race)
        {
            self.HeroPowerRankDirty.Add(race);
        }

        public static ShopEns GetShop(this Role self, int id)
        {
            return self.Shops.Get(id);
        }

        /// <summary>
        /// 成就已完成：标记过，或记录已达到要求
        /// </summary>
        public static bool IsExercise(this Role self, int id)
        {
            if (PlayerProfile.Exercises.Check(self.Profile, id))
            {
                return true;
            }
            ExerciseRewardConfig config = ExerciseRewardConfigCategory.Instance.Get(id);
            // An unknown id counts as not done unless it was flagged.
            return config != null && self.GetRecord(config.Record) >= config.Value;
        }

        public static void GetExerciseRecive(this Role self, ExerciseRewardConfig config, ref int prog, ref int need)
        {
            // Fills prog with the current record and need with the configured target, so a caller
            // can show progress.
            prog = self.GetRecord(config.Record);
            need = config.Value;
        }

        /// <summary>
        /// 成就奖励已领取
        /// </summary>
        public static bool IsExerciseReward(this Role self, int id)
        {
            return PlayerProfile.ExerciseRewards.Check(self.Profile, id);
        }

        /// <summary>
        /// 今天势力塔 race 还能挑战的次数：每日次数加购买的次数（记录 1601），减去今天已挑战的
        /// </summary>
        public static int GetRaceTowerLeftTimes(this Role self, int race)
        {
            int left = self.Profile.RaceBattleNum + self.GetRecord(1601, race) - self.SerProfile.GetRaceTowerTimes(race);
            // Example: 3 daily + 2 bought − 6 used gives −1, which is returned as 0.
            return left > 0 ? left : 0;
        }
    }
}
