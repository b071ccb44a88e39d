/*
 * Tests for the theme commands, run in-process against the game server. Run pumps
 * Game.EventSystem.Update until an ETTask finishes, so async handlers complete on the test thread.
 * Some tests call ThemeComponent handlers directly; others send text lines through
 * Program.Execute, with Cmd adding the "cmd " prefix. Error pulls the message key out of a failed
 * reply, so each refusal is asserted by its key, and each success by IsSuccess plus the change it
 * made to the role.
 */
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class ThemeTests
    {
        /// <summary>
        /// Spins the event loop with no timeout: a task that never completes keeps the test
        /// looping.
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
        /// Calls Program.Start before each login, so a test that needs two roles alive at once logs
        /// the second one in with Program.Execute directly instead.
        /// </summary>
        private static Role Login(string account)
        {
            Program.Start();
            Run(Program.Execute($"login {account}"));
            return Program.Current.Role;
        }

        /// <summary>
        /// Reads the key stored under ErrType.MsgKey, the value the asserts compare with keys such
        /// as "Activity_NoBonus".
        /// </summary>
        private static string Error(DData reply) => reply.QueryString(ErrType.MsgKey);

        /// <summary>
        /// Sends the command through the same text path as the "cmd" console line, e.g.
        /// Cmd("CMD_THEME_RANK_THUMB {\"id\":4205}").
        /// </summary>
        private static DData Cmd(string line) => Run(Program.Execute("cmd " + line));

        [Fact]
        public void EnterWorldJoinsOpenThemesAndDropsClosedOrOldOnes()
        {
            Role role = Login("theme_sync");
            // On first login the account holds themes 1001 and 1002, each as its own subclass, and
            // no theme 1003.
            Assert.IsType<ThemeCommon>(role.GetTheme(1001));
            Assert.IsType<ThemeVip>(role.GetTheme(1002));
            Assert.Null(role.GetTheme(1003));

            // Injects theme 1003 by hand and tampers with 1001, so the next login shows what
            // entering the world does with each.
            role.Themes.New("1003", new DData("StartTime", 1577808000, "EndTime", 1580486400));
            role.GetTheme(1001).StartTime = 1;
            role.GetTheme(1001).ProgValue = 7;
            // After this second login, 1003 is removed, and 1001 has ProgValue 0 and StartTime
            // 1577808000 again instead of 7 and 1.
            role = Login("theme_sync");
            Assert.Null(role.GetTheme(1003));
            Assert.Equal(0, role.GetTheme(1001).ProgValue);
            Assert.Equal(1577808000, role.GetTheme(1001).StartTime);
        }

        [Fact]
        public void ProgressBonusTiersAndTasksAreClaimedInOrderOnce()
        {
            Role role = Login("theme_bonus");
            ThemeComponent themes = SingleComponent<ThemeComponent>.Instance;
            // With no progress yet, a claim that gives no tier number finds nothing to pay.
            Assert.Equal("Activity_NoBonus", Error(Run(themes.CMD_THEME_BONUS(role, new DData("id", 1001)))));

            role.AddThemeProg(ThemeType.StarHarbor, 12);
            long gold = role.Profile.Gold;
            // 12 points of StarHarbor progress are not enough for tier 2.
            Assert.Equal("Activity_NotFinish", Error(Run(themes.CMD_THEME_BONUS(role, new DData("id", 1001, "no", 2)))));
            // With no "no", the first unclaimed finished tier is paid; the later claim of tier 1
            // returns Activity_Bonused, so this call took tier 1 and paid 100 gold.
            Assert.True(Run(themes.CMD_THEME_BONUS(role, new DData("id", 1001))).IsSuccess());
            Assert.Equal(gold + 100, role.Profile.Gold);
            Assert.Equal("Activity_Bonused", Error(Run(themes.CMD_THEME_BONUS(role, new DData("id", 1001, "no", 1)))));

            // Tasks keep their own claimed flags, apart from the progress tiers, and each can also
            // be claimed only once.
            Assert.True(Run(themes.CMD_THEME_TASK(role, new DData("id", 1001, "task", 1))).IsSuccess());
            Assert.Equal("Activity_Bonused", Error(Run(themes.CMD_THEME_TASK(role, new DData("id", 1001, "task", 1)))));
            // Theme 1003 was never joined, so claiming it reports Activity_Expired.
            Assert.Equal("Activity_Expired", Error(Run(themes.CMD_THEME_BONUS(role, new DData("id", 1003)))));
        }

        [Fact]
        public void BuyChargesDiamondsUpToTheShopLimitAndExchangeCostsItems()
        {
            Role role = Login("theme_buy");
            ThemeComponent themes = SingleComponent<ThemeComponent>.Instance;
            role.Profile.Diamond = 120;
            // Entry 1 costs 50 diamonds and allows two purchases in all: 120 - 50 = 70 after one,
            // and asking for 3, or for 2 after one, is over the limit.
            Assert.Equal("Activity_ShopLimit", Error(Run(themes.CMD_THEME_BUY(role, new DData("id", 1004, "no", 1, "num", 3)))));
            Assert.True(Run(themes.CMD_THEME_BUY(role, new DData("id", 1004, "no", 1, "num", 1))).IsSuccess());
            Assert.Equal(70, role.Profile.Diamond);
            Assert.Equal("Activity_ShopLimit", Error(Run(themes.CMD_THEME_BUY(role, new DData("id", 1004, "no", 1, "num", 2)))));
            Assert.Equal(10, role.GetItemNum(1239));
            role.Profile.Diamond = 30;
            // The limit check passes here, so 30 diamonds fail on price.
            Assert.Equal("NotEnough_Diamond", Error(Run(themes.CMD_THEME_BUY(role, new DData("id", 1004, "no", 1, "num", 1)))));
            role.Profile.Diamond = 50;
            // CMD_THEME_SHOP buys the same entry at the same 50 diamonds (50 -> 0), and that
            // second purchase reaches the limit, so BUY then reports Activity_Sellout.
            Assert.True(Run(themes.CMD_THEME_SHOP(role, new DData("id", 1004, "no", 1, "num", 1))).IsSuccess());
            Assert.Equal(0, role.Profile.Diamond);
            Assert.Equal("Activity_Sellout", Error(Run(themes.CMD_THEME_BUY(role, new DData("id", 1004, "no", 1, "num", 1)))));

            // Entry 2 costs items instead: buying 4 uses up all 10 of item 1239, so one more fails
            // with NotEnough_Item.
            Assert.True(Run(themes.CMD_THEME_SHOP(role, new DData("id", 1004, "no", 2, "num", 4))).IsSuccess());
            Assert.Equal(0, role.GetItemNum(1239));
            Assert.Equal("NotEnough_Item", Error(Run(themes.CMD_THEME_SHOP(role, new DData("id", 1004, "no", 2, "num", 1)))));
        }

        [Fact]
        public void FavorPassAndHeroGradeTakeAnIndexOfTheirTableGroupsUntilProgressStarts()
        {
            Role role = Login("theme_favor" + IdGenerater.GenerateId());
            // Only an index that exists in the theme's table group is accepted; 2 is out of range,
            // 1 is valid.
            Assert.Equal("Data_Error", Error(Cmd("""CMD_THEME_SET_FAVOR_PASS {"id":4203,"index":2}""")));
            Assert.True(Cmd("""CMD_THEME_SET_FAVOR_PASS {"id":4203,"index":1}""").IsSuccess());
            // The chosen index is kept in ProgValue2.
            Assert.Equal(1, role.GetTheme<ThemeFavorPass>(4203).ProgValue2);

            // 纪念册的进度为所选英雄（ThemeHeroFavorConfig 第 index 个）的毕业记录
            role.SetRecord(ETModel.Record.HeroPassGrade, 3004, 5);
            Assert.Equal("Data_Error", Error(Cmd("""CMD_THEME_HERO_GRADE_FAVOR {"id":4204,"index":2}""")));
            Assert.True(Cmd("""CMD_THEME_HERO_GRADE_FAVOR {"id":4204,"index":1}""").IsSuccess());
            Assert.Equal(5, role.GetTheme<ThemeHeroGrade>(4204).ProgValue);
            // Once the hero grade theme has progress, the choice is locked, so picking index 0 is
            // refused.
            Assert.Equal("Theme_Favor_Pass_Bonused", Error(Cmd("""CMD_THEME_HERO_GRADE_FAVOR {"id":4204,"index":0}""")));
        }

        [Fact]
        public void ChainGiftGroupAndHeroBoostUnitAreChosenFromTheirConfig()
        {
            Role role = Login("theme_gift" + IdGenerater.GenerateId());
            Assert.True(Cmd("""CMD_CHAIN_GROUP_SELECT {"id":4208,"g":2}""").IsSuccess());
            // A chain gift group can be selected only once; the second choice is refused and
            // SelectGroup stays 2.
            Assert.Equal("Theme_Gift_GroupSelected", Error(Cmd("""CMD_CHAIN_GROUP_SELECT {"id":4208,"g":1}""")));
            Assert.Equal(2, role.GetTheme<ThemeChainGift>(4208).SelectGroup);

            // Unit 3004 is not in theme 4114's boost config, while 3002 is, and its tier 1 bonus
            // pays one reward of 60.
            Assert.Equal("Data_Error", Error(Cmd("""CMD_HERO_BOOST_SELECT {"id":4114,"unit":3004}""")));
            Assert.True(Cmd("""CMD_HERO_BOOST_SELECT {"id":4114,"unit":3002}""").IsSuccess());
            Assert.Equal(60, role.GetTheme<ThemeHeroBoostGift>(4114).GetHeroBoostBonus(1).Single().Amount);
        }

        [Fact]
        public void RankThumbPaysThirtyDiamondsOnce()
        {
            Role role = Login("theme_thumb" + IdGenerater.GenerateId());
            int diamond = role.GetItemNum(1002);
            Assert.True(Cmd("""CMD_THEME_RANK_THUMB {"id":4205}""").IsSuccess());
            // A second thumb is refused, and item 1002 rises by 30 only once.
            Assert.Equal("Rank_Worshiped_Players", Error(Cmd("""CMD_THEME_RANK_THUMB {"id":4205}""")));
            Assert.Equal(diamond + 30, role.GetItemNum(1002));
        }

        [Fact]
        public void PresentDrawsEachTierOnceForItsDrawCostAndPaysTheChosenReward()
        {
            Role role = Login("theme_present" + IdGenerater.GenerateId());
            // Group 9 is not in the present table, so selecting it gives Data_Error.
            Assert.Equal("Data_Error", Error(Cmd("""CMD_THEME_PERSENT_SELECT {"id":4206,"no":1,"group":9}""")));
            Assert.True(Cmd("""CMD_THEME_PERSENT_SELECT {"id":4206,"no":1,"group":3}""").IsSuccess());
            int gold = role.GetItemNum(1001), fragments = role.GetItemNum(1306);
            // The first draw pays the tier 1 choice (item 1306) and costs 100 of item 1001: item
            // 1001 falls by 100, item 1306 rises by 10.
            Assert.Equal(1306, Cmd("""CMD_THEME_PERSENT_DRAW {"id":4206}""").QueryInt("item"));
            Assert.Equal((gold - 100, fragments + 10), (role.GetItemNum(1001), role.GetItemNum(1306)));
            // After a draw, the choice for tier 2 can no longer be changed.
            Assert.Equal("Theme_Bonus_CantChange", Error(Cmd("""CMD_THEME_PERSENT_SELECT {"id":4206,"no":2,"group":3}""")));
            Assert.Equal(1002, Cmd("""CMD_THEME_PERSENT_DRAW {"id":4206}""").QueryInt("item"));
            // Two draws take both tiers; a third reports Activity_AllBonused.
            Assert.Equal("Activity_AllBonused", Error(Cmd("""CMD_THEME_PERSENT_DRAW {"id":4206}""")));
        }

        [Fact]
        public void RedPacketSpendsItsItemAndEachRoleGrabsOneShare()
        {
            Role sender = Login("theme_packet" + IdGenerater.GenerateId());
            // Item 1002 is refused as packet currency, while 1306 is accepted, and sending leaves
            // the sender with 19 of it.
            Assert.Equal("Data_Error", Error(Cmd("""CMD_THEME_RED_PACKET_SEND {"id":4207,"p1":1002,"p3":1}""")));
            DData sent = Cmd("""CMD_THEME_RED_PACKET_SEND {"id":4207,"p1":1306,"p3":1}""");
            Assert.Equal(19, sender.GetItemNum(1306));
            string packet = sent.QueryData("packet").QueryString("id");

            // Logs in a second role without restarting the program, so the packet sent above still
            // exists for it to grab.
            Run(Program.Execute("login theme_grab" + IdGenerater.GenerateId()));
            // The raw string with $$ takes {{packet}} as interpolation and keeps the single
            // braces, giving e.g. {"id":4207,"p1":"<packet id>"}.
            string grab = $$"""CMD_THEME_RED_PACKET_REWARD {"id":4207,"p1":"{{packet}}"}""";
            DData reply = Cmd(grab);
            // The 300 total is split three ways: the sender's share, the grabber's share and what
            // is left in the packet.
            Assert.Equal(300, sent.QueryInt("num") + reply.QueryInt("num") + reply.QueryData("packet").QueryInt("left"));
            Assert.Equal("RedPacket_Rewarded", Error(Cmd(grab)));
        }

        [Fact]
        public void VipUpgradeStaysUnpaidUntilBillingConfirms()
        {
            Role role = Login("theme_vip");
            ThemeVip theme = role.GetTheme<ThemeVip>(1002);
            // While BillingService.Paid is false, Pay returns "Charge_Unpaid" and the role does
            // not become VIP.
            Assert.Equal("Charge_Unpaid", SingleComponent<ChargeComponent>.Instance.Pay(role, 1, 1002, 0, "order_1"));
            Assert.False(theme.IsVip);

            role.AddThemeProg(ThemeType.StarHarbor, 10);
            ThemeComponent themes = SingleComponent<ThemeComponent>.Instance;
            long diamond = role.Profile.Diamond;
            // A non-VIP claim of tier 1 succeeds but pays no diamonds; a second claim asks for VIP
            // (Activity_NoVip2) rather than reporting the tier as taken.
            Assert.True(Run(themes.CMD_THEME_BONUS(role, new DData("id", 1002, "no", 1))).IsSuccess());
            Assert.Equal(diamond, role.Profile.Diamond);
            Assert.Equal("Activity_NoVip2", Error(Run(themes.CMD_THEME_BONUS(role, new DData("id", 1002, "no", 1)))));

            // Paid is a static flag shared by all tests, so the finally block resets it even if
            // the assert fails.
            BillingService.Paid = true;
            try
            {
                Assert.Null(SingleComponent<ChargeComponent>.Instance.Pay(role, 1, 1002, 0, "order_2"));
            }
            finally
            {
                BillingService.Paid = false;
            }
            Assert.True(theme.IsVip);
            // After payment, the same tier pays its VIP part: 10 diamonds.
            Assert.True(Run(themes.CMD_THEME_BONUS(role, new DData("id", 1002, "no", 1))).IsSuccess());
            Assert.Equal(diamond + 10, role.Profile.Diamond);
        }

        [Fact]
        public void CrossServerRankBalancePaysEachRankItsTierByMail()
        {
            Role first = Login("theme_rank1");
            Run(Program.Execute("login theme_rank2"));
            Role second = Program.Current.Role;
            // Doubled braces in the interpolated string give literal braces, e.g.
            // [{"Guid":"<guid>","Rank":1},{"Guid":"<guid>","Rank":2}].
            string list = $"[{{\"Guid\":\"{first.Guid}\",\"Rank\":1}},{{\"Guid\":\"{second.Guid}\",\"Rank\":2}}]";
            Assert.True(Run(Program.Execute($"server CMD_CS2G_THEME_RANK_BALANCE {{\"id\":4121,\"list\":{list}}}")).IsSuccess());
            // Theme 4121 pays rank 1 a reward of 100 and rank 2 a reward of 50, one mail each.
            Assert.Equal(100, first.Mails.Values.Single().Attach[0].QueryInt("Num"));
            Assert.Equal(50, second.Mails.Values.Single().Attach[0].QueryInt("Num"));

            // 另一个活动（活动Boss 4118）按它的排行奖励表发，名次过了最后一档不发
            list = $"[{{\"Guid\":\"{first.Guid}\",\"Rank\":1}},{{\"Guid\":\"{second.Guid}\",\"Rank\":11}}]";
            Run(Program.Execute($"server CMD_CS2G_THEME_RANK_BALANCE {{\"id\":4118,\"list\":{list}}}"));
            Assert.Equal(new[] { 100, 100 }, first.Mails.Values.Select(m => m.Attach[0].QueryInt("Num")));
            // Rank 11 gets no mail from theme 4118, so the second role still has only its earlier
            // mail.
            Assert.Single(second.Mails.Values);
            // Theme 1001 has no rank handler, so the rank balance message 7201 is refused with the
            // key "IThemeRankHandler".
            Assert.Equal("IThemeRankHandler", Error(Run(Program.Execute("server 7201 {\"id\":1001}"))));
        }
    }
}
