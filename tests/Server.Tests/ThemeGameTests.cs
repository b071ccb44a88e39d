/*
 * Tests the mini-game, sign-in, gift and boss themes. Some tests call ThemeComponent's CMD_
 * methods directly with DData arguments; others send "cmd" text lines. Open creates a theme on a
 * fresh role with a chosen start day and an end a week ahead, which lets a test set how many days
 * have passed. Login keeps the themes the role already has. Every balance attempt is preceded by a
 * new start and sends the fresh theme.Seed, because the server compares the balance with the seed
 * of the last start.
 */
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class ThemeGameTests
    {
        /// <summary>
        /// Shortcut to the ThemeComponent singleton, which holds the command methods, the handlers
        /// and the server-wide modules.
        /// </summary>
        private static ThemeComponent Themes => SingleComponent<ThemeComponent>.Instance;

        private static DData Run(ETTask<DData> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        /// <summary>
        /// Reads "msg" only when IsSuccess is false, so null means success, which is what the
        /// Assert.Null checks rely on.
        /// </summary>
        private static string Error(DData reply) => reply.IsSuccess() ? null : reply.QueryString("msg");

        private static DData Cmd(string line) => Run(Program.Execute("cmd " + line));

        /// <summary>
        /// Sets the start to midnight today minus startedDaysAgo whole days; for example, 4 places
        /// it four days back. The cast to T requires that the id creates a theme of that class.
        /// </summary>
        private static T Open<T>(out Role role, int id, int startedDaysAgo = 0) where T : Theme
        {
            Program.Start();
            Program.Execute("login games" + IdGenerater.GenerateId());
            role = Program.Current.Role;
            int start = DateMgr.Game.GetDayStartTime() - startedDaysAgo * DateConstant.DAY_SECOND;
            return (T)role.Themes.New(id.ToString(), new DData("StartTime", start, "EndTime", DateMgr.Game.Now + 7 * DateConstant.DAY_SECOND));
        }

        [Fact]
        public void BubbleDragonBalanceChecksTheSeedAndTheScoreAndPaysReachedStars()
        {
            BubbleDragon theme = Open<BubbleDragon>(out Role role, 4105);
            DData args = new DData("id", 4105, "level", 2);
            // Level 2 cannot start until level 1 has been played.
            Assert.Equal("Activity_OutTime", Error(Run(Themes.CMD_HALLOWEEN_BUBBLE_START(role, args))));
            args.SetInt("level", 1);
            Assert.Null(Error(Run(Themes.CMD_HALLOWEEN_BUBBLE_START(role, args))));

            // 分数须等于两种泡泡数乘各自的分；作弊的一局作废
            DData balance = new DData("id", 4105, "seed", theme.Seed, "lv", 1, "score", 100, "check", new DData("k1", 3, "k2", 1));
            Assert.Equal("Data_Error", Error(Run(Themes.CMD_HALLOWEEN_BUBBLE_BALANCE(role, balance))));
            balance.SetData("check", new DData("k1", 10, "k2", 5));
            // Once a cheating balance has been rejected, other counts for the same round are
            // rejected as well.
            Assert.Equal("Data_Error", Error(Run(Themes.CMD_HALLOWEEN_BUBBLE_BALANCE(role, balance))));

            // A new start issues a new seed, which the next balance must carry.
            Run(Themes.CMD_HALLOWEEN_BUBBLE_START(role, args));
            balance.SetLong("seed", theme.Seed);
            balance.SetInt("score", 200);
            Assert.Null(Error(Run(Themes.CMD_HALLOWEEN_BUBBLE_BALANCE(role, balance))));
            Assert.Equal(200, theme.MaxScore1);
            // A valid score of 200 is recorded as the best score and moves Step to 1.
            Assert.Equal(1, theme.Step);

            long gold = role.GetItemNum(1001);
            Run(Themes.CMD_HALLOWEEN_BUBBLE_STAR_REWARD(role, new DData("id", 4105, "lv", 1)));
            Run(Themes.CMD_HALLOWEEN_BUBBLE_STAR_REWARD(role, new DData("id", 4105, "lv", 1)));
            // Claiming the star reward twice pays 500 of item 1001 only once, and only level 1 is
            // marked.
            Assert.Equal(gold + 500, role.GetItemNum(1001));
            Assert.True(theme.IsBonused(1));
            Assert.False(theme.IsBonused(2));
        }

        [Fact]
        public void JumpMapGameRejectsThreeRevivesAndCountsPointsTimesHits()
        {
            ThemeJumpMapGame theme = Open<ThemeJumpMapGame>(out Role role, 4106);
            DData start = new DData("id", 4106, "level", 1);
            Run(Themes.CMD_JUMPMAPGAME_START(role, start));
            // dic maps an entry to its count; three revives in entry 3 void the round.
            DData balance = DData.FromJson($"{{\"id\":4106,\"seed\":{theme.Seed},\"lv\":1,\"score\":40,\"dic\":{{\"1\":20,\"2\":10,\"3\":3}}}}");
            Assert.Equal("Data_Error", Error(Run(Themes.CMD_JUMPMAPGAME_BALANCE(role, balance))));

            Run(Themes.CMD_JUMPMAPGAME_START(role, start));
            balance = DData.FromJson($"{{\"id\":4106,\"seed\":{theme.Seed},\"lv\":1,\"score\":40,\"dic\":{{\"1\":20,\"2\":10,\"3\":2}}}}");
            // With two revives the score of 40 is accepted and recorded.
            Assert.Null(Error(Run(Themes.CMD_JUMPMAPGAME_BALANCE(role, balance))));
            Assert.Equal(40, theme.MaxScore1);
            // JoinTimesAll counts both starts, the rejected round included.
            Assert.Equal(2, theme.JoinTimesAll);
        }

        [Fact]
        public void YummyFlappyScoresARoundItsPickupsCoverAndSellsMoreRounds()
        {
            Role role = Login("game_flappy");
            YummyFlappy theme = role.GetTheme<YummyFlappy>(4201);
            string start = """CMD_YUMMY_FLAPPY_START {"id":4201}""";
            // 拾取物 30 + 6*10 + 3*20 = 150 分；挨了 4 下的一局作废
            Cmd(start);
            // nums holds id,count pairs: 30 of pickup 1, 6 of pickup 2 and 3 of pickup 3, then 4
            // hits on entry 98, which voids the round.
            Assert.Equal("Data_Error", Error(Cmd($$"""CMD_YUMMY_FLAPPY_BALANCE {"id":4201,"seed":{{theme.Seed}},"score":150,"nums":[1,30,2,6,3,3,98,4]}""")));
            Cmd(start);
            // The same pickups with one hit are accepted, and the score of 150 becomes the best.
            Assert.Null(Error(Cmd($$"""CMD_YUMMY_FLAPPY_BALANCE {"id":4201,"seed":{{theme.Seed}},"score":150,"nums":[1,30,2,6,3,3,98,1]}""")));
            Assert.Equal(150, theme.MaxScore);

            Cmd(start);
            // After three starts, a fourth reports no times left.
            Assert.Equal("Activity_NoTimes", Error(Cmd(start)));
            int diamond = role.GetItemNum(1002);
            Assert.Null(Error(Cmd("""CMD_YUMMY_FLAPPY_BUY {"id":4201,"num":2}""")));
            // Two extra rounds cost 100 of item 1002.
            Assert.Equal(diamond - 100, role.GetItemNum(1002));
            Assert.Null(Error(Cmd(start)));
        }

        [Fact]
        public void YummySynthesisScoresMergesByTheirLevelAndItsStarsOpenTheNextLevel()
        {
            Role role = Login("game_synthesis");
            YummySynthesis theme = role.GetTheme<YummySynthesis>(4202);
            // Level 2 stays closed until level 1 is cleared.
            Assert.Equal("Activity_OutTime", Error(Cmd("""CMD_YUMMY_SYNTHESIS_START {"id":4202,"level":2}""")));
            Cmd("""CMD_YUMMY_SYNTHESIS_START {"id":4202,"level":1}""");
            // 5 次合成 64、4 次合成 32：448 分
            Assert.Equal("Data_Error", Error(Cmd($$"""CMD_YUMMY_SYNTHESIS_BALANCE {"id":4202,"lv":1,"dic":{"4":5,"3":4},"seed":{{theme.Seed}},"score":500}""")));
            Cmd("""CMD_YUMMY_SYNTHESIS_START {"id":4202,"level":1}""");
            Assert.Null(Error(Cmd($$"""CMD_YUMMY_SYNTHESIS_BALANCE {"id":4202,"lv":1,"dic":{"4":5,"3":4},"seed":{{theme.Seed}},"score":448}""")));
            // An accepted balance advances Step to 2, which opens level 2.
            Assert.Equal(2, theme.Step);

            int gold = role.GetItemNum(1001);
            Cmd("""CMD_YUMMY_SYNTHESIS_STAR_REWARD {"id":4202,"lv":1}""");
            Cmd("""CMD_YUMMY_SYNTHESIS_STAR_REWARD {"id":4202,"lv":1}""");
            // The star reward pays 500 of item 1001 only once over two claims.
            Assert.Equal(gold + 500, role.GetItemNum(1001));
            // An id with no theme on the role gives Activity_Over.
            Assert.Equal("Activity_Over", Error(Cmd("""CMD_YUMMY_SYNTHESIS_STAR_REWARD {"id":1003,"lv":1}""")));
            Assert.Null(Error(Cmd("""CMD_YUMMY_SYNTHESIS_START {"id":4202,"level":2}""")));
        }

        [Fact]
        public void DodgeBallBoundsInvincibilityHitsAndScoreByTheHero()
        {
            DodgeBall theme = Open<DodgeBall>(out Role role, 4108);
            // Sets the DodgeBall tutorial before the first start.
            Run(Program.Execute("cmd CMD_SET_TUTORIAL {\"key\":\"DodgeBall\"}"));
            // Hero 5 is not selectable for this theme.
            Assert.Equal("Theme_IceSnow_Game_Select", Error(Run(Themes.CMD_ICESNOW_DODGEBALL_START(role, new DData("id", 4108, "no", 5)))));

            // 英雄 2 的血量为标准 3 的 1.5 倍：可挨 4 下，无敌不过 6 秒
            DData start = new DData("id", 4108, "no", 1);
            DData balance = new DData("id", 4108, "score", 60, "totalInvincible", 6.5f, "nums", new[] { 2, 3, 3, 1 }, "time", 12.5f);
            Run(Themes.CMD_ICESNOW_DODGEBALL_START(role, start));
            balance.SetLong("seed", theme.Seed);
            // The total invincible time of 6.5 is over the bound, so this round is void.
            Assert.Equal("Data_Error", Error(Run(Themes.CMD_ICESNOW_DODGEBALL_BALANCE(role, balance))));

            Run(Themes.CMD_ICESNOW_DODGEBALL_START(role, start));
            balance.SetLong("seed", theme.Seed);
            balance.Set("totalInvincible", 5f);
            balance.Set("nums", new[] { 1, 5, 2, 3, 3, 1 });
            // With 5 hits logged against a limit of 4, this round is void too.
            Assert.Equal("Data_Error", Error(Run(Themes.CMD_ICESNOW_DODGEBALL_BALANCE(role, balance))));

            Run(Themes.CMD_ICESNOW_DODGEBALL_START(role, start));
            balance.SetLong("seed", theme.Seed);
            balance.Set("nums", new[] { 1, 4, 2, 3, 3, 1 });
            Assert.Null(Error(Run(Themes.CMD_ICESNOW_DODGEBALL_BALANCE(role, balance))));
            Assert.Equal(60, theme.MaxScore);
            // Rank score is score × 10000 + 9999 - time × 10: 60 × 10000 + 9999 - 125 = 609874 for
            // 12.5 seconds, so among equal scores a shorter time ranks higher.
            Assert.Equal(60 * 10000L + 9999 - 125, theme.MaxRankScore);
            // All three starts count, the void ones included.
            Assert.Equal(3, theme.JoinTimes);
        }

        [Fact]
        public void NewSpringSignTakesTodayRetroactivePastDaysAndStepRewards()
        {
            ThemeNewSpringSign theme = Open<ThemeNewSpringSign>(out Role role, 4107, 4);
            // With the start four days back, d 4 is today and is accepted; d 3 is a past day and
            // needs the retroactive flag.
            Assert.Equal("Data_Error", Error(Cmd("""CMD_NEWSPRINGSIGN_DAILY {"id":4107,"d":3}""")));
            Assert.Null(Error(Cmd("""CMD_NEWSPRINGSIGN_DAILY {"id":4107,"d":4}""")));
            Assert.Equal("Activity_Bonused", Error(Cmd("""CMD_NEWSPRINGSIGN_DAILY {"id":4107,"d":4}""")));

            // 补签只补过去的天，用掉补签次数
            string retro = """CMD_NEWSPRINGSIGN_DAILY {"id":4107,"d":1,"isr":true}""";
            // A retroactive sign fails while Retroactive is 0.
            Assert.Equal("Data_Error", Error(Cmd(retro)));
            theme.Retroactive = 1;
            Assert.Null(Error(Cmd(retro)));
            Assert.Equal(0, theme.Retroactive);
            // Signing d 1 set bonus flag 2, so the flags are numbered d + 1.
            Assert.True(theme.IsBonused(2));

            // 签满 5 天的阶段奖励（连同签满 1 天的）
            string step = """CMD_NEWSPRINGSIGN_STEP {"id":4107,"d":5}""";
            // With only days 2 and 5 signed, the five-day step is refused.
            Assert.Equal("Data_Error", Error(Cmd(step)));
            // Marks flags 1, 3 and 4 so that five days are signed.
            theme.SetBonused(1);
            theme.SetBonused(3);
            theme.SetBonused(4);
            long diamond = role.GetItemNum(1002);
            Assert.Null(Error(Cmd(step)));
            Assert.Equal("Activity_Bonused", Error(Cmd(step)));
            // The five-day step pays 50 of item 1002 once; the one-day step is also marked as
            // taken.
            Assert.Equal(diamond + 50, role.GetItemNum(1002));
            Assert.True(ThemeNewSpringSign.StepValue.Check(theme, 1));
        }

        /// <summary>
        /// Unlike Open, runs the login until it completes and uses the themes the role already has.
        /// </summary>
        private static Role Login(string account)
        {
            Program.Start();
            Run(Program.Execute($"login {account}{IdGenerater.GenerateId()}"));
            return Program.Current.Role;
        }

        [Fact]
        public void CustomGiftTakesAChoiceOfEachSlotsGroup()
        {
            ThemeCustomGift theme = Login("game_gift").GetTheme<ThemeCustomGift>(4301);
            // A two-entry list does not fill gift 1; the four-entry list fills it.
            Assert.Equal("Data_Error", Error(Cmd("""CMD_CUSTOMGIFT_SET {"id":4301,"no":1,"list":[1,3]}""")));
            Assert.False(theme.CheckFillCustom(1));
            Assert.Null(Error(Cmd("""CMD_CUSTOMGIFT_SET {"id":4301,"no":1,"list":[1,2,2,1]}""")));
            Assert.True(theme.CheckFillCustom(1));
            // The chosen items are stored per slot: item 1152 in slot 1, item 1263 in slot 2.
            Assert.Equal((1152, 1263), (theme.GetCustomBonus(1, 1).ClassId, theme.GetCustomBonus(1, 2).ClassId));
        }

        [Fact]
        public void IceSnowVipPaysItsItemOncePerMarketDraw()
        {
            Role role = Login("game_vip");
            // Nothing is paid before any progress of type 103.
            Assert.Equal("Theme_IceSnow_Vip_Empty", Error(Cmd("""CMD_ICESNOW_VIP_REC {"id":4305}""")));
            role.AddThemeProg(103, 3);
            long tickets = role.GetItemNum(1152);
            Assert.Null(Error(Cmd("""CMD_ICESNOW_VIP_REC {"id":4305}""")));
            // Three progress on type 103 pay 3 of item 1152.
            Assert.Equal(tickets + 3, role.GetItemNum(1152));
        }

        [Fact]
        public void IceSnowHouseRefreshesUnfinishedRoomsAndPaysItsDiamondBox()
        {
            Role role = Login("game_house");
            IceSnowHouse theme = role.GetTheme<IceSnowHouse>(4306);
            string refresh = """CMD_ICESNOW_HOUSE_REFRESH {"id":4306,"task":1}""";
            Assert.Null(Error(Cmd(refresh)));
            // The refresh sets room 1's flag to 1 or 2.
            Assert.InRange(IceSnowHouse.DiamondTaskFlag.Get(theme, 1), 1, 2);
            role.AddThemeProg(103, 1);
            // Once the room's task is finished, it can no longer be refreshed.
            Assert.Equal("Task_Finished", Error(Cmd(refresh)));

            // The box stays locked while Diamond is 0.
            Assert.Equal("Theme_IceSnow_House_Lock", Error(Cmd("""CMD_ICESNOW_HOUSE_BOX {"id":4306}""")));
            theme.Diamond = 20000;
            long diamond = role.GetItemNum(1002);
            Assert.Null(Error(Cmd("""CMD_ICESNOW_HOUSE_BOX {"id":4306}""")));
            // Opening the box pays the whole Diamond amount, resets it to 0 and sets ProgValue to
            // 1.
            Assert.Equal((diamond + 20000, 0, 1), (role.GetItemNum(1002), theme.Diamond, theme.ProgValue));
        }

        [Fact]
        public void HeroPlayFightsWithTheHeroPlayTeamAndLendsTheNextChapterHeroes()
        {
            ThemeHeroPlay theme = Open<ThemeHeroPlay>(out Role role, 4103);
            DData battle = new DData("id", 4103, "no", 1);
            // Dropping the hero-play team makes the battle fail with an empty-team error.
            role.Teams.Drop((int)TeamType.HeroPlay);
            Assert.Equal("Team_Cant_Empty", Error(Run(Themes.CMD_THEME_HERO_BATTLE(role, battle))));
            role.AddUnit(3001, 1, "测试");
            // Adds every unit of the role to a hero-play team, in slot 0.
            foreach (UnitEns unit in role.UnitContainer.Values)
            {
                role.Teams.Create((int)TeamType.HeroPlay, false).UnitUp(0, unit);
            }
            Assert.True(Run(Themes.CMD_THEME_HERO_BATTLE(role, battle)).ContainsKey("seed"));

            DData reply = Run(Themes.CMD_THEME_HERO_BALANCE(role, new DData("id", 4103, "no", 1, "isWin", true)));
            // The win pays 200 of item 1001 and moves ProgValue to 1.
            Assert.Equal(200, reply.QueryData("bonus").QueryData("1001").QueryInt("Num"));
            Assert.Equal(1, theme.ProgValue);
            // 下一关借用的英雄中没有的（3002）按下一关的品质与等级借给玩家
            UnitEns lent = Assert.Single(role.SpecialUnit.Values);
            Assert.Equal((3002, 20, 4), (lent.UnitId, lent.Level, lent.Quality));
            Assert.Equal("Activity_Over", Error(Run(Themes.CMD_THEME_HERO_BALANCE(role, new DData("id", 1003, "no", 1, "isWin", true)))));
        }

        [Fact]
        public void ThemeBossBattleFightsItsLevelAndPaysStepsThenSweepAndReceive()
        {
            ThemeBoss theme = Open<ThemeBoss>(out Role role, 4118);
            // Clears the server-wide boss module before and after the test, so damage recorded
            // elsewhere does not shift the tiers.
            IThemeHandler handler = Themes.GetHandler(4118);
            Themes.GetModule(nameof(ThemeBoss)).Clear(handler);
            DData boss = new DData("id", 4118);
            // Sweeping is refused until the boss has been fought once.
            Assert.Equal("Daily_Boss_CantSweep", Error(Run(Themes.CMD_THEME_BOSS_SWEEP(role, boss))));

            Assert.True(Run(Themes.CMD_THEME_BOSS_BATTLE(role, boss)).ContainsKey("seed"));
            // The battle records the step and damage reached, which the sweep then uses.
            Assert.True(theme.BossStep > 0 && theme.BossDamage > 0);
            long gold = role.GetItemNum(1001);
            Assert.Null(Error(Run(Themes.CMD_THEME_BOSS_SWEEP(role, boss))));
            Assert.True(role.GetItemNum(1001) >= gold + 1000);

            // 全服伤害到第 1 档后领该档奖励
            Assert.Equal("Activity_NoBonus", Error(Run(Themes.CMD_THEME_BOSS_RECEIVE(role, boss))));
            // Adds 100000 damage to the server-wide total through the handler, enough to reach
            // tier 1.
            Run(((Theme_ThemeBoss)handler).AddDamageAsync(role, 100000));
            gold = role.GetItemNum(1001);
            Assert.Null(Error(Run(Themes.CMD_THEME_BOSS_RECEIVE(role, boss))));
            Assert.Equal(gold + 2000, role.GetItemNum(1001));
            Themes.GetModule(nameof(ThemeBoss)).Clear(handler);
        }

        [Fact]
        public void TohnoTowerBattleJumpsSettlesItsStarsAndSweepsAThreeStarLevel()
        {
            Role role = Login("game_tohno");
            ThemeTohnoTower theme = role.GetTheme<ThemeTohnoTower>(4111);
            string battle = """CMD_THEME_TOHNOTOWER_BATTLE {"id":4111,"no":1}""";
            string jump = """CMD_THEME_TOHNOTOWER_BATTLE_JUPM {"id":4111,"no":1,"seed":""";
            long seed = Cmd(battle).QueryLong("seed");
            // A seed that differs from the battle's seed is refused.
            Assert.Equal("Battle_NotMatch", Error(Cmd(jump + (seed + 1) + "}")));
            Assert.True(Cmd(jump + seed + "}").QueryData("resultDb").QueryBoolean("iswin"));
            Assert.Equal(1, theme.ProgValue2);
            // A losing settlement after the winning jump does not match and is refused.
            Assert.Equal("Battle_NotMatch", Error(Cmd("""TohnoTowerSettlement {"id":4111,"no":1,"isWin":false,"isJump":true}""")));

            // 三星（B 的三位）通关后可扫荡：第一次 10 钻，得扫荡表的奖励
            string wipe = """CMD_THEME_TOHNOTOWER_WIPE {"id":4111,"no":1}""";
            // The sweep stays closed until the level has been cleared with three stars.
            Assert.Equal("Theme_TohnoTower_NoSweep", Error(Cmd(wipe)));
            // Each settlement needs a fresh battle and a jump with its seed.
            Cmd(jump + Cmd(battle).QueryLong("seed") + "}");
            Assert.Equal(300, Cmd("""TohnoTowerSettlement {"id":4111,"no":1,"isWin":true,"isJump":true,"B":7}""").QueryData("bonus").QueryData("1001").QueryInt("Num"));
            int diamond = role.GetItemNum(1002), gold = role.GetItemNum(1001);
            Assert.Null(Error(Cmd(wipe)));
            // The sweep costs 10 of item 1002 and pays the same 300 of item 1001.
            Assert.Equal((diamond - 10, gold + 300), (role.GetItemNum(1002), role.GetItemNum(1001)));
        }

        [Fact]
        public void BossRisePlayFightsTheStageBossAndTheBalanceScoresItsDamage()
        {
            BossRiseBattle theme = Open<BossRiseBattle>(out Role role, 4101);
            Assert.NotNull(Run(Themes.CMD_BOSS_RISE_PLAY(role, new DData("id", 4101))).QueryData("resultDb"));
            DData reply = Run(Themes.CMD_BOSS_RISE_BALANCE_GAME(role, new DData("id", 4101, "isJump", true)));
            Assert.True(reply.QueryLong("p2") > 0);
            // ProgValue is p2 divided by 200000 in whole numbers; for example, p2 of 450000 gives
            // 2.
            Assert.Equal(reply.QueryLong("p2") / 200000, theme.ProgValue);
        }

        [Fact]
        public void BossRelayStartsWithItsThemeTeamsJumpsAndBalancesTheDamage()
        {
            BossRelayBattle theme = Open<BossRelayBattle>(out Role role, 4102);
            long seed = Run(Themes.CMD_THEME_BOSS_RELAY_START(role, new DData("id", 4102))).QueryLong("seed");
            // The jump and the balance name the theme with the "theme" key, while the start uses
            // "id".
            DData jump = Run(Themes.CMD_THEME_BOSS_RELAY_JUMP(role, new DData("theme", 4102, "seed", seed))).QueryData("resultDb");
            Assert.Null(Error(Run(Themes.CMD_THEME_BOSS_RELAY_BALANCE(role, new DData("theme", 4102, "isWin", jump.QueryBoolean("iswin"), "isJump", true)))));
            Assert.Equal(1, theme.JoinTimes);
            // One balanced relay counts one join and records positive progress.
            Assert.True(theme.ProgValue > 0);
        }

        [Fact]
        public void BossRelayBalancedWithoutASkipRecordsTheDamageTheBattleServerComputes()
        {
            BossRelayBattle theme = Open<BossRelayBattle>(out Role role, 4102);
            long seed = Run(Themes.CMD_THEME_BOSS_RELAY_START(role, new DData("id", 4102))).QueryLong("seed");
            // 跳过时战斗服按同一种子与队伍算出的伤害，就是不跳过的结算再请战斗服算的伤害
            bool win = Run(Themes.CMD_THEME_BOSS_RELAY_JUMP(role, new DData("theme", 4102, "seed", seed))).QueryData("resultDb").QueryBoolean("iswin");
            // Reads the damage that the jump stored in the role's BossRelay battle data, before
            // the balance, so it can be compared with the value the balance records.
            long damage = role.Player.GetBattleDb(BattleType.BossRelay).QueryLong("checkDamage");
            Assert.Null(Error(Run(Themes.CMD_THEME_BOSS_RELAY_BALANCE(role, new DData("theme", 4102, "isWin", win)))));
            Assert.True(damage > 0);
            Assert.Equal(damage, theme.LongProgValue2);
        }
    }
}
