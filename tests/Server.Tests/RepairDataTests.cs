/*
 * Drives the "gm repair_data" command, which resets one named module, through its role, zone and
 * area parts. The role test fills task and daily state and checks that "mtask" clears only its own
 * fields. The zone test adds theme boss damage with one module and resets it with another. The
 * area test routes through DebugComponentSystem.SendArea. An unknown module name answers "未支持"
 * followed by the name.
 */
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    public class RepairDataTests
    {
        /// <summary>
        /// Pumps the event loop until the reply task completes.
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
        /// Null on success, otherwise the reply's "msg".
        /// </summary>
        private static string Error(DData reply) => reply.IsSuccess() ? null : reply.QueryString("msg");

        private static Role Login(string account)
        {
            Program.Start();
            Run(Program.Execute($"login {account}{IdGenerater.GenerateId()}"));
            return Program.Current.Role;
        }

        /// <summary>
        /// Prefixes the JSON arguments with the gm verb and waits for the reply.
        /// </summary>
        private static DData Repair(string json) => Run(Program.Execute("gm repair_data " + json));

        [Fact]
        public void RolePartResetsTheNamedModuleOnly()
        {
            Role role = Login("repair_mtask");
            role.Tasks.SetTaskLevel(1, 4);
            role.SetDailyRecord(TaskGroupType.TaskPoolDaily, 1, 3);
            role.SetDailyRecord(TaskGroupType.Activity, 2);
            role.Daily.Active = 60;
            role.Daily.RewardBoardRefreshTimes = 2;

            // "mtask" clears the main task level, the pool and activity daily records and
            // Daily.Active. RewardBoardRefreshTimes stays at 2, which shows the reset is limited
            // to the module.
            Assert.True(Repair("{\"module\":\"mtask\"}").IsSuccess());
            Assert.Equal(0, role.Tasks.MainTasks.QueryInt("1"));
            Assert.Equal(0, role.GetDailyRecord(TaskGroupType.TaskPoolDaily, 1));
            Assert.Equal(0, role.GetDailyRecord(TaskGroupType.Activity));
            Assert.Equal(0, role.Daily.Active);
            Assert.Equal(2, role.Daily.RewardBoardRefreshTimes);

            // 不认识的模块：记错误日志，回复未支持，什么也不改
            Assert.Equal("未支持nothing", Error(Repair("{\"module\":\"nothing\"}")));
            Assert.Equal(2, role.Daily.RewardBoardRefreshTimes);
        }

        [Fact]
        public void ZonePartResetsTheThemeBossDamageThatTheRolePartAdded()
        {
            Login("repair_boss");
            ThemeComponent themes = SingleComponent<ThemeComponent>.Instance;
            // Holds the boss data of the theme's current period, the object the repair modules
            // change, so it can be read after each call.
            ThemeBossData data = (ThemeBossData)themes.GetModule(nameof(ThemeBoss)).Get(4118, themes.GetHandler(4118).StartTime);

            Assert.True(Repair("{\"module\":\"themeBossDamage\",\"id\":4118,\"damage\":200000}").IsSuccess());
            Assert.Equal(200000, data.Damage);
            // Adding 200000 damage moves the stage to 1. The "themeBoss" module then resets both
            // damage and stage to 0.
            Assert.Equal(1, data.Stage);

            Assert.True(Repair("{\"module\":\"themeBoss\",\"id\":4118}").IsSuccess());
            Assert.Equal(0, data.Damage);
            Assert.Equal(0, data.Stage);

            DebugComponent debug = SingleComponent<DebugComponent>.Instance;
            // The zone relay answers an unknown module the same way as the role part, and an
            // unknown gm name with Server_Command_Missing.
            Assert.Equal("未支持x", Error(Run(DebugComponentSystem.SendZone(debug, "repair_data", new DData("module", "x")))));
            Assert.Equal("Server_Command_Missing", Error(Run(DebugComponentSystem.SendZone(debug, "no_such_gm", new DData("module", "zonedan")))));
        }

        [Fact]
        public void AreaPartRunsWhereTheServiceIsConfigured()
        {
            Role role = Login("repair_area");
            Assert.True(Repair("{\"module\":\"areatrain\"}").IsSuccess());

            DebugComponent debug = SingleComponent<DebugComponent>.Instance;
            // Distribution 9999 has no configured server, while 11 reaches the area handler and
            // rejects module "x".
            Assert.Equal("Server_Dist_Null", Error(Run(DebugComponentSystem.SendArea(debug, 9999, "repair_data", new DData("module", "areatrain")))));
            Assert.Equal("未支持x", Error(Run(DebugComponentSystem.SendArea(debug, 11, "repair_data", new DData("module", "x")))));
        }
    }
}
