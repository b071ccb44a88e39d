/*
 * The helpers drive the season by setting DateMgr.Game.Offset so that the game clock sits one
 * second into a chosen state, measured from the theme's start time. Area.Start then rebuilds the
 * timer at that moment, and events are pumped until a condition holds. JoinTwo must run before
 * Drive, because it resets the area and enrols the two roles whose battles Drive waits on. Every
 * test that moves the clock or edits the theme restores both in finally, since the config and the
 * clock are shared with other tests.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    /// <summary>
    /// 神之陨落：游戏服的报名与奖励（GodFallServiceProxy），区域服的赛季（AreaGodFallServiceProxy）。
    /// 赛季时间由游戏时间的偏移驱动：移到某状态的时刻后，像重载那样重建定时器
    /// </summary>
    public class GodFallTests
    {
        private static T Run<T>(ETTask<T> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        private static void Run(ETTask task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
        }

        private static DData Run(string line) => Run(Program.Execute(line));

        private static string Error(DData reply) => reply.QueryString(ErrType.MsgKey);

        /// <summary>
        /// Both the proxy and the service are read from key 51, the same value a joined role's
        /// GodFallInfo.Service is expected to hold.
        /// </summary>
        private static APlayServiceProxy Area => (APlayServiceProxy)AreaPlayServiceComponent.Instance.Proxies[51];

        private static AreaGodFallService Service => (AreaGodFallService)AreaPlayServiceComponent.Instance.Services[51];

        private static int SeasonStart => ThemesConfigCategory.Instance.GetThemeList(ThemesConst.GodFall)[0].StartTime;

        /// <summary>
        /// 把游戏时间移到本季进入 state 后 1 秒
        /// </summary>
        private static void MoveTo(int state)
        {
            // Resets Offset first so Now is the unshifted clock; setting Offset to target minus
            // Now then makes Now equal the target. For example, with a start of 1000, a state time
            // of 3600 and a real Now of 5000, the offset is -399 and Now becomes 4601.
            DateMgr.Game.Offset = 0;
            DateMgr.Game.Offset = SeasonStart + AreaGodFallConfigCategory.Instance.Get(state).Time + 1 - DateMgr.Game.Now;
        }

        /// <summary>
        /// 新赛季刚开始（清掉之前测试留下的成员），两个新角色报名
        /// </summary>
        private static (Role, Role) JoinTwo(string a, string b)
        {
            Program.Start();
            MoveTo(AreaGodFallState.SeasonBegin);
            // Resets the area at the start of the season, so members left by earlier tests are
            // dropped.
            Run(Area.ResetAsync());
            Role[] roles = { null, null };
            string[] accounts = { a, b };
            for (int i = 0; i < 2; i++)
            {
                Run($"login {accounts[i]}");
                // 新角色的队伍相同：第二个角色的单位等级高，交战分出胜负
                foreach (UnitEns unit in Program.Current.Role.UnitContainer.Values)
                {
                    // 1 + 9 * i sets every unit to level 1 for the first role and 10 for the
                    // second.
                    unit.Level = 1 + 9 * i;
                }
                Assert.True(Run("cmd CMD_AREA_GODFALL_JOIN").IsSuccess());
                roles[i] = Program.Current.Role;
            }
            return (roles[0], roles[1]);
        }

        /// <summary>
        /// 赛季定时器进入 state（如同重启后接着保存的进度），跑到 done 成立
        /// </summary>
        private static void Drive(int state, Func<bool> done)
        {
            MoveTo(state);
            // Restarts the area timer at the moved time. The loop gives up after 30 seconds of
            // wall time, and the final assert fails if the condition never became true.
            Area.Start();
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 30000)
            {
                Game.EventSystem.Update();
            }
            Assert.True(done());
        }

        [Fact]
        public void JoinTakesStateAndScoreFromTheAreaOnlyInSeason()
        {
            Program.Start();
            try
            {
                MoveTo(AreaGodFallState.SeasonBalance);
                Run(Area.ResetAsync());
                Run("login godfall_late");
                // Outside the season a join is refused and no service is recorded, while a fake
                // join still succeeds.
                Assert.Equal("CastleTrainCamp_DontInSeason", Error(Run("cmd CMD_AREA_GODFALL_JOIN")));
                Assert.Equal(0, Program.Current.Role.GodFallInfo.Service);
                Assert.True(Run("cmd CMD_AREA_GODFALL_FAKE_JOIN").IsSuccess());
                Assert.True(Program.Current.Role.GodFallInfo.FakeJoin);

                (Role a, Role b) = JoinTwo("godfall_join_a", "godfall_join_b");
                GodFallInfo info = a.GodFallInfo;
                // A join copies its state from the area: service 51, a starting score of 1000, the
                // Round1Match state and the season start as join time. It also unlocks system 157
                // and creates the GodFallC team.
                Assert.Equal((51, 1000, AreaGodFallState.Round1Match, SeasonStart), (info.Service, info.Score, info.JoinState, info.JoinTime));
                Assert.True(info.IsJoin());
                Assert.True(a.Player.IsUnlock(157));
                Assert.NotNull(a.GetTeam(TeamType.GodFallC));
                Assert.Equal(2, Service.Data.Members.Count);
                Assert.Equal(1000, Service.Data.Members.GetMember(b.Guid).Score);
            }
            finally
            {
                DateMgr.Game.Offset = 0;
            }
        }

        [Fact]
        public void ARoundMatchesFightsAndPushesScoresToTheRoles()
        {
            try
            {
                (Role a, Role b) = JoinTwo("godfall_round_a", "godfall_round_b");
                Drive(AreaGodFallState.Round1Match, () => a.GodFallInfo.BattleCount > 0 && b.GodFallInfo.BattleCount > 0);

                foreach (Role role in new[] { a, b })
                {
                    GodFallInfo info = role.GodFallInfo;
                    AreaGodFallMember member = Service.Data.Members.GetMember(role.Guid);
                    Assert.Equal((AreaGodFallState.Round1Match, 1, 1), (info.LogState, info.NowRound, info.NowTeam));
                    Assert.Equal(member.Score, info.Score);
                    // A win adds 40 to the starting 1000, and the role's score must match its area
                    // member's.
                    Assert.Equal(info.WinCount == 1 ? 1040 : 1000, info.Score);
                    Assert.True(member.Enemy1.QueryBoolean("done"));
                }
                // 积分最高者没有更高的对手，打机器人；另一人打他
                AreaGodFallMember first = Service.Data.Members.Members[0];
                AreaGodFallMember second = Service.Data.Members.Members[1];
                Assert.Equal("robot", first.Enemy1.QueryString("guid"));
                Assert.Equal(first.Guid, second.Enemy1.QueryString("guid"));
                // The area total is 2000 plus 40 per win; with one win between the two roles it is
                // 2040. One finished round leaves SubRound at 2.
                Assert.Equal(Service.Data.Members.Values.Sum(m => m.Score), 1000 * 2 + 40 * (a.GodFallInfo.WinCount + b.GodFallInfo.WinCount));
                Assert.Equal(2, Service.Data.Profile.SubRound);

                // 本季再报名不重置积分
                int score = b.GodFallInfo.Score;
                // This join runs as role b, the last one JoinTwo logged in.
                Assert.True(Run("cmd CMD_AREA_GODFALL_JOIN").IsSuccess());
                Assert.Equal((score, 1), (b.GodFallInfo.Score, b.GodFallInfo.BattleCount));
            }
            finally
            {
                DateMgr.Game.Offset = 0;
            }
        }

        [Fact]
        public void DailyAndReachRewardsPayWhatWasEarnedOnce()
        {
            Program.Start();
            Run("login godfall_reward");
            Role role = Program.Current.Role;
            (role.GodFallInfo.BattleCount, role.GodFallInfo.WinCount, role.GodFallInfo.MaxScore) = (1, 0, 1000);

            // One battle pays 5 of item 1239 as the daily reward, while a max score of 1000
            // reaches no tier.
            Assert.True(Run("cmd CMD_AREA_GODFALL_DAILY_REWARD").IsSuccess());
            Assert.Equal(5, role.GetItemNum(1239));
            Assert.True(Run("cmd CMD_AREA_GODFALL_REACH_REWARD").IsSuccess());
            Assert.Equal(5, role.GetItemNum(1239));

            (role.GodFallInfo.WinCount, role.GodFallInfo.MaxScore) = (1, 1080);
            // After a win and a max score of 1080, the daily reward pays 15 more and the reach
            // reward 30 more. Each is claimed twice to show that only the unpaid part is given.
            Run("cmd CMD_AREA_GODFALL_DAILY_REWARD");
            Run("cmd CMD_AREA_GODFALL_DAILY_REWARD");
            Assert.Equal(20, role.GetItemNum(1239));
            Run("cmd CMD_AREA_GODFALL_REACH_REWARD");
            Run("cmd CMD_AREA_GODFALL_REACH_REWARD");
            Assert.Equal(50, role.GetItemNum(1239));
            Assert.Equal(4, role.GodFallInfo.FirstUnRankReward(GodFallRankConfigCategory.Instance.MaxId, 1));
        }

        [Fact]
        public void SeasonFinishBalancesTheRankAndANewSeasonMailsWhatWasLeft()
        {
            int start = SeasonStart;
            try
            {
                (Role a, Role b) = JoinTwo("godfall_finish_a", "godfall_finish_b");
                Drive(AreaGodFallState.Round1Match, () => a.GodFallInfo.BattleCount > 0 && b.GodFallInfo.BattleCount > 0);
                Role winner = a.GodFallInfo.WinCount > 0 ? a : b;
                // Finishing the season empties the members and balances rank 2031 under the season
                // start; the winner's archived score is still 1040.
                Drive(AreaGodFallState.SeasonFinish, () => Service.Data.Profile.State == AreaGodFallState.SeasonFinish);

                Assert.Equal(0, Service.Data.Members.Count);
                Assert.Contains((2031, 0, (long)start), RankComponent.Instance.Balanced);
                Assert.Equal(1040, Run(Area.QueryAsync(2031, 0, winner.Guid, start)).Score);

                // 重载出新一季：上线时上季没领的场次与段位奖励发一次邮件，并报名新季
                ThemesConfig theme = ThemesConfigCategory.Instance.GetThemeList(ThemesConst.GodFall)[0];
                // Moves the theme start to just before Now and reloads, which starts a new season
                // at SeasonBegin with the new start as its version.
                theme.StartTime = DateMgr.Game.Now - 1;
                Game.EventSystem.Load();
                Assert.Equal((AreaGodFallState.SeasonBegin, (long)theme.StartTime), (Service.Timer.State, Service.Data.Profile.Version));
                Run($"login {winner.Account}");
                Mail mail = winner.Mails.Values.Single();
                Assert.Equal(new[] { (1239, 5 + 15 + 10) }, mail.Attach.Select(d => (d.QueryInt("ID"), d.QueryInt("Num"))));
                // Logging in joins the new season, with JoinTime on the new start, the score back
                // at 1000 and no battles.
                Assert.Equal((theme.StartTime, 1000, 0), (winner.GodFallInfo.JoinTime, winner.GodFallInfo.Score, winner.GodFallInfo.BattleCount));
                // Logging in a second time sends no second mail.
                Run($"login {winner.Account}");
                Assert.Single(winner.Mails.Values);
            }
            finally
            {
                DateMgr.Game.Offset = 0;
                // Puts the shared theme config's start time back.
                ThemesConfigCategory.Instance.GetThemeList(ThemesConst.GodFall)[0].StartTime = start;
            }
        }
    }
}
