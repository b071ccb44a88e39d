/*
 * Tests for the training camp, which send numbered "cmd" lines that go through the play service
 * the role joined. Each test calls Program.Start once; after that, Login only logs in, so roles in
 * the same test share one server state. Area casts an area service to AreaTrainService so its
 * Seats and Members can be checked. Time is moved forward through DateMgr.Game.Offset and always
 * moved back in a finally block, because the offset is shared by every later test.
 */
using System.Linq;
using ETHotfix;
using ETModel;

namespace Server.Tests
{
    /// <summary>
    /// 训练营：游戏服的命令经加入的服务到区域服，训练结束推送 TrainBalanceResult 发邮件
    /// </summary>
    public class TrainTests
    {
        private static T Run<T>(ETTask<T> task)
        {
            while (!task.IsCompleted)
            {
                Game.EventSystem.Update();
            }
            return task.GetResult();
        }

        /// <summary>
        /// Overload for text lines; the generic Run still pumps the event loop.
        /// </summary>
        private static DData Run(string line) => Run(Program.Execute(line));

        private static Role Login(string account)
        {
            Run($"login {account}");
            return Program.Current.Role;
        }

        private static string Error(DData reply) => reply.QueryString(ErrType.MsgKey);

        /// <summary>
        /// Looks the service up by its id, such as 11 or 13, in
        /// AreaPlayServiceComponent.Instance.Services.
        /// </summary>
        private static AreaTrainService Area(int service) => (AreaTrainService)AreaPlayServiceComponent.Instance.Services[service];

        /// <summary>
        /// Takes the last of Mails.Values as the newest mail.
        /// </summary>
        private static DData[] LastMailAttach(Role role) => role.Mails.Values.Last().Attach;

        [Fact]
        public void JoinTrainAndStopMailTheHarvestAndTimeUpSettlesTheFullTraining()
        {
            Program.Start();
            Role role = Login("train_join");
            Assert.True(Run("cmd 8101 {}").IsSuccess());
            // The first role to join is put in camp 1 on service 11; room 1 then seats it at 103.
            Assert.Equal(1, role.CastleTrainCampInfo.Camp);
            Assert.Equal(11, role.CastleTrainCampInfo.Service);

            Assert.True(Run("cmd 8104 {\"room\":1}").IsSuccess());
            Assert.Equal(103, role.CastleTrainCampInfo.Seat);
            // 开始时收获一轮，两小时后共三轮
            DateMgr.Game.Offset += 7200;
            try
            {
                // Stopping two hours later settles the training into one mail paying 60 of item
                // 1135 and 300 of item 1136.
                Assert.True(Run("cmd 8105 {}").IsSuccess());
            }
            finally
            {
                DateMgr.Game.Offset -= 7200;
            }
            Assert.False(role.CastleTrainCampInfo.InTrain);
            Assert.Equal("Mail_CastleTrainCampSettleContent", role.Mails.Values.Single().Content);
            Assert.Equal(new[] { 1135, 60, 1136, 300 }, LastMailAttach(role).SelectMany(a => new[] { a.QueryInt("ID"), a.QueryInt("Num") }));

            // 提前结束高级训练积分减半；换座位时旧的训练先结算
            Run("cmd 8103 {\"room\":2,\"no\":1}");
            // Room 2 entry 1 is a senior training.
            Assert.True(role.CastleTrainCampInfo.IsSenior);
            // Moving to entry 2 first settles the senior training stopped early, mailing 50, then
            // seats the role at 202.
            Assert.True(Run("cmd 8103 {\"room\":2,\"no\":2}").IsSuccess());
            Assert.Equal(202, role.CastleTrainCampInfo.Seat);
            Assert.Equal(50, LastMailAttach(role)[0].QueryInt("Num"));

            // 时间到由区域服结算整段训练（8 轮）
            DateMgr.Game.Offset += CommonConfig.CastleTrainCampTrainTime;
            try
            {
                ((AreaTrainServiceProxy)AreaPlayServiceComponent.Instance.Proxies[11]).SettleTimeUp();
            }
            finally
            {
                DateMgr.Game.Offset -= CommonConfig.CastleTrainCampTrainTime;
            }
            Assert.False(role.CastleTrainCampInfo.InTrain);
            Assert.Equal(800, LastMailAttach(role)[0].QueryInt("Num"));
            Assert.Empty(Area(11).Seats);
        }

