/*
 * Integration tests that drive the server through Program.Execute command strings and pump the
 * event system until each async task completes. They check that stage battles take their enemies
 * from chapter and level, that the carnival dungeon battle takes its level from the player's
 * stored choice, that arena battles get the arena field, that logout closes an open hook battle,
 * and that the battle_test GM command writes one CSV row per simulated battle.
 */
using System.IO;
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class BattleFieldTests
    {
        /// <summary>
        /// Blocks the test thread, calling Game.EventSystem.Update until the task completes; a task
        /// that never completes hangs the test.
        /// </summary>
        private static DData Run(ETTask<DData> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        /// <summary>
        /// Enemy unit ids in the order of the enemy damage statistics in the result's logDb.stat.
        /// </summary>
        private static int[] Enemies(DData result) => result.QueryData("logDb").QueryData("stat").QueryList<DamageInfo>("enemy").Select(i => i.UnitId).ToArray();

        private static DData Stage(int cpt, int lv, string slots)
        {
            // Command 8001 with seed 7; the enemy team carries only TeamType 998, and the fill
            // object's chapter and level decide which monsters appear, as the Enemies checks show.
            // Doubled braces are literal braces in the interpolated string.
            return Run(Program.Execute($"server 8001 {{\"type\":1,\"seed\":7,\"team\":{{\"team\":{{\"SlotInfos\":[{slots}]}}}},\"fill\":{{\"cpt\":{cpt},\"lv\":{lv}}},\"eteam\":{{\"team\":{{\"TeamType\":998}}}}}}"));
        }

        [Fact]
        public void StageBattleFightsTheMonstersOfItsLevelAndTheStrongerTeamWins()
        {
            Program.Start();
            string weak = "{\"Slot\":101,\"UnitId\":6001,\"Level\":1}";
            string strong = "{\"Slot\":101,\"UnitId\":6001,\"Level\":10},{\"Slot\":102,\"UnitId\":6002,\"Level\":10}";

            DData lose = Stage(1, 1, weak);
            DData win = Stage(1, 1, strong);

            Assert.Equal(new[] { 6005, 6003 }, Enemies(win));
            Assert.False(lose.QueryBoolean("iswin"));
            Assert.True(win.QueryBoolean("iswin"));
            Assert.Equal(new[] { 6001, 6002, 6004 }, Enemies(Stage(1, 3, strong)));
            // A chapter and level with no stage data fail with Battle_Error.
            Assert.Equal("Battle_Error", Stage(9, 9, strong).QueryString("msg"));
        }

        [Fact]
        public void CarnivalDungeonBattleIsCheckedAgainstItsLevelEnemies()
        {
            Program.Start();
            // A fresh account name per run keeps state from earlier tests out; Program.Current is
            // then that player.
            Run(Program.Execute("login field_" + IdGenerater.GenerateId()));
            Player player = Program.Current;
            player.Role.AddUnit(3001, 1, "test");
            UnitEns knight = player.Role.UnitContainer.Values.First(u => u.UnitId == 3001);
            knight.Level = 10;
            player.Role.Team.UnitUp(101, knight);

            // The command stores dungeon 4122, level 0, on the player; QueryBattle gets empty
            // args, so the enemies come from that stored choice.
            Run(Program.Execute("cmd CMD_CARNIVAL_DUNGEON_BATTLE {\"id\":4122,\"no\":0}"));
            DData weak = Run(BattleHelper.QueryBattle(BattleType.CarnivalDungeon, player, new DData(), BattleCheckKind.Battle));
            // 第 1 关要先打到
            player.Role.GetTheme(4122).ProgValue2 = 1;
            Run(Program.Execute("cmd CMD_CARNIVAL_DUNGEON_BATTLE {\"id\":4122,\"no\":1}"));
            DData strong = Run(BattleHelper.QueryBattle(BattleType.CarnivalDungeon, player, new DData(), BattleCheckKind.Battle));

            // Level 1 fields the monsters of stage 1-3 and level 0 those of stage 1-1, so the lone
            // level 10 knight wins only the latter.
            Assert.Equal(new[] { 6001, 6002, 6004 }, Enemies(strong));
            Assert.False(strong.QueryBoolean("iswin"));
            Assert.Equal(new[] { 6005, 6003 }, Enemies(weak));
            Assert.True(weak.QueryBoolean("iswin"));
        }

        [Fact]
        public void ArenaBattlesGetTheArenaFieldAndHookBattlesFinishOnLogout()
        {
            Program.Start();
            BaseBattleField arena = BattleServerComponent.Instance.BattleMgr.CreateBattle(BattleType.Arena);
            arena.FillData(DData.FromJson("{\"seed\":1,\"team\":{\"team\":{\"SlotInfos\":[{\"Slot\":101,\"UnitId\":6001,\"Level\":1}]}}}"));
            // EnterBattle is started and not awaited; the checks run right after.
            arena.EnterBattle(0, true).Coroutine();
            Assert.IsType<ArenaBattleField>(arena);
            Assert.Equal(180, arena.BattleTime);
            Assert.Equal(arena.BattleId, arena.BattleInfo.Other.QueryLong("ArenaId"));
            Assert.IsType<PlayerBattleField>(BattleServerComponent.Instance.BattleMgr.CreateBattle(BattleType.Normal));

            Run(Program.Execute("login field_" + IdGenerater.GenerateId()));
            HookBattleEns hook = Program.Current.Role.HookBattles.TryGet((int)BattleType.Explore);
            // Backdates the open hook battle by 100; logout must close it, zeroing BeginTime and
            // leaving LastDuration at least 100.
            hook.BeginTime = DateMgr.Game.Now - 100;
            Run(Program.Execute("logout"));
            Assert.Equal(0, hook.BeginTime);
            Assert.True(hook.LastDuration >= 100);
        }

        [Fact]
        public void HarnessWritesOneRowPerSimulatedBattleAndRefusesLevelsBeyondItsConfig()
        {
            Program.Start();
            // Old output of the same mode and level is deleted first so the file count below
            // covers this run only.
            string[] before = Directory.GetFiles(".", "e:*Normal_Lv2_*");
            foreach (string file in before)
            {
                File.Delete(file);
            }

            Assert.True(Run(Program.Execute("gm battle_test {\"mode\":\"normal\",\"lv\":2}")).IsSuccess());
            string[] files = Directory.GetFiles(".", "e:*Normal_Lv2_*");
            Assert.Equal(2, files.Length);
            string[] lines = File.ReadAllLines(files[0]);
            foreach (string file in files)
            {
                File.Delete(file);
            }
            // 养成档 2 的队伍连胜主线第 1 章三关，每场战斗一行
            Assert.StartsWith("Id,Chapter,BLevel,IsWin,", lines[0]);
            // Keeps columns 3 and 4 (BLevel, IsWin) of each data row after the header.
            Assert.Equal(new[] { "1,True", "2,True", "3,True" }, lines.Skip(1).Select(l => string.Join(",", l.Split(',').Skip(2).Take(2))).ToArray());
            Assert.Equal(lines[0].Split(',').Length, lines[1].Split(',').Length);

            Assert.True(Run(Program.Execute("gm battle_test {\"mode\":\"normal\",\"lv\":3}")).IsSuccess());
            // Level 3 is beyond the harness config: the command still succeeds but writes no file.
            Assert.Empty(Directory.GetFiles(".", "e:*Normal_Lv3_*"));
            Assert.Equal("Args_Error", Run(Program.Execute("gm battle_test {\"mode\":\"fly\"}")).QueryString("msg"));

            // 先锋有两种可选（6006 或 6007）：进攻方两种阵容打同一对手组合的结果都留在该组合的文件里
            HeroBattleTestUnitConfig third = HeroBattleTestUnitConfigCategory.Instance.Get(3);
            foreach (string file in Directory.GetFiles(".", "e:*Pvp_Lv2_*"))
            {
                File.Delete(file);
            }
            try
            {
                // ChargerId is changed on the shared config object and reset to 0 in finally so
                // later tests see it unchanged.
                third.ChargerId = 6007;
                Assert.True(Run(Program.Execute("gm battle_test {\"mode\":\"pvp\",\"lv\":2}")).IsSuccess());
            }
            finally
            {
                third.ChargerId = 0;
            }
            string[] pvp = File.ReadAllLines(Directory.GetFiles(".", "e:*Pvp_Lv2_0_0_*").Single());
            foreach (string file in Directory.GetFiles(".", "e:*Pvp_Lv2_*"))
            {
                File.Delete(file);
            }
            Assert.Equal(5, pvp.Length);
            // Header plus four rows; column 6 holds the attacking lineup, two battles with each
            // vanguard.
            Assert.Equal(new[] { "3002 6006 ", "3002 6006 ", "3002 6007 ", "3002 6007 " }, pvp.Skip(1).Select(l => l.Split(',')[5]).ToArray());
        }
    }
}
