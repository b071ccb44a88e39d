/*
 * Drives the challenge-dungeon command handlers end to end by running console lines through
 * Program.Execute and pumping the event system until each reply completes. Logging in by account
 * name switches Program.Current, so every later command acts on the role that logged in last. One
 * test walks level 1-1 from a single run to a matched multi run, then through the first-clear
 * reward, sweep and quick sweep. Another checks the error key of each refusal, and the third
 * shifts the game clock by one day to trigger the daily reset.
 */
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class ChallengeDungeonTests
    {
        /// <summary>
        /// Async handlers only advance when Game.EventSystem.Update runs, so this loop pumps it on
        /// the test thread until the task completes and then returns its result.
        /// </summary>
        private static T Run<T>(ETTask<T> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        /// <summary>
        /// Takes a line such as "cmd CMD_X {json}" and blocks until its DData reply arrives.
        /// </summary>
        private static DData Cmd(string line) => Run(Program.Execute(line));

        /// <summary>
        /// Returns the role now held by Program.Current, so later Cmd calls act on this account.
        /// </summary>
        private static Role Login(string account)
        {
            Cmd($"login {account}");
            return Program.Current.Role;
        }

        private static string Error(DData reply) => reply.QueryString(ErrType.MsgKey);

        /// <summary>
        /// Builds the START/MATCH body, with day taken from the server's open days; on open day 3,
        /// Level(1, 2) gives {"chapter":1,"level":2,"day":3}. A day that does not match is refused
        /// with Data_Error, as in the next test.
        /// </summary>
        private static string Level(int chapter, int level) => $"{{\"chapter\":{chapter},\"level\":{level},\"day\":{App.GetOpenDays()}}}";

        [Fact]
        public void RoundClearsSingleThenMultiWithAMatchedTeamAndRepeatsTheCleared()
        {
            Program.Start();
            Role role = Login("dungeon_round");
            role.Player.AddUnit(3001, "test");
            role.Player.AddUnit(3002, "test");
            Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_INIT {}").IsSuccess());
            // Keys team 15's slots by unit config id; after init, 3002 is expected in slot 201 and
            // 3001 in slot 101.
            var slots = role.GetTeam(15).IID2Slot.ToDictionary(p => role.GetUnit(p.Key).UnitId, p => p.Value);
            Assert.Equal(201, slots[3002]);
            Assert.Equal(101, slots[3001]);

            // The first single run returns a seed, a won balance pays 100 of item 1001, and the
            // level moves on to the Multi state.
            Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_START " + Level(1, 1)).ContainsKey("seed"));
            DData reply = Cmd("cmd CMD_CHALLENGEDUNGEON_BALANCE {\"chapter\":1,\"level\":1,\"isWin\":true}");
            Assert.Equal(100, reply.QueryData("bonus").QueryData("1001").QueryInt("Num"));
            Assert.Equal(ChallengeDungeonState.Multi, role.ChallengeDungeonInfo.GetLevelState(1, 1));

            // With no other player on the level the match falls back to a robot team; once the
            // rival has a unit and has run init, the match returns the rival's real team.
            Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_MATCH " + Level(1, 1)).QueryData("teamDb").QueryBoolean("IsRobot"));
            Role rival = Login("dungeon_rival");
            rival.Player.AddUnit(3001, "test");
            Cmd("cmd CMD_CHALLENGEDUNGEON_INIT {}");
            // Logs back in so the following commands act on the first role again.
            Login("dungeon_round");
            DData team = Cmd("cmd CMD_CHALLENGEDUNGEON_MATCH " + Level(1, 1)).QueryData("teamDb");
            Assert.Equal(rival.ActorId, team.QueryLong("ActorId"));
            Assert.False(team.QueryBoolean("IsRobot"));

            Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_START " + Level(1, 1)).IsSuccess());
            Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_BALANCE {\"chapter\":1,\"level\":1,\"isWin\":true}").IsSuccess());
            // Winning the multi run advances progress to chapter 1 level 2, counts one daily pass
            // and puts the role first in the ChallengeDungeon rank.
            Assert.Equal((1, 2, 1), (role.ChallengeDungeonInfo.Chapter, role.ChallengeDungeonInfo.Level, role.ChallengeDungeonInfo.GetDailyPass()));
            Assert.Equal(role.Guid, Run(ETHotfix.Api.Rank.QueryRecordsAsync(RankingType.ChallengeDungeon, 0, 0, 1))[0].Guid);

            long diamond = role.Profile.Diamond;
            Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_RECEIVEFIRST {\"chapter\":1,\"level\":1}").IsSuccess());
            Assert.Equal(diamond + 30, role.Profile.Diamond);
            long gold = role.Profile.Gold;
            Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_SWEEP {\"chapter\":1,\"level\":1}").IsSuccess());
            Assert.Equal(gold + 200, role.Profile.Gold);
            Assert.Equal(1, role.ChallengeDungeonInfo.ChallengeTimes);
            // Quick runs the remaining four repeats at 200 gold each: with the sweep's 200 added,
            // the total is gold + 1000, and a fifth try reports NoTimes, for five repeats in all.
            role.Castle.Level = 110;
            reply = Cmd("cmd CMD_CHALLENGEDUNGEON_QUICK {}");
            Assert.Equal((4, 1, 1, gold + 1000), (reply.QueryInt("times"), reply.QueryInt("chapter"), reply.QueryInt("level"), role.Profile.Gold));
            Assert.Equal("ChallengeDungeon_NoTimes", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_QUICK {}")));
        }

        [Fact]
        public void HandlersRefuseWrongDayLockedUnclearedSpentAndCompletedLevels()
        {
            Program.Start();
            Role role = Login("dungeon_refused");
            ChallengeDungeonInfo info = role.ChallengeDungeonInfo;
            Cmd("cmd CMD_CHALLENGEDUNGEON_INIT {}");
            // Each request is refused with its own key: a wrong day gives Data_Error, an uncleared
            // level 1-2 or chapter 2 gives Lock, a sweep of an uncleared level gives Data_Error,
            // an unfinished first reward gives Activity_NotFinish and chapter 0 gives Data_Error.
            Assert.Equal("Data_Error", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_START {\"chapter\":1,\"level\":1,\"day\":0}")));
            Assert.Equal("ChallengeDungeon_Lock", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_START " + Level(1, 2))));
            Assert.Equal("ChallengeDungeon_Lock", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_MATCH " + Level(2, 1))));
            Assert.Equal("Data_Error", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_SWEEP {\"chapter\":1,\"level\":1}")));
            Assert.Equal("Activity_NotFinish", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_RECEIVEFIRST {\"chapter\":1,\"level\":1}")));
            Assert.Equal("Data_Error", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_RECEIVEFIRST {\"chapter\":0,\"level\":1}")));
            Assert.Equal("ChallengeDungeon_Assist", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_QUICK {}")));
            // Jump answers Data_Error until its system is unlocked, and after that Battle_NotMatch
            // for a seed that was never issued.
            Assert.Equal("Data_Error", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_JUMP " + Level(1, 1))));
            role.SetUnlock(SystemOpenType.ChallengeDungeonJump);
            Assert.Equal("Battle_NotMatch", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_JUMP {\"chapter\":1,\"level\":1,\"seed\":1}")));

            // With a multi run pending, a new single start is refused.
            info.IsMulti = true;
            Assert.Equal("Data_Error", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_START " + Level(1, 1))));

            info.IsMulti = false;
            // Setting Level to 2 marks 1-1 as cleared without any battle; five sweeps pass and the
            // sixth hits the daily limit.
            info.Level = 2;
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_SWEEP {\"chapter\":1,\"level\":1}").IsSuccess());
            }
            Assert.Equal("ChallengeDungeon_NoTimes", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_SWEEP {\"chapter\":1,\"level\":1}")));
            // isAll claims every first reward at once, so claiming 1-1 again reports
            // Reward_Received.
            Assert.True(Cmd("cmd CMD_CHALLENGEDUNGEON_RECEIVEFIRST {\"isAll\":true}").IsSuccess());
            Assert.Equal("Reward_Received", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_RECEIVEFIRST {\"chapter\":1,\"level\":1}")));

            // Once progress is past the level, starting it again reports
            // ChallengeDungeon_Complete.
            info.Level = 3;
            Assert.Equal("ChallengeDungeon_Complete", Error(Cmd("cmd CMD_CHALLENGEDUNGEON_START " + Level(1, 1))));
        }

        [Fact]
        public void DailyResetClearsRepeatTimesAndTurnsTheStayIntoBless()
        {
            Program.Start();
            Role role = Login("dungeon_daily");
            ChallengeDungeonInfo info = role.ChallengeDungeonInfo;
            info.ChallengeTimes = 3;
            info.SetStayDay(4);
            info.AddDailyPass(1);
            // Moves the game clock forward one day; reading role.Daily is what runs the reset. The
            // finally block restores the offset so other tests see the real time.
            DateMgr.Game.Offset += DateMgr.Game.SecondADay;
            try
            {
                Assert.NotNull(role.Daily);
            }
            finally
            {
                DateMgr.Game.Offset -= DateMgr.Game.SecondADay;
            }
            // After the reset, repeats and daily passes go back to 0, the stay day goes back to 1,
            // and a stay of 4 days becomes a bless value of 10.
            Assert.Equal((0, 1, 0), (info.ChallengeTimes, info.GetStayDay(), info.GetDailyPass()));
            Assert.Equal(10, info.GetBless().int_value);
        }
    }
}