        [Fact]
        public void SnatchBattleOnTheBattleServerTakesPartOfTheHarvestAndTheSeat()
        {
            Program.Start();
            Role defender = Login("train_def");
            Run("cmd 8101 {}");
            Run("cmd 8104 {\"room\":1}");
            Role attacker = Login("train_atk");
            Run("cmd 8101 {}");
            // The second role to join goes to camp 2, the other side from the defender.
            Assert.Equal(2, attacker.CastleTrainCampInfo.Camp);
            attacker.Teams.Get(TeamConfig.GetTeam(TeamType.MainPVE)).UnitUp(0, attacker.UnitContainer.Values.First());
            // 双方新角色的队伍相同：进攻方单位等级高，必胜
            foreach (UnitEns unit in attacker.UnitContainer.Values)
            {
                unit.Level = 10;
            }

            // 8113 finds the seated defender as the target.
            long target = Run("cmd 8113 {}").QueryLong("target");
            Assert.Equal(defender.ActorId, target);
            // 8107 starts the fight and returns a seed; 8108 then reports its result.
            Assert.True(Run($"cmd 8107 {{\"target\":{target},\"sign\":true}}").ContainsKey("seed"));
            DData reply = Run("cmd 8108 {}");

            // The reply JSON is the assert message, so a failure shows what came back.
            Assert.True(reply.QueryData("resultDb") != null, reply.ToJson());
            Assert.True(reply.QueryData("result").QueryBoolean("win"));
            Assert.Equal(new[] { 4, 20 }, new[] { reply.QueryInt("p1"), reply.QueryInt("p2") });
            Assert.Equal(4, attacker.GetItemNum(1135));
            Assert.Equal(1, attacker.CastleTrainCampInfo.SnatchTimes);
            Assert.Equal(103, attacker.CastleTrainCampInfo.Seat);
            Assert.False(defender.CastleTrainCampInfo.InTrain);
            Assert.Equal("Mail_CastleTrainCampContent", defender.Mails.Values.Single().Content);
            // The attacker takes 4 (p1) and the seat; the defender is pushed out and mailed 16,
            // which is p2 minus p1 (20 - 4).
            Assert.Equal(16, LastMailAttach(defender)[0].QueryInt("Num"));
            // The battle data is used up by the first report, so a second 8108 fails.
            Assert.Equal("Battle_Data_Expired", Error(Run("cmd 8108 {}")));
        }

        [Fact]
        public void WheelDrawCostsScoreAndTheGrandPrizeComesAtTheGuard()
        {
            Program.Start();
            Role role = Login("train_draw");
            // Only num 1 is tested as accepted; num 2 fails and no key is checked.
            Assert.False(Run("cmd 8115 {\"num\":2}").IsSuccess());
            Assert.Equal("NotEnough_Material", Error(Run("cmd 8115 {\"num\":1}")));

            role.GiveBonus(1135, 4000, "测试");
            int[] result = Run("cmd 8115 {\"num\":1}").Query<int[]>("result");
            Assert.InRange(result.Single(), 0, 2);
            Assert.Equal(1, role.CastleTrainCampInfo.LowScore);

            // Setting the turn counter to 49 makes the next draw hit the guard. It returns slot 0,
            // pays 100 of item 1002, resets the counter to 0 and adds one to the prize count.
            role.DrawInfo.CastleTrainCampLowTurnDraw = 49;
            long diamond = role.GetItemNum(1002);
            int prizes = role.DrawInfo.CastleTrainCampLowPrizeNum;
            Assert.Equal(new[] { 0 }, Run("cmd 8115 {\"num\":1}").Query<int[]>("result"));
            Assert.Equal(diamond + 100, role.GetItemNum(1002));
            Assert.Equal(0, role.DrawInfo.CastleTrainCampLowTurnDraw);
            Assert.Equal(prizes + 1, role.DrawInfo.CastleTrainCampLowPrizeNum);
            // The two draws together use up all 4000 of item 1135.
            Assert.Equal(0, role.GetItemNum(1135));
        }

