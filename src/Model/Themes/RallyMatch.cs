/*
 * Keeps per-opponent weaken counts and best star results in two flag tables keyed by a packed
 * round and rank. Weakening and challenges are priced from CommonConfig tables, indexed by how
 * many were already done. GetMatchRoundStar reads the Arena data back and unpacks each key to sum
 * the stars of one round.
 */
using System;
using ETHotfix;

namespace ETModel
{
    /// <summary>
    /// 集结竞技：每轮（round）有按名次（rank）排的对手，挑战赢得星数（SetArena，取最高）；
    /// 可用道具或钻石削弱对手（每轮每名次有上限）；非免费关挑战按已挑战次数收钻石；跨服时由 Zone 服撮合
    /// </summary>
    public class RallyMatch : Theme
    {
        private static readonly ThemeFlag s_Weaken = new ThemeFlag("Weaken");

        private static readonly ThemeFlag s_Arena = new ThemeFlag("Arena");

        public RallyMatch(ThemeContainer container, string index, DData entityDB) : base(container, index, entityDB)
        {
        }

        /// <summary>
        /// Packs round and rank into one key, e.g. round 2, rank 5 gives 2005. Ranks must stay
        /// below 1000, or the key would land in the next round when GetMatchRoundStar divides by
        /// 1000.
        /// </summary>
        private static int Key(int round, int rank) => round * 1000 + rank;

        public bool IsCrossMatch() => this.GetConfig().Cross;

        public int GetWeaken(int round, int rank) => s_Weaken.Get(this, Key(round, rank));

        public void AddWeaken(int round, int rank, int time) => s_Weaken.Add(this, Key(round, rank), time);

        /// <summary>
        /// 第 n 次（从 0 起）钻石削弱的价格
        /// </summary>
        public int GetWeakenCost(int n) => CommonConfig.RallyMatchWeakenCost[Math.Min(n, CommonConfig.RallyMatchWeakenCost.Length - 1)];

        /// <summary>
        /// The challenge price is indexed by JoinTimes and clamped to the last entry. With a
        /// three-entry table, the fourth and every later challenge all cost the third price; the
        /// weaken price uses the same clamp.
        /// </summary>
        public int GetChallengeCost() => CommonConfig.RallyMatchChallengeCost[Math.Min(this.JoinTimes, CommonConfig.RallyMatchChallengeCost.Length - 1)];

        /// <summary>
        /// Keeps only the best result: a lower or equal star count for the same round and rank
        /// leaves the stored value as is.
        /// </summary>
        public void SetArena(int round, int rank, int star)
        {
            if (star > s_Arena.Get(this, Key(round, rank)))
            {
                s_Arena.Set(this, Key(round, rank), star);
            }
        }

        /// <summary>
        /// 一轮中各名次所得星数之和
        /// </summary>
        public int GetMatchRoundStar(int round)
        {
            int star = 0;
            // Reads the raw Arena flag data, whose keys are the packed round and rank as strings;
            // with no data yet the sum is 0.
            DData arena = this.GetReadOnlyData().QueryData("Arena");
            if (arena != null)
            {
                foreach (var pair in arena)
                {
                    // Integer division drops the rank, so keys 2005 and 2012 both count toward
                    // round 2.
                    if (int.Parse(pair.Key) / 1000 == round)
                    {
                        star += System.Convert.ToInt32(pair.Value);
                    }
                }
            }
            return star;
        }
    }
}
