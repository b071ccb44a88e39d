/*
 * Drives theme draw handlers, some called directly on ThemeComponent and some through "cmd" lines.
 * Covered are the limited draw with ticket cost, pity item and pool change, and the wish draw with
 * wish setting, guard and times reward. Also covered are the hero draw, free once and then paid,
 * the yummy dice board, the market draw with token choice, exchange and limit, and the market star
 * draw. Most assertions compare item counts taken before and after a call, so they are deltas
 * against what the role holds at that moment.
 */
using System.Linq;
using System.Threading.Tasks;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    /// <summary>
    /// 主题抽卡：扣券与钻石、按权重抽、保底、次数奖励与错误（活动 9001 英雄召唤、9002 心愿抽卡、9003 限时抽卡）
    /// </summary>
    public class ThemeDrawTests
    {
        private static ThemeComponent Themes => ThemeComponent.Instance;

        /// <summary>
        /// Logs in and finds the role through the reply guid. Tests that call through "cmd" rely on
        /// this login being Program.Current.
        /// </summary>
        private static async Task<Role> Login(string account)
        {
            Program.Start();
            DData reply = await Program.Execute($"login {account}");
            return PlayerComponent.Instance.Get(reply.QueryString("guid").UID()).Role;
        }

        [Fact]
        public async Task LimitedDrawSpendsTicketsPaysByWeightAndGivesThePityItemAtTheTwoHundredthDraw()
        {
            Role role = await Login("icesnow");
            IceSnowDraw theme = role.GetTheme<IceSnowDraw>(9003);
            // Empties item 1152 and then gives exactly 12, so the ticket counts below are exact.
            role.CostItem(1152, role.GetItemNum(1152), "test");
            role.GiveBonus(1152, 12, "test");
            role.ExportBonus();

            // Ten draws return ten bonus entries, use 10 of the 12 tickets and leave 2, with none
            // of item 1263 yet.
            DData bonus = await Themes.CMD_ICESNOW_DRAW(role, new DData("id", 9003, "num", 10));
            Assert.Equal(10, bonus.Count);
            Assert.Equal(2, role.GetItemNum(1152));
            Assert.Equal(0, role.GetItemNum(1263));
            Assert.Equal(10, theme.DrawCount);

            // With DrawCount at 199 the next draw is the 200th. It gives one 1263 and resets the
            // count to 0.
            theme.DrawCount = 199;
            await Themes.CMD_ICESNOW_DRAW(role, new DData("id", 9003, "num", 1));
            Assert.Equal(1, role.GetItemNum(1263));
            Assert.Equal(0, theme.DrawCount);

            // num 0 is Data_Error. Five draws with a single ticket left fail and charge nothing,
            // so 1152 stays at 1.
            Assert.Equal("Data_Error", (await Themes.CMD_ICESNOW_DRAW(role, new DData("id", 9003, "num", 0))).QueryString("msg"));
            Assert.False((await Themes.CMD_ICESNOW_DRAW(role, new DData("id", 9003, "num", 5))).IsSuccess());
            Assert.Equal(1, role.GetItemNum(1152));
        }

        [Fact]
        public async Task WishDrawGivesTheWishedHeroAtItsGuardAndTheFirstItemGuardThenPaysTheTimesRewardOnce()
        {
            Role role = await Login("wish");
            ThemeWishDraw theme = role.GetTheme<ThemeWishDraw>(9002);
            // Hero 3002 is refused as a wish and 3001 is accepted. The times reward is refused
            // before any draw.
            Assert.Equal("Data_Error", (await Themes.CMD_THEME_WISH_DRAW_SET(role, new DData("id", 9002, "wish", 3002))).QueryString("msg"));
            Assert.True((await Themes.CMD_THEME_WISH_DRAW_SET(role, new DData("id", 9002, "wish", 3001))).IsSuccess());
            Assert.Equal("Activity_NotFinish", (await Themes.CMD_THEME_WISH_TIMES_REWARD(role, new DData("id", 9002, "times", 10))).QueryString("msg"));

            role.GiveBonus(1151, 10, "test");
            // ProgValue2 at 59 puts the next draw at the guard. The first card is 0 with key 3001,
            // and a 1 appears among the first five.
            theme.ProgValue2 = 59;
            DData reply = await Themes.CMD_THEME_WISH_DRAW(role, new DData("id", 9002, "num", 10));
            int[] cards = reply.QueryIntArray("cards");
            Assert.Equal(0, cards[0]);
            Assert.Equal(3001, reply.QueryIntArray("keys")[0]);
            Assert.Contains(1, cards.Take(5));
            // All 10 tickets of 1151 are spent, and 100 of item 1153 are gained.
            Assert.Equal(0, role.GetItemNum(1151));
            Assert.Equal(100, role.GetItemNum(1153));

            int diamond = role.GetItemNum(1002);
            // The 10-times reward adds 100 of item 1002 once, and asking again answers
            // Activity_Bonused.
            Assert.True((await Themes.CMD_THEME_WISH_TIMES_REWARD(role, new DData("id", 9002, "times", 10))).IsSuccess());
            Assert.Equal(diamond + 100, role.GetItemNum(1002));
            Assert.Equal("Activity_Bonused", (await Themes.CMD_THEME_WISH_TIMES_REWARD(role, new DData("id", 9002, "times", 10))).QueryString("msg"));
        }

        [Fact]
        public async Task HeroDrawIsFreeOnceThenPaysTicketsOrDiamondsForEveryDraw()
        {
            Role role = await Login("herodraw");
            ThemeHeroDraw theme = role.GetTheme<ThemeHeroDraw>(9001);
            // Five draws with nothing to pay fail with an empty message.
            Assert.Equal(string.Empty, (await Themes.CMD_THEME_HERO_DRAW(role, new DData("id", 9001, "num", 5))).QueryString("msg"));

            // A single draw succeeds while the free draw is open. It sets FreeDraw and gives one
            // 1153.
            Assert.True((await Themes.CMD_THEME_HERO_DRAW(role, new DData("id", 9001, "num", 1))).IsSuccess());
            Assert.True(theme.FreeDraw);
            Assert.Equal(1, role.GetItemNum(1153));

            role.GiveBonus(1151, 5, "test");
            role.GiveBonus(1002, 2700, "test");
            int diamond = role.GetItemNum(1002);
            // Ten draws take exactly 2700 of item 1002, 270 each, while 1151 ends at 5.
            Assert.True((await Themes.CMD_THEME_HERO_DRAW(role, new DData("id", 9001, "num", 10))).IsSuccess());
            Assert.Equal(5, role.GetItemNum(1151));
            Assert.Equal(diamond - 2700, role.GetItemNum(1002));
            // DailyDrawTimes counts the 10 paid draws, and GetLeftDrawTimes also reads 10.
            Assert.Equal(10, theme.DailyDrawTimes);
            Assert.Equal(10, theme.GetLeftDrawTimes());
        }

        private static async Task<DData> Cmd(string line) => await Program.Execute("cmd " + line);

        [Fact]
        public async Task LimitedDrawChangesToAPoolOfItsConfigAndDrawsFromIt()
        {
            Role role = await Login("draw_pool" + IdGenerater.GenerateId());
            // Pool 5 is refused as Data_Error, and pool 1 is accepted. Two draws from it add 10 of
            // item 1306.
            Assert.Equal("Data_Error", (await Cmd("""CMD_ICESNOW_DRAW_CHANGE {"id":9003,"pool":5}""")).QueryString("msg"));
            Assert.True((await Cmd("""CMD_ICESNOW_DRAW_CHANGE {"id":9003,"pool":1}""")).IsSuccess());
            int fragments = role.GetItemNum(1306);
            await Cmd("""CMD_ICESNOW_DRAW {"id":9003,"num":2}""");
            Assert.Equal(fragments + 10, role.GetItemNum(1306));
        }

        [Fact]
        public async Task YummyDrawRollsUnusedFacesAlongTheBoardForDice()
        {
            Role role = await Login("draw_yummy" + IdGenerater.GenerateId());
            // Without item 1139 the draw answers NotEnough_Item. Unlocking 119 supplies it, and
            // two throws leave 18.
            Assert.Equal("NotEnough_Item", (await Cmd("""CMD_YUMMY_DRAW {"id":4302,"times":2}""")).QueryString("msg"));
            await Cmd("""CMD_UNLOCK_SYSTEM {"id":119}""");
            int[] dice = (await Cmd("""CMD_YUMMY_DRAW {"id":4302,"times":2}""")).QueryIntArray("d");
            // The two faces differ, and the board progress equals their sum.
            Assert.NotEqual(dice[0], dice[1]);
            Assert.Equal(dice.Sum(), role.GetTheme<YummyDraw>(4302).ProgValue);
            Assert.Equal(18, role.GetItemNum(1139));

            // 一圈走完时本次投掷提前结束：只扣掷出的骰子
            role.GiveBonus(1139, 82, "test");
            // Loops until 1139 runs out. Each call must charge exactly as many dice as it returns,
            // and it ends only while every call uses at least one.
            for (int left = role.GetItemNum(1139); left > 0; left = role.GetItemNum(1139))
            {
                dice = (await Cmd("""CMD_YUMMY_DRAW {"id":4302,"times":3}""")).QueryIntArray("d");
                Assert.Equal(left - dice.Length, role.GetItemNum(1139));
            }
        }

        [Fact]
        public async Task MarketDrawSpendsTheChosenTokenAndExchangesDiamondsUpToTheLimit()
        {
            Role role = await Login("draw_market" + IdGenerater.GenerateId());
            // Drawing before a token is chosen answers Theme_MarketDraw_Empty, and 1151 is refused
            // for lack of stock.
            Assert.Equal("Theme_MarketDraw_Empty", (await Cmd("""CMD_MARKET_DRAW {"id":4303,"num":5}""")).QueryString("msg"));
            Assert.Equal("NotEnough_Item", (await Cmd("""CMD_MARKET_CHANGETOKEN {"id":4303,"item":1151}""")).QueryString("msg"));
            await Cmd("""CMD_MARKET_CHANGETOKEN {"id":4303,"item":1306}""");
            DData bonus = await Cmd("""CMD_MARKET_DRAW {"id":4303,"num":5}""");
            // After choosing 1306, five draws leave 15 of it and give 5 of item 1153.
            Assert.Equal((15, 5), (role.GetItemNum(1306), bonus.QueryData("1153").QueryInt("Num")));

            int diamond = role.GetItemNum(1002);
            // Two exchanges of entry 1 cost 200 of item 1002, 100 each, and give 2 of 1263. Four
            // more exceed the limit, and 0 is Data_Error.
            Assert.True((await Cmd("""CMD_MARKET_EXCHANGE {"id":4303,"no":1,"num":2}""")).IsSuccess());
            Assert.Equal((diamond - 200, 2), (role.GetItemNum(1002), role.GetItemNum(1263)));
            Assert.Equal("Theme_MarketDraw_CountLimit", (await Cmd("""CMD_MARKET_EXCHANGE {"id":4303,"no":1,"num":4}""")).QueryString("msg"));
            Assert.Equal("Data_Error", (await Cmd("""CMD_MARKET_EXCHANGE {"id":4303,"no":1,"num":0}""")).QueryString("msg"));
        }

        [Fact]
        public async Task MarketStarDrawSpendsItsItemForEachDraw()
        {
            Role role = await Login("draw_star" + IdGenerater.GenerateId());
            int gold = role.GetItemNum(1001), diamond = role.GetItemNum(1002);
            Assert.True((await Cmd("""CMD_MARKET_STARDRAW {"id":4304,"num":5}""")).IsSuccess());
            // Each of the 5 draws adds either 300 of item 1001 or 20 of item 1002, so the two
            // gains divided by those amounts add up to 5. Item 1306 ends at 15, and 50 draws are
            // refused for lack of it.
            Assert.Equal(5, (role.GetItemNum(1001) - gold) / 300 + (role.GetItemNum(1002) - diamond) / 20);
            Assert.Equal(15, role.GetItemNum(1306));
            Assert.Equal("NotEnough_Item", (await Cmd("""CMD_MARKET_STARDRAW {"id":4304,"num":50}""")).QueryString("msg"));
        }
    }
}
