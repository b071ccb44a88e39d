/*
 * Handles the GodFall area play: role commands to join, mark a fake join and claim daily and reach
 * rewards, plus a push handler that folds incoming battle results into the role's GodFallInfo.
 * JoinArea resets a role only when its stored JoinTime is before the current theme's start. It
 * then sends the role's three GodFall teams to the area service and, on success, seeds the
 * progress fields. GodFallBattleResult later advances those fields, and the reward commands read
 * them.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [PlayServiceProxy(AppType.Area, PlayServiceId.AreaGodFall)]
    public class GodFallServiceProxy : GamePlayServiceProxy
    {
        private const int GodFallTheme = ThemesConst.GodFall;
        /// <summary>
        /// Passed to role.DoUnlock once a join succeeds.
        /// </summary>
        private const int GodFallUnlock = 157;
        /// <summary>
        /// Message id JoinArea sends to the area service.
        /// </summary>
        private const ushort AREA_GODFALL_JOIN = 10201;

        protected class CommandAttribute : RoleCommandAttribute
        {
            /// <summary>
            /// Role commands of this proxy pair 9400 with each message id.
            /// </summary>
            public CommandAttribute(ushort msgId) : base(9400, msgId) { }
        }
        
        [CommandAttribute((ushort)GameMessage.CMD_AREA_GODFALL_JOIN)]
        public async ETTask<DData> CMD_AREA_GODFALL_JOIN(Role role, DData args)
        {
            return await JoinArea(role);
        }

        /// <summary>
        /// Uses the first GodFall theme; extra configs are only logged. A role whose JoinTime is at
        /// or after that theme's StartTime gets Success without any area call, so repeated joins
        /// within one theme do nothing.
        /// </summary>
        public async ETTask<DData> JoinArea(Role role)
        {
            var themes = ThemesConfigCategory.Instance.GetThemeList(GodFallTheme);
            if (themes.Count > 1)
            {
                Log.Error($"当前存在多个堡垒主题配置，请检查ThemePoolConfig表，ThemePoolConfig.GodFall={GodFallTheme}");
            }
            var startTime = themes[0].StartTime;
            var info = role.GodFallInfo;
            if (info.JoinTime >= startTime)
            {
                return ResponseUtil.Success;
            }
            // QuickTeam is called before the three team reads, so any team changes it makes are
            // what the area receives.
            info.Clear();
            Api.LogRecord.Clear("p22", role.Guid, false);
            role.GodFallInfo.QuickTeam();
            var t1 = role.Player.GetTeamDb(TeamType.GodFallA);
            var t2 = role.Player.GetTeamDb(TeamType.GodFallB);
            var t3 = role.Player.GetTeamDb(TeamType.GodFallC);
            var response = await SendArea(AREA_GODFALL_JOIN, new DData {{"me", role.ActorId}, {"p1", t1}, {"p2", t2}, {"p3", t3}});
            // JoinTime is set to startTime only after a successful reply, so a failed join is not
            // recorded as joined here.
            if (!ErrType.IsSuccess(response)) return response;
            // JoinTime is stamped with the theme start, not the current time, so the check above
            // matches. Score and MaxScore both start from the reply's "score", and round, team and
            // counters reset to zero.
            info.Service = Service;
            (info.JoinState, info.JoinTime) = (response.QueryInt("state"), startTime);
            (info.FakeJoin, info.Score, info.Time, info.LogState, info.LogData) = (false, response.QueryInt("score"), DateMgr.Local.Now, 0, new DData());
            (info.NowRound, info.NowTeam, info.MaxScore, info.BattleCount, info.WinCount) = (0, 0, info.Score, 0, 0);
            role.DoUnlock(GodFallUnlock);
            return ResponseUtil.Success;
        }

        [CommandAttribute((ushort)GameMessage.CMD_AREA_GODFALL_FAKE_JOIN)]
        public async ETTask<DData> CMD_AREA_GODFALL_FAKE_JOIN(Role role, DData args)
        {
            // Only sets the flag; there is no start-time check and no area call.
            role.GodFallInfo.FakeJoin = true;
            return ResponseUtil.Success;
        }

        [CommandAttribute((ushort)GameMessage.CMD_AREA_GODFALL_DAILY_REWARD)]
        public async ETTask<DData> CMD_AREA_GODFALL_DAILY_REWARD(Role role, DData args)
        {
            var info = role.GodFallInfo;
            var battleCount = info.BattleCount;
            var winCount = info.WinCount;

            // Claims every unclaimed task that is reached in one call. Battle tasks compare
            // BattleCount and win tasks compare WinCount with NeedValue, so NeedValue 3 with
            // BattleCount 2 is skipped. Configs of any other TaskType are ignored.
            foreach (var config in GodFallDailyTaskConfigCategory.Instance.Values)
            {
                if (info.IsDailyReward(config.Id)) continue;
                switch (config.TaskType)
                {
                    case GodFallDailyTaskConfig.TaskTypeBattle:
                        if (battleCount < config.NeedValue) continue;
                        role.GiveBonus(config.GetBonusInfos(), "神之陨落", 0);
                        info.SetDailyReward(config.Id);
                        break;
                    case GodFallDailyTaskConfig.TaskTypeWin:
                        if (winCount < config.NeedValue) continue;
                        role.GiveBonus(config.GetBonusInfos(), "神之陨落", 0);
                        info.SetDailyReward(config.Id);
                        break;
                }
            }

            return ResponseUtil.Success;
        }

        [CommandAttribute((ushort)GameMessage.CMD_AREA_GODFALL_REACH_REWARD)]
        public async ETTask<DData> CMD_AREA_GODFALL_REACH_REWARD(Role role, DData args)
        {
            var info = role.GodFallInfo;
            // The upper bound is the Id of the rank config found for MaxScore; the walk starts at
            // the id returned by FirstUnRankReward. For example, start 2 and max 5 visits ids 2 to
            // 5.
            var max = GodFallRankConfigCategory.Instance.GetConfig(info.MaxScore).Id;
            var start = info.FirstUnRankReward(GodFallRankConfigCategory.Instance.MaxId, 1);
            //根据当前最高积分获得当前分数可领取的所有有奖励的排位
            for (var i = start; i <= max; i++)
            {
                var config = GodFallRankConfigCategory.Instance.Get(i);
                // Missing ids and claimed ids are skipped. Others are marked claimed before their
                // ReachIds and ReachNums are granted pairwise by index.
                if (config == null || info.IsRankReward(config.Id)) continue;
                info.SetRankReward(config.Id);
                var reaches = config.ReachIds;
                var counts = config.ReachNums;
                for (int j = 0, length = reaches.Length; j < length; j++)
                    role.GiveBonus(reaches[j], counts[j], "神之陨落");
            }

            return ResponseUtil.Success;
        }
    }

    /// <summary>
    /// Push handler that applies one battle result from args to the role's GodFallInfo.
    /// </summary>
    public class GodFallBattleResult : IPushHandler
    {
        public override string Name => nameof(GodFallBattleResult);

        public override async ETTask Run(Role role, DData args)
        {
            var time = args.QueryInt("t");
            var score = args.QueryInt("s");
            var state = args.QueryInt("state");
            var round = args.QueryInt("r");
            var index = args.QueryInt("i");
            var win = args.QueryBoolean("w");
            var enemy = args.QueryString("e", null);
            // The stored progress values are passed before they change, alongside the incoming
            // ones.
            TA.LogGodFallBattle(role.Player, 100,
                role.GodFallInfo.JoinTime.ToString(), new DData
                {
                    {"time", role.GodFallInfo.Time},
                    {"score", role.GodFallInfo.Score},
                    {"state", role.GodFallInfo.LogState},
                    {"round", role.GodFallInfo.NowRound},
                    {"index", role.GodFallInfo.NowTeam}
                }, new DData
                {
                    {"time", time},
                    {"score", score},
                    {"state", state},
                    {"round", round},
                    {"index", index},
                    {"win", win},
                    {"enemy", enemy}
                });
            // MaxScore, BattleCount and WinCount update for every result, whatever its order; the
            // reward commands read them.
            role.GodFallInfo.MaxScore = Math.Max(role.GodFallInfo.MaxScore, score);
            role.GodFallInfo.BattleCount++;
            if (win) role.GodFallInfo.WinCount++;
            if (role.GodFallInfo.LogData == null)
                role.GodFallInfo.LogData = new DData();
            
            // A higher state replaces round and team and clears LogData. An equal state advances
            // only when (round, index) is later: stored round 2 team 3 accepts round 2 team 4 or
            // round 3 team 0, but not round 2 team 1. In both cases Score and Time change only if
            // the result's time is not older than Time. A lower state leaves progress unchanged.
            if (state > role.GodFallInfo.LogState)
            {
                role.GodFallInfo.LogState = state;
                role.GodFallInfo.NowRound = round;
                role.GodFallInfo.NowTeam = index;
                if (role.GodFallInfo.Time <= time)
                {
                    role.GodFallInfo.Score = score;
                    role.GodFallInfo.Time = time;
                }

                role.GodFallInfo.LogData.Clear();
            }
            else if (state == role.GodFallInfo.LogState && (role.GodFallInfo.NowRound < round || (role.GodFallInfo.NowRound == round && role.GodFallInfo.NowTeam < index)))
            {
                //有必要的进行更新
                role.GodFallInfo.NowRound = round;
                role.GodFallInfo.NowTeam = index;
                if (role.GodFallInfo.Time <= time)
                {
                    role.GodFallInfo.Score = score;
                    role.GodFallInfo.Time = time;
                }
            }

            // Each result is kept under round*100 + index; for example, round 3 index 2 is stored
            // as "302".
            role.GodFallInfo.LogData.SetData((round * 100 + index).ToString(), args);
            role.GodFallInfo.LogData = role.GodFallInfo.LogData; //强制标记存储
        }
    }
}
