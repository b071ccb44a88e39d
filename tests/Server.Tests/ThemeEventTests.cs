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
        private static T Run<T>(ETTask<T> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        private static Role Login(string account)
        {
            Run(Program.Execute($"login i22{account}{IdGenerater.GenerateId()}"));
            return Program.Current.Role;
        }

        private static DData Cmd(string name, string json) => Run(Program.Execute($"cmd {name} {json}"));

        private static string Error(DData reply) => reply.QueryString(ErrType.MsgKey);

        [Fact]
        public void CarnivalDungeonGoesLevelByLevelUpToTheBossAndPaysItsDamageTiers()
        {
            Program.Start();
            Role role = Login("dg");
            Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", "{\"id\":4122,\"no\":0}");
            Cmd("CMD_CARNIVAL_DUNGEON_BALANCE", "{\"id\":4122,\"no\":0,\"isWin\":true}");
            for (int no = 1; no <= 8; no++)
            {
                // 打过的关不能重打
                Assert.Equal("Activity_NoRepeatChapter", Error(Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", $"{{\"id\":4122,\"no\":{no - 1}}}")));
                Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", $"{{\"id\":4122,\"no\":{no}}}");
                Assert.True(Cmd("CMD_CARNIVAL_DUNGEON_BALANCE", $"{{\"id\":4122,\"no\":{no},\"isWin\":true}}").QueryBoolean("isWin"));
            }
            Assert.Equal(9, role.GetTheme(4122).ProgValue2);

            long seed = Cmd("CMD_CARNIVAL_DUNGEON_BATTLE", "{\"id\":4122,\"no\":9}").QueryLong("seed");
            Cmd("CMD_UNLOCK_SYSTEM", "{\"id\":123}");
            long diamond = role.GetItemNum(1002);
            Assert.NotNull(Cmd("CMD_CARNIVAL_DUNGEON_JUMP", $"{{\"id\":4122,\"no\":9,\"degree\":0,\"seed\":{seed}}}").QueryData("resultDb"));
            Cmd("CMD_CARNIVAL_DUNGEON_BALANCE", "{\"id\":4122,\"no\":9,\"isWin\":true,\"isJump\":true}");
            Assert.Equal(diamond + 30, role.GetItemNum(1002));
        }
    }
}
