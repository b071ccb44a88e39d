/*
 * Extension methods that change per-role feature data: unlocking lodes, drawing reward-board
 * tasks, daily resets, pruning dice-map nodes, building a trial team, checking chapter stars,
 * listing unexpired appellations and clearing the secret map. The daily resets compare a stored
 * day-start time with today's from DateMgr.Game, so repeat calls within one day change nothing.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 各功能数据的行为：矿场、悬赏板、钻石大冒险、骰子地图、职业试炼、远野塔、称号、秘境
    /// </summary>
    public static class FeatureInfoSystem
    {
        /// <summary>
        /// 开放条件已满足的矿场
        /// </summary>
        public static void TryUnlockLode(this LodeContainer self)
        {
            Role role = self.Domain;
            foreach (LodeConfig config in LodeConfigCategory.Instance.Values)
            {
                // Existing lodes are skipped, so repeated calls add only newly qualifying ones.
                // Each lode is keyed by its config id as a string.
                if (self.Contains(config.Id.ToString()) || !role.IsUnlock(config.UnlockKind) || role.Level < config.Level)
                {
                    continue;
                }
                LodeEns lode = (LodeEns)self.New(config.Id.ToString(), new DData());
                lode.ID = config.Id;
            }
        }

        /// <summary>
        /// 按权重抽取新的悬赏任务（不重复）
        /// </summary>
        public static void GenerateTasks(this RewardBoardInfo self)
        {
            // The working copy of the weights loses each drawn id, so no task repeats. If fewer
            // tasks are configured than count, every id is drawn.
            Dictionary<int, int> weights = RewardBoardTaskConfigCategory.Instance.Values.ToDictionary(c => c.Id, c => c.Weight);
            List<int> tasks = new List<int>();
            int count = self.Domain.Player.GetRewardBoardTaskCount();
            while (tasks.Count < count && weights.Count > 0)
            {
                int id = RandomX.I.Select(weights);
                weights.Remove(id);
                tasks.Add(id);
            }
            // The new draw replaces the previous task list entirely.
            self.Tasks = tasks;
        }

        public static void SetTaskValue(this DiamondAdventureInfo self, int taskId, int value)
        {
            // Tasks is assigned back so that a newly created DData is stored, not just changed
            // locally.
            DData tasks = self.Tasks ?? new DData();
            tasks.SetInt(taskId.ToString(), value);
            self.Tasks = tasks;
        }

        /// <summary>
        /// 每天从第一层重新开始
        /// </summary>
        public static void UpdateDaily(this DiamondAdventureInfo self)
        {
            int today = DateMgr.Game.GetDayStartTime();
            if (self.DailyTime == today)
            {
                return;
            }
            self.DailyTime = today;
            // Level, node and state are all reset together so the run starts again from its first
            // layer.
            self.Level = 0;
            self.InNode = 0;
            self.State = 0;
        }

        /// <summary>
        /// 升到 level 级地图：之前等级的节点状态作废
        /// </summary>
        public static void ResetLevelUp(this DiceMapNodeContainer self, int level)
        {
            // The matching nodes are copied with ToList first, so removal does not happen while
            // Values is being enumerated.
            foreach (DiceMapNodeEns node in self.Values.Where(n => n.Level != level).ToList())
            {
                self.Remove(node.Index);
            }
        }

        public static void UpdateDaily(this JobTrialInfo self)
        {
            int today = DateMgr.Game.GetDayStartTime();
            if (self.RefreshTime == today)
            {
                return;
            }
            self.RefreshTime = today;
            self.BattleCount = 0;
        }

        /// <summary>
        /// 一键上阵：战力最高的英雄
        /// </summary>
        public static void QuickTeam(this JobTrialInfo self)
        {
            // Overwrites the team with up to JobTrialTeamSize hero IIDs in descending Power order;
            // with fewer heroes the team is shorter.
            self.Team = self.Domain.UnitContainer.Values.Where(u => u.IsHero()).OrderByDescending(u => u.Power).Take(JobTrialTeamSize).Select(u => u.IID).ToList();
        }

        public const int JobTrialTeamSize = 5;

        /// <summary>
        /// 该章已拿满星
        /// </summary>
        public static bool ChecktMaxStar(this TohnoInfo self, int chapter)
        {
            // A chapter with no recorded stars counts as 0.
            return (self.Stars?.QueryInt(chapter.ToString()) ?? 0) >= CommonConfig.TohnoMaxStar;
        }

        /// <summary>
        /// 有效（未过期）的称号
        /// </summary>
        public static List<int> GetAllAdditive(this AppellationInfo self)
        {
            List<int> result = new List<int>();
            int now = DateMgr.Game.Now;
            foreach (KeyValuePair<string, object> pair in self.Owned ?? new DData())
            {
                int endTime = DData.ConvertTo<int>(pair.Value);
                // An end time of 0 means no expiry. Expired entries are left in Owned and only
                // filtered out here.
                if (endTime == 0 || endTime > now)
                {
                    result.Add(int.Parse(pair.Key));
                }
            }
            return result;
        }

        public static void Clear(this SecretMapInfo self)
        {
            self.Import(new DData());
        }
    }
}
