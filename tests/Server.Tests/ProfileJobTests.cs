/*
 * Exercises castle experience and system unlocks on a Player. AddExp climbs several levels in one
 * call, carries the remainder and grants level rewards, and at the top level it only accumulates
 * Exp. UnlockSystem checks its condition before charging and then applies the unlock's side
 * effects. The last test runs the same unlock through "cmd CMD_UNLOCK_SYSTEM" and checks that a
 * failed unlock charges nothing.
 */
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class ProfileJobTests
    {
        /// <summary>
        /// Generic form of the event-loop pump used by the other test classes.
        /// </summary>
        private static T Run<T>(ETTask<T> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        private static Player Login(string account)
        {
            Program.Start();
            return Run(PlayerComponent.Instance.LoginAsync(account));
        }

        [Fact]
        public void CastleExpLevelsUpThroughEveryLevelAndKeepsTheRest()
        {
            Player player = Login("profile_castle");
            long pistons = player.GetItemNum(1052);

            // 350 exp from level 1 ends at level 3 with 50 left, so levels 1 and 2 consumed 300
            // together, and the next threshold is 400. The figure level follows, item 1052 rises
            // by 2, slot 102 unlocks and gift pack "1" is added.
            player.AddExp(350, "测试");

            Assert.Equal(3, player.Level);
            Assert.Equal(50, player.Castle.Exp);
            Assert.Equal(400, player.NextExp);
            Assert.Equal(3, player.Figure.Level);
            Assert.Equal(pistons + 2, player.GetItemNum(1052));
            Assert.True(player.Profile.IsSlotUnlock(102));
            Assert.True(player.Role.GiftPacks.Contains("1"));
        }

        [Fact]
        public void CastleExpStopsAtTheTopLevel()
        {
            Player player = Login("profile_top");
            // Setting Level directly leaves the threshold stale, so RefreshNextExp must run before
            // AddExp.
            player.Castle.Level = 10;
            player.RefreshNextExp();

            player.AddExp(100000, "测试");

            Assert.Equal(10, player.Level);
            Assert.Equal(100000, player.Castle.Exp);
        }

        [Fact]
        public void UnlockSystemChecksItsConditionThenChargesAndRunsTheUnlock()
        {
            Player player = Login("profile_unlock");
            // Feature 51 is refused on level, and nothing is unlocked.
            Assert.Equal("Unlock_Level", Run(player.UnlockSystem(51)));
            Assert.False(player.IsUnlock(51));

            // Gives 1500 gold so that unlocking 97, which costs 1000, can be paid.
            player.GiveBonus(1001, 1500, "测试");
            long gold = player.Profile.Gold;
            Assert.Null(Run(player.UnlockSystem(97)));
            Assert.True(player.IsUnlock(97));
            Assert.Equal(gold - 1000, player.Profile.Gold);

            // Castle level 3 meets feature 1's condition. Unlocking it adds lode "1" and also
            // unlocks 116.
            player.Castle.Level = 3;
            Assert.Null(Run(player.UnlockSystem(1)));
            Assert.True(player.Lodes.Contains("1"));
            Assert.True(player.IsUnlock(116));
        }

        [Fact]
        public void UnlockCommandChargesItsCostOrAnswersTheUnmetCondition()
        {
            Program.Start();
            Run(Program.Execute("login unlock_command"));
            Player player = Program.Current;
            long diamond = player.Profile.Diamond;
            // Unlocking 119 costs 50 diamonds and leaves 20 of item 1139.
            Assert.True(Run(Program.Execute("cmd CMD_UNLOCK_SYSTEM {\"id\":119}")).IsSuccess());
            Assert.True(player.IsUnlock(119));
            Assert.Equal(diamond - 50, player.Profile.Diamond);
            Assert.Equal(20, player.GetItemNum(1139));

            // Spends gold down to exactly 999, which is below 171's cost. The refusal leaves the
            // 999 untouched.
            player.UseGold((int)player.Profile.Gold - 999, "测试");
            Assert.Equal("NotEnough_Gold", Run(Program.Execute("cmd CMD_UNLOCK_SYSTEM {\"id\":171}")).QueryString("msg"));
            Assert.False(player.IsUnlock(171));
            Assert.Equal(999, player.Profile.Gold);
        }
    }
}