        [Fact]
        public void ScoreBoxesPayOnceAndTheFinalBoxMovesUpAStorey()
        {
            Program.Start();
            Role role = Login("train_box");
            role.CastleTrainCampInfo.LowScore = 1;
            long gold = role.GetItemNum(1001);
            Run("cmd 8117 {}");
            // A second claim of the same box pays nothing, so gold rises by only 100, and
            // LowStorey is 1.
            Run("cmd 8117 {}");
            Assert.Equal(gold + 100, role.GetItemNum(1001));
            Assert.Equal(1, role.CastleTrainCampInfo.LowStorey);

            role.CastleTrainCampInfo.LowScore = 3;
            long diamond = role.GetItemNum(1002);
            Run("cmd 8117 {}");
            Assert.Equal(diamond + 10, role.GetItemNum(1002));
            Assert.Equal(gold + 100, role.GetItemNum(1001));
            // With score 3, the final box pays 10 of item 1002 and moves the role up to storey 2.
            // The score falls from 3 to 1 and the box 1 flag is cleared for the new storey.
            Assert.Equal(2, role.CastleTrainCampInfo.LowStorey);
            Assert.Equal(1, role.CastleTrainCampInfo.LowScore);
            Assert.False(role.CastleTrainCampInfo.CheckLowBoxFlag(1));
        }

        [Fact]
        public void CommandsGoToTheServiceTheRoleJoinedAndTheFirstBeforeJoining()
        {
            Program.Start();
            Role role = Login("train_route");
            // Before joining, commands go to the first service, id 11.
            Assert.Equal(11, PlayServiceComponent.Instance.GetHandler(role, 8100).Id);
            Role other = Login("train_route13");
            // Joins service 13 directly through its handler; the later 8104 line then goes to 13,
            // not 11.
            Assert.True(Run(PlayServiceComponent.Instance.GetHandler(13).Invoke(8101, other, new DData())).IsSuccess());
            Assert.True(Run("cmd 8104 {\"room\":1}").IsSuccess());

            Assert.Equal(13, other.CastleTrainCampInfo.Service);
            Assert.Equal(other.ActorId, Area(13).Seats[103]);
            // No role has joined service 11, so its Members stay empty.
            Assert.Empty(Area(11).Members);
        }

        [Fact]
        public void RoomsOutsideOneToFiveAndCommandsBeforeJoiningAreRefused()
        {
            Program.Start();
            Login("train_refuse");
            // Seat and camp commands before joining are refused with CastleTrainCamp_NoJoin.
            Assert.Equal("CastleTrainCamp_NoJoin", Error(Run("cmd 8104 {\"room\":1}")));
            Assert.Equal("CastleTrainCamp_NoJoin", Error(Run("cmd 8119 {\"room\":1,\"no\":5}")));
            Run("cmd 8101 {}");
            // Rooms 0 and 6 are outside 1 to 5 and refused, while a valid room with an unknown
            // entry (9) gives CastleTrainCamp_NoConfig.
            Assert.Equal("CastleTrainCamp_NoRoom", Error(Run("cmd 8103 {\"room\":6,\"no\":1}")));
            Assert.Equal("CastleTrainCamp_NoRoom", Error(Run("cmd 8102 {\"room\":0}")));
            Assert.Equal("CastleTrainCamp_NoRoom", Error(Run("cmd 8104 {\"room\":6}")));
            Assert.Equal("CastleTrainCamp_NoConfig", Error(Run("cmd 8103 {\"room\":1,\"no\":9}")));
        }
    }
}
