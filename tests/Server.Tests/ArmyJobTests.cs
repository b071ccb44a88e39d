/*
 * Checks a player's army features against a player logged in through the command program:
 * awakening and rebirth refunds, quality rollback, teams, stacked parts, collections, holy items
 * and equipment. Each test logs in with its own account name, changes the player directly or sends
 * command lines, and compares unit, equipment and item counts before and after. A command returns
 * an ETTask<DData>, and Run drives it to completion on the test thread. Player methods such as
 * RebirthUnit and RollbackUnitQuality give null on success and an error key on refusal; command
 * replies carry that key under msg.
 */
using System.Collections.Generic;
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class ArmyJobTests
    {
        private static DData Run(string line) => Run(Program.Execute(line));

        /// <summary>
        /// Loops until the task has completed, calling Game.EventSystem.Update each pass so that
        /// work the command awaits can move on, then reads the result; a task that never completes
        /// keeps this loop spinning.
        /// </summary>
        private static DData Run(ETTask<DData> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        private static Player Login(string account)
        {
            // Program.Start runs before each login; the player returned is Program.Current once
            // the login command's task has completed.
            Program.Start();
            Run($"login {account}");
            return Program.Current;
        }

        private static UnitEns AddHero(Player player, int unitId, int quality = 0)
        {
            // The hero just added is taken to be the last iid that GetUnitList gives for that unit
            // id, which holds only if the list keeps the order in which units were added.
            player.AddUnit(unitId, "测试", 0, quality);
            List<long> list = player.GetUnitList(unitId);
            return player.GetUnit(list[list.Count - 1]);
        }

        [Fact]
        public void AwakenBackRefundsEveryLevelForBackStones()
        {
            Player player = Login("army_awaken");
            UnitEns hero = AddHero(player, 3001);
            hero.Awaken = 2;
            player.Role.GiveBonus(1263, 4, "测试");
            // Four 1263 are given and none are left afterwards, which pins the cost of undoing two
            // awaken levels at four; 1239 is read now so the refund of 300 can be checked.
            long dust = player.GetItemNum(1239);

            DData reply = Run($"cmd 2034 {{\"iid\":{hero.IID}}}");

            Assert.True(reply.ContainsKey("bonus"));
            Assert.Equal(0, hero.Awaken);
            Assert.Equal(0, player.GetItemNum(1263));
            Assert.Equal(dust + 300, player.GetItemNum(1239));
            // 第 1 级要的英雄与它同品质，退本体；第 2 级要红色英雄，直接给一个红色的同名英雄
            Assert.Equal(3, player.GetUnitList(3001).Count);

            // With no 1263 left, undoing one level is refused with NotEnough_Diamond and Awaken
            // stays at 1.
            hero.Awaken = 1;
            Assert.Equal("NotEnough_Diamond", Run($"cmd 2034 {{\"iid\":{hero.IID}}}").QueryString("msg"));
            Assert.Equal(1, hero.Awaken);
        }

        [Fact]
        public void RebirthRefundsLevelsAndUnequips()
        {
            Player player = Login("army_rebirth");
            UnitEns hero = AddHero(player, 3001);
            hero.Level = 4;
            // GetBagEquip gives null when no copy is held (as after the compose below), so ?. and
            // ?? count that case as 0.
            int bag = player.GetBagEquip(5101)?.Amount ?? 0;
            player.Role.AddBagEquip(5101, false);
            EquipEns bagEquip = player.GetBagEquip(5101);
            player.TakeOnEquip(hero, bagEquip);
            Assert.NotEqual(0, hero.GetEquip(EquipType.Weapon));
            // Putting the equipment on takes the copy just added out of the bag, so the count is
            // back where it started.
            Assert.Equal(bag, player.GetBagEquip(5101)?.Amount ?? 0);
            long gold = player.GetItemNum(1001);

            // A null result means the rebirth went through: level 4 back to 1 refunds 700 gold and
            // returns the weapon to the bag.
            Assert.Null(player.RebirthUnit(hero.IID, true, true));

            Assert.Equal(1, hero.Level);
            Assert.Equal(gold + 700, player.GetItemNum(1001));
            Assert.Equal(0, hero.GetEquip(EquipType.Weapon));
            Assert.Equal(bag + 1, player.GetBagEquip(5101).Amount);
        }

        [Fact]
        public void QualityRollbackNeedsDiamondAndGivesCopiesBack()
        {
            Player player = Login("army_rollback");
            UnitEns red = AddHero(player, 3001, (int)Quality.Red);
            // A red hero cannot be rolled back, so the call refuses with Data_Error.
            Assert.Equal("Data_Error", player.RollbackUnitQuality(red.IID));

            UnitEns diamond = AddHero(player, 3001, (int)Quality.Diamond);
            long dust = player.GetItemNum(1239);
            Assert.Null(player.RollbackUnitQuality(diamond.IID));

            Assert.Null(player.GetUnit(diamond.IID));
            Assert.Equal(dust + 500, player.GetItemNum(1239));
            // The red count includes the red hero added at the start of this test as well as the
            // copies the rollback gave back.
            Assert.Equal(3, player.GetUnitList(3001).FindAll(iid => player.GetUnit(iid).Quality == (int)Quality.Red).Count);

            // 回退花费 2 个回退石、还退一个红色种族升品道具（道具表里没有）：先拒绝，不扣不删；去掉后扣足 2 个
            UnitRollbackConfig config = UnitRollbackConfigCategory.Instance.GetConfig(3001, (int)Quality.Diamond);
            UnitEns costly = AddHero(player, 3001, (int)Quality.Diamond);
            player.Role.GiveBonus(1263, 3, "测试");
            (config.RollbackCost, config.Race) = (2, new[] { (int)Quality.Red, 1 });
            try
            {
                Assert.Equal("Data_Error", player.RollbackUnitQuality(costly.IID, true));
                Assert.NotNull(player.GetUnit(costly.IID));
                Assert.Equal(3, player.GetItemNum(1263));
                config.Race = new int[0];
                Assert.Null(player.RollbackUnitQuality(costly.IID, true));
                Assert.Equal(1, player.GetItemNum(1263));
            }
            finally
            {
                (config.RollbackCost, config.Race) = (1, new int[0]);
            }
        }

        [Fact]
        public void NewRoleStandsItsUnitsInTheMainTeamAndHasTheTeamsBattlesRead()
        {
            Player player = Login("army_new" + IdGenerater.GenerateId());
            // OrderBy keeps the check independent of the order in which the dictionary returns its
            // slots.
            Assert.Equal(new[] { 101, 102 }, player.GetTeam(TeamType.MainPVE).IID2Slot.Values.OrderBy(s => s).ToArray());
            Assert.Contains(player.GetTeam(TeamType.MainPVE).IID2Slot.Keys, iid => player.GetUnit(iid).IsHero());
            foreach (int no in new[] { 7, 17, 18, 21, 24, 28 })
            {
                Assert.Equal(2, player.GetTeam(no).IID2Slot.Count);
            }
            Assert.Null(player.GetTeam(TeamType.Maze));
        }

        [Fact]
        public void TeamsFollowUnitsAndExportSlots()
        {
            Player player = Login("army_team");
            UnitEns a = AddHero(player, 3001);
            UnitEns b = AddHero(player, 3002);
            TeamEns team = player.GetTeam(TeamType.MainPVE);
            team.IID2Slot.Clear();
            team.UnitUp(101, a);
            team.UnitUp(101, b);
            // IID2Slot is keyed by iid, so moving a to 201 replaces a's entry instead of adding a
            // second one, and b keeps 101.
            team.UnitUp(201, a);
            Assert.Equal(new Dictionary<long, int> { { b.IID, 101 }, { a.IID, 201 } }, team.IID2Slot);
            TeamEns copy = player.Role.Teams.CopyFromPve(8, true);
            Assert.Equal(1, copy.LinkTeam);

            // The GodFallA team's exported SlotInfos list 101 and 201 in that order, with b's unit
            // id 3002 first, which matches the main team set up above.
            List<DData> slots = player.GetTeamDb(TeamType.GodFallA).QueryData("team").QueryDataList("SlotInfos");
            Assert.Equal(new[] { 101, 201 }, slots.ConvertAll(s => s.QueryInt("Slot")));
            Assert.Equal(3002, slots[0].QueryInt("UnitId"));

            player.RemoveUnit(a.IID, "测试");
            Assert.False(team.HasUnit(a.IID));
        }

        [Fact]
        public void PartsStackByQualityAndHeroesDoNot()
        {
            Player player = Login("army_parts");
            long first = player.AddPart(3101, "测试", 0, 2);
            // The same part at the same quality stacks onto the first entry (2 + 3 gives Num 5),
            // while a different quality opens a new entry.
            Assert.Equal(first, player.AddPart(3101, "测试", 0, 3));
            Assert.Equal(5, player.GetUnit(first).Num);
            Assert.NotEqual(first, player.AddPart(3101, "测试", (int)Quality.Orange, 1));

            // Heroes do not stack: adding two of 3001 makes two separate units and records the
            // gain under GainedUnitKey.
            player.Role.AddUnit(3001, 2, "测试");
            Assert.Equal(2, player.GetUnitList(3001).Count);
            Assert.True(player.HasRecord((int)TimelessType.GainedUnitKey, 3001));
        }

        [Fact]
        public void CollectionsActivateThenStarUpIntoProfit()
        {
            Player player = Login("army_collect");
            player.SetUnlock(7, true);
            Assert.True(player.Role.AddCollection(701, 1, "测试", 0));
            // The third argument is a precision of 3 decimal places; it is needed because
            // flt_value is a float, and 0.1f widened to double is not exactly 0.1.
            Assert.Equal(0.1, player.GetProfit("GoldGain").flt_value, 3);
            // Five more copies of 701 take it to star 3 and raise GoldGain from 0.1 to 0.25.
            player.Role.AddCollection(701, 5, "测试", 0);
            Assert.Equal(3, player.Collections.Get(701).Star);
            Assert.Equal(0.25, player.GetProfit("GoldGain").flt_value, 3);
            Assert.Equal(50, player.Profile.CollectValue);

            player.Role.AddCollection(702, 1, "测试", 0);
            Assert.Equal(1, player.Profile.GetCollectionGroupLevel(1));
        }

        [Fact]
        public void HolyItemUpgradeChargesEachLevelAndRollbackRefunds()
        {
            Player player = Login("army_holy");
            player.Role.HolyItems.SetHolyItemLevel(3001, 0);
            player.Role.GiveBonus(1239, 35, "测试");
            long dust = player.GetItemNum(1239);

            // The refused three-level upgrade must charge nothing, because the two-level upgrade
            // after it is checked against the count read before both calls (dust - 30).
            Assert.Equal((false, "HolyItem_UpgradeItem_Deficiency"), player.HolyItemUpgrade(3001, 3));
            // The (string)null cast gives the tuple a string element, so it compares with the
            // method's (bool, string) result.
            Assert.Equal((true, (string)null), player.HolyItemUpgrade(3001, 2));
            Assert.Equal(2, player.GetHolyItem(3001).Level);
            Assert.Equal(dust - 30, player.GetItemNum(1239));

            // A rollback removes the holy item altogether, so GetHolyItem gives null rather than
            // level 0, and all 30 are refunded.
            Assert.Null(player.RollbackHolyItem(3001));
            Assert.Null(player.GetHolyItem(3001));
            Assert.Equal(dust, player.GetItemNum(1239));
        }

        [Fact]
        public void EquipTakeOnComposeAndDecompose()
        {
            Player player = Login("army_equip");
            UnitEns hero = AddHero(player, 3001);

            DData on = Run(EquipEnsExtension.CMD_EQUIP_TAKEON(player, new DData("uid", hero.IID, "eid", 5101L)));
            Assert.Equal(new List<int> { 910001 }, on.Query<List<int>>("s"));
            Assert.Equal(3, player.GetBagEquip(5101).Amount);
            // Uid 1 is not one of the player's units, so the command answers Unit_NoFound.
            Assert.Equal("Unit_NoFound", Run(EquipEnsExtension.CMD_EQUIP_TAKEON(player, new DData("uid", 1L, "eid", 5101L))).QueryString("msg"));

            // Composing one 5102 uses up the 3 copies of 5101 left in the bag, so a second compose
            // fails with NotEnough_Item.
            Run(EquipEnsExtension.CMD_EQUIP_COMPOSE(player, new DData("item", 5102, "amount", 1)));
            Assert.Null(player.GetBagEquip(5101));
            Assert.Equal(1, player.GetBagEquip(5102).Amount);
            Assert.Equal("NotEnough_Item", Run(EquipEnsExtension.CMD_EQUIP_COMPOSE(player, new DData("item", 5102, "amount", 1))).QueryString("msg"));

            // Taking the weapon off puts one 5101 back in the bag; decomposing that copy empties
            // the bag entry and gives 2 of 1306.
            Run(EquipEnsExtension.CMD_EQUIP_TAKEOFF(player, new DData("uid", hero.IID, "eid", hero.GetEquip(EquipType.Weapon))));
            long mats = player.GetItemNum(1306);
            Run(EquipEnsExtension.CMD_EQUIP_DECOMPOSE(player, new DData("iid", 5101L)));
            Assert.Null(player.GetBagEquip(5101));
            Assert.Equal(mats + 2, player.GetItemNum(1306));
        }

        [Fact]
        public void StarUpSpendsChipsAndRaisesTheAwakeLimit()
        {
            Player player = Login("army_star");
            EquipEns equip = player.GetBagEquip(5101);
            equip.Awake = 1;
            // Commands can be named in the line, as here, or given by number, as with 2034 above;
            // at star 0, Awake 1 is already at the limit.
            Assert.Equal("Equip_Awake_LimitLevel", Run("cmd CMD_EQUIP_AWAKE {\"e\":5101,\"items\":{\"1306\":5}}").QueryString("msg"));
            // Costing all but 4 chips leaves one too few for the star-up; adding one makes 5, and
            // the star-up spends all 5, leaving 0.
            player.CostItem(15101, (int)player.GetItemNum(15101) - 4, "测试");
            Assert.Equal("NotEnough_Item", Run("cmd CMD_EQUIP_STARUP {\"e\":5101}").QueryString("msg"));

            player.GiveBonus(15101, 1, "测试");
            Assert.True(Run("cmd CMD_EQUIP_STARUP {\"e\":5101}").IsSuccess());
            Assert.Equal((1, 0L), (equip.Star, player.GetItemNum(15101)));
            Run("cmd CMD_EQUIP_AWAKE {\"e\":5101,\"items\":{\"1306\":5}}");
            Assert.Equal(2, equip.Awake);
        }

        [Fact]
        public void StrengthSpendsAnEquipmentMaterial()
        {
            Player player = Login("army_strength");
            player.Role.AddBagEquip(5102, false);
            long gold = player.GetItemNum(1001);

            // The one 5101 named in items is spent as material along with 10 gold, leaving 3
            // copies, and 5102 reaches level 1.
            Assert.True(Run("cmd CMD_EQUIP_STRENGTH {\"e\":5102,\"items\":{\"5101\":1}}").IsSuccess());
            Assert.Equal(3, player.GetBagEquip(5101).Amount);
            Assert.Equal(gold - 10, player.GetItemNum(1001));
            Assert.Equal(1, player.GetBagEquip(5102).Level);
        }
    }
}
