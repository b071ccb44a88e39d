/*
 * Runs battles requested through inner command 8001. The handler only queues the arguments
 * together with a pending task. Update drains the queue on the main loop and starts one Execute
 * coroutine per request. Execute runs the battle, passes the result to BattleHelper.ResponseBattle
 * for lazy checks, and then completes the task; any exception becomes a Battle_Error reply.
 * DoCheck builds and fills the field and rejects battles with no enemy slots, and ExecuteBattle
 * wraps the outcome into a log record, a short result record and the reply fields.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 战斗服：登记命令 8001，收到的战斗在主循环的 Update 中依次跑完并回复结果
    /// </summary>
    public class BattleServerComponent : SingleComponent<BattleServerComponent>
    {
        public const ushort ExecuteBattleCmd = 8001;

        /// <summary>
        /// Each request waits here until the next Update, paired with the task its caller awaits.
        /// </summary>
        private readonly Queue<(DData, ETTask<DData>)> m_Requests = new Queue<(DData, ETTask<DData>)>();

        public BattleMgr BattleMgr { get; private set; }

        public void Awake()
        {
            this.BattleMgr = this.AddComponent<BattleMgr>();
            InnerCommand.Register(ExecuteBattleCmd, this.OnExecuteBattle);
        }

        private ETTask<DData> OnExecuteBattle(DData args)
        {
            // Returns at once; the task completes only after Update has picked the request up and
            // Execute has finished.
            ETTask<DData> task = ETTask<DData>.Create();
            this.m_Requests.Enqueue((args, task));
            return task;
        }

        public void Update()
        {
            while (this.m_Requests.Count > 0)
            {
                (DData args, ETTask<DData> task) = this.m_Requests.Dequeue();
                // Not awaited here; the result reaches the caller through the task, not through
                // Update.
                this.Execute(args, task).Coroutine();
            }
        }

        private async ETVoid Execute(DData args, ETTask<DData> task)
        {
            DData result;
            try
            {
                result = await this.ExecuteBattle(args);
                if ((BattleCheckKind)args.QueryInt("checkKind") == BattleCheckKind.Lazy)
                {
                    // 延后校验没有回复：在这里把服务端结果与客户端上报的结果比对
                    args.SetData("response", result);
                    await BattleHelper.ResponseBattle(args);
                }
            }
            catch (System.Exception e)
            {
                // Errors are logged and turned into a common error reply, so the caller's task is
                // still completed below.
                Log.Error(e);
                result = ResponseUtil.CommonError("Battle_Error");
            }
            task.SetResult(result);
        }

        /// <summary>
        /// 跑完战斗，回复胜负、结束种子、校验数据与日志
        /// </summary>
        public async ETTask<DData> ExecuteBattle(DData args)
        {
            DData check = await this.DoCheck(args);
            if (!check.IsSuccess())
            {
                // A failed check is returned as it is, with no log or result records.
                return check;
            }
            // The log record keeps the request's type and seed, the server battle version and the
            // full check outcome.
            DData logDb = new DData
            {
                { "type", args.QueryInt("type") },
                { "seed", args.QueryLong("seed") },
                { "sbv", CommonConfig.BattleVersion },
                { "iswin", check.QueryBoolean("iswin") },
                { "fseed", check.QueryLong("fseed") },
                { "time", check.QueryInt("time") },
                { "stat", check.QueryData("stat") },
                { "checkData", check.QueryData("checkData").CopyData() },
            };
            // The result record carries only the win flag and the duration in seconds.
            DData resultDb = new DData
            {
                { "iswin", check.QueryBoolean("iswin") },
                { "time", check.QueryInt("time") },
            };
            return new DData
            {
                { "logDb", logDb },
                { "resultDb", resultDb },
                { "iswin", check.QueryBoolean("iswin") },
                { "fseed", check.QueryLong("fseed") },
                { "checklv", check.QueryInt("checklv") },
                { "checkData", check.QueryData("checkData") },
            };
        }

        /// <summary>
        /// 用参数中的种子与双方队伍跑一场战斗：iswin、结束种子、双方统计（stat.self/enemy）、我方总伤害（checkData.damage）、
        /// 阶段（checkData.step，击杀的敌方单位数，Boss 战按它发阶段奖励）
        /// </summary>
        public async ETTask<DData> DoCheck(DData args)
        {
            if (args.QueryData("team") == null)
            {
                // A request without a team is rejected before any field is created.
                return ResponseUtil.CommonError("Battle_Error");
            }
            BaseBattleField battle = this.BattleMgr.CreateBattle((BattleType)args.QueryInt("type"));
            battle.FillData(args);
            // The enemy slots may sit directly in eteam or under a nested "team" entry; the check
            // below accepts either shape.
            DData eteam = args.QueryData("eteam");
            DData result = null;
            // 没有敌方（关卡不在 LevelConfig、没给 eteam）的战斗是错误，不是胜利
            if ((eteam?.QueryData("team") ?? eteam)?.QueryDataList("SlotInfos") is not { Count: > 0 }
                || !await BattleHelper.RunBattle(battle, 0, over => result = GetCheckResult(over)) || result == null)
            {
                // Reached when there are no enemy slots, when RunBattle reports false, or when the
                // callback captured no result; the field is removed and disposed first.
                this.BattleMgr.RemoveBattleId(battle.BattleId);
                return ResponseUtil.CommonError("Battle_Error");
            }
            return result;
        }

        private static DData GetCheckResult(BaseBattleField battle)
        {
            // Player-side damage is summed into checkData.damage. The step value counts enemy
            // entries marked IsDie.
            List<DamageInfo> self = battle.GetDamageInfos(BattleCamp.Player);
            List<DamageInfo> enemy = battle.GetDamageInfos(BattleCamp.Enemy);
            long damage = 0;
            foreach (DamageInfo info in self)
            {
                damage += info.Damage;
            }
            return new DData
            {
                { "iswin", battle.IsWin },
                { "fseed", (long)battle.BattleInfo.FightRandom.Next(int.MaxValue) },
                { "time", (int)(battle.FrameTimer.FixedMSTime / 1000) },
                { "checklv", battle.BattleInfo.Level },
                { "stat", new DData("self", self, "enemy", enemy) },
                { "checkData", new DData("damage", damage, "step", enemy.FindAll(info => info.IsDie).Count) },
            };
        }
    }
}
