/*
 * Extends Player with a check of whether a group of owned, unassigned units meets race, job,
 * attribute and quality requirements, and holds static cache key builders, localized welcome mail
 * strings and bonus tables. CheckUnitRequire builds sets of the wanted races, jobs and attributes.
 * It strikes entries off as each unit's config covers them and counts the units per quality. Only
 * when all three sets are empty does it match the wanted qualities against those counts.
 */
using System.Collections.Generic;
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        //Returns false if the given units are not free or don't cover the required races, jobs, attrs and qualities.
        public static bool CheckUnitRequire(this Player self,
                        long[] list, int[] needQualities, int[] needRaces = null, int[] needJobs = null, int[] needAttrs = null)
        {
            // An empty or missing unit list fails at once, even when nothing is required.
            if (list == null || list.Length == 0) { return false; }

            // Each requirement becomes a dictionary key, so duplicates collapse and one unit of
            // that race clears it; the value 1 is never read, and jobs and attributes work the
            // same way.
            Dictionary<int, int> reqRace = new Dictionary<int, int>();
            if (needRaces != null)
            {
                for (int i = 0; i < needRaces.Length; i++)
                {
                    reqRace[needRaces[i]] = 1;
                }
            }
            Dictionary<int, int> reqJob = new Dictionary<int, int>();
            if (needJobs != null)
            {
                for (int i = 0; i < needJobs.Length; i++)
                {
                    reqJob[needJobs[i]] = 1;
                }
            }
            Dictionary<int, int> reqAttr = new Dictionary<int, int>();
            if (needAttrs != null)
            {
                for (int i = 0; i < needAttrs.Length; i++)
                {
                    reqAttr[needAttrs[i]] = 1;
                }
            }
            Dictionary<int, int> qualityCollect = new Dictionary<int, int>();
            for (int i = 0; i < list.Length; i++)
            {
                // One unit the player lacks, or that the role already has assigned, fails the
                // whole check. A unit that is owned but has no config or cannot be assigned is
                // only skipped and counts toward nothing.
                if (!self.ContainsUnit(list[i]) || self.Role.IsUnitAssign(list[i])) { return false; }

                UnitEns unit = self.GetUnit(list[i]);
                if (unit == null || unit.Config() == null || !unit.CanAssign()) { continue; }

                if (!qualityCollect.ContainsKey(unit.Quality)) { qualityCollect[unit.Quality] = 0; }
                qualityCollect[unit.Quality]++;

                // Removing an absent key does nothing, so one unit may clear a race, a job and an
                // attribute at once. Example: needRaces [1,2] and two units of race 1 leave key 2,
                // and the check below returns false.
                reqRace.Remove((int)unit.Config().UnitRace);
                reqJob.Remove((int)unit.Config().UnitJob);
                reqAttr.Remove((int)unit.Config().UnitAttr);
            }

            if (reqRace.Count > 0 || reqJob.Count > 0 || reqAttr.Count > 0) { return false; }

            // Matching is greedy. For each wanted quality the scan starts at the Qualities index
            // CollectionUtil returns for it and takes one unit from the first entry at or after
            // that index with units left. A count is removed at zero, so a unit is never used
            // twice. Example: with no other qualities collected, counts {q:1} and needQualities
            // [q, q] fail on the second q.
            if (needQualities != null)
            {
                for (int i = 0; i < needQualities.Length; i++)
                {
                    int needQuality = needQualities[i];
                    int startIndex = SingleComponent<CollectionUtil>.Instance.GetQualityNo(needQuality, true);
                    bool found = false;
                    for (int j = startIndex; j < SingleComponent<CollectionUtil>.Instance.Qualities.Count; j++)
                    {
                        int quality = SingleComponent<CollectionUtil>.Instance.Qualities[j];
                        if (qualityCollect.ContainsKey(quality))
                        {
                            qualityCollect[quality]--;
                            if (qualityCollect[quality] <= 0) { qualityCollect.Remove(quality); }
                            found = true;
                            break;
                        }
                    }
                    if (!found) { return false; }
                }
            }
            return true;
        }

        /// <summary>
        /// Cache key builders for battle-related entries, one per key name.
        /// </summary>
        static readonly CacheKeyMap s_BattleSeed = CacheKeys.GetBuilder("seed");
        static readonly CacheKeyMap s_BattleTeam = CacheKeys.GetBuilder("team");
        static readonly CacheKeyMap s_BattleTactics = CacheKeys.GetBuilder("tactics");
        static readonly CacheKeyMap s_BattleEnemy = CacheKeys.GetBuilder("enemy");
        static readonly CacheKeyMap s_BattleDb = CacheKeys.GetBuilder("battledb");
        static readonly CacheKeyMap s_BattleTeams = CacheKeys.GetBuilder("teams");
        static readonly CacheKeyMap s_BattleFills = CacheKeys.GetBuilder("battlefills");
        static readonly CacheKeyMap s_BattleHook = CacheKeys.GetBuilder("hook");
        static readonly CacheKeyMap s_BattleHookResult = CacheKeys.GetBuilder("bhr");
        static readonly CacheKeyMap s_BattleInherit = CacheKeys.GetBuilder("binherit");
        static readonly string Mail_Welcome_Title = Mail.Localize("Mail_Welcome_Title");
        static readonly string Mail_Welcome_Content = Mail.Localize("Mai_Welcome_Content");
        /// <summary>
        /// Bonus tables are flat int arrays laid out as pairs of an AIR id and an amount.
        /// </summary>
        static DData[] s_ReservationBonus = BonusInfo.Export(new int[]
        {
            (int)AIR.DIAMOND,200
        });

        static DData[] s_AppStoreBonus = BonusInfo.Export(new int[]
        {
            (int)AIR.RELIC_POINT,10,
            (int)AIR.DIAMOND,888
        });
    }

}
