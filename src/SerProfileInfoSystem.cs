/*
 * Keeps per-race values on a profile in DData maps keyed by the race number as a string: ranked
 * hero power, tower challenge counts for the current day, and the last tower time. Readers fall
 * back to 0 when a map is absent. Writers create the map when it is absent and assign it back to
 * the profile. Tower counts are valid only while RaceTowerDay equals today's start time.
 */
using ETModel;

namespace ETHotfix
{
    public static class SerProfileInfoSystem
    {
        public static long GetRankHeroPower(this SerProfileInfo self, int race)
        {
            // A null map gives 0; race 3 is stored under the key "3".
            return self.RankHeroPower?.QueryLong(race.ToString()) ?? 0;
        }

        public static void SetRankHeroPower(this SerProfileInfo self, int race, long power)
        {
            // The map is assigned back after the write so that a freshly created one is kept on
            // the profile.
            DData powers = self.RankHeroPower ?? new DData();
            powers.SetLong(race.ToString(), power);
            self.RankHeroPower = powers;
        }

        /// <summary>
        /// 今天势力塔 race 已挑战的次数
        /// </summary>
        public static int GetRaceTowerTimes(this SerProfileInfo self, int race)
        {
            // Counts belong to the day stored in RaceTowerDay, so once the game day's start time
            // moves on, every race reads 0 without the map being cleared.
            return self.RaceTowerDay == DateMgr.Game.GetDayStartTime() ? self.RaceTowerTimes?.QueryInt(race.ToString()) ?? 0 : 0;
        }

        public static void AddRaceTowerTimes(this SerProfileInfo self, int race)
        {
            int today = DateMgr.Game.GetDayStartTime();
            // On a new day a fresh map replaces the old one, so the counts for all races reset
            // together, not only this race's count.
            DData times = self.RaceTowerDay == today ? self.RaceTowerTimes ?? new DData() : new DData();
            times.AddInt(race.ToString(), 1);
            // The day is stamped together with the map so that later reads today see the new
            // count.
            self.RaceTowerDay = today;
            self.RaceTowerTimes = times;
        }

        public static void SetLastRaceTowerTime(this SerProfileInfo self, int race, int time)
        {
            DData times = self.LastRaceTowerTime ?? new DData();
            times.SetInt(race.ToString(), time);
            self.LastRaceTowerTime = times;
        }
    }
}
