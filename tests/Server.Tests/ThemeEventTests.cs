/*
 * Drives the event-theme commands end to end through the program's text command line. Each test
 * starts the program, logs in a new account and sends "cmd NAME json" lines. It then checks the
 * reply's error key together with the role's item counts or theme state. Run pumps the event
 * system until a command's task completes, so every reply and its side effects are in place before
 * the next assertion. Assert.Null on Error serves as the success check. Expected amounts come from
 * the configured prizes, costs and limits of the themes used.
 */
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    /// <summary>
    /// 活动 4401–4413（集结、城堡冲刺、情人节答题、回归、烟火大会与许愿池、嘉年华抽奖）与嘉年华地下城 4122 的关卡，经 cmd 的路由
    /// </summary>
    public class ThemeEventTests
    {
        /// <summary>
        /// Loops on the calling thread and calls Game.EventSystem.Update on each pass, so whatever
        /// the command schedules gets to run. A task that never completes keeps the test looping
        /// forever.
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
        /// Appends a fresh IdGenerater id to the account name so each test gets a new role with its
        /// own starting inventory and themes. Program.Current.Role is read only after the login
        /// completes, and later Cmd calls act on that role.
        /// </summary>
        private static Role Login(string account)
        {
            Run(Program.Execute($"login event_{account}{IdGenerater.GenerateId()}"));
            return Program.Current.Role;
        }

        /// <summary>
        /// The JSON is pasted after the command name as it stands, so callers build it themselves;
        /// interpolated strings double their braces to produce literal ones.
        /// </summary>
        private static DData Cmd(string name, string json) => Run(Program.Execute($"cmd {name} {json}"));

        /// <summary>
        /// Reads the ErrType.MsgKey field of the reply; tests compare it with error keys.
        /// </summary>
        private static string Error(DData reply) => reply.QueryString(ErrType.MsgKey);

        [Fact]
        public void CarnivalDrawSpendsOneItemADrawAndPaysOneWeightedPrizeEach()
        {
            Program.Start();
            Role role = Login("cd");
            long gold = role.GetItemNum(1001), diamond = role.GetItemNum(1002);
            Assert.Null(Error(Cmd("CMD_CARNIVAL_DRAW", "{\"id\":4413,\"num\":10}")));
            Assert.Equal(10, role.GetItemNum(1306));
            // Each prize is counted by dividing the gain by its size, 300 of item 1001 or 100 of
            // item 1002. For example, 7 prizes of the first kind and 3 of the second give 2100/300
            // + 300/100 = 10, one prize per draw.
            Assert.Equal(10, (role.GetItemNum(1001) - gold) / 300 + (role.GetItemNum(1002) - diamond) / 100);
            // Only 10 of item 1306 remain, so a request for 11 draws is refused as a whole.
            Assert.Equal("NotEnough_Item", Error(Cmd("CMD_CARNIVAL_DRAW", "{\"id\":4413,\"num\":11}")));
        }

        [Fact]
        public void RallyDrawWantsAConfiguredFavorShapeFirst()
        {
            Program.Start();
            Role role = Login("rd");
            // Drawing before any favor is set fails, and so does setting favor 3; favor 2 is
            // accepted. Only configured shapes can be chosen, and one must be chosen first.
            Assert.Equal("Rally_Draw_Empty", Error(Cmd("CMD_RALLY_DRAW", "{\"id\":4402,\"num\":1}")));
            Assert.Equal("Rally_Draw_Empty", Error(Cmd("CMD_RALLY_DRAW_SET_FAVOR", "{\"id\":4402,\"no\":3}")));
            Assert.Null(Error(Cmd("CMD_RALLY_DRAW_SET_FAVOR", "{\"id\":4402,\"no\":2}")));
            Assert.Null(Error(Cmd("CMD_RALLY_DRAW", "{\"id\":4402,\"num\":5}")));
            Assert.Equal(15, role.GetItemNum(1306));
            // The chosen favor is kept in ProgValue3 of the theme.
            Assert.Equal(2, role.GetTheme(4402).ProgValue3);
        }

        [Fact]
        public void RallyPuzzleFlipsACellForAHundredItemsAndPaysTheLinesItCompletes()
        {
            Program.Start();
            Role role = Login("rp");
            RallyPuzzle theme = role.GetTheme<RallyPuzzle>(4401);
            // Marks cells 1 to 24 as bonused, but writes 25 in place of 5, so cell 5 is the only
            // unflipped cell and the next flip must land on it.
            for (int no = 1; no <= 24; no++)
            {
                theme.SetBonused(no == 5 ? 25 : no);
            }
            long diamond = role.GetItemNum(1002);
            DData reply = Cmd("CMD_RALLY_PUZZLE", "{\"id\":4401}");
            // 第 5 格在第一行、第五列与副对角上，又是最后一格
            Assert.Equal(5, reply.QueryInt("no"));
            // 1900 of item 1136 is left after the flip, and 40 of item 1002 plus one item 1263 are
            // paid for the lines the cell completes.
            Assert.Equal(1900, role.GetItemNum(1136));
            Assert.Equal(diamond + 40, role.GetItemNum(1002));
            Assert.Equal(1, role.GetItemNum(1263));
            // With all 25 cells flipped, any further flip is refused.
            Assert.Equal("Activity_AllBonused", Error(Cmd("CMD_RALLY_PUZZLE", "{\"id\":4401}")));
            Assert.Equal("Data_Error", Error(Cmd("CMD_RALLY_BUY_PUZZLE", "{\"id\":4401,\"num\":100}")));
        }

        [Fact]
        public void ThemeRushDrawsFromItsGroupAndFeedsTheServerProgressAndTheWishPoolPacks()
        {
            Program.Start();
            Role role = Login("tr");
            // The server-wide module data is keyed by theme id and the role's start time for 4405.
            // It is read before any use so that the rise in progress can be measured.
            ThemeModuleData server = ThemeComponent.Instance.GetModule(nameof(ThemeRush)).Get(4405, role.GetTheme(4405).StartTime);
            int progress = server.QueryInt("progress");
            // Before any rush item is used, the wish-pool pack of 4410 has nothing to pay.
            Assert.Equal("Theme_IceSnow_Vip_Empty", Error(Cmd("CMD_SPRINGOUTING_VIP_REC", "{\"id\":4410}")));
            Assert.Equal("传入数量错误！", Error(Cmd("CMD_THEME_RUSH_USE", "{\"id\":4405,\"num\":3}")));

            long gold = role.GetItemNum(1001), diamond = role.GetItemNum(1002);
            DData reply = Cmd("CMD_THEME_RUSH_USE", "{\"id\":4405,\"num\":10}");
            Assert.NotNull(reply.QueryData("bonus"));
            Assert.Equal(10, role.GetItemNum(1306));
            // Same prize count as the carnival draw, with prizes of 200 of item 1001 or 10 of item
            // 1002; the ten prizes must add up to 10.
            Assert.Equal(10, (role.GetItemNum(1001) - gold) / 200 + (role.GetItemNum(1002) - diamond) / 10);
            // Ten items used raise the shared progress by 100.
            Assert.Equal(progress + 100, server.QueryInt("progress"));

            // 许愿池特惠礼包按城堡冲刺用掉的道具数累计份数
            Assert.Null(Error(Cmd("CMD_SPRINGOUTING_VIP_REC", "{\"id\":4410}")));
            Assert.Equal(20, role.GetItemNum(1152));
        }

        [Fact]
        public void SpringOutingDrawSwitchesOnlyToAListedPoolAndDrawsFromIt()
        {
            Program.Start();
            Role role = Login("sd");
            // Pool 2 is not in the list for 4411, so switching to it fails; pool 1 is accepted and
            // the draws come from it.
            Assert.Equal("Data_Error", Error(Cmd("CMD_SPRINGOUTING_DRAW_CHANGE", "{\"id\":4411,\"pool\":2}")));
            Assert.Null(Error(Cmd("CMD_SPRINGOUTING_DRAW_CHANGE", "{\"id\":4411,\"pool\":1}")));
            long gold = role.GetItemNum(1001);
            Assert.Null(Error(Cmd("CMD_SPRINGOUTING_DRAW", "{\"id\":4411,\"num\":3}")));
            Assert.Equal(7, role.GetItemNum(1152));
            // The gain of item 1001 and the count of item 1003 together make 1500 over the three
            // draws.
            Assert.Equal(1500, role.GetItemNum(1001) - gold + role.GetItemNum(1003));
        }

        [Fact]
        public void SpringOutingWishTogglesFreeWishesButNotLockedOrUnpaidOnes()
        {
            Program.Start();
            Role role = Login("sw");
            SpringOutingWish theme = role.GetTheme<SpringOutingWish>(4412);
            // Selecting free wish 1 succeeds; fixed wish 3 cannot be toggled, and wish 4 needs a
            // paid unlock.
            Assert.Null(Error(Cmd("CMD_SPRINGOUTING_WISH_SELECT", "{\"id\":4412,\"item\":1}")));
            Assert.Equal("Theme_IceSnow_CantCancel", Error(Cmd("CMD_SPRINGOUTING_WISH_SELECT", "{\"id\":4412,\"item\":3}")));
            Assert.Equal("Theme_IceSnow_ChargeUnlock", Error(Cmd("CMD_SPRINGOUTING_WISH_SELECT", "{\"id\":4412,\"item\":4}")));
            // 冰雪祝愿的选择命令也不能选许愿池的固定愿望；没有的活动答活动结束
            Assert.Equal("Theme_IceSnow_CantCancel", Error(Cmd("CMD_ICESNOW_WISH_SELECT", "{\"id\":4412,\"item\":3}")));
            Assert.Equal("Activity_Over", Error(Cmd("CMD_SPRINGOUTING_WISH_SELECT", "{\"id\":1003,\"item\":1}")));
            Assert.Equal("Activity_Over", Error(Cmd("CMD_ICESNOW_WISH_SELECT", "{\"id\":1003,\"item\":1}")));
            // The first select turned wish 1 on; selecting it again turns it off.
            Assert.True(theme.CheckBonusSelect(1));
            Cmd("CMD_SPRINGOUTING_WISH_SELECT", "{\"id\":4412,\"item\":1}");
            Assert.False(theme.CheckBonusSelect(1));
        }

        [Fact]
        public void RallyRushBetsOneNumberAnOpenRoundWithADailyCoin()
        {
            Program.Start();
            Role role = Login("rr");
            ThemesConfig config = ThemesConfigCategory.Instance.Get(4403);
            // The open round is the number of elapsed whole steps plus one. For example, 250
            // seconds after the start with a step of 100 gives round 3.
            int open = (DateMgr.Game.Now - config.StartTime) / config.StepTime + 1;
            // The coin count is 6 before any bet; one bet on the open round leaves 5.
            Assert.Equal(6, Cmd("CMD_RALLY_RUSH_EASY", "{\"id\":4403}").QueryInt("coin"));
            Assert.Null(Error(Cmd("CMD_RALLY_RUSH_BET", $"{{\"id\":4403,\"round\":{open},\"no\":3}}")));
            // A second bet on the same round hits the limit of one number per round.
            Assert.Equal("Rally_Rush_Bet_Limit", Error(Cmd("CMD_RALLY_RUSH_BET", $"{{\"id\":4403,\"round\":{open},\"no\":4}}")));
            // A bet on the previous, closed round is refused with an empty message key.
            Assert.Equal("", Error(Cmd("CMD_RALLY_RUSH_BET", $"{{\"id\":4403,\"round\":{open - 1},\"no\":4}}")));
            DData easy = Cmd("CMD_RALLY_RUSH_EASY", "{\"id\":4403}");
            // The bet list is indexed from zero, so round r is stored at r - 1.
            Assert.Equal(3, easy.QueryIntArray("list")[open - 1]);
            Assert.Equal(5, easy.QueryInt("coin"));
            Assert.True(Cmd("CMD_RALLY_RUSH_SEED", $"{{\"id\":4403,\"round\":{open}}}").QueryLong("seed") > 0);
            // Without a round, the seed command returns the whole list of 30 entries.
            Assert.Equal(30, Cmd("CMD_RALLY_RUSH_SEED", "{\"id\":4403}").QueryIntArray("list").Length);
        }

        [Fact]
        public void RallyRushFastBettingPlacesAListOnOpenRoundsAndSplitsTheCoins()
        {
            Program.Start();
            Login("rf");
            ThemesConfig config = ThemesConfigCategory.Instance.Get(4403);
            int open = (DateMgr.Game.Now - config.StartTime) / config.StepTime + 1;
            int[] list = new int[4];
            // Bets are written through FragmentArray32 into the four-int list, and that list is
            // sent as the JSON array.
            FragmentArray32 bets = new FragmentArray32(list, 4);
            bets.Set(open, 3);
            bets.Set(open + 1, 5);
            Assert.Null(Error(Cmd("BettingFastAsync", $"{{\"id\":4403,\"list\":[{string.Join(",", list)}]}}")));
            DData easy = Cmd("CMD_RALLY_RUSH_EASY", "{\"id\":4403}");
            Assert.Equal(new[] { 3, 5 }, easy.QueryIntArray("list").Skip(open - 1).Take(2));
            // Two bets in one call cost two coins, taking 6 down to 4.
            Assert.Equal(4, easy.QueryInt("coin"));
            bets.Set(open - 1, 1);
            // Adding a bet on a round that is already closed makes the whole list fail with
            // Rally_Rush_Expired.
            Assert.Equal("Rally_Rush_Expired", Error(Cmd("BettingFastAsync", $"{{\"id\":4403,\"list\":[{string.Join(",", list)}]}}")));
        }

        [Fact]
        public void RallyMatchLadderTakesJoinersAtTheBottomAndAWinnerTakesTheBeatenRank()
        {
            Program.Start();
            Role first = Login("rm");
            // Program.Current is now the second role, so the following commands act for it. It
            // joined last and so sits at rank 2.
            Role second = Login("rm");
            Assert.Equal(2, Cmd("CMD_RALLY_MATCH_SELFRANK", "{\"id\":4404}").QueryInt("rank"));
            // The challenge command named WEAK costs an item that a new role does not have enough
            // of.
            Assert.Equal("NotEnough_Item", Error(Cmd("CMD_RALLY_MATCH_WEAK", "{\"id\":4404,\"round\":1,\"rank\":1,\"num\":2}")));
            Assert.Equal("Activity_Over", Error(Cmd("CMD_RALLY_MATCH_WEAK", "{\"id\":1003,\"round\":1,\"rank\":1,\"num\":2}")));
            // Levels the second role's units to 30 so the following challenges are won.
            foreach (UnitEns unit in second.UnitContainer.Values)
            {
                unit.Level = 30;
            }

            long diamond = second.GetItemNum(1002);
            Cmd("CMD_RALLY_MATCH_OPPONENT", "{\"id\":4404,\"round\":1,\"no\":1,\"rank\":1}");
            Assert.True(Cmd("CMD_RALLY_MATCH_CHALLENGE", "{\"id\":4404,\"round\":1,\"no\":1,\"rank\":1}").QueryBoolean("isWin"));
            Cmd("CMD_RALLY_MATCH_STARBOX", "{\"id\":4404,\"round\":1}");
            // The first win followed by the star box pays 20 of item 1002.
            Assert.Equal(diamond + 20, second.GetItemNum(1002));

            Cmd("CMD_RALLY_MATCH_OPPONENT", "{\"id\":4404,\"round\":1,\"no\":2,\"rank\":1}");
            Assert.True(Cmd("CMD_RALLY_MATCH_CHALLENGE", "{\"id\":4404,\"round\":1,\"no\":2,\"rank\":1}").QueryBoolean("isWin"));
            // After the second challenge, item 1002 is back at its count from before the first.
            Assert.Equal(diamond, second.GetItemNum(1002));
            // The winner now stands above the role it beat.
            Assert.Equal(new[] { second.Guid, first.Guid }, Cmd("CMD_RALLY_MATCH_ROLES", "{\"id\":4404}").QueryDataList("list").Select(r => r.QueryString("guid")));
        }

        [Fact]
        public void ValentineQuizScoresEachAnswerAndPaysTheReachedTierOnceTheTimesAreUsed()
        {
            Program.Start();
            Role role = Login("vq");
            long gold = role.GetItemNum(1001);
            Assert.Null(Error(Cmd("CMD_VALENTINE_QUESTION_START", "{\"id\":4406}")));
            var theme = role.GetTheme<ValentineQuestion>(4406);
            // 答案顺序是随机的：每题选一个错的位置，得分（每题 5 分）不随抽签变
            string Wrong()
            {
                int answer = ThemeQuestionPoolConfigCategory.Instance.GetConfig(4406, theme.GetQuestionValue(theme.QuestionIndex)).Answer;
                return $"{{\"id\":4406,\"p1\":{Enumerable.Range(1, 4).First(i => theme.GetRandomList(i) != answer)}}}";
            }
            DData reply = Cmd("CMD_VALENTINE_QUESTION_VERIFY", Wrong());
            Assert.True(reply.QueryBoolean("continue"));
            Cmd("CMD_VALENTINE_QUESTION_VERIFY", Wrong());
            reply = Cmd("CMD_VALENTINE_QUESTION_VERIFY", Wrong());
            // Three answers finish the quiz; the score of 15 reaches the tier that pays 200 of
            // item 1001.
            Assert.True(reply.QueryBoolean("finish"));
            Assert.Equal(15, theme.Score);
            Assert.Equal(gold + 200, role.GetItemNum(1001));

            Cmd("CMD_VALENTINE_QUESTION_START", "{\"id\":4406}");
            Cmd("CMD_VALENTINE_QUESTION_START", "{\"id\":4406}");
            // Counting the first start, three starts are allowed; the fourth reports no times
            // left.
            Assert.Equal("Activity_NoTimes", Error(Cmd("CMD_VALENTINE_QUESTION_START", "{\"id\":4406}")));
            long diamond = role.GetItemNum(1002);
            Assert.Null(Error(Cmd("CMD_VALENTINE_QUESTION_BUY_TIMES", "{\"id\":4406,\"num\":1}")));
            // One bought start costs 50 of item 1002 and makes the next start succeed.
            Assert.Equal(diamond - 50, role.GetItemNum(1002));
            Assert.Null(Error(Cmd("CMD_VALENTINE_QUESTION_START", "{\"id\":4406}")));
        }

        [Fact]
        public void WelcomeBackPaysTheFirstRewardTheSignedDayAndTheLoggedInDaysOnce()
        {
            Program.Start();
            Role role = Login("wb");
            long gold = role.GetItemNum(1001), diamond = role.GetItemNum(1002);
            Assert.NotNull(Cmd("CMD_WELCOMEBACK_FIRST_REWARD", "{}").QueryData("bonus"));
            // The first reward is paid only once; a second call returns no bonus.
            Assert.Null(Cmd("CMD_WELCOMEBACK_FIRST_REWARD", "{}").QueryData("bonus"));
            Assert.Null(Error(Cmd("CMD_WELCOMEBACK_SIGN_REWARD", "{\"id\":4408,\"day\":1}")));
            // Signing day 1 a second time is refused.
            Assert.Equal("Data_Error", Error(Cmd("CMD_WELCOMEBACK_SIGN_REWARD", "{\"id\":4408,\"day\":1}")));
            Cmd("CMD_WELCOMEBACK_DAILY_REWARD", "{\"id\":4409}");
            Cmd("CMD_WELCOMEBACK_DAILY_REWARD", "{\"id\":4409}");
            // Together, the first reward, the day-1 sign and the daily reward (claimed twice) add
            // 100 of item 1002 and 600 of item 1001.
            Assert.Equal(diamond + 100, role.GetItemNum(1002));
            Assert.Equal(gold + 100 + 500, role.GetItemNum(1001));
        }

        [Fact]
        public void CarnivalDungeonGoesLevelByLevelUpToTheBossAndPaysItsDamageTiers()
        {
            Program.Start();
            Role role = Login("dg");
            // 没打到的关不能开
            Assert.Equal("Activity_Locked", Error(Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", "{\"id\":4122,\"no\":1}")));
            Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", "{\"id\":4122,\"no\":0}");
            Cmd("CMD_CARNIVAL_DUNGEON_BALANCE", "{\"id\":4122,\"no\":0,\"isWin\":true}");
            for (int no = 1; no <= 8; no++)
            {
                // 打过的关不能重打
                Assert.Equal("Activity_NoRepeatChapter", Error(Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", $"{{\"id\":4122,\"no\":{no - 1}}}")));
                Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", $"{{\"id\":4122,\"no\":{no}}}");
                Assert.True(Cmd("CMD_CARNIVAL_DUNGEON_BALANCE", $"{{\"id\":4122,\"no\":{no},\"isWin\":true}}").QueryBoolean("isWin"));
            }
            // After levels 0 to 8, ProgValue2 points at level 9.
            Assert.Equal(9, role.GetTheme(4122).ProgValue2);
            // 到了可重打的 Boss 关，前面的关仍不能重打
            Assert.Equal("Activity_NoRepeatChapter", Error(Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", "{\"id\":4122,\"no\":3}")));

            // The seed returned by the boss battle has to be passed back to the jump command.
            long seed = Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", "{\"id\":4122,\"no\":9}").QueryLong("seed");
            Cmd("CMD_UNLOCK_SYSTEM", "{\"id\":123}");
            long diamond = role.GetItemNum(1002);
            Assert.NotNull(Cmd("CMD_CARNIVAL_DUNGEON_JUMP", $"{{\"id\":4122,\"no\":9,\"degree\":0,\"seed\":{seed}}}").QueryData("resultDb"));
            Cmd("CMD_CARNIVAL_DUNGEON_BALANCE", "{\"id\":4122,\"no\":9,\"isWin\":true,\"isJump\":true}");
            // The jump balance at degree 0 pays 30 of item 1002.
            Assert.Equal(diamond + 30, role.GetItemNum(1002));
        }
    }
}
