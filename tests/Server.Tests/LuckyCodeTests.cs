/*
 * Tests the lucky-code theme through the command dispatcher. Each test logs in a new role and
 * drives commands to completion by pumping the event loop. It then reads either the reply's value
 * or its error message. The exchange test covers the finish-then-exchange order and the per-index
 * and limit errors. The board test covers a drawn code that appears only once game time moves past
 * a day. Both tests share Program.Current and the game clock offset, so the day shift is always
 * undone in a finally block.
 */
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class LuckyCodeTests
    {
        /// <summary>
        /// Calls Game.EventSystem.Update until the task reports completion, so work the command
        /// schedules on the event loop can run, then returns the result synchronously. A task that
        /// never completes keeps this loop spinning.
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
        /// Returns null on success and the reply's "msg" otherwise. Some failures carry no message
        /// text, so the tests compare those against "".
        /// </summary>
        private static string Error(DData reply) => reply.IsSuccess() ? null : reply.QueryString("msg");

        /// <summary>
        /// Sends the message id as a ushort on behalf of Program.Current, which Login has just
        /// replaced.
        /// </summary>
        private static DData Cmd(GameMessage message, DData args) => Run(CommandComponent.Instance.HandleAsync(Program.Current, (ushort)message, args));

        private static Role Login(string account)
        {
            Program.Start();
            // The generated id suffix gives each run a new account, so theme progress and
            // exchanged codes start empty.
            Run(Program.Execute($"login {account}{IdGenerater.GenerateId()}"));
            return Program.Current.Role;
        }

        [Fact]
        public void ExchangeTakesAnAreaCodeForEachFinishedTaskUpToTheLimit()
        {
            Role role = Login("lucky_exchange");
            DData args = new DData("id", 4120, "index", 1);
            // With no progress recorded, index 1 is refused as unfinished.
            Assert.Equal("Activity_NotFinish", Error(Cmd(GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, args)));

            role.AddThemeProg(53, 1);
            int code = Cmd(GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, args).QueryInt("value");
            ThemeLuckyCode theme = role.GetTheme<ThemeLuckyCode>(4120);
            Assert.InRange(code, 100000, 999999);
            Assert.Equal(code, theme.GetCode(1));
            Assert.True(theme.IsTaskBonused(1));
            // A second exchange on the already bonused index 1 fails with an empty message, and so
            // does index 9.
            Assert.Equal("", Error(Cmd(GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, args)));
            Assert.Equal("", Error(Cmd(GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, new DData("id", 4120, "index", 9))));

            // The second code differs from the first, and a third exchange answers the limit
            // error, so two codes are the most one role gets here. Activity 1003 answers
            // Activity_Over.
            Assert.NotEqual(code, Cmd(GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, new DData("id", 4120, "index", 2)).QueryInt("value"));
            Assert.Equal("Theme_LuckyCode_Limit", Error(Cmd(GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, new DData("id", 4120, "index", 3))));
            Assert.Equal("Activity_Over", Error(Cmd(GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, new DData("id", 1003, "index", 1))));
        }

        [Fact]
        public void DisplayListsThePeriodsCodesAndTheBoardDrawsOneWhenItsStageEnds()
        {
            Role role = Login("lucky_board");
            role.AddThemeProg(53, 1);
            int code = Cmd(GameMessage.CMD_AREA_LUCKY_CODE_EXCHANGE, new DData("id", 4120, "index", 1)).QueryInt("value");

            // Display lists each code with the role that owns it. The board stays empty until the
            // stage ends.
            DData shown = Cmd(GameMessage.CMD_AREA_LUCKY_CODE_DISPLAY, new DData("id", 4120)).QueryDataList("codes").Find(c => c.QueryInt("code") == code);
            Assert.Equal(role.ActorId, shown.QueryLong("role"));
            Assert.Empty(Cmd(GameMessage.CMD_AREA_LUCKY_CODE_BOARD, new DData("id", 4120)).QueryDataList("board"));

            // Moves the game clock a day ahead so the stage has ended. The finally block moves it
            // back for the other tests.
            DateMgr.Game.Offset += DateMgr.Game.SecondADay;
            try
            {
                // The role's code is the only one in the period, so the draw must pick it.
                DData drawn = Cmd(GameMessage.CMD_AREA_LUCKY_CODE_BOARD, new DData("id", 4120)).QueryDataList("board")[0];
                Assert.Equal(code, drawn.QueryInt("code"));
                Assert.Equal(role.ActorId, drawn.QueryLong("role"));
            }
            finally
            {
                DateMgr.Game.Offset -= DateMgr.Game.SecondADay;
            }

            // Ids 1003 and 9999 fail here with no message text.
            Assert.Equal("", Error(Cmd(GameMessage.CMD_AREA_LUCKY_CODE_DISPLAY, new DData("id", 1003))));
            Assert.Equal("", Error(Cmd(GameMessage.CMD_AREA_LUCKY_CODE_BOARD, new DData("id", 9999))));
        }
    }
}
