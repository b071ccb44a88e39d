/*
 * Covers the role economy directly: bonus delivery and its one-time export, cost checks, boxes and
 * bag capacity, draw guards and weighted selection, and mail posting. Each test calls NewRole,
 * which starts the program and logs in an account named with a generated id, so each test gets its
 * own role.
 */
using System.Collections.Generic;
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class EconomyTests
    {
        private static Role NewRole()
        {
            Program.Start();
            Program.Execute("login eco" + IdGenerater.GenerateId());
            return Program.Current.Role;
        }

        [Fact]
        public void BonusGoesToBagOrCurrencyAndIsExportedOnce()
        {
            Role role = NewRole();
            // Item 1002 is the diamond and 1001 the gold; the starting balances are recorded
            // because new roles begin with some of both.
            long diamond = role.GetItemNum(1002), gold = role.GetItemNum(1001);
            role.GiveBonus(1239, 20, "test");
            role.GiveBonus(ItemType.Diamond, 50, "test");
            role.GiveBonus(1001, 10, "test", RoleBonusSystem.SilentMagic);

            Assert.Equal(20, role.GetItemNum(1239));
            Assert.Equal(diamond + 50, role.GetItemNum(1002));
            Assert.Equal(gold + 10, role.GetItemNum(1001));
            DData bonus = role.ExportBonus();
            // The export lists the bag item and the diamond, but not the gold given with
            // SilentMagic. Exporting clears the pending bonus, so a second export is empty.
            Assert.Equal(new[] { "1002", "1239" }, bonus.Keys.OrderBy(k => k));
            Assert.Equal(20, bonus.QueryData("1239").QueryInt("Num"));
            Assert.Empty(role.ExportBonus());
        }

        [Fact]
        public void CostsAreCheckedAndAShortCostChangesNothing()
        {
            Role role = NewRole();
            // Spends every diamond first so the diamond balance starts from a known 0.
            role.Player.UseDiamond((int)role.Profile.Diamond, "test");
            Assert.False(role.CheckCost(1263, 1));
            role.GiveBonus(1263, 2, "test");
            role.GiveBonus(1002, 30, "test");
            Assert.False(role.CheckCost(1263, 3));
            Assert.True(role.CheckDiamond(30));

            // Both costs are one unit short (3 of 2 items, 31 of 30 diamonds), and the asserts
            // expect nothing to be deducted.
            role.CostItem(1263, 3, "test");
            role.UseDiamond(31, "test");
            Assert.Equal(2, role.GetItemNum(1263));
            Assert.Equal(30, role.Profile.Diamond);

            // Spending the exact amount removes the item key from Items and brings diamonds down
            // to 0.
            role.CostItem(1263, 2, "test");
            role.CostItem(1002, 30, "test");
            Assert.False(role.Items.Contains("1263"));
            Assert.Equal(0, role.Profile.Diamond);
        }

        [Fact]
        public void BoxesGiveAllOrOneItemAndStopWhenTheBagIsFull()
        {
            Role role = NewRole();
            role.Player.UseGold((int)role.Profile.Gold, "test");
            // Box 2001 opened twice yields 2000 gold in total and 100 diamonds reported in the
            // gift map.
            Assert.Equal(2, role.UseBox(2001, 2, "test", out Dictionary<int, int> gift));
            Assert.Equal(2000, role.GetItemNum(1001));
            Assert.Equal(100, gift[1002]);

            Assert.Equal(10, role.UseBox(2002, 10, "test", out Dictionary<int, int> random));
            // Each 2002 box gives either 500 gold or 20 of item 1239; for example, 6 gold boxes
            // and 4 item boxes give 3000/500 + 80/20 = 10. The gift values must add up to the gold
            // plus items gained.
            Assert.Equal(10, (role.GetItemNum(1001) - 2000) / 500 + role.GetItemNum(1239) / 20);
            Assert.Equal(random.Values.Sum(), role.GetItemNum(1001) - 2000 + role.GetItemNum(1239));

            // Fills the bag with distinct new ids until the used space reaches BagSpace.
            for (int i = role.GetUsedSpace(); i < RoleItemSystem.BagSpace; i++)
            {
                role.AddItem(90000 + i, 1, "test");
            }
            // With the bag full, this UseBox call opens no boxes. A new item is refused with
            // Bag_Full, while more of an id already in the bag passes.
            Assert.Equal(0, role.UseBox(2003, 3, "test", out _, 0, true));
            Assert.Equal("Bag_Full", role.CheckBonus(1052, 1));
            Assert.Null(role.CheckBonus(90000 + RoleItemSystem.BagSpace - 1, 1));
        }

        [Fact]
        public void PreDrawKeepsTheOrangeAndSpecialGuards()
        {
            NewRole();
            DrawHelper helper = SingleComponent<DrawHelper>.Instance;
            int[] cards = new int[2];
            ExDrawType[] exTypes = new ExDrawType[2];

            // With the first counter at 19 against 20, the pre-draw puts Orange into slot 0 and
            // reports GuardNormal 1.
            DrawParam param = new DrawParam(19, 20, 0, 120, 0);
            DrawResult result = helper.PreDraw(ref param, cards, exTypes, DrawType.Normal, RandomX.Get(1));
            Assert.Equal((int)Quality.Orange, cards[0]);
            Assert.Equal(1, result.GuardNormal);

            // With 118 against 120 and special id 777, a theme draw places 777 in slot 1, reports
            // GuardSpecial 2 and resets SpecialTimes through the ref parameter.
            param = new DrawParam(0, 20, 118, 120, 777);
            result = helper.PreDraw(ref param, cards, exTypes, DrawType.Theme, RandomX.Get(1));
            Assert.Equal(777, cards[1]);
            Assert.Equal(2, result.GuardSpecial);
            Assert.Equal(0, param.SpecialTimes);
        }

        [Fact]
        public void DrawSelectionFollowsWeightsTypesAndRepeats()
        {
            Role role = NewRole();
            DrawHelper helper = SingleComponent<DrawHelper>.Instance;
            List<int> pool = helper.Configs.Values.First(p => p.Count >= 2);
            int first = pool[0], second = pool[1];
            Dictionary<int, int> weights = new Dictionary<int, int> { { first, 100 }, { second, 0 } };
            RandomX random = RandomX.Get(7);

            for (int i = 0; i < 20; i++)
            {
                // A weight of 0 is never chosen, so over 20 picks the 100-weight card always wins.
                Assert.Equal(first, helper.Select(role.Player, pool, null, weights, ExDrawType.All, random));
            }
            // Excluding the first card and giving the second an extra weight of 5 makes the second
            // the pick; passing the first card in the third argument makes Select return 0.
            Assert.Equal(second, helper.Select(role.Player, pool, null, weights, ExDrawType.All, random, new[] { first }, new Dictionary<int, int> { { second, 5 } }));
            Assert.Equal(0, helper.Select(role.Player, pool, new Dictionary<int, int> { { first, 100 } }, weights, ExDrawType.All, random));
            // Every id in every draw pool must be a hero.
            foreach (int id in helper.Configs.Values.SelectMany(p => p))
            {
                Assert.True(UnitConfigCategory.Instance.Get(id).IsHero);
            }
        }

        [Fact]
        public void ADrawWithNoHeroToGiveEndsAndSoulStonesSpendOnlyWhatTheyDraw()
        {
            Role role = NewRole();
            // 英雄都下架时卡池抽不出英雄：这一抽照样结束，卡为 0
            List<UnitConfig> heroes = UnitConfigCategory.Instance.Values.Where(c => c.IsHero && !c.Disable).ToList();
            heroes.ForEach(c => c.Disable = true);
            try
            {
                DrawParam param = new DrawParam(0, 20, 0, 120, 0);
                Assert.Equal(new[] { 0 }, role.TryDraw(DrawType.Normal, 1, ref param, "test").QueryIntArray("cards"));
            }
            finally
            {
                // Heroes are re-enabled in finally, because the configs are shared and other tests
                // depend on them.
                heroes.ForEach(c => c.Disable = false);
            }

            // 蓝色魂石 10 个一抽：用 15 个抽一次，扣 10 个，留 5 个
            role.GiveBonus(1701, 15, "test");
            // UseItem returns null on success, and the draw adds exactly one unit 3005.
            Assert.Null(role.Player.UseItem(1701, 15));
            Assert.Equal(5, role.GetItemNum(1701));
            Assert.Single(role.Player.GetUnitList(3005));
        }

        [Fact]
        public void MailIsPostedIntoTheRolesMailbox()
        {
            Role role = NewRole();
            // Posting with an attachment to a real role's guid succeeds; posting to an id with no
            // role returns false and no mail is created.
            Assert.True(Mail.Personal.Create("t", "c").SetAttach(BonusInfo.Export(new[] { 1002, 200 }), "test").Post(role.Guid));
            Assert.False(Mail.Personal.Create("t", "c").Post(999L.UID()));

            Mail mail = role.Mails.Values.Single();
            Assert.Equal(200, mail.Attach[0].QueryInt("Num"));
        }
    }
}
